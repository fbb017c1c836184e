/*
 * Holds one action as shown within a generic audit. It has the same action fields as
 * ActionOverviewModel plus audit-specific display data: Action text, a string Id, ImageSource,
 * required and selected flags, created and required text with colours, and create, delete and view
 * visibility flags. Unlike the computed PriorityVisibility in ActionOverviewModel, every
 * visibility flag here is a plain settable bool. No property raises change notifications.
 */
using Evsavik.Dtos;
using Evsavik.Dtos.Audits;
using System;
using System.Collections.Generic;

namespace Evsavik.Models
{
    public class GenericAuditActionsModel
    {
        #region Properties
        public string Action { get; set; }
        public string ActionDescription { get; set; }
        /// <summary>
        /// ActionId is the numeric key while Id is a separate string; the class does not derive one
        /// from the other.
        /// </summary>
        public int ActionId { get; set; }
        public string ActionIdView { get; set; }
        public string ActionOwnerFullName { get; set; }
        public int? ActionOwnerGradeId { get; set; }
        public string ActionOwnerGradeName { get; set; }
        public string ActionResponsibleEmpFullName { get; set; }
        public int? ActionResponsibleEmpGradeId { get; set; }
        public string ActionResponsibleEmpGradeName { get; set; }
        public string ActionTipComment { get; set; }
        public string ActionTitle { get; set; }
        public IEnumerable<ActionTimeline> Activities { get; set; }
        public IEnumerable<string> AdditionalManagerEmails { get; set; }
        public DateTime? ArchivedDate { get; set; }
        public string AreaManagerEmail { get; set; }
        public string AreaManagerFullName { get; set; }
        public int? AuditInstanceId { get; set; }
        public string CategoryDesc { get; set; }
        public int? CategoryFk { get; set; }
        public string CategoryIconPath { get; set; }
        public string CategoryShort { get; set; }
        /// <summary>
        /// Stored exactly as assigned, with no clamping or rounding.
        /// </summary>
        public double CompletitionPercentage { get; set; }
        public ICollection<AuditActionOverviewDto> ConnectedPrompts { get; set; }

        /// <summary>
        /// CreatedText/CreatedColour and RequiredText/RequiredColour are display string pairs;
        /// neither colour is computed from its text or from IsRequired.
        /// </summary>
        public string CreatedColour { get; set; }

        public int? CreatedByFk { get; set; }
        public string CreatedByFullName { get; set; }

        public string CreatedText { get; set; }

        public DateTime? DateDue { get; set; }

        public int? EmployeeFk { get; set; }
        public DateTime? EndDate { get; set; }
        public ExternalReportDto ExternalReport { get; set; }
        public int? ExternalReportId { get; set; }
        public DateTime? FirstUpdateRequest { get; set; }
        public DateTime? FlagClearedDate { get; set; }
        /// <summary>
        /// Null, false and true are distinct states, and setting the flag does not update
        /// FlagSetDate or FlagClearedDate.
        /// </summary>
        public bool? Flagged { get; set; }
        public DateTime? FlagSetDate { get; set; }
        public int? HomeId { get; set; }
        public string HomeManagerEmail { get; set; }
        public string HomeName { get; set; }

        public string Id { get; set; }

        public string ImageSource { get; set; }

        /// <summary>
        /// IsArchived and ArchivedDate are set independently.
        /// </summary>
        public bool IsArchived { get; set; }

        public bool IsRequired { get; set; }
        /// <summary>
        /// Selection is a plain auto-property that raises no notification when changed.
        /// </summary>
        public bool IsSelecetd { get; set; }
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
        /// <summary>
        /// PriorityFK is nullable, and unlike ActionOverviewModel there is no priority visibility
        /// derived from it here.
        /// </summary>
        public int? PriorityFK { get; set; }
        public string PriorityShort { get; set; }
        public int? QuestionInstanceId { get; set; }
        public string RegionName { get; set; }
        public string RelatedKloes { get; set; }

        public string RequiredColour { get; set; }

        public string RequiredText { get; set; }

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
        public int? TipAddedByEmployeeId { get; set; }
        public string TipAddedByEmployeeName { get; set; }
        public DateTime? TipAddedDate { get; set; }

        /// <summary>
        /// These visibility flags are set by whoever builds the model; nothing here derives them
        /// from ids or state.
        /// </summary>
        public bool CreateActionVisibility { get; set; }
        public bool DeleteActionVisibility { get; set; }
        public bool ViewActionVisibility { get; set; }
        #endregion
    }
}
