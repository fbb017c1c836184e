/*
 * Folder row keyed by Id and linked to an audit type through GenericAuditTypeId. Score may be
 * null.
 */
using SQLite;

namespace Evsavik.Dal.Entities
{
    public class AuditSectionFolderEntity
    {
        [PrimaryKey]
        public int Id { get; set; }
        public int GenericAuditTypeId { get; set; }
        public string Name { get; set; }
        public string Description { get; set; }
        public bool IsActive { get; set; }
        public int? Score { get; set; }
    }
}
