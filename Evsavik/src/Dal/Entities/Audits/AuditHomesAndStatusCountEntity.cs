using SQLite;

namespace Evsavik.Dal.Entities.Audits
{
    /// <summary>
    /// Home with its audit counts by status; filled from the server list by a JSON round trip,
    /// so the property names match the DTO's.
    /// </summary>
    public class AuditHomesAndStatusCountEntity
    {
        [PrimaryKey]
        public int Id { get; set; }
        public bool IsActive { get; set; }
        public string Name { get; set; }
        public int CompletedCount { get; set; }
        public int InProgressCount { get; set; }
        public int NotStartedCount { get; set; }
        public int OverdueCount { get; set; }
    }
}
