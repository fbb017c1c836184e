/*
 * Audit folder row keyed by Id, with a name, a description, an active flag and an optional Score.
 */
using SQLite;

namespace Evsavik.Dal.Entities.Audits
{
    public class AuditFolderEntity
    {
        [PrimaryKey]
        public int Id { get; set; }
        public string Description { get; set; }
        public bool IsActive { get; set; }
        public string Name { get; set; }
        public int? Score { get; set; }
    }
}
