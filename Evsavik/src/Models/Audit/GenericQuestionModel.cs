/*
 * Bound model for one generic audit question. It holds the question and its answers, then a large
 * block of action details that the same row shows when an action exists or is suggested, then a
 * few fields for question listing. Only CreateActionButtonEnable and CanConductAudit raise change
 * notifications; ActionBGColour is computed from two flags on every read and raises none.
 */
using Evsavik.Dtos;
using Evsavik.Dtos.Audits;
using Evsavik.ViewModel.Base;
using System;
using System.Collections.Generic;
using Xamarin.Forms;

namespace Evsavik.Models.Audit
{
    /// <summary>
    /// Data is pushed in by setting properties; the model does no loading or checking of its own.
    /// </summary>
    public class GenericQuestionModel : ViewModelBase
    {
        #region Question Model

        public int Id { get; set; }
        public string QuestionInstanceCustomId { get; set; }
        public string QuestionInstanceCustomIdString { get; set; }
        public string AnswerTypeDescription { get; set; }
        public string AnswerType { get; set; }
        public int AuditInstanceId { get; set; }
        public int QuestionTypeId { get; set; }
        public string QuestionHeading { get; set; }
        public string Question { get; set; }
        public bool IsAnswerRequired { get; set; }
        public int QuestionInstanceStatusId { get; set; }
        public string QuestionInstanceStatusDescription { get; set; }
        public int? ParentId { get; set; }        
        public bool HasComment { get; set; }
        public string QuestionComment { get; set; }
        public int? InfectionControlQuestionTypeId { get; set; }
        public bool? RequiresDateAudited { get; set; }
        public DateTime? AuditedDate { get; set; }
        public string DefinitionOrTerms { get; set; }
        public int? SelectedMattressTypeId { get; set; }
        /// <summary>
        /// Answers, SubQuestions and SelectedAnswers are not created here and stay null until
        /// assigned, so code that enumerates them must check first.
        /// </summary>
        public IEnumerable<AnswerDto> Answers { get; set; }
        public IEnumerable<GenericQuestionDto> SubQuestions { get; set; }
        public IEnumerable<AnswerDto> SelectedAnswers { get; set; }
        public string MattressTypeName { get; set; }
        public bool ActionOptionsVisibility { get; set; }
        public bool EditDeleteVisibility { get; set; }
        private bool _createActionButtomEnability;
        /// <summary>
        /// The backing field is _createActionButtomEnability; each set notifies the view, even with
        /// an unchanged value.
        /// </summary>
        public bool CreateActionButtonEnable
        {
            get => _createActionButtomEnability;
            set
            {
                _createActionButtomEnability = value;
                OnPropertyChanged(nameof(CreateActionButtonEnable));
            }
        }
        private bool _canConductAudit;
        /// <summary>
        /// Each set notifies the view, so the bound controls can follow whether the audit may be
        /// conducted.
        /// </summary>
        public bool CanConductAudit
        {
            get => _canConductAudit;
            set
            {
                _canConductAudit = value;
                OnPropertyChanged(nameof(CanConductAudit));
            }
        }
        public bool IsEditActionEnable { get; set; }
        public bool ActionAnswersStackVisibility { get; set; }
        public bool ActionRequiredDetailsVisibility { get; set; }
        public bool ActionNotRequiredDetailsVisibility { get; set; }
        public bool EditActionBtnVisibility { get; set; }
        public bool ArchieveVisibility { get; set; }
        /// <summary>
        /// IsFlagged and the nullable Flagged further down are separate fields; setting one does
        /// not change the other.
        /// </summary>
        public bool IsFlagged { get; set; }
        /// <summary>
        /// Red when ActionOptionsVisibility or IsActionSuggested is true, otherwise Transparent.
        /// Example: ActionOptionsVisibility false and IsActionSuggested true give Red. Neither flag
        /// raises a notification when set, so the view only shows a new colour when it reads the
        /// property again.
        /// </summary>
        public Color ActionBGColour { get { return ActionOptionsVisibility || IsActionSuggested ? Color.Red : Color.Transparent; } }

        private bool _actionBGColour;
       
        public string DateSelected { get; set; }
        public string Comment { get; set; }

        public string ActionDescription { get; set; }
        /// <summary>
        /// Non-nullable, so a question with no action reads 0 here.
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
        public string CategoryDesc { get; set; }
        public int? CategoryFk { get; set; }
        public string CategoryIconPath { get; set; }
        public string CategoryShort { get; set; }
        /// <summary>
        /// Plain double; nothing here limits its range.
        /// </summary>
        public double CompletitionPercentage { get; set; }
        public ICollection<AuditActionOverviewDto> ConnectedPrompts { get; set; }
        public int? CreatedByFk { get; set; }
        public string CreatedByFullName { get; set; }
        public DateTime? DateDue { get; set; }
        public int? EmployeeFk { get; set; }
        public DateTime? EndDate { get; set; }
        public ExternalReportDto ExternalReport { get; set; }
        public int? ExternalReportId { get; set; }
        public DateTime? FirstUpdateRequest { get; set; }
        public DateTime? FlagClearedDate { get; set; }
        public bool? Flagged { get; set; }
        public DateTime? FlagSetDate { get; set; }
        public int? HomeId { get; set; }
        public string HomeManagerEmail { get; set; }
        public string HomeName { get; set; }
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
        public int? TipAddedByEmployeeId { get; set; }
        public string TipAddedByEmployeeName { get; set; }
        public DateTime? TipAddedDate { get; set; }

        public string QuestionInstanceGuid { get; set; }
        /// <summary>
        /// A separate field from AuditInstanceGuid in the listing region; nothing copies one into
        /// the other.
        /// </summary>
        public string AuditInstanceGild { get; set; }

        public bool IsActionRecommended { get; set; }
        /// <summary>
        /// Also read by ActionBGColour, so setting it true turns the background red on the next
        /// read.
        /// </summary>
        public bool IsActionSuggested { get; set; }
        public string SuggestedActionTitle { get; set; }
        public string SuggestedActoionDescription { get; set; }
        /// <summary>
        /// These two visibility flags are set apart from the suggested title and description;
        /// nothing here ties them to whether text is present.
        /// </summary>
        public bool SuggestedActionTitleVisibility { get; set; }
        public bool SuggestedActionDescriptionVisibility { get; set; }

        #endregion

        #region QuestionListing Model

        /// <summary>
        /// Fields used when the question is shown in a list of questions within a section.
        /// </summary>
        public int SectionId { get; set; }
        public string AuditInstanceGuid { get; set; }

        public bool ShowKloes { get; set; }

        public int? LevelId { get; set; }
        #endregion
    }

}
