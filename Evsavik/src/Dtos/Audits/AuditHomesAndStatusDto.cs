namespace Evsavik.Dtos.Audits
{
    /// <summary>
    /// A home with the counts of its audits by status.
    /// </summary>
    public class AuditHomesAndStatusDto
    {
        public int Id { get; set; }
        public bool IsActive { get; set; }
        public string Name { get; set; }
        public int CompletedCount { get; set; }
        public int InProgressCount { get; set; }
        public int NotStartedCount { get; set; }
        public int OverdueCount { get; set; }
    }
}
