using System;

namespace Evsavik.Dtos.Audits
{
    /// <summary>
    /// An extension of one scheduled period of an audit.
    /// </summary>
    public class AuditScheduleExtension
    {
        public int? FrequencyId { get; set; }
        public DateTime? StartDate { get; set; }
        public DateTime? DueDate { get; set; }
        public DateTime? ActiveFromDate { get; set; }
        public DateTime? ActiveToDate { get; set; }
        public DateTime? ExtendedToDate { get; set; }
        public int? OverdueType { get; set; }
    }
}
