namespace Evsavik.Dtos.Audits
{
    /// <summary>
    /// A comment on an audit instance.
    /// </summary>
    public class AuditInstanceCommentDto
    {
        public int AuditInstanceId { get; set; }
        public string Content { get; set; }
    }
}
