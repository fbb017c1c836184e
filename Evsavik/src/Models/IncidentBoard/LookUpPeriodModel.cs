/*
 * Describes a lookup period by id and text, with optional single and double upper and lower
 * date-time bounds.
 */
using System;

namespace Evsavik.Models.IncidentBoard
{
    public class LookUpPeriodModel
    {
        public int PeriodId { get; set; }
        public string PeriodDescription { get; set; }
        /// <summary>
        /// Null means the bound is not set; DateTimeOffset keeps the offset with each bound.
        /// </summary>
        public DateTimeOffset? UpperLimit { get; set; }
        public DateTimeOffset? LowerLimit { get; set; }
        public DateTimeOffset? DoubleUpperLimit { get; set; }
        public DateTimeOffset? DoubleLowerLimit { get; set; }
    }
}
