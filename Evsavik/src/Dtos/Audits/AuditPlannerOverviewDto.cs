using System;
using System.Collections.Generic;

namespace Evsavik.Dtos.Audits
{
    /// <summary>
    /// One audit on the audit planner of a home: its schedule, counts, instances and actions.
    /// </summary>
    public class AuditPlannerOverviewDto
    {
        public int GenericAuditTypeId { get; set; }
        public string Title { get; set; }
        public int? FolderId { get; set; }
        /// <summary>
        /// Frequency is a plain int, while FrequencyId is nullable.
        /// </summary>
        public int Frequency { get; set; }
        public int? FrequencyId { get; set; }
        public string FrequencyPer { get; set; }
        /// <summary>
        /// DueDate is a string, unlike the DateTime? deadlines below.
        /// </summary>
        public string DueDate { get; set; }
        public string ParamsFrom { get; set; }
        public string ParamsTo { get; set; }
        public DateTime? OpenDeadline { get; set; }
        public DateTime? CloseDeadline { get; set; }
        public int? RemainderTime { get; set; }
        public int ToDo { get; set; }
        public int Completed { get; set; }
        public bool CanConduct { get; set; }
        public string CanConductStr { get; set; }
        public bool IsTimeRestricted { get; set; }
        public bool IsAccessible { get; set; }
        public bool RequiresRoom { get; set; }
        public AuditHomeFrequency AuditHomeFrequency { get; set; }
        public List<AuditInstanceOverviewDto> AuditInstances { get; set; }
        public List<AuditInstanceOverviewDto> AuditFullInstances { get; set; }
        public List<ActionOverviewDto> Actions { get; set; }
        /// <summary>
        /// Lists of object, so the compiler checks nothing about their elements; they must be cast
        /// before use.
        /// </summary>
        public List<object> RelatedToSections { get; set; }
        public List<object> RelatedToSectionsFromKloes { get; set; }
    }
}
