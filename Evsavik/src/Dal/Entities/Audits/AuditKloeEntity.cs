/*
 * Item of a section, keyed by a text Guid, ordered by OrderNumber and linked to an action through
 * ActionGuid. The numeric Id is kept alongside.
 */
using SQLite;

namespace Evsavik.Dal.Entities.Audits
{
    public class AuditKloeEntity
    {
        [PrimaryKey]
        public string Guid { get; set; }
        public int SectionId { get; set; }
        public int Id { get; set; }
        public bool IsActive { get; set; }
        public bool IsMandatoryKLOE { get; set; }
        public int OrderNumber { get; set; }
        public string KLOEname { get; set; }
        public string ActionGuid { get; set; }
        public string Question { get; set; }
    }
}
