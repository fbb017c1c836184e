/*
 * Local SQLite row for a lookup period, keyed by PeriodId. It holds an optional pair of upper and
 * lower date limits plus a second, doubled pair, and any limit may be null.
 */
using System;
using SQLite;

namespace Evsavik.Dal.Entities
{
    public class LookUpPeriodEntity
    {
        [PrimaryKey]
        public int PeriodId { get; set; }
        public string PeriodDescription { get; set; }
        public DateTimeOffset? UpperLimit { get; set; }
        public DateTimeOffset? LowerLimit { get; set; }
        public DateTimeOffset? DoubleUpperLimit { get; set; }
        public DateTimeOffset? DoubleLowerLimit { get; set; }
    }
}
