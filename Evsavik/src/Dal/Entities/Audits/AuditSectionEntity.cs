using SQLite;

namespace Evsavik.Dal.Entities.Audits
{
    /// <summary>
    /// Shares its class name, and so its table, with HomeVisit.AuditSectionEntity.
    /// </summary>
    public class AuditSectionEntity
    {
        [PrimaryKey]
        public int Id { get; set; }
    }
}
