using System.Collections.Generic;

namespace Evsavik.Dtos.Audits
{
    /// <summary>
    /// Summary of an audit instance: its timeline and its risk overview.
    /// </summary>
    public class AuditSummaryDto
    {
        public List<AuditTimelineEntriesDto> AuditTimelineEntries { get; set; }
        public List<TimelineEntryTypeDto> TimelineEntryTypes { get; set; }
        public RiskOverviewDetailsDto RiskOverviewDetails { get; set; }
    }
}
