/*
 * SQLite row holding one home-visit action as flat columns: ids, people, dates, flag and
 * update-request times, and links to its report. Most foreign ids sit next to their display text
 * (CategoryFk with CategoryDesc, CategoryShort and CategoryIconPath; PriorityFK with PriorityDesc
 * and PriorityShort; StateFk and StatusFk with their descriptions). This lets a row be shown from
 * its own columns alone.
 */
using System;
using SQLite;

namespace Evsavik.Dal.Entities
{
    /// <summary>
    /// Home-visit action overview row, keyed by Guid so an action created offline can be stored
    /// before the server gives it an ActionId; IsUpdated marks it as changed on the device.
    /// </summary>
    public class ActionOverViewEntity
    {
        /// <summary>
        /// The string key must be unique, so the table cannot hold two rows with the same Guid.
        /// </summary>
        [PrimaryKey]
        public string Guid { get; set; }
        /// <summary>
        /// This is non-nullable, so a row without a server id holds 0 unless it is set otherwise.
        /// </summary>
        public int ActionId { get; set; }
        public string ActionDescription { get; set; }
        public string ActionIdView { get; set; }
        public string ActionOwnerFullName { get; set; }
        public int? ActionOwnerGradeId { get; set; }
        public string ActionOwnerGradeName { get; set; }
        public string ActionResponsibleEmpFullName { get; set; }
        public int? ActionResponsibleEmpGradeId { get; set; }
        public string ActionResponsibleEmpGradeName { get; set; }
        public string ActionTipComment { get; set; }
        public string ActionTitle { get; set; }
        /// <summary>
        /// Nullable beside the IsArchived bool; both are stored, and neither is derived from the
        /// other here.
        /// </summary>
        public DateTime? ArchivedDate { get; set; }
        public string AreaManagerEmail { get; set; }
        public string AreaManagerFullName { get; set; }
        public int? AuditInstanceId { get; set; }
        public bool IsArchived { get; set; }
        public int? TipAddedByEmployeeId { get; set; }
        public string CategoryDesc { get; set; }
        public string TipAddedByEmployeeName { get; set; }
        public DateTime? TipAddedDate { get; set; }
        public int? CategoryFk { get; set; }
        public string CategoryIconPath { get; set; }
        public string CategoryShort { get; set; }
        public double CompletitionPercentage { get; set; }
        public int? CreatedByFk { get; set; }
        public string CreatedByFullName { get; set; }
        public DateTime? DateDue { get; set; }
        public int? EmployeeFk { get; set; }
        public DateTime? EndDate { get; set; }
        public int? ExternalReportId { get; set; }
        /// <summary>
        /// The first, second and third update requests are three separate nullable columns, one per
        /// request.
        /// </summary>
        public DateTime? FirstUpdateRequest { get; set; }
        public DateTime? FlagClearedDate { get; set; }
        /// <summary>
        /// A nullable bool, so null, true and false are three separate stored states.
        /// </summary>
        public bool? Flagged { get; set; }
        public DateTime? FlagSetDate { get; set; }
        public int? HomeId { get; set; }
        public string HomeManagerEmail { get; set; }
        public string HomeName { get; set; }
        public string KLOEDesc { get; set; }
        public string KLOEIconPath { get; set; }
        public int? KLOEId { get; set; }
        public DateTime? LastUpdateRequest { get; set; }
        public string LoggedUserEmail { get; set; }
        public string LoggedUserFullName { get; set; }
        public string ManagerRoleName { get; set; }
        public int? OwnerFk { get; set; }
        public string OwnerString { get; set; }
        public string PriorityDesc { get; set; }
        public int? PriorityFK { get; set; }
        public string PriorityShort { get; set; }
        public int? QuestionInstanceId { get; set; }
        public string RegionName { get; set; }
        public string RelatedKloes { get; set; }
        public string ResponsibleString { get; set; }
        public DateTime? SecondUpdateRequest { get; set; }
        public DateTime? StartDate { get; set; }
        public string StateDescription { get; set; }
        public string StateDescriptionShort { get; set; }
        public int? StateFk { get; set; }
        public string StatusDescription { get; set; }
        public string StatusDescriptionShort { get; set; }
        public int? StatusFk { get; set; }
        public DateTime? ThirdUpdateRequest { get; set; }
        /// <summary>
        /// Stored as text next to the integer ManagerHomeVisitReport_Id; they are separate columns,
        /// and neither is filled from the other here.
        /// </summary>
        public string HomeVisitReportGuid { get; set; }
        public bool IsUpdated { get; set; }
        public int ManagerHomeVisitReport_Id { get; set; }
    }
}
