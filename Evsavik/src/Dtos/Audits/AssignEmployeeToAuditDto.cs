namespace Evsavik.Dtos.Audits
{
    /// <summary>
    /// Assigns an employee to an audit instance.
    /// </summary>
    public class AssignEmployeeToAuditDto
    {
        public int AuditInstanceId { get; set; }
        public int EmployeeId { get; set; }
    }
}
