/*
 * Describes a section as used within one audit instance, keyed by SectionGuid. It holds tab,
 * folder, order, instructions, a comment, an optional action link and an action-rules string.
 */
using SQLite;

namespace Evsavik.Dal.Entities.Audits
{
    public class SectionsEntity
    {
        [PrimaryKey]
        public string SectionGuid { get; set; }
        public int Id { get; set; }
        public string Name { get; set; }
        public string Description { get; set; }
        public bool IsActive { get; set; }
        public int TabId { get; set; }
        public string TabName { get; set; }
        public string Instructions { get; set; }
        public string AuditInstanceGuid { get; set; }
        public int? FolderId { get; set; }
        public int? OrderIndex { get; set; }
        /// <summary>
        /// Nullable, so a section with no action keeps null here, while ActionGuid gives the
        /// guid-based link.
        /// </summary>
        public int? ActionId { get; set; }
        public string ActionGuid { get; set; }
        public string Comment { get; set; }
        public string ActionRulesString { get; set; }
    }
}
