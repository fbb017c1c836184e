namespace Evsavik.Dtos.Audits
{
    /// <summary>
    /// A folder that groups audit types on the audit list; the "Other" folder has no Id.
    /// </summary>
    public class AuditFolder
    {
        public int? Id { get; set; }
        public string Name { get; set; }
        public string Description { get; set; }
        public bool IsActive { get; set; }
        public int? Score { get; set; }
        public bool IsSelected { get; set; }
    }
}
