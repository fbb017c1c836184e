/*
 * Models one prompt under a KLOE in an audit section, with its title, question, order, mandatory
 * and active flags, and its rationale links.
 */
using System.Collections.Generic;

namespace Evsavik.Dtos
{
    public class AuditPrompt
    {
        public int Id { get; set; }
        public bool IsActive { get; set; }
        public bool IsMandatoryPrompt { get; set; }
        public AuditKLOE KLOE { get; set; }
        public int OrderNumber { get; set; }
        /// <summary>
        /// Nullable, so a prompt can have no parent.
        /// </summary>
        public int? ParrentId { get; set; }
        public string Question { get; set; }
        public IEnumerable<AuditRationaleRelation> RationaleRelations { get; set; }
        public AuditSection Section { get; set; }
        public int SectionId { get; set; }
        public string Title { get; set; }
    }
}
