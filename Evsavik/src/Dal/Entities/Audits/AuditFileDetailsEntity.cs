/*
 * File attached to a question instance, keyed by Guid. Its content can be held as bytes in
 * FileStream or as text in FileStreamString.
 */
using SQLite;

namespace Evsavik.Dal.Entities.Audits
{
    public class AuditFileDetailsEntity
    {
        [PrimaryKey]
        public string Guid { get; set; }
        public string FileName { get; set; }
        public byte[] FileStream { get; set; }
        public string FileType { get; set; }
        public string questionInstanceGuid { get; set; }
        public int QuestionInstanceId { get; set; }
        public string FileStreamString { get; set; }
        public bool IsCreatedlocally { get; set; }
    }
}
