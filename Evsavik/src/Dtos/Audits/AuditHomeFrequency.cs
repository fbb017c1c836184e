/*
 * Holds one schedule period of an audit at a home. It has repeat settings (Frequency, RepeatCount,
 * RepeatIndefinitely) and a run of nullable date limits. Start, due, active-from and active-to
 * dates each also appear as a separate display string.
 */
using System;

namespace Evsavik.Dtos.Audits
{
    /// <summary>
    /// One scheduled period of an audit at a home, kept with an audit so its dates can be checked.
    /// </summary>
    public class AuditHomeFrequency
    {
        /// <summary>
        /// RowId is non-nullable while Id is nullable, so a row can exist without an Id.
        /// </summary>
        public int RowId { get; set; }
        public int? Id { get; set; }
        public int AuditHomeId { get; set; }
        public int GenericAuditTypeId { get; set; }
        public string AuditTypeName { get; set; }
        public string AuditTitle { get; set; }
        public int? HomeId { get; set; }
        public string HomeName { get; set; }
        public int? Frequency { get; set; }
        public int? RepeatCount { get; set; }
        public bool? RepeatIndefinitely { get; set; }
        public DateTime? StartDate { get; set; }
        /// <summary>
        /// Each *Str field is set independently of its DateTime twin, so changing one does not
        /// update the other.
        /// </summary>
        public string StartDateStr { get; set; }
        public DateTime? DueDate { get; set; }
        public string DueDateStr { get; set; }
        public DateTime? ActiveFromDate { get; set; }
        public string ActiveFromDateStr { get; set; }
        public DateTime? ActiveToDate { get; set; }
        public string ActiveToDateStr { get; set; }
        /// <summary>
        /// ExtendedToDate and Deadline have no string form.
        /// </summary>
        public DateTime? ExtendedToDate { get; set; }
        public DateTime? Deadline { get; set; }
        public int? OverdueType { get; set; }
        /// <summary>
        /// CanConduct and CanConductStr are likewise separate; the string is not derived from the
        /// bool.
        /// </summary>
        public bool CanConduct { get; set; }
        public string CanConductStr { get; set; }
        public bool? CanSendConductAuditLink { get; set; }
        public bool? InstancesAny { get; set; }
        public bool IsTimeRestricted { get; set; }
        public bool RequiresRoom { get; set; }
        public string OpenClosedStr { get; set; }
        public string Status { get; set; }
    }
}
