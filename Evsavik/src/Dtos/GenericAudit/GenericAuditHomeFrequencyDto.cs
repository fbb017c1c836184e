using Evsavik.Dtos.Audits;
using System;
using System.Collections.Generic;

namespace Evsavik.Dtos.GenericAudit
{
    /// <summary>
    /// One scheduled frequency of an audit type at a home, with its instances.
    /// </summary>
    public class GenericAuditHomeFrequencyDto
    {
        public int? Id { get; set; }
        public int GenericAuditTypeId { get; set; }
        public string AuditTypeName { get; set; }
        public string Title { get; set; }
        public int? HomeId { get; set; }
        public string HomeName { get; set; }
        public int? FolderId { get; set; }
        public int? Frequency { get; set; }
        public string FrequencyPer { get; set; }
        public DateTime? StartDate { get; set; }
        public DateTime? DueDate { get; set; }
        public DateTime? ActiveFromDate { get; set; }
        public DateTime? ActiveToDate { get; set; }
        public DateTime? ExtendedToDate { get; set; }
        public DateTime? Deadline { get; set; }
        public DateTime? ClosedDate { get; set; }
        public bool? IsFreezed { get; set; }
        public DateTime? FreezedDate { get; set; }
        public int? RepeatCount { get; set; }
        public bool? RepeatIndefinitely { get; set; }
        public int? OverdueType { get; set; }
        public bool CanConduct { get; set; }
        public string CanConductStr { get; set; }
        public bool IsTimeRestricted { get; set; }
        public bool IsAccessible { get; set; }
        public bool RequiresRoom { get; set; }
        public List<AuditInstanceOverviewDto> AuditInstances { get; set; }
        public List<AuditScheduleExtension> AuditScheduleExtensions { get; set; }
    }
}
