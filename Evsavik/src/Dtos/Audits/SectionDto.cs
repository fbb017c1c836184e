/*
 * Describes one audit section: its tab, folder and order, its score and comment, and the action
 * data attached to it. A section can hold a list of SectionActionRule entries and also one rule
 * and one suggested action of its own. Each rule carries its own score, rule code, required-type
 * code and suggested action.
 */
using Evsavik.Dtos.Audits;
using System.Collections.Generic;

namespace Evsavik.Dtos.Audits
{
    public class SectionDto
    {
        public int Id { get; set; }
        public string Name { get; set; }
        public string Description { get; set; }
        public bool IsActive { get; set; }
        public int? TabId { get; set; }
        public string TabName { get; set; }
        public string Instructions { get; set; }
        public int? FolderId { get; set; }
        public int? OrderIndex { get; set; }
        public int? ActionId { get; set; }
        public int? Score { get; set; }
        public string ActionGuid { get; set; }
        public string Comment { get; set; }
        public List<SectionActionRule> ActionRules { get; set; }
        public int? AuditInstanceId { get; set; }
        /// <summary>
        /// The section refers to its audit instance both by numeric id and by guid string, and
        /// either one may be null.
        /// </summary>
        public string AuditInstanceGuid { get; set; }
        public bool? ActionRecommended { get; set; }
        public bool? ProduceAction { get; set; }
        public SuggestedAction SuggestedAction { get; set; }
        public SectionActionRule SectionActionRule { get; set; }
    }
    public class SectionActionRule
    {
        public int Id { get; set; }
        public int? ActionRule { get; set; }
        public int? Score { get; set; }
        public int? RequiredType { get; set; }
        public SuggestedAction SuggestedAction { get; set; }

    }
}
