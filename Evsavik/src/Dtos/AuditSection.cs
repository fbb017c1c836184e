/*
 * Models one audit section: its name, description, main question, order, an HTML limiter string,
 * its prompts and its rationale links.
 */
using System.Collections.Generic;

namespace Evsavik.Dtos
{
    public class AuditSection
    {
        public int Id { get; set; }
        public string LimiterHtml { get; set; }
        public int OrderNumber { get; set; }
        public IEnumerable<AuditPrompt> Prompts { get; set; }
        public IEnumerable<AuditRationaleRelation> RationaleRelations { get; set; }
        public string SectionDescription { get; set; }
        public string SectionMainQuestion { get; set; }
        public string SectionName { get; set; }
    }
}
