/*
 * Data holder for one audit type at one home, with no logic or change notifications. It carries
 * identity and access flags, the schedule window, and the due-state counts with a colour string
 * for each box, label and stack. It also carries the visibility flags that go with those counts.
 * Nothing here derives one value from another: a count, its colours and its visibility flag are
 * independent properties, so code that changes a count must set the matching colour and flag
 * itself.
 */
using System;
using System.Collections.Generic;
using Evsavik.Common.Enum;
using Evsavik.Dtos;
using Evsavik.Dtos.Audits;

namespace Evsavik.Models
{
    /// <summary>
    /// One audit type scheduled for a home, as the audit screens pass it between pages: the
    /// schedule and its counts, the colours of its due/overdue boxes and the flags copied into a
    /// new audit instance. All values are set by the code that builds it.
    /// </summary>
    public class GenericAuditsModel
    {
        #region Audit
        public int GenericAuditTypeId { get; set; }
        public string AuditName { get; set; }
        public AuditType AuditType { get; set; }
        public string AuditDetails { get; set; }
        public int HomeId { get; set; }
        public string HomeName { get; set; }
        public int OrganisationId { get; set; }
        public string OrganisationName { get; set; }
        public int ManagerId { get; set; }
        /// <summary>
        /// Nullable, unlike HomeId and ManagerId, so an audit type can have no folder; FolderName
        /// is a separate string and is not looked up from this id.
        /// </summary>
        public int? FolderId { get; set; }
        public string FolderName { get; set; }
        public bool IsAccessible { get; set; }
        public bool RequiresRoom { get; set; }
        public bool CanConduct { get; set; }
        /// <summary>
        /// Text shown to the user when the audit cannot be conducted now.
        /// </summary>
        public string CanConductStr { get; set; }
        public bool IsTimeRestricted { get; set; }
        public bool IsAssessmentType { get; set; }
        public bool IsValvodexAudit { get; set; }
        public bool IsValvodexManagementControlsEnabled { get; set; }
        /// <summary>
        /// A plain int rather than an enum like AuditType; its values are not defined here.
        /// </summary>
        public int AuditClassificationType { get; set; }
        public string ServerIp { get; set; }
        public int HomeClassificationFK { get; set; }
        public string HomeClassificationName { get; set; }
        public string HomeClassificationShort { get; set; }
        /// <summary>
        /// Instance id of a pending local copy of this audit; 0 when there is none.
        /// </summary>
        public int AuditPendingFk { get; set; }
        /// <summary>
        /// None of the lists are created here, so each stays null until assigned and must be
        /// checked before it is enumerated.
        /// </summary>
        public List<GenericAuditTypeParameterDto> AuditTypeParameterList { get; set; }
        /// <summary>
        /// Typed as List&lt;object&gt;, so every item must be cast by whoever reads it.
        /// </summary>
        public List<object> RelatedToSections { get; set; }
        public List<object> RelatedToSectionsFromKloes { get; set; }
        public List<ActionOverviewDto> Actions { get; set; }
        /// <summary>
        /// AuditInstances and AuditFullInstances share the same DTO type; nothing here ties one
        /// list to the other.
        /// </summary>
        public List<AuditInstanceOverviewDto> AuditInstances { get; set; }
        public List<AuditInstanceOverviewDto> AuditFullInstances { get; set; }
        #endregion

        #region Schedule
        /// <summary>
        /// Frequency is an int and FrequencyPer is text, FrequencyId is nullable, and
        /// AuditHomeFrequency is an object of its own; all four are set independently.
        /// </summary>
        public int Frequency { get; set; }
        public string FrequencyPer { get; set; }
        public int? FrequencyId { get; set; }
        public AuditHomeFrequency AuditHomeFrequency { get; set; }
        /// <summary>
        /// Due date as display text.
        /// </summary>
        public string DueDate { get; set; }
        public string ParamsFrom { get; set; }
        public string ParamsTo { get; set; }
        /// <summary>
        /// All schedule dates are nullable, so an unset date is null rather than DateTime.MinValue.
        /// </summary>
        public DateTime? AuditStartDate { get; set; }
        public DateTime? AuditDueDate { get; set; }
        public DateTime? ActiveFromDate { get; set; }
        public DateTime? ActiveToDate { get; set; }
        public DateTime? OpenDeadline { get; set; }
        public DateTime? CloseDeadline { get; set; }
        /// <summary>
        /// Nullable: null means no value was set, which is distinct from 0.
        /// </summary>
        public int? RemainderTime { get; set; }
        #endregion

        #region Counts and colours
        public int ToDo { get; set; }
        public int Completed { get; set; }
        /// <summary>
        /// Completed is an int and CompltedCount is a string; setting one does not update the
        /// other.
        /// </summary>
        public string CompltedCount { get; set; }
        public int DueNowCount { get; set; }
        public int OverDueCount { get; set; }
        public int NotDueCount { get; set; }
        public int OverDueActionsCount { get; set; }
        public int IsDueNowActionsCount { get; set; }
        public int IsNotDueActionsCount { get; set; }
        /// <summary>
        /// Colours are held as strings, not Color values, one each for the box, label and stack of
        /// every due state.
        /// </summary>
        public string OverDueBoxColor { get; set; }
        public string OverDueLabelColor { get; set; }
        public string OverDueStackColor { get; set; }
        public string DueNowBoxColor { get; set; }
        public string DueNowLabelColor { get; set; }
        public string DueNowStackColor { get; set; }
        public string NotDueBoxColor { get; set; }
        public string NotDueLabelColor { get; set; }
        public string NotDueStackColor { get; set; }
        public string OverDueActionsStackColor { get; set; }
        public string OverDueActionsColor { get; set; }
        public string OverDueActionLabelColor { get; set; }
        public string IsDueNowActionsColor { get; set; }
        public string IsDueNowActionsLabelColor { get; set; }
        public string DueNowActionStackColor { get; set; }
        public string IsNotDueActionsColor { get; set; }
        public string IsNotDueActionsLabelColor { get; set; }
        public string NotDueActionStackColor { get; set; }
        public string ClosedOrOpenBackgroundColor { get; set; }
        public string CloseOrOpenText { get; set; }
        public string StatusBackgroundColor { get; set; }
        public string StatusOfTheAudit { get; set; }
        public string CompletedFramBackgroundColor { get; set; }
        #endregion

        #region Visibility
        /// <summary>
        /// Plain auto-properties without change notification, so a bound view reads them only when
        /// it is bound.
        /// </summary>
        public bool DuedateVisible { get; set; }
        public bool IsDueNowVisible { get; set; }
        public bool IsOverdueVisible { get; set; }
        public bool IsNotDueVisible { get; set; }
        public bool IsOverdueActionsVisible { get; set; }
        public bool IsDueNowActionsVisible { get; set; }
        public bool IsNotDueActionsVisible { get; set; }
        public bool IsViewOptionVisibility { get; set; }
        #endregion
    }
}
