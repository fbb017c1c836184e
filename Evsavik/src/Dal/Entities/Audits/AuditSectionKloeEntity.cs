/*
 * Links a section to an action through ActionGuid and ActionId, keyed by its own text Guid.
 */
using SQLite;

namespace Evsavik.Dal.Entities.Audits
{
    public class AuditSectionKloeEntity
    {
        [PrimaryKey]
        public string Guid { get; set; }
        public int SectionId { get; set; }
        public string ActionGuid { get; set; }
        public string SectionName { get; set; }
        public int ActionId { get; set; }
    }
}
