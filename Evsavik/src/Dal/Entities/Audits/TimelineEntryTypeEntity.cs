/*
 * Stores timeline entry types with name, description and colour, keyed by Guid and tagged with an
 * AuditInstanceGuid, so an Id can appear in several rows.
 */
using SQLite;

namespace Evsavik.Dal.Entities.Audits
{
    public class TimelineEntryTypeEntity
    {
        [PrimaryKey]
        public string Guid { get; set; }
        public string AuditInstanceGuid { get; set; }
        public int Id { get; set; }
        public string Name { get; set; }
        public string Description { get; set; }
        public string Color { get; set; }
    }
}
