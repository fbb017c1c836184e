/*
 * Holds the bindable state of an audit question screen with sections, and the routine that fills
 * its pickers when the screen loads. Most properties store a value in a field kept elsewhere in
 * the class and announce the change. A few setters also drive the screen: ImpactsearchText and
 * SearchText start their searches, IsEditEnable re-checks reopen visibility,
 * SelectedAuditSectionFolder loads folder details, and the resident and employee selections swap
 * between picking an entry and entering a new one. InitializeData first loads the soft labels,
 * then builds the employee and auditor names, then the outcomes, then resident names and
 * questions, and finally enables the tab buttons and clears the busy state. That order matters,
 * because the "Add new" employee entry embeds a label read in the first step.
 */
using Evsavik.Controls;
using Evsavik.Dal.Entities;
using Evsavik.Dal.Entities.Audits;
using Evsavik.Dal.Entities.HomeVisit;
using Evsavik.Dtos.Audits;
using Evsavik.Helpers;
using Evsavik.Models;
using Evsavik.Models.Audit;
using Evsavik.Services;
using Evsavik.Services.Local.AuditLocalServices;
using Evsavik.ViewModel.Base;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;


namespace Evsavik.ViewModel.Audit
{
    public partial class QuestionDetailWithSectionsViewModel : ViewModelBase
    {
        #region Properties

        /// <summary>
        /// Every setter in this region stores the value and raises PropertyChanged without
        /// comparing it to the old value, so assigning an equal value still refreshes bindings.
        /// Setters with side effects run them after the notification, so the handlers read the new
        /// value.
        /// </summary>
        public string Likelihood
        {
            get
            {
                return _likelihood;
            }
            set
            {
                _likelihood = value;
                OnPropertyChanged(nameof(Likelihood));
            }
        }
        /// <summary>
        /// Typed string, unlike AuditStatusColor, YesBtnColor and the other Color-typed properties,
        /// so its bindings receive text rather than a Color value.
        /// </summary>
        public string AnswerOneColor
        {
            get
            {
                return _answerOneColor;
            }
            set
            {
                _answerOneColor = value;
                OnPropertyChanged(nameof(AnswerOneColor));
            }
        }
        /// <summary>
        /// Separate from SearchText, which feeds SearchHandler. Each search box has its own
        /// property and its own handler, and setting one never runs the other's search.
        /// </summary>
        public string ImpactsearchText
        {
            get
            {
                return _impactsearchText;
            }
            set
            {
                _impactsearchText = value;
                OnPropertyChanged(nameof(ImpactsearchText));
                // Runs on every assignment, including null or empty text and each change pushed
                // from a bound entry.
                SearchImpacts();
            }
        }
        /// <summary>
        /// Stored apart from AuditComment, RiskComment, RiskComments and OverallComments. No setter
        /// here copies one comment into another, so each must be read from its own property.
        /// </summary>
        public string QuestionComment
        {
            get
            {
                return _questionComment;
            }
            set
            {
                _questionComment = value;
                OnPropertyChanged(nameof(QuestionComment));
            }
        }
        /// <summary>
        /// Example: with ResidentLabelString "Resident", only the value "Add new Resident" matches.
        /// "Add new resident" does not, because == on strings is case-sensitive and ordinal, so it
        /// would leave the picker shown.
        /// </summary>
        public string SelectedResident
        {
            get
            {
                return _selectedResident;
            }
            set
            {
                _selectedResident = value;
                OnPropertyChanged(nameof(SelectedResident));

                // Choosing the "Add new" entry hides and disables the resident picker and shows
                // the new-resident fields. Any other value, including null, restores the picker.
                // The comparison uses ResidentLabelString as it is at the moment of selection.
                if (SelectedResident == "Add new " + ResidentLabelString)
                {
                    // Each of these three assignments raises its own PropertyChanged, in this
                    // order. The picker is hidden and disabled before the new-resident fields are
                    // made visible.
                    IsSelectResidentVisibility = false;
                    IsResidentSelectionEnabled = false;
                    NewResidentVisibility = true;
                }
                else
                {
                    // Runs on every non-matching assignment, including reselecting the same
                    // resident or setting null, so the picker is re-enabled even if other code had
                    // disabled it through IsResidentSelectionEnabled.
                    IsSelectResidentVisibility = true;
                    IsResidentSelectionEnabled = true;
                    NewResidentVisibility = false;
                }
            }
        }

        /// <summary>
        /// Kept as a string rather than a DateTime, so whoever assigns it decides the format. No
        /// parsing or validation happens here, unlike the DateTime-typed DateOfBirth.
        /// </summary>
        public string CreatedDate
        {
            get
            {
                return _createdDate;
            }
            set
            {
                _createdDate = value;
                OnPropertyChanged(nameof(CreatedDate));
            }
        }
        /// <summary>
        /// Color-typed, while the neighbouring RiskLevelStatusColor is a string. The two are
        /// assigned independently and neither is derived from CurrentAuditStaus here.
        /// </summary>
        public Color AuditStatusColor
        {
            get
            {
                return _auditStatusColor;
            }
            set
            {
                _auditStatusColor = value;
                OnPropertyChanged(nameof(AuditStatusColor));
            }
        }
        /// <summary>
        /// A string rather than a Color. Nothing in this setter derives it from RiskLevelStatus, so
        /// the two must be kept in step by whoever assigns them.
        /// </summary>
        public string RiskLevelStatusColor
        {
            get
            {
                return _riskLevelStatusColor;
            }
            set
            {
                _riskLevelStatusColor = value;
                OnPropertyChanged(nameof(RiskLevelStatusColor));
            }
        }
        /// <summary>
        /// The property is spelled CurrentAuditStaus and is backed by _auditStatus. Bindings use
        /// this exact spelling, so a rename must be carried over to them.
        /// </summary>
        public string CurrentAuditStaus
        {
            get
            {
                return _auditStatus;
            }
            set
            {
                _auditStatus = value;
                OnPropertyChanged(nameof(CurrentAuditStaus));
            }
        }
        /// <summary>
        /// Backed by _currentAuditRating, a different field from the _auditRating behind
        /// AuditRating.
        /// </summary>
        public string CurrentAuditRiskStatus
        {
            get
            {
                return _currentAuditRating;
            }
            set
            {
                _currentAuditRating = value;
                OnPropertyChanged(nameof(CurrentAuditRiskStatus));
            }
        }
        /// <summary>
        /// One of the Previous* properties, each with its own field. Assigning a current value such
        /// as RiskLevelStatus never copies into its Previous counterpart here, so the
        /// previous-audit panel changes only when these are set directly.
        /// </summary>
        public string PreviousRiskLevelStatus
        {
            get
            {
                return _previousRiskLevelStatus;
            }
            set
            {
                _previousRiskLevelStatus = value;
                OnPropertyChanged(nameof(PreviousRiskLevelStatus));
            }
        }
        /// <summary>
        /// Stored separately from CurrentAuditRiskStatus. Setting one does not change the other.
        /// </summary>
        public string AuditRating
        {
            get
            {
                return _auditRating;
            }
            set
            {
                _auditRating = value;
                OnPropertyChanged(nameof(AuditRating));
            }
        }
        public string AuditComment
        {
            get
            {
                return _auditComment;
            }
            set
            {
                _auditComment = value;
                OnPropertyChanged(nameof(AuditComment));
            }
        }
        /// <summary>
        /// Backed by _riskLevel. Setting it does not update RiskLevelStatusColor, so a new level
        /// can be shown with the old color until that property is assigned too.
        /// </summary>
        public string RiskLevelStatus
        {
            get
            {
                return _riskLevel;
            }
            set
            {
                _riskLevel = value;
                OnPropertyChanged(nameof(RiskLevelStatus));
            }
        }
        /// <summary>
        /// Plain text with no parsing or range check in the setter, like Severity and Likelihood.
        /// Non-numeric or empty values are stored and shown as given.
        /// </summary>
        public string Factor
        {
            get
            {
                return _factor;
            }
            set
            {
                _factor = value;
                OnPropertyChanged(nameof(Factor));
            }
        }
        public string Severity
        {
            get
            {
                return _severity;
            }
            set
            {
                _severity = value;
                OnPropertyChanged(nameof(Severity));
            }
        }      
        /// <summary>
        /// InitializeData uses ApplicationContext.CurrentHomeId for its API call but never assigns
        /// this property, so the shown home name comes from other code.
        /// </summary>
        public string HomeName
        {
            get
            {
                return _homeName;
            }
            set
            {
                _homeName = value;
                OnPropertyChanged(nameof(HomeName));
            }
        }
        /// <summary>
        /// Separate from ResidentName. The setter does not copy between the two, so code reading
        /// the chosen resident must use the one the view actually binds.
        /// </summary>
        public string ResidentNameText
        {
            get
            {
                return _residentNameText;
            }
            set
            {
                _residentNameText = value;
                OnPropertyChanged(nameof(ResidentNameText));
            }
        }
        public string ResidentName
        {
            get
            {
                return _residentName;
            }
            set
            {
                _residentName = value;
                OnPropertyChanged(nameof(ResidentName));
            }
        }
        /// <summary>
        /// Holds one type as text, apart from the ResidentType property and the ResidentTypes list.
        /// No setter checks that the text is one of the listed types.
        /// </summary>
        public string ResidentTypeText
        {
            get
            {
                return _residentTypeText;
            }
            set
            {
                _residentTypeText = value;
                OnPropertyChanged(nameof(ResidentTypeText));
            }
        }
        /// <summary>
        /// A text twin of the DateTime DateOfBirth. Neither setter updates the other, so they can
        /// disagree until both are assigned.
        /// </summary>
        public string DateOfBirthText
        {
            get
            {
                return _dateOfBirthText;
            }
            set
            {
                _dateOfBirthText = value;
                OnPropertyChanged(nameof(DateOfBirthText));
            }
        }
        /// <summary>
        /// A string like CreatedDate, and independent of it. Assigning a submitted date does not
        /// touch the created date or any status property.
        /// </summary>
        public string SubmittedDate
        {
            get
            {
                return _submittedDate;
            }
            set
            {
                _submittedDate = value;
                OnPropertyChanged(nameof(SubmittedDate));
            }
        }
        /// <summary>
        /// A single string, separate from the ImpactsList models, RiskImpacts and Selectedimpacts.
        /// Nothing here joins the selected impact models into this text.
        /// </summary>
        public string Impacts
        {
            get
            {
                return _impacts;
            }
            set
            {
                _impacts = value;
                OnPropertyChanged(nameof(Impacts));
            }
        }
        /// <summary>
        /// Backed by _riskCategory, the current counterpart of PreviousCategory's
        /// _previousRiskCategory.
        /// </summary>
        public string Category
        {
            get
            {
                return _riskCategory;
            }
            set
            {
                _riskCategory = value;
                OnPropertyChanged(nameof(Category));
            }
        }
        /// <summary>
        /// Color-typed for the previous audit, matching the current AuditStatusColor. It is set on
        /// its own and does not follow PreviousAuditStatus automatically.
        /// </summary>
        public Color PreviousAuditStatusColor
        {
            get
            {
                return _previousAuditStatusColor;
            }
            set
            {
                _previousAuditStatusColor = value;
                OnPropertyChanged(nameof(PreviousAuditStatusColor));
            }
        }
        public string PreviousAuditStatus
        {
            get
            {
                return _previousStatus;
            }
            set
            {
                _previousStatus = value;
                OnPropertyChanged(nameof(PreviousAuditStatus));
            }
        }
        /// <summary>
        /// Backed by _previousAuditRating, a different field from _previousratingOfAudit behind
        /// PreviousRatingOfAudit. Setting one leaves the other unchanged.
        /// </summary>
        public string PreviousAuditRating
        {
            get
            {
                return _previousAuditRating;
            }
            set
            {
                _previousAuditRating = value;
                OnPropertyChanged(nameof(PreviousAuditRating));
            }
        }
        public string PreviousRatingOfAudit
        {
            get
            {
                return _previousratingOfAudit;
            }
            set
            {
                _previousratingOfAudit = value;
                OnPropertyChanged(nameof(PreviousRatingOfAudit));
            }
        }
        /// <summary>
        /// Stored apart from PreviousFactor, so the factor value and the factor status text of the
        /// previous audit are assigned and shown independently.
        /// </summary>
        public string PreviousAuditFactorStatus
        {
            get
            {
                return _previousAuditFactorStatus;
            }
            set
            {
                _previousAuditFactorStatus = value;
                OnPropertyChanged(nameof(PreviousAuditFactorStatus));
            }
        }
        public string PreviousAuditComment
        {
            get
            {
                return _previousAuditComment;
            }
            set
            {
                _previousAuditComment = value;
                OnPropertyChanged(nameof(PreviousAuditComment));
            }
        }
        /// <summary>
        /// Color-typed, while the current RiskLevelStatusColor is a string. Copying a current color
        /// into this property therefore needs a conversion from text to Color.
        /// </summary>
        public Color PreviousRiskLevelStatusColor
        {
            get
            {
                return _previousRiskLevelStatusColor;
            }
            set
            {
                _previousRiskLevelStatusColor = value;
                OnPropertyChanged(nameof(PreviousRiskLevelStatusColor));
            }
        }
        public string PreviousFactor
        {
            get
            {
                return _previousFactor;
            }
            set
            {
                _previousFactor = value;
                OnPropertyChanged(nameof(PreviousFactor));
            }
        }
        public string PreviousSeverity
        {
            get
            {
                return _previousSeverity;
            }
            set
            {
                _previousSeverity = value;
                OnPropertyChanged(nameof(PreviousSeverity));
            }
        }
        public string PreviousLikelihood
        {
            get
            {
                return _previousLikelihood;
            }
            set
            {
                _previousLikelihood = value;
                OnPropertyChanged(nameof(PreviousLikelihood));
            }
        }
        public string PreviousImpacts
        {
            get
            {
                return _previousImpacts;
            }
            set
            {
                _previousImpacts = value;
                OnPropertyChanged(nameof(PreviousImpacts));
            }
        }
        /// <summary>
        /// Independent of IsOverAllCommentBtnenable. Clearing or filling the comment does not
        /// enable or disable the button.
        /// </summary>
        public string OverallComments
        {
            get
            {
                return _overallComments;
            }
            set
            {
                _overallComments = value;
                OnPropertyChanged(nameof(OverallComments));
            }
        }
        /// <summary>
        /// The same store-then-notify setter as the others, written on one line.
        /// </summary>
        public string PreviousCategory
        {
            get
            {
                return _previousRiskCategory;
            }
            set
            {
                _previousRiskCategory = value; OnPropertyChanged(nameof(PreviousCategory));
            }
        }        
        /// <summary>
        /// Independent of NoBtnColor. Setting one does not reset the other, so showing one choice
        /// as selected and the other as cleared takes two assignments.
        /// </summary>
        public Color YesBtnColor
        {
            get
            {
                return _yesBtnColor;
            }
            set
            {
                _yesBtnColor = value; OnPropertyChanged(nameof(YesBtnColor));
            }
        }
        public Color NoBtnColor
        {
            get
            {
                return _noBtnColor;
            }
            set
            {
                _noBtnColor = value;
                OnPropertyChanged(nameof(NoBtnColor));
            }
        }
        /// <summary>
        /// Only stored and announced. It is not computed from PreviousAuditRating or
        /// PreviousRatingOfAudit.
        /// </summary>
        public Color PreviousAuditRateBackgroundColor
        {
            get
            {
                return _previousAuditRateBackgroundColor;
            }
            set
            {
                _previousAuditRateBackgroundColor = value;

                OnPropertyChanged(nameof(PreviousAuditRateBackgroundColor));
            }
        }
        public string Title
        {
            get
            {
                return _title;
            }
            set
            {
                _title = value;
                OnPropertyChanged(nameof(Title));
            }
        }
        /// <summary>
        /// Backed by _selectedimpactsText. It is stored apart from Impacts and RiskImpacts.
        /// </summary>
        public string Selectedimpacts
        {
            get
            {
                return _selectedimpactsText;
            }
            set
            {
                _selectedimpactsText = value;
                OnPropertyChanged(nameof(Selectedimpacts));
            }
        }
        /// <summary>
        /// RiskComment and RiskComments below are two separate fields. Writing one does not change
        /// the other.
        /// </summary>
        public string RiskComment
        {
            get
            {
                return _riskComment;
            }
            set
            {
                _riskComment = value;
                OnPropertyChanged(nameof(RiskComment));
            }
        }
        public string RiskComments
        {
            get
            {
                return _riskComments;
            }
            set
            {
                _riskComments = value;
                OnPropertyChanged(nameof(RiskComments));
            }
        }
        /// <summary>
        /// Backed by _riskImpacts and separate from Impacts and Selectedimpacts, so each can hold
        /// different text at the same time.
        /// </summary>
        public string RiskImpacts
		{
            get
            {
                return _riskImpacts;
            }
            set
            {
                _riskImpacts = value;
                OnPropertyChanged(nameof(RiskImpacts));
            }
        }
        /// <summary>
        /// A single type string, separate from ResidentTypeText and the ResidentTypes list, with no
        /// check against that list.
        /// </summary>
        public string ResidentType
        {
            get
            {
                return _residentType;
            }
            set
            {
                _residentType = value;
                OnPropertyChanged(nameof(ResidentType));
            }
        }
        
        /// <summary>
        /// One of three tab colors, with QuestionsColour and IsSummaryColour. Each is set on its
        /// own, so nothing here keeps exactly one tab highlighted.
        /// </summary>
        public Color ActionsColour
        {
            get
            {
                return _isActionsColour;
            }
            set
            {
                _isActionsColour = value;
                OnPropertyChanged(nameof(ActionsColour));
            }
        }
        public string SearchText
        {
            get
            {
                return _search;
            }
            set
            {
                _search = value;
                OnPropertyChanged(nameof(SearchText));

                // SearchHandler runs on every assignment, including null or empty text, after the
                // new text is stored.
                SearchHandler();
            }
        }

        /// <summary>
        /// Changing this color does not change QuestionsVisibility or SectionsVisibility. The
        /// highlight and the panel flags are separate state.
        /// </summary>
        public Color QuestionsColour
        {
            get
            {
                return _isQuestionsColour;
            }
            set
            {
                _isQuestionsColour = value;
                OnPropertyChanged(nameof(QuestionsColour));
            }
        }
        public Color IsSummaryColour
        {
            get
            {
                return _isSummaryColour;
            }
            set
            {
                _isSummaryColour = value;
                OnPropertyChanged(nameof(IsSummaryColour));
            }
        }
        /// <summary>
        /// Free text with no check that it appears in Hazards. A value missing from that list is
        /// stored and shown as it is.
        /// </summary>
        public string LevelOfHazard
        {
            get
            {
                return _levelOfhazard;
            }
            set
            {
                _levelOfhazard = value;
                OnPropertyChanged(nameof(LevelOfHazard));
            }
        }
        /// <summary>
        /// Backed by _actionNumber. Inside this class the name Action means this property, so the
        /// delegate type has to be written System.Action.
        /// </summary>
        public string Action
        {
            get
            {
                return _actionNumber;
            }
            set
            {
                _actionNumber = value;
                OnPropertyChanged(nameof(Action));
            }
        }

        /// <summary>
        /// Only stored and announced. Changing the text does not select or clear any items.
        /// </summary>
        public string SelectAllText
        {
            get
            {
                return _selectAllText;
            }
            set
            {
                _selectAllText = value;
                OnPropertyChanged(nameof(SelectAllText));
            }
        }
        /// <summary>
        /// A plain string with no check against AuditorList. InitializeData removes the logged-in
        /// user's first entry from that list, so the user's own name may have no matching picker
        /// entry.
        /// </summary>
        public string Auditor
        {
            get
            {
                return _auditor;
            }
            set
            {
                _auditor = value;
                OnPropertyChanged(nameof(Auditor));
            }
        }
        public string SelectedEmployee
        {
            get
            {
                return _selectedEmployee;
            }
            set
            {
                _selectedEmployee = value;
                OnPropertyChanged(nameof(SelectedEmployee));

                // Same check as in SelectedResident, but no enabled flag changes here. The
                // matching entry is appended last in InitializeData.
                if (SelectedEmployee == "Add new " + EmployeesLabelString)
                {
                    // Unlike the resident case, no enabled flag changes, and
                    // IsEmployeeDetailsVisibility is left as it was. Only the select and
                    // new-employee visibility flags swap.
                    IsSelectEmployeeVisibility = false;
                    NewEmployeeVisibility = true;
                }
                else
                {
                    IsSelectEmployeeVisibility = true;
                    NewEmployeeVisibility = false;
                }
            }
        }
        /// <summary>
        /// Separate from EmployeeName. Neither setter copies into the other, so typed input and a
        /// chosen name can differ.
        /// </summary>
        public string EmployeeNameText
        {
            get
            {
                return _employeeNameText;
            }
            set
            {
                _employeeNameText = value;
                OnPropertyChanged(nameof(EmployeeNameText));
            }
        }
        public string EmployeeName
        {
            get
            {
                return _employeeName;
            }
            set
            {
                _employeeName = value;
                OnPropertyChanged(nameof(EmployeeName));
            }
        }
        /// <summary>
        /// Holds an outcome name as listed in OutcomeList. Names there are deduplicated, so one
        /// name can match more than one DTO in _outcomeListCopy, and this setter does not resolve
        /// which one is meant.
        /// </summary>
        public string OutcomeSelected
        {
            get
            {
                return _outcomeSelected;
            }
            set
            {
                _outcomeSelected = value;
                OnPropertyChanged(nameof(OutcomeSelected));
            }
        }
        /// <summary>
        /// Stored exactly as entered. The setter does no format, case or length check.
        /// </summary>
        public string NiNumber
        {
            get
            {
                return _niNumber;
            }
            set
            {
                _niNumber = value;
                OnPropertyChanged(nameof(NiNumber));
            }
        }
        /// <summary>
        /// Typed string despite its Is prefix, so bindings receive text, not a bool.
        /// </summary>
        public string IsOnlyActionsRadio
        {
            get
            {
                return _isOnlyActionsRadio;
            }
            set
            {
                _isOnlyActionsRadio = value;
                OnPropertyChanged(nameof(IsOnlyActionsRadio));
            }
        }
        /// <summary>
        /// A double with no clamp. Negative or NaN values are stored and announced as given.
        /// </summary>
        public double Height
        {
            get
            {
                return _height;
            }
            set
            {
                _height = value;
                OnPropertyChanged(nameof(Height));
            }
        }
        /// <summary>
        /// Only stored and announced. It does not read or change OverallComments.
        /// </summary>
        public bool IsOverAllCommentBtnenable
        {
            get
            {
                return _isOverAllCommentEnable;
            }
            set
            {
                _isOverAllCommentEnable = value;
                OnPropertyChanged(nameof(IsOverAllCommentBtnenable));
            }
        }
        /// <summary>
        /// Also written by the SelectedResident setter, which sets it false for the "Add new" entry
        /// and true otherwise. A value set here is overwritten by the next resident selection.
        /// </summary>
        public bool IsResidentSelectionEnabled
        {
            get
            {
                return _isResidentSelectionEnabled;
            }
            set
            {
                _isResidentSelectionEnabled = value;
                OnPropertyChanged(nameof(IsResidentSelectionEnabled));
            }
        }
        /// <summary>
        /// Overwritten by every SelectedResident assignment: false for the "Add new" entry, true
        /// for anything else.
        /// </summary>
        public bool IsSelectResidentVisibility
        {
            get
            {
                return _isSelectResidentVisibility;
            }
            set
            {
                _isSelectResidentVisibility = value;
                OnPropertyChanged(nameof(IsSelectResidentVisibility));
            }
        }
        /// <summary>
        /// Not touched by SelectedResident, which sets IsSelectResidentVisibility instead. The two
        /// flags are independent and can disagree.
        /// </summary>
        public bool IsResidentPickerVisibility
        {
            get
            {
                return _isResidentPickerVisibility;
            }
            set
            {
                _isResidentPickerVisibility = value;
                OnPropertyChanged(nameof(IsResidentPickerVisibility));
            }
        }
        public bool ManageActionsVisibility
        {
            get
            {
                return _manageActionsVisibility;
            }
            set
            {
                _manageActionsVisibility = value;
                OnPropertyChanged(nameof(ManageActionsVisibility));
            }
        }
        /// <summary>
        /// Independent of TimeLinefilterHeight. Showing the filter does not set a height, so both
        /// usually need assigning together.
        /// </summary>
        public bool TimeLineFilterVisibility
        {
            get
            {
                return _timeLineFilterVisibility;
            }
            set
            {
                _timeLineFilterVisibility = value;
                OnPropertyChanged(nameof(TimeLineFilterVisibility));
            }
        }
        /// <summary>
        /// Separate from IsSelectResidentVisibility and IsResidentPickerVisibility. None of these
        /// three setters changes the others.
        /// </summary>
        public bool ResidentSelectionVisibility
        {
            get
            {
                return _residentSelectionVisibility;
            }
            set
            {
                _residentSelectionVisibility = value;
                OnPropertyChanged(nameof(ResidentSelectionVisibility));
            }
        }
        public bool IsEditEnable
        {
            get
            {
                return _isEditEnable;
            }
            set
            {
                _isEditEnable = value;
                OnPropertyChanged(nameof(IsEditEnable));
                // Every assignment re-evaluates reopen visibility, even when the value is
                // unchanged.
                CheckForAuditreopenVisibiity();
            }
        }
        /// <summary>
        /// Only stored and announced. Unlike IsEditEnable, this setter runs no reopen check.
        /// </summary>
        public bool CanConductAudit
        {
            get
            {
                return _canConductAudit;
            }
            set
            {
                _canConductAudit = value;
                OnPropertyChanged(nameof(CanConductAudit));
            }
        }
        /// <summary>
        /// A direct assignment here does not run CheckForAuditreopenVisibiity. Only IsEditEnable's
        /// setter calls that method.
        /// </summary>
        public bool ReopenAuditVisibility
        {
            get
            {
                return _reopenAuditVisibility;
            }
            set
            {
                _reopenAuditVisibility = value;
                OnPropertyChanged(nameof(ReopenAuditVisibility));
            }
        }
        /// <summary>
        /// Not changed by the SelectedEmployee setter, which toggles only
        /// IsSelectEmployeeVisibility and NewEmployeeVisibility.
        /// </summary>
        public bool IsEmployeeDetailsVisibility
        {
            get
            {
                return _isEmployeeDetailsVisibility;
            }
            set
            {
                _isEmployeeDetailsVisibility = value;
                OnPropertyChanged(nameof(IsEmployeeDetailsVisibility));
            }
        }
        /// <summary>
        /// Overwritten by every SelectedEmployee assignment: false for the "Add new" entry, true
        /// otherwise, including null.
        /// </summary>
        public bool IsSelectEmployeeVisibility
        {
            get
            {
                return _isSelectEmployeeVisibility;
            }
            set
            {
                _isSelectEmployeeVisibility = value;
                OnPropertyChanged(nameof(IsSelectEmployeeVisibility));
            }
        }
        /// <summary>
        /// Independent of IsDiscardEnabled. Enabling submit neither enables nor disables discard.
        /// </summary>
        public bool IsSubmitEnabled
        {
            get
            {
                return _isSubmitEnabled;
            }
            set
            {
                _isSubmitEnabled = value;
                OnPropertyChanged(nameof(IsSubmitEnabled));
            }
        }
        public bool IsDiscardEnabled
        {
            get
            {
                return _isDiscardEnabled;
            }
            set
            {
                _isDiscardEnabled = value;
                OnPropertyChanged(nameof(IsDiscardEnabled));
            }
        }
        /// <summary>
        /// Set independently of IsSubmitStackVisble. Nothing here keeps the two stacks mutually
        /// exclusive, so both can be visible at once.
        /// </summary>
        public bool IsFinalizedStackVisble
        {
            get
            {
                return _isFinalizedStackVisble;
            }
            set
            {
                _isFinalizedStackVisble = value;
                OnPropertyChanged(nameof(IsFinalizedStackVisble));
            }
        }
        public bool IsSubmitStackVisble
        {
            get
            {
                return _isSubmitStackVisble;
            }
            set
            {
                _isSubmitStackVisble = value;
                OnPropertyChanged(nameof(IsSubmitStackVisble));
            }
        }
        /// <summary>
        /// Only stored and announced. It is not derived from TimrLineItemSource being empty or from
        /// the filter state.
        /// </summary>
        public bool TimeLineAlertVisibility
        {
            get
            {
                return _timelineAlertVisibility;
            }
            set
            {
                _timelineAlertVisibility = value;
                OnPropertyChanged(nameof(TimeLineAlertVisibility));
            }
        }
        /// <summary>
        /// Separate from IsResidentSelectionEnabled, which the resident setter manages. This flag
        /// changes only when assigned directly.
        /// </summary>
        public bool IsPickerEnable
        {
            get
            {
                return _isPickerEnable;
            }
            set
            {
                _isPickerEnable = value;
                OnPropertyChanged(nameof(IsPickerEnable));
            }
        }
        
        /// <summary>
        /// A DateTime cannot be null, so until assigned this holds DateTime.MinValue.
        /// </summary>
        public DateTime DateOfBirth
        {
            get
            {
                return _dateOfBirth;
            }
            set
            {
                _dateOfBirth = value;
                OnPropertyChanged(nameof(DateOfBirth));
            }
        }
        /// <summary>
        /// Like DateOfBirth, this holds DateTime.MinValue until assigned.
        /// </summary>
        public DateTime EmployeeDateOfBirth
        {
            get
            {
                return _employeeDateOfBirth;
            }
            set
            {
                _employeeDateOfBirth = value;
                OnPropertyChanged(nameof(EmployeeDateOfBirth));
            }
        }
        /// <summary>
        /// List properties notify only when the whole list is reassigned. Adding or removing items
        /// in place does not refresh the view, so build a new list and assign it, as InitializeData
        /// does.
        /// </summary>
        public List<string> RatingsList
        {
            get
            {
                return _ratingsList;
            }
            set
            {
                _ratingsList = value;
                OnPropertyChanged(nameof(RatingsList));
            }
        }
        /// <summary>
        /// InitializeData rebuilds this as the FullName of each entry in _employeeList, minus the
        /// first occurrence of the logged-in user's name. Unlike EmployeesList, it never holds an
        /// "Add new" entry.
        /// </summary>
        public List<string> AuditorList
        {
            get
            {
                return _auditorList;
            }
            set
            {
                _auditorList = value;
                OnPropertyChanged(nameof(AuditorList));
            }
        }
        /// <summary>
        /// A plain List, so items added in place do not reach the view. Assign a new list to
        /// refresh.
        /// </summary>
        public List<string> Options
        {
            get
            {
                return _options;
            }
            set
            {
                _options = value;
                OnPropertyChanged(nameof(Options));
            }
        }
        /// <summary>
        /// Like Options, a plain List whose contents refresh the view only when the whole list is
        /// reassigned.
        /// </summary>
        public List<string> MonthsList
        {
            get
            {
                return _monthsList;
            }
            set
            {
                _monthsList = value;
                OnPropertyChanged(nameof(MonthsList));
            }
        }
        /// <summary>
        /// A List that is separate from the Questions collection, CarePlanAuditQuestions and
        /// SubQuestions. These setters do not link or copy between them.
        /// </summary>
        public List<QuestionModel> QuestionsList
        {
            get
            {
                return _questionsList;
            }
            set
            {
                _questionsList = value;
                OnPropertyChanged(nameof(QuestionsList));
            }
        }
        /// <summary>
        /// Holds SectionDto items, while SectionsList holds GenericAuditSectionModel. Assigning one
        /// does not fill the other.
        /// </summary>
        public List<SectionDto> Sections
        {
            get
            {
                return _sections;
            }
            set
            {
                _sections = value;
                OnPropertyChanged(nameof(Sections));
            }

        }
        public List<GenericAuditSectionModel> SectionsList
        {
            get
            {
                return _sectionsList;
            }
            set
            {
                _sectionsList = value;
                OnPropertyChanged(nameof(SectionsList));
            }
        }

        /// <summary>
        /// InitializeData does not assign ResidentsList or ResidentsCopyList itself. It calls
        /// LoadResidentNames, and unlike EmployeesCopyList, nothing here makes the two share an
        /// instance.
        /// </summary>
        public List<string> ResidentsList
        {
            get
            {
                return _residentsList;
            }
            set
            {
                _residentsList = value;
                OnPropertyChanged(nameof(ResidentsList));
            }
        }
        /// <summary>
        /// Has its own field, so reassigning ResidentsList leaves this list as it was.
        /// </summary>
        public List<string> ResidentsCopyList
        {
            get
            {
                return _residentsCopyList;
            }
            set
            {
                _residentsCopyList = value;
                OnPropertyChanged(nameof(ResidentsCopyList));
            }
        }
        public List<string> ResidentTypes
        {
            get
            {
                return _residentTypes;
            }
            set
            {
                _residentTypes = value;
                OnPropertyChanged(nameof(ResidentTypes));
            }
        }
        /// <summary>
        /// Being an ObservableCollection, this raises collection-change events itself, so item adds
        /// and removes reach the view without reassignment.
        /// </summary>
        public ObservableCollection<QuestionModel> Questions
        {
            get
            {
                return _questions;
            }
            set
            {
                _questions = value;
                OnPropertyChanged(nameof(Questions));
            }
        }
        /// <summary>
        /// Built by InitializeData from the stored employee names in service order, followed by the
        /// "Add new" entry. Example: stored ["B", "C"] with EmployeesLabelString "Employee" gives
        /// ["B", "C", "Add new Employee"].
        /// </summary>
        public List<string> EmployeesList
        {
            get
            {
                return _employeesList;
            }
            set
            {
                _employeesList = value;
                OnPropertyChanged(nameof(EmployeesList));
            }
        }
        /// <summary>
        /// InitializeData assigns this the same instance as EmployeesList.
        /// </summary>
        public List<string> EmployeesCopyList
        {
            get
            {
                return _employeesCopyList;
            }
            set
            {
                _employeesCopyList = value;
                OnPropertyChanged(nameof(EmployeesCopyList));
            }
        }
        /// <summary>
        /// InitializeData fills this with outcome names only, deduplicated in first-seen order. The
        /// full DTOs are kept in _outcomeListCopy.
        /// </summary>
        public List<string> OutcomeList
        {
            get
            {
                return _outcomeList;
            }
            set
            {
                _outcomeList = value;
                OnPropertyChanged(nameof(OutcomeList));
            }
        }
        /// <summary>
        /// An ObservableCollection like Questions, so changes to its items show without reassigning
        /// the property.
        /// </summary>
        public ObservableCollection<ActionsEntity> Actions
        {
            get
            {
                return _actions;
            }
            set
            {
                _actions = value;
                OnPropertyChanged(nameof(Actions));
            }
        }
        /// <summary>
        /// Separate from Questions and QuestionsList. Reassigning it does not change either of
        /// them.
        /// </summary>
        public List<QuestionModel> CarePlanAuditQuestions
        {
            get
            {
                return _carePlanAuditQuestions;
            }
            set
            {
                _carePlanAuditQuestions = value;
                OnPropertyChanged(nameof(CarePlanAuditQuestions));
            }
        }
        public List<QuestionModel> SubQuestions
        {
            get
            {
                return _subQuestions;
            }
            set
            {
                _subQuestions = value;
                OnPropertyChanged(nameof(SubQuestions));
            }
        }
        /// <summary>
        /// Exposed as ImpactsList but backed by _riskImpactsModels.
        /// </summary>
        public List<RiskImpactsModel> ImpactsList
        {
            get
            {
                return _riskImpactsModels;
            }
            set
            {
                _riskImpactsModels = value;
                OnPropertyChanged(nameof(ImpactsList));
            }
        }
        /// <summary>
        /// Bindings use this spelling. Assigning it does not touch TimrLineItemSourceCopy, which
        /// has its own field.
        /// </summary>
        public List<TimeLineModel> TimrLineItemSource
        {
            get
            {
                return _timeLineList;
            }
            set
            {
                _timeLineList = value;
                OnPropertyChanged(nameof(TimrLineItemSource));
            }
        }
        /// <summary>
        /// A separate field from TimrLineItemSource, so it keeps its contents when the displayed
        /// list is reassigned.
        /// </summary>
        public List<TimeLineModel> TimrLineItemSourceCopy
        {
            get
            {
                return _timeLineListCopy;
            }
            set
            {
                _timeLineListCopy = value;
                OnPropertyChanged(nameof(TimrLineItemSourceCopy));
            }
        }
        /// <summary>
        /// Independent of TimrLineItemSource and TimrLineItemSourceCopy. Changing the filter items
        /// does not refilter either list.
        /// </summary>
        public List<TimeLineFilterModel> TimeLineFilterItems
        {
            get
            {
                return _timeLineFilterList;
            }
            set
            {
                _timeLineFilterList = value;
                OnPropertyChanged(nameof(TimeLineFilterItems));
            }
        }
        /// <summary>
        /// A plain List of grade models. No setter here derives it from the employees loaded in
        /// InitializeData.
        /// </summary>
        public List<EmployeeGradeModel> EmployeeGrades
        {
            get
            {
                return _employeeGrades;
            }
            set
            {
                _employeeGrades = value;
                OnPropertyChanged(nameof(EmployeeGrades));
            }
        }
        /// <summary>
        /// An ObservableCollection, unlike the List-based properties around it.
        /// </summary>
        public ObservableCollection<GenericQuestionModel> ActionsList
        {
            get
            {
                return _actionsList;
            }
            set
            {
                _actionsList = value;
                OnPropertyChanged(nameof(ActionsList));
            }
        }

        /// <summary>
        /// Choice list for Category, just as Hazards and Likelihoods back LevelOfHazard and
        /// Likelihood. The single-value setters never check membership in these lists.
        /// </summary>
        public List<string> Categories
        {
            get
            {
                return _categories;
            }
            set
            {
                _categories = value;
                OnPropertyChanged(nameof(Categories));
            }
        }
        public List<string> Hazards
        {
            get
            {
                return _hazards;
            }
            set
            {
                _hazards = value;
                OnPropertyChanged(nameof(Hazards));
            }
        }
        public List<string> Likelihoods
        {
            get
            {
                return _likelihoods;
            }
            set
            {
                _likelihoods = value;
                OnPropertyChanged(nameof(Likelihoods));
            }
        }
        /// <summary>
        /// One of several panel flags, with SectionsVisibility and AuditSummaryVisibility. Each is
        /// set independently, so nothing here prevents two panels from showing together.
        /// </summary>
        public bool QuestionsVisibility
        {
            get
            {
                return _questionVisibility;
            }
            set
            {
                _questionVisibility = value;
                OnPropertyChanged(nameof(QuestionsVisibility));
            }
        }
        public bool IsResidentDetailsVisibility
        {
            get
            {
                return _isResidentDetailsVisibility;
            }
            set
            {
                _isResidentDetailsVisibility = value;
                OnPropertyChanged(nameof(IsResidentDetailsVisibility));
            }
        }
        public bool NewResidentVisibility
        {
            get
            {
                return _newResidentVisibility;
            }
            set
            {
                _newResidentVisibility = value;
                OnPropertyChanged(nameof(NewResidentVisibility));
            }
        }
        /// <summary>
        /// Separate from IsSearchVisibility. Showing the search box does not hide the search image,
        /// or the reverse.
        /// </summary>
        public bool IsSearchImageVisibility
        {
            get
            {
                return _searchImageVisiblity;
            }
            set
            {
                _searchImageVisiblity = value;
                OnPropertyChanged(nameof(IsSearchImageVisibility));
            }
        }
        public bool IsSearchVisibility
        {
            get
            {
                return _searchvisibility;
            }
            set
            {
                _searchvisibility = value;
                OnPropertyChanged(nameof(IsSearchVisibility));
            }
        }
        public bool AuditSummaryVisibility
        {
            get
            {
                return _summaryVisibility;
            }
            set
            {
                _summaryVisibility = value;
                OnPropertyChanged(nameof(AuditSummaryVisibility));
            }
        }
        /// <summary>
        /// Only stored and announced. It is not tied to any question's answers here.
        /// </summary>
        public bool IsNAButtonVisibility
        {
            get
            {
                return _isNAButtonVisibility;
            }
            set
            {
                _isNAButtonVisibility = value;
                OnPropertyChanged(nameof(IsNAButtonVisibility));
            }
        }
        public bool SectionsVisibility
        {
            get
            {
                return _sectionVisiblity;
            }
            set
            {
                _sectionVisiblity = value;
                OnPropertyChanged(nameof(SectionsVisibility));
            }
        }
        /// <summary>
        /// Bindings use this spelling. It is backed by _impactsVisibility and changes nothing else.
        /// </summary>
        public bool ImapactControlVisibility
        {
            get
            {
                return _impactsVisibility;
            }
            set
            {
                _impactsVisibility = value;
                OnPropertyChanged(nameof(ImapactControlVisibility));
            }
        }
        /// <summary>
        /// A double with no lower bound. It is not set by TimeLineFilterVisibility.
        /// </summary>
        public double TimeLinefilterHeight
        {
            get
            {
                return _timelinefilterHeight;
            }
            set
            {
                _timelinefilterHeight = value;
                OnPropertyChanged(nameof(TimeLinefilterHeight));
            }
        }
        /// <summary>
        /// InitializeData sets this true right after the soft labels load, before any list is
        /// built, and nothing in this class sets it false.
        /// </summary>
        public bool ActionTimeLineListVisibility
        {
            get
            {
                return _actionTimeLineListVisibility;
            }
            set
            {
                _actionTimeLineListVisibility = value;
                OnPropertyChanged(nameof(ActionTimeLineListVisibility));
            }
        }
        /// <summary>
        /// Replacing this list does not clear SelectedAuditSectionFolder, so the current selection
        /// can refer to a folder that is no longer listed.
        /// </summary>
        public List<AuditSectionFolderDto> AuditSectionFolders
        {
            get
            {
                return _auditSectionFolders;
            }
            set
            {
                _auditSectionFolders = value;
                OnPropertyChanged(nameof(AuditSectionFolders));
            }
        }
        /// <summary>
        /// Any folder object is accepted. Nothing here checks that the value is one of
        /// AuditSectionFolders.
        /// </summary>
        public AuditSectionFolderDto SelectedAuditSectionFolder
        {
            get
            {
                return _selectedAuditSectionFolder;
            }
            set
            {
                _selectedAuditSectionFolder = value;
                OnPropertyChanged(nameof(SelectedAuditSectionFolder));

                // Setting null clears the selection without loading anything. A non-null value
                // loads the folder details every time, even if the same folder is assigned again.
                if (SelectedAuditSectionFolder != null)
                {
                    LoadSelectedFolderDetailsToUI();
                }
            }
        }
        #endregion

        #region Init Data
        /// <summary>
        /// The steps run strictly in sequence: soft labels, employees, outcomes, resident names,
        /// then questions. Each awaits the one before, so a slow store or network call delays every
        /// later list and the enabling of the buttons.
        /// </summary>
        public override async Task InitializeData()
        {
            try
            {
                LoggingManager.Enter(nameof(InitializeData), _currentPage);
                // Set before the first await, so the busy state covers every load that follows.
                BusyCounter = 1;
                // Runs before any list is built, because the "Add new" entry below embeds
                // EmployeesLabelString as it stands at that moment.
                await LoadConfiguredSoftLabels();
                ActionTimeLineListVisibility = true;
                // The empty list created here is replaced at once by the stored result, which may
                // be null. The null case is handled after the network branch.
                List<EmployeeDto> localEmployeesList = new List<EmployeeDto>();
                localEmployeesList = await GenericAuditLocalServices.Instance.GetEmployeesListBasedOnHomeId();

                // The API is asked only when the device is online and nothing is stored locally.
                // Stored employees are never refreshed here, even when online, and offline the
                // stored result is used as it is.
                if (NetworkConnectionIdentifier.NetworkConnectionStatus())
                {
                    // Example: online with 12 stored employees skips the API. Online with none
                    // stored fetches from the API, stores the result and reads it back. Offline
                    // with none stored leaves the list empty, so EmployeesList ends up holding
                    // only the "Add new" entry.
                    if (localEmployeesList == null || localEmployeesList.Count == 0)
                    {
                        List<EmployeeDto> employeesInAPI = await GenericAuditService.Instance.GetEmployeeList(ApplicationContext.CurrentHomeId);
                        if (employeesInAPI != null && employeesInAPI.Count > 0)
                        {
                            // A null or empty API result writes nothing, so the re-read below
                            // gains nothing from this call. The employee list then holds only the
                            // "Add new" entry.
                            await GenericAuditLocalServices.Instance.LoadEmployeesToLocalForHome(employeesInAPI, null);
                        }
                        // The lists are always built from the stored copy, never straight from the
                        // API response, so both paths produce the same data.
                        localEmployeesList = await GenericAuditLocalServices.Instance.GetEmployeesListBasedOnHomeId();
                    }
                }
                // Distinct relies on EmployeeDto's own equality. Names are not deduplicated, so
                // two employees with the same FullName both appear in the pickers.
                localEmployeesList = localEmployeesList != null ? localEmployeesList.Distinct().ToList() : new List<EmployeeDto>();
                // Only Id and FullName are set. Every other field keeps its default.
                var employeeDto = new EmployeeDto()
                {
                    Id = ApplicationContext.CurrentLoggedInUsedId,
                    FullName = ApplicationContext.CurrentLoggedUserName
                };
                // The logged-in user goes first so that the Remove below strips exactly this
                // entry. _employeeList keeps the user, while AuditorList lists only the others.
                _employeeList = new List<EmployeeDto> { employeeDto };
                // Both lists are first reset to empty new instances, each raising a notification.
                // The filled lists are assigned only at the end of this step.
                AuditorList = new List<string>();
                List<string> tempAuditorList = new List<string>();
                EmployeesList = new List<string>();
                List<string> tempEmployeeList = new List<string>();

                // _employeeList is rebuilt from scratch on each call, with the logged-in user
                // first, so calling InitializeData again does not accumulate entries.
                foreach (var emp in localEmployeesList)
                {
                    _employeeList.Add(emp);
                }

                // At this point tempAuditorList mirrors _employeeList one for one, so index 0
                // holds the user's name. If CurrentLoggedUserName is null, that entry is null, and
                // the Remove below still drops it, because it is the first null in the list.
                foreach (var employee in _employeeList)
                {
                    tempAuditorList.Add(employee.FullName);
                }

                // EmployeesList holds stored employees only, never the added logged-in user, in
                // the order the local service returned them.
                foreach (var employee in localEmployeesList)
                {
                    tempEmployeeList.Add(employee.FullName);
                }

                // This entry goes last and must equal the text the SelectedEmployee setter
                // compares against. That setter rebuilds the string from EmployeesLabelString each
                // time, so if the label changes after this list is built, picking the entry no
                // longer switches to new-employee input.
                tempEmployeeList.Add("Add new " + EmployeesLabelString);

                // Remove drops only the first matching name, which is the logged-in user added at
                // index 0. Example: user "A" and stored employees ["B", "A"] give ["A", "B", "A"],
                // and after removal ["B", "A"]. So a stored employee who shares the user's name
                // still appears once.
                tempAuditorList.Remove(employeeDto.FullName);
                // The temporary lists are assigned only once they are complete, so each binding is
                // notified once with the final contents rather than once per item.
                AuditorList = tempAuditorList;
                EmployeesList = tempEmployeeList;
                // Both properties now point to the same List instance. Adding or removing items
                // through one changes what the other holds.
                EmployeesCopyList = EmployeesList;

                // As with employees, the empty list is replaced at once by the stored result,
                // which may be null.
                List<AuditOutcomesDto> localOutcomesList = new List<AuditOutcomesDto>();
                localOutcomesList = await GenericAuditLocalServices.Instance.ConvertOutcomesEntityEntityToModel();

                // Unlike the employee step, the store is checked first and the network only when
                // the store is empty. An empty API result again writes nothing.
                if (localOutcomesList == null || localOutcomesList.Count == 0)
                {
                    // Example: with the store empty and the device offline, no request is made and
                    // the list stays as read, which may be empty or null. With 3 outcomes stored,
                    // the API is never called, whatever the connection state.
                    if (NetworkConnectionIdentifier.NetworkConnectionStatus())
                    {
                        List<AuditOutcomesDto> outcomesList = await GenericAuditService.Instance.GetOutcomeList();
                        if (outcomesList != null && outcomesList.Count > 0)
                        {
                            await GenericAuditLocalServices.Instance.LoadOutcomesToLocal(outcomesList);
                        }
                        localOutcomesList = await GenericAuditLocalServices.Instance.ConvertOutcomesEntityEntityToModel();
                    }
                }
                // When nothing was found, OutcomeList and _outcomeListCopy keep whatever they held
                // before this call.
                if (localOutcomesList != null)
                {
                    // Distinct here uses AuditOutcomesDto's own equality, so two DTOs that share a
                    // Name both stay in _outcomeListCopy and are merged only in the name list
                    // below.
                    localOutcomesList = localOutcomesList.Distinct().ToList();
                    // OutcomeList keeps only names, so the full DTOs stay here for anything that
                    // needs more than the name.
                    _outcomeListCopy = localOutcomesList;
                    // The empty OutcomeList raises a notification before the filled list replaces
                    // it below.
                    OutcomeList = new List<string>();
                    List<string> tempOutcomeList = new List<string>();
                    // A null Name is added as null and survives Distinct as a single null entry in
                    // OutcomeList.
                    foreach (var x in localOutcomesList)
                    {
                        tempOutcomeList.Add(x.Name);
                    }
                    // Names are deduplicated with case-sensitive ordinal equality, and the
                    // first-occurrence order is kept. Example: ["Met", "Not met", "Met"] becomes
                    // ["Met", "Not met"]. Two outcomes that share a Name show as one entry.
                    OutcomeList = tempOutcomeList.Distinct().ToList();
                }

                // Runs after employees and outcomes are assigned, so if it throws, those two lists
                // stay filled while the questions step is skipped.
                await LoadResidentNames(); 

                // Awaited before the buttons are enabled, so on the normal path the Actions,
                // Summary and Report buttons are not enabled until questions have loaded.
                await GetInstanceAuditRelatedQuestions();
                // These buttons are enabled once every load step above has finished, or by the
                // catch below when a step throws.
                IsActionsButtonEnabled = true;
                IsSummaryButtonEnabled = true;
                IsReportButtonEnabled = true;
                // Set to 0 rather than decremented, so any other busy count raised while this ran
                // is cleared as well.
                BusyCounter = 0;
                // Only the normal path clears the message. The catch leaves BusyIndicatorMessage
                // as it was.
                BusyIndicatorMessage = string.Empty;
                LoggingManager.Exit(nameof(InitializeData), _currentPage);
            }
            catch (Exception ex)
            {
                // The exception is logged and not rethrown, so an awaiting caller sees normal
                // completion. Every step after the failing one is skipped, including the Exit log,
                // but the busy indicator is cleared and the tabs are enabled again.
                BusyCounter = 0;
                // The same three flags as on the normal path, so a failed load still leaves every
                // tab usable, with whatever partial data was assigned before the failure.
                IsActionsButtonEnabled = true;
                IsSummaryButtonEnabled = true;
                IsReportButtonEnabled = true;
                // Logged after the busy state and the flags are reset, so the screen is already
                // released when the error is recorded.
                LoggingManager.Error(ex);
            }
        }

      
        #endregion
    }
}
