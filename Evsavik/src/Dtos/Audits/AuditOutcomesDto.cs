namespace Evsavik.Dtos.Audits
{
    /// <summary>
    /// An outcome an audit instance can be given.
    /// </summary>
    public class AuditOutcomesDto
    {
        public int Id { get; set; }
        public string Name { get; set; }
        public string Description { get; set; }
        public string HexColor { get; set; }
        public bool DemandsAction { get; set; }
        public bool DemandsAudit { get; set; }
        public bool InitialState { get; set; }
        public string PDFClassName { get; set; }
    }
}
