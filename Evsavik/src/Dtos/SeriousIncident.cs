/*
 * Holds one serious incident record: when and where it happened, who reported it, the service user
 * it concerns, actions and changes, and its workflow link.
 */
using System;

namespace Evsavik.Dtos
{
    public class SeriousIncident
    {
        public string Actions { get; set; }
        public bool? ActualIncident { get; set; }
        public string Changes { get; set; }
        public DateTimeOffset CreatedAt { get; set; }
        public virtual Employee CreatedBy { get; set; }
        public int CreatedById { get; set; }
        public DateTimeOffset? DateOfCompletion { get; set; }
        public DateTimeOffset? DateOfSeriousIncident { get; set; }
        public string Description { get; set; }
        public string Details { get; set; }
        /// <summary>
        /// The time of day is kept as separate nullable hour and minute values beside
        /// DateOfSeriousIncident, with no range check here.
        /// </summary>
        public int? HourOfSeriousIncident { get; set; }
        /// <summary>
        /// Id is nullable on this type, while ServiceUserId and CreatedById are plain ints that
        /// read 0 when unset.
        /// </summary>
        public int? Id { get; set; }
        public bool IsActive { get; set; }
        public string Location { get; set; }
        public int? MinuteOfSeriousIncident { get; set; }
        public bool? NearMiss { get; set; }
        public DateTimeOffset? PersonReportingDate { get; set; }
        public string PersonReportingEmail { get; set; }
        public string PersonReportingJob { get; set; }
        public string PersonReportingLocation { get; set; }
        public string PersonReportingName { get; set; }
        public string PersonReportingPhone { get; set; }
        /// <summary>
        /// Nothing here clears or fills the PersonReporting fields when this flag is true.
        /// </summary>
        public bool? PersonReportingSameAsUser { get; set; }
        public virtual ServiceUser ServiceUser { get; set; }
        public int ServiceUserId { get; set; }
        public virtual IncidentManagementWorkflow Workflow { get; set; }
        public int? WorkflowId { get; set; }
    }
}
