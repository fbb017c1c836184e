/*
 * Flat local copy of one audit action, with its owner, responsible employee, home, category,
 * priority, state, status, flag and update-request details held side by side. Names sit next to
 * their foreign keys, for example CategoryFk with CategoryDesc and PriorityFK with PriorityDesc
 * and PriorityShort, so a row can be shown without joins. Four bool columns, IsUpdated,
 * IsNewAction, IsDeleted and IsActionUpdated, travel with the row.
 */
using System;
using SQLite;

namespace Evsavik.Dal.Entities.Audits
{
    /// <summary>
    /// Audit action stored locally, keyed by ActionGuid so an action created offline can be kept
    /// before it has a server ActionId. DateDue is held as text.
    /// </summary>
    public class AuditActionsEntity
    {
        [PrimaryKey]
        public string ActionGuid { get; set; }
        /// <summary>
        /// ActionId is a plain int, so it reads 0 until a value is set. Only ActionGuid identifies
        /// the row.
        /// </summary>
        public int ActionId { get; set; }
        /// <summary>
        /// QuestionInstanceGuid ties the action to a question instance by Guid. QuestionInstanceId
        /// holds the numeric link and may be null.
        /// </summary>
        public string QuestionInstanceGuid { get; set; }
        public string ActionDescription { get; set; }
        public string ActionIdView { get; set; }
        public string ActionOwnerFullName { get; set; }
        public int? ActionOwnerGradeId { get; set; }
        public string ActionOwnerGradeName { get; set; }
        public string ActionResponsibleEmpFullName { get; set; }
        public int? ActionResponsibleEmpGradeId { get; set; }
        public string ActionResponsibleEmpGradeName { get; set; }
        public string ActionTitle { get; set; }
        public DateTime? ArchivedDate { get; set; }
        public string AreaManagerEmail { get; set; }
        public string AreaManagerFullName { get; set; }
        public int? AuditInstanceId { get; set; }
        public string CategoryDesc { get; set; }
        public int? CategoryFk { get; set; }
        public string CategoryIconPath { get; set; }
        public string CategoryShort { get; set; }
        /// <summary>
        /// CompletitionPercentage is a non-nullable double, so an action with no progress recorded
        /// reads back as 0.
        /// </summary>
        public double CompletitionPercentage { get; set; }
        public int? CreatedByFk { get; set; }
        public string CreatedByFullName { get; set; }
        public string DateDue { get; set; }
        public int? EmployeeFk { get; set; }
        public DateTime? EndDate { get; set; }
        public int? ExternalReportId { get; set; }
        /// <summary>
        /// The three numbered update-request dates and LastUpdateRequest are nullable and are
        /// stored as NULL when unset.
        /// </summary>
        public DateTime? FirstUpdateRequest { get; set; }
        public DateTime? FlagClearedDate { get; set; }
        /// <summary>
        /// Flagged is a nullable bool with three states: true, false and NULL. FlagSetDate and
        /// FlagClearedDate are separate columns.
        /// </summary>
        public bool? Flagged { get; set; }
        public DateTime? FlagSetDate { get; set; }
        public int? HomeId { get; set; }
        public string HomeManagerEmail { get; set; }
        public string HomeName { get; set; }
        /// <summary>
        /// IsArchived and ArchivedDate are independent columns, and nothing in this class keeps
        /// them in step.
        /// </summary>
        public bool IsArchived { get; set; }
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
        /// <summary>
        /// RelatedKloes, OwnerString and ResponsibleString are plain text, so any list format
        /// inside them is set by the code that writes them.
        /// </summary>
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
        public string ActionTipComment { get; set; }
        public DateTime? TipAddedDate { get; set; }
        public int? TipAddedByEmployeeId { get; set; }
        public string TipAddedByEmployeeName { get; set; }
        public int AuditTypeId { get; set; }
        public int? LevelId { get; set; }
        public string LessonsLearnt { get; set; }
        public bool IsCqcBreach { get; set; }
        public int? RiskLevelLikelihoodId { get; set; }
        public int? RiskLevelImpactDescriptorId { get; set; }
        public int? SectionId { get; set; }
        /// <summary>
        /// These bool columns default to false, so a row built without setting them reads as not
        /// updated, not new and not deleted.
        /// </summary>
        public bool IsUpdated { get; set; }
        public bool IsNewAction { get; set; }
        public bool IsDeleted { get; set; }
        public string AuditIconPath { get; set; }
        public bool IsValvodexStatus { get; set; }
        public string ExternalReportLink { get; set; }
        public bool IsValvodexAudit { get; set; }
        public bool IsActionUpdated { get; set; }
        public string ValidatedComment { get; set; }
        /// <summary>
        /// Outcomes, ValidatedComment and LessonsLearnt are free-text columns and may be null.
        /// </summary>
        public string Outcomes { get; set; }
    }
}
