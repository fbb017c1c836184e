namespace Evsavik.Dtos.Audits
{
    /// <summary>
    /// A file attached to a question instance, sent with its bytes.
    /// </summary>
    public class AuditFileDetailsDto
    {
        public int QuestionInstanceId { get; set; }
        public string FileName { get; set; }
        public string FileType { get; set; }
        public byte[] FileStream { get; set; }
        public int RowId { get; set; }
    }
}
