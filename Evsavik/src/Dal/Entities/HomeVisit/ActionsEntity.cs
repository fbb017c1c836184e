/*
 * Home-visit action keyed by a text Guid and tied to a visit report through HomeVisitReportGuid
 * and ManagerHomeVisitReport_Id.
 */
using System;
using SQLite;

namespace Evsavik.Dal.Entities.HomeVisit
{
    public class ActionsEntity
    {
        [PrimaryKey]
        public string Guid { get; set; }
        public string Action { get; set; }
        public string ActionDescription { get; set; }
        public string ActionIdView { get; set; }
        public string ActionTipComment { get; set; }
        public string ActionTitle { get; set; }
        public int? AuditInstanceId { get; set; }
        public int? CategoryFk { get; set; }
        /// <summary>
        /// CompletedPercent is a non-nullable double and reads 0 when unset.
        /// </summary>
        public double CompletedPercent { get; set; }
        public int? CreatedByFk { get; set; }
        /// <summary>
        /// DateDue is a nullable DateTime here, unlike the text DateDue of AuditActionsEntity.
        /// </summary>
        public DateTime? DateDue { get; set; }
        public int? EmployeeFk { get; set; }
        public DateTime? EndDate { get; set; }
        public int? ExternalReportId { get; set; }
        public DateTime? FirstUpdateRequest { get; set; }
        public DateTime? FlagClearedDate { get; set; }
        public bool? Flagged { get; set; }
        public DateTime? FlagSetDate { get; set; }
        public int? HomeId { get; set; }
        public bool IsArchived { get; set; }
        public int? KLOEFK { get; set; }
        public DateTime? LastUpdateRequest { get; set; }
        public int? ManagerHomeVisitReport_Id { get; set; }
        public int? OwnerFK { get; set; }
        public string OwnerString { get; set; }
        public int? PriorityFK { get; set; }
        public int? QuestionInstanceId { get; set; }
        /// <summary>
        /// RelatedKloes, OwnerString and ResponsibleString are plain text, so any list format
        /// inside them is set by the code that writes them.
        /// </summary>
        public string RelatedKloes { get; set; }
        public string ResponsibleString { get; set; }
        public DateTime? SecondUpdateRequest { get; set; }
        /// <summary>
        /// StartDate is non-nullable, so a row built without it reads DateTime.MinValue. EndDate
        /// may be null.
        /// </summary>
        public DateTime StartDate { get; set; }
        public int? StateFk { get; set; }
        public int? StatusFk { get; set; }
        public DateTime? ThirdUpdateRequest { get; set; }
        public int? TipAddedByEmployeeId { get; set; }
        public string TipAddedByEmployeeName { get; set; }
        public DateTime? TipAddedDate { get; set; }
        public string HomeVisitReportGuid { get; set; }
    }
}
