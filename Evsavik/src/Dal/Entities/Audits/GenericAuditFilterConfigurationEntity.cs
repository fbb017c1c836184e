/*
 * Holds one filter configuration row keyed by int Id, with a filter type, its default filter text,
 * an active flag and creation and update stamps.
 */
using System;
using SQLite;

namespace Evsavik.Dal.Entities.Audits
{
    public class GenericAuditFilterConfigurationEntity
    {
        [PrimaryKey]
        public int Id { get; set; }
        public int FilterType { get; set; }
        public string DefaultFilter { get; set; }
        public bool IsActive { get; set; }
        public DateTime? CreatedOn { get; set; }
        public int? CreatedByEmployeeId { get; set; }
        public DateTime? UpdatedOn { get; set; }
        public int? UpdatedByEmployeeId { get; set; }
        /// <summary>
        /// Holds text, whereas UpdatedByEmployee below holds a nullable int.
        /// </summary>
        public string CreatedByEmployee { get; set; }
        public int? UpdatedByEmployee { get; set; }
    }
}
