/*
 * Audit type row for a home, with requirement flags, folder, role and display settings.
 */
using SQLite;

namespace Evsavik.Dal.Entities.Audits
{
    public class AuditTypesEntity
    {
        /// <summary>
        /// No property is marked [PrimaryKey]. Id, AuditTypeId and HomeId are plain ints with no
        /// attribute.
        /// </summary>
        public int Id { get; set; }
        public bool RequiresResident { get; set; }
        public bool RequiresEmployee { get; set; }
        public bool RequiresDate { get; set; }
        public int? ParentAuditTypeId { get; set; }
        public string Name { get; set; }
        public string Description { get; set; }
        public bool ShowInDashboard { get; set; }
        public bool IsActive { get; set; }
        public bool RequiresRoom { get; set; }
        public string RoleIds { get; set; }
        /// <summary>
        /// HideCQCRating is an int rather than a bool, so values other than 0 and 1 can be stored.
        /// </summary>
        public int HideCQCRating { get; set; }
        public bool ShowKloes { get; set; }
        public bool HideRisksOrHazards { get; set; }
        public int? FolderId { get; set; }
        public int HomeId { get; set; }
        public int AuditTypeId { get; set; }
        public string AuditTypeName { get; set; }
    }
}
