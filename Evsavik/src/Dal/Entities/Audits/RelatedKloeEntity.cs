/*
 * Stores items named KLOE with their question, order number and section id, keyed by Guid, with
 * active and mandatory flags.
 */
using SQLite;

namespace Evsavik.Dal.Entities.Audits
{
    public class RelatedKloeEntity
    {
        [PrimaryKey]
        public string Guid { get; set; }
        public int Id { get; set; }
        public bool IsActive { get; set; }
        public bool IsMandatoryKLOE { get; set; }
        public string KLOEname { get; set; }
        public int OrderNumber { get; set; }
        public string Question { get; set; }
        public int SectionId { get; set; }
    }
}
