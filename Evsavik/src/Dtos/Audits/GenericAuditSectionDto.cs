/*
 * One section of a generic audit type with an optional folder, an optional order position and a
 * list of SectionActionRule entries.
 */
using System.Collections.Generic;

namespace Evsavik.Dtos.Audits
{
    public class GenericAuditSectionDto
    {
        public int Id { get; set; }
        public string Name { get; set; }
        public string Description { get; set; }
        public int GenericAuditTypeId { get; set; }
        public bool IsActive { get; set; }
        public int? FolderId { get; set; }
        public int? OrderIndex { get; set; }
        public List<SectionActionRule> ActionRules { get; set; }

    }
}
