/*
 * Describes a selectable period by id and text, with two pairs of nullable date-time-offset
 * bounds; any bound may be absent.
 */
using System;

namespace Evsavik.Dtos.IncidentManagement
{
    public class LookUpPeriod
    {
        public int PeriodId { get; set; }

        public string PeriodDescription { get; set; }

        public DateTimeOffset? UpperLimit { get; set; }

        public DateTimeOffset? LowerLimit { get; set; }

        public DateTimeOffset? DoubleUpperLimit { get; set; }

        public DateTimeOffset? DoubleLowerLimit { get; set; }
    }
}
