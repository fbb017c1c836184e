/*
 * Holds one rationale text in an audit, with its order, its section id and the lists of KLOE and
 * prompt ids it relates to.
 */
using System.Collections.Generic;

namespace Evsavik.Dtos
{
    public class AuditRationale
    {
        public int Id { get; set; }
        public int OrderNumber { get; set; }
        public string RationaleText { get; set; }
        public int RelatedAuditId { get; set; }
        public IEnumerable<int> RelatedKLOEs { get; set; }
        public IEnumerable<int> RelatedPrompts { get; set; }
        public int RelatedSection { get; set; }
    }
}
