/*
 * Describes a section of an audit type, keyed by int Id and linked to its type through
 * GenericAuditTypeId, with optional folder and order values.
 */
using SQLite;

namespace Evsavik.Dal.Entities.Audits
{

    public class GenericAuditSectionsEntity
    {
        [PrimaryKey]
        public int Id { get; set; }
        public string Name { get; set; }
        public string Description { get; set; }
        public int GenericAuditTypeId { get; set; }
        public bool IsActive { get; set; }
        public int? FolderId { get; set; }
        /// <summary>
        /// Nullable, so a section with no order index reads as null.
        /// </summary>
        public int? OrderIndex { get; set; }
        public string ActionRulesString { get; set; }
    }
}
