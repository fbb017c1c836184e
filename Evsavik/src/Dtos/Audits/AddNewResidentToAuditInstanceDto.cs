namespace Evsavik.Dtos.Audits
{
    /// <summary>
    /// Adds a new resident to an audit instance.
    /// </summary>
    public class AddNewResidentToAuditInstanceDto
    {
        public int AuditInstanceId { get; set; }
        public ResidentDto Resident { get; set; }
    }
}
