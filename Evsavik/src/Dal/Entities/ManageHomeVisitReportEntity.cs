/*
 * Stores one home visit report locally, keyed by a string Guid, while the integer Id is an
 * ordinary column. It holds the visit's dates and times, free-text findings, rating, email outcome
 * and status fields, with IsNew and IsUpdated flags on the row.
 */
using System;
using SQLite;

namespace Evsavik.Dal.Entities
{
    public class ManageHomeVisitReportEntity
    {
        [PrimaryKey]
        public string Guid { get; set; }
        public int? HomeId { get; set; }
        public int Id { get; set; }
        public string AreaManagerName { get; set; }
        public string HomeName { get; set; }
        public string HomeManagerName { get; set; }
        public DateTimeOffset? DateArrived { get; set; }
        public DateTimeOffset? DateDeparted { get; set; }
        /// <summary>
        /// TimeArrived and TimeDeparted are DateTimeOffset columns of their own, separate from
        /// DateArrived and DateDeparted.
        /// </summary>
        public DateTimeOffset? TimeArrived { get; set; }
        public DateTimeOffset? TimeDeparted { get; set; }
        public string Observations { get; set; }
        public string ItemsDiscussed { get; set; }
        public string ReportActions { get; set; }
        public int? VisitRatingId { get; set; }
        public string VisitRating { get; set; }
        public string HexColor { get; set; }
        public int? SupportFreq { get; set; }
        public int? CreatorUserId { get; set; }
        public bool? IsCompleted { get; set; }
        /// <summary>
        /// sqlite-net takes column names from property names, so renaming AreaManager_Id or
        /// Manager_Id also renames the stored column.
        /// </summary>
        public int? AreaManager_Id { get; set; }
        public int? Manager_Id { get; set; }
        public int? StatusId { get; set; }
        /// <summary>
        /// EmailSentDate is a string column, so SQLite compares and sorts it as text, not as a
        /// date.
        /// </summary>
        public string EmailSentDate { get; set; }
        public bool? EmailSentFailure { get; set; }
        public string Status { get; set; }
        public string StatusDescription { get; set; }
        public string StatusHover { get; set; }
        public DateTime? TimeCreated { get; set; }
        /// <summary>
        /// IsNew and IsUpdated are the only non-nullable booleans here, so a row that never sets
        /// them reads false for both.
        /// </summary>
        public bool IsNew { get; set; }
        public bool IsUpdated { get; set; }
    }
}
