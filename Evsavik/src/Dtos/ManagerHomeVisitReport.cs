/*
 * Holds one manager visit report for a home as plain settable data. It covers arrival and
 * departure, discussion notes, actions, status, the email delivery outcome, a rating and PDF
 * reports.
 */
using System;
using System.Collections.Generic;

namespace Evsavik.Dtos
{
    public class ManagerHomeVisitReport
    {
        public int? AreaManagerId { get; set; }
        public int? CreatorUserId { get; set; }
        /// <summary>
        /// Arrival and departure dates and times are stored in separate DateTimeOffset fields.
        /// EmailSentDate, ReportDate and TimeCreated are DateTime and carry no offset.
        /// </summary>
        public DateTimeOffset? DateArrived { get; set; }
        public DateTimeOffset? DateDeparted { get; set; }
        public DateTime? EmailSentDate { get; set; }
        public bool? EmailSentFailure { get; set; }
        public int? HomeId { get; set; }
        public int? HomeManagerId { get; set; }
        public int Id { get; set; }
        public bool? IsCompleted { get; set; }
        public string ItemsDiscussed { get; set; }
        public string Observations { get; set; }
        public int? PreviousAuditId { get; set; }
        public string ReportActions { get; set; }
        public DateTime? ReportDate { get; set; }
        public int? StatusId { get; set; }
        public int? SupportFreq { get; set; }
        public DateTimeOffset? TimeArrived { get; set; }
        public DateTime? TimeCreated { get; set; }
        public DateTimeOffset? TimeDeparted { get; set; }
        public virtual Employee Employee { get; set; }
        public virtual Home Home { get; set; }
        public virtual Rating SMRRating { get; set; }
        /// <summary>
        /// Not initialised, so Reports is null until assigned.
        /// </summary>
        public virtual System.Collections.Generic.IEnumerable<SMRPDFReport> Reports { get; set; }
        public string NewReportGuid { get; set; }
        public int? VisitRating { get; set; }
    }

}
