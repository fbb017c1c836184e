/*
 * Stores one string per audit type, keyed by AuditTypeId, so each type has at most one row.
 */
using SQLite;

namespace Evsavik.Dal.Entities.Audits
{
    public class GenericAuditInstanceReferenceEntity
    {
        [PrimaryKey]
        public int AuditTypeId { get; set; }
        public string GenericAuditString { get; set; }
    }
}
