namespace Evsavik.Dtos.Audits
{
    /// <summary>
    /// A folder that groups the sections of an audit type; the "Other" folder has no Id.
    /// </summary>
    public class AuditSectionFolderDto
    {
        public int? Id { get; set; }
        public int GenericAuditTypeId { get; set; }
        public string Name { get; set; }
        public string Description { get; set; }
        public bool IsActive { get; set; }
        public int? Score { get; set; }
    }
}
