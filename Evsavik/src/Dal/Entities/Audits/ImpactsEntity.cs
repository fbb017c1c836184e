/*
 * Stores impact entries keyed by a string Guid, so one Id may repeat across rows that have
 * different AuditInstanceGuid values.
 */
using SQLite;

namespace Evsavik.Dal.Entities.Audits
{
    public class ImpactsEntity
    {
        [PrimaryKey]
        public string Guid { get; set; }
        public string AuditInstanceGuid { get; set; }
        public int Id { get; set; }
        public string Name { get; set; }
        public string Description { get; set; }
    }
}
