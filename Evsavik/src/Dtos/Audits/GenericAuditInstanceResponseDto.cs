namespace Evsavik.Dtos.Audits
{
    /// <summary>
    /// Reply that starting an audit instance gives; a local instance builds it itself.
    /// </summary>
    public class GenericAuditInstanceResponseDto
    {
        public int AuditInstanceId { get; set; }
        public int AuditTypeId { get; set; }
        public int HomeId { get; set; }
        public int EmployeeId { get; set; }
        public string RegionName { get; set; }
        public string CreatedDate { get; set; }
        public int HomeClassificationFk { get; set; }
        public string HomeClassificationName { get; set; }
        public string HomeClassificationShort { get; set; }
        public int AuditClassificationType { get; set; }
    }
}
