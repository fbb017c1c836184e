/*
 * One stored default filter: an integer filter type, a string filter value, and who created and
 * updated it and when.
 */
using System;

namespace Evsavik.Dtos.Audits
{
    public class GenericAuditFilterConfigurationDto
    {
        public int Id { get; set; }
        public int FilterType { get; set; }
        public string DefaultFilter { get; set; }
        public bool IsActive { get; set; }
        public DateTime? CreatedOn { get; set; }
        public int? CreatedByEmployeeId { get; set; }
        public DateTime? UpdatedOn { get; set; }
        public int? UpdatedByEmployeeId { get; set; }
        /// <summary>
        /// Typed as object, so any shape can be assigned and readers must cast it.
        /// </summary>
        public object CreatedByEmployee { get; set; }
        public object UpdatedByEmployee { get; set; }
    }
}
