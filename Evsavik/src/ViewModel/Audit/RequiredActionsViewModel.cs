/*
 * Backs a form that creates an action, either attached to the audit question or section passed in,
 * or standing alone when isNonAuditAction is set. The constructor wires the commands and starts
 * InitializeData, which loads action levels plus statuses, categories, priorities, employees, KLOE
 * sections and mandatory-field rules; all but the levels come from the server when online, with
 * results cached locally, and from the local store otherwise. Input setters recolour their labels
 * and rerun IsRequiredValuesEntered, which decides IsInsertButtonEnabled. The KLOE picker handlers
 * share RelatedKloeToList, its copy and SelectedKloes. InsertActionCommandHandler maps the chosen
 * descriptions back to ids, saves remotely and locally, patches the cached audit JSON and closes
 * the page.
 */
using Evsavik.Controls;
using Evsavik.Dal;
using Evsavik.Dal.Entities;
using Evsavik.Dal.Entities.Audits;
using Evsavik.Dtos;
using Evsavik.Dtos.Audits;
using Evsavik.Dtos.Audits.RiskDtos;
using Evsavik.Dtos.HomeVisit;
using Evsavik.Helpers;
using Evsavik.Models.Audit;
using Evsavik.Models.HomeVisit;
using Evsavik.Services;
using Evsavik.Services.GenericAudit;
using Evsavik.Services.Local;
using Evsavik.Services.Local.AuditLocalServices;
using Evsavik.ViewModel.Base;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace Evsavik.ViewModel.Audit
{
    /// <summary>
    /// InitializeData and InsertActionCommandHandler raise BusyCounter on entry and lower it on
    /// every exit, including the early permission returns and the catch blocks; any new exit path
    /// added to either must also decrement it, or the busy state stays raised.
    /// </summary>
    public class RequiredActionsViewModel : ViewModelBase
    {
        /// <summary>
        /// Holds the lookup lists loaded by InitializeData and stays null until that load finishes.
        /// The SelectedActionLevel setter and InsertActionCommandHandler read it without waiting
        /// for the load, so both assume it has already been assigned.
        /// </summary>
        public ActionPlanViewFiltersDto _actionPlanViewFiltersDto;
        private ReportInfoModel _reportInfoModel;
        private string _actionTitle;
        private string _kloeSearchText;
        private string _responsibleNameEntered;
        private string _ownerNameEntered;
        private string _ownerName;
        private string _responsibleName;
        private string _selectedKloesText;
        private string _actionStatus;
        private string _shortDescription;
        private string _priority;
        private string _category;
        private string _relatedKloes;
        private string _saveAction;
        /// <summary>
        /// Page name passed to every LoggingManager Enter and Exit call in this class.
        /// </summary>
        readonly string _currentPage = "RequiredActionsViewModel";
        private string _employeePickerTitle;
        private string _selectedActionLevel;
        private string _valvodexTipDescription;
        private string _totalCharactersText;
        private string _lessonsLearnt;
        private string _validatedComment;
        private string _validatedOutcomes;
        private Color _insertButtonColour;
        private Color _manadatoryFieldTextColour;
        private Color _levelFieldTextColour;
        private Color _actionTitleFieldTextColour;
        private Color _shortDescriptionFieldTextColour;
        private Color _priorityeFieldTextColour;
        private Color _deadlineFieldTextColour;
        private Color _categoryFieldtextColour;
        private Color _responsiblEmpFieldTextColour;
        private Color _ownerFieldTextColour;
        private Color _actionStatusFieldTextColour;        
        /// <summary>
        /// Count recorded by DoneCommandHandler and used only to build SelectedKloeText.
        /// </summary>
        private int _selectedKleoCount;
        private double _riskMatrixListHeight;
        private bool _isOwnerEntryVisible;
        private bool _isResponsibleEntryVisble;
        private bool _kloeVisibility;
        private bool _isInsertButtonEnabled;
        private bool _titleExceededVisibility;
        private bool _isNonAuditAction;
        private bool _isEmployeePickerEnable;
        private bool _isActionLevelsVisible;
        private bool _isResponsiblePersonMadatory;
        private bool _isOwnerMandatory;
        private bool _ownerNameMandatoryVisibility;
        private bool _responsibleMandatoryVisibility;
        private bool _isFromValvodexInsedentForm;
        private bool _isTipRequired;
        private bool _isUseExistingAction;
        private bool _isFromIncidentFrom;
        private bool _kloesVisibility;
        private bool _isOwnerNameVisible;
        private bool _isResponsibleEmployeeVisible;
        private bool _isCqcBreachEnabled;
        private bool _isPermittedForCQCBreach;
        private bool _isUseSuggestedActionAndCategoryAvailable;
        private bool _isPriorityVisible;
        private bool _isValidated;
        private bool _isRiskMatrixVisible;
        private DateTime? _dueDate;
        private List<string> _priorities;
        private List<string> _categories;
        private List<string> _ownerNames;
        private List<string> _responsibleNames;
        private List<string> _actionStatuses;
        private List<string> _actionLevels;
        /// <summary>
        /// Starts as an empty list so the count check in InitializeData has something to test; it
        /// is replaced by the server or local mandatory-field configuration during the load.
        /// </summary>
        private List<MandatoryFieldsConfigDto> _mandataryFieldsDetails = new List<MandatoryFieldsConfigDto>();
        /// <summary>
        /// Awaited after an audit-linked action is saved and before the confirmation message and
        /// navigation, so the caller's lists already hold the new action when this page closes.
        /// </summary>
        private readonly Func<Task> _refreshLists;
        private List<SectionKloesModel> _relatedKloeList;
        /// <summary>
        /// RelatedKloeToList is what the picker shows and may be a search-filtered subset; this
        /// copy is rebuilt from Kloes by search, cancel and close, and it is what select-all and
        /// the "x of y" total count from.
        /// </summary>
        private List<SectionKloesModel> _relatedKloeListCopy;
        private List<AuditKLOE> _selectedKloes;
        /// <summary>
        /// Last committed selection; DoneCommandHandler sets it to the same list instance as
        /// SelectedKloes.
        /// </summary>
        private List<AuditKLOE> _selectedKloesCopy;
        private List<RiskLevelDescriptorGroup> _riskLevelDescriptors;
        private List<RiskLevelImpact> _riskLevelImpacts;
        private List<RiskLevelLikelihood> _riskLevelLikelihoods;
        /// <summary>
        /// Public field with no change notification; the SelectedLikelyhood setter and the
        /// non-audit save read it, so it has to be set before a likelihood is picked for its cell
        /// to be recoloured.
        /// </summary>
        public RiskLevelImpactDescription SelectedriskDescription;
        private RiskLevelLikelihood _selectedLikelyhood;
        private readonly GenericQuestionModel _selectedAudit;
        private readonly INavigation _navigation;
        private readonly SuggestedActionRequiredModel _suggestedActionRequiredModel;
        /// <summary>
        /// Requests started early in InitializeData and awaited further down so they run alongside
        /// the filters request; each stays null when its start condition was not met.
        /// </summary>
        private Task<List<ActionLevelEntity>> _actionLevelsListResponse;
        private Task<List<SectionKloesDto>> _sectionKloeTask;
        private Task<List<MandatoryFieldsConfigDto>> _mandatoryFieldsConfigTask;
        /// <summary>
        /// Only stores the arguments, sets defaults and creates the commands synchronously; all
        /// loading runs in InitializeData on a thread-pool task, so the bound lists are empty when
        /// the page first appears. An exception here is logged and swallowed, leaving a partly
        /// built view model.
        /// </summary>
        public RequiredActionsViewModel(GenericQuestionModel selectedAudit, INavigation navigation, Func<Task> refreshLists, bool isNonAuditAction, bool isFromValvodexInsidentForm = false, SuggestedActionRequiredModel suggestedActionRequiredModel = null)
        {
            try
            {
                LoggingManager.Enter("RequiredActionsViewModel", _currentPage);
                // Registers this instance globally so other code can reach it through
                // ApplicationContext; each new instance replaces the previous one.
                ApplicationContext.RequiredActionsViewModel = this;
                // Starts with every required label red; the input setters turn each one back to
                // the normal colour as values arrive.
                HighlightMandatoryFields(islevelFilled: false, isTitleGiven: false, isDescriptionFilled: false, isPriorityFilled: false, isDeadlineFilled: false, isownerFilled: false, isResponsibleFilled: false, isActionStatusFilled: false);
                _refreshLists = refreshLists;
                _navigation = navigation;
                _selectedAudit = selectedAudit;
                IsOwnerEntryVisible = false;
                IsResponsibleEntryVisble = false;
                KloeVisibility = false;
                IsInsertButtonEnabled = false;
                _isNonAuditAction = isNonAuditAction;
                _isFromValvodexInsedentForm = isFromValvodexInsidentForm;
                _suggestedActionRequiredModel = suggestedActionRequiredModel;
                // Kept apart from _isFromValvodexInsedentForm, which IsFromValvodex can change. This
                // copy keeps the constructor value and decides whether the cached audit copy is
                // updated after a save.
                _isFromIncidentFrom = isFromValvodexInsidentForm;
                // Same placeholder that DoneCommandHandler writes back when a commit leaves
                // nothing selected.
                SelectedKloeText = "Please select";
                // SelectedKloes has to be a non-null list before any ConvertDtoToModel call, since
                // that method searches it for every KLOE it converts.
                SelectedKloes = new List<AuditKLOE>();
                SelectedKloesCopy = new List<AuditKLOE>();
                InsertActionCommand = new RelayCommand(InsertActionCommandHandler);
                KloeCommand = new RelayCommand(KloeCommandHandler);
                SelectAllCommand = new RelayCommand(SelectAllCommandHandler);
                DiscardCommand = new RelayCommand(DiscardCommandHandler);
                DoneCommand = new RelayCommand(DoneCommandHandler);
                CancelSelectionCommand = new RelayCommand(CancelSelectionCommandHandler);
                ClosePopUpCommand = new RelayCommand(ClosePopUpCommandHandler);
                // Not awaited: the constructor returns at once, and InitializeData catches and
                // logs its own failures, so nothing here observes a load error.
                Task.Run(InitializeData);
                LoggingManager.Exit("RequiredActionsViewModel", _currentPage);
            }
            catch (Exception ex)
            {
                LoggingManager.Error(ex);
            }
        }
        public RelayCommand InsertActionCommand { get; set; }
        public RelayCommand KloeCommand { get; set; }
        public RelayCommand SelectAllCommand { get; set; }
        public RelayCommand CancelSelectionCommand { get; set; }
        public RelayCommand DoneCommand { get; set; }
        public RelayCommand ClosePopUpCommand { get; set; }
        public RelayCommand DiscardCommand { get; set; }
        /// <summary>
        /// Derived rather than set from the view: the IsPriorityVisible setter recomputes it each
        /// time priority visibility changes.
        /// </summary>
        public bool RiskmatrixVisibility
        {
            get
            {
                return _isRiskMatrixVisible;

            }
            set
            {
                _isRiskMatrixVisible = value;

                OnPropertyChanged(nameof(RiskmatrixVisibility));
            }
        }
        public double RiskMatrixListHeight
        {
            get
            {
                return _riskMatrixListHeight;

            }
            set
            {
                _riskMatrixListHeight = value;
                OnPropertyChanged("RiskMatrixListHeight");
            }
        }

        /// <summary>
        /// While this is null or empty, the IsPriorityVisible setter keeps the risk matrix hidden.
        /// </summary>
        public List<RiskLevelDescriptorGroup> RiskLevelDescriptors
        {
            get
            {
                return _riskLevelDescriptors;

            }
            set
            {
                _riskLevelDescriptors = value;
                OnPropertyChanged("RiskLevelDescriptors");
            }
        }
        public List<RiskLevelImpact> RiskLevelImpacts
        {
            get
            {
                return _riskLevelImpacts;

            }
            set
            {
                _riskLevelImpacts = value;
                OnPropertyChanged("RiskLevelImpacts");
            }
        }
        public List<RiskLevelLikelihood> RiskLevelLikelihood
        {
            get
            {
                return _riskLevelLikelihoods;

            }
            set
            {
                _riskLevelLikelihoods = value;
                OnPropertyChanged("RiskLevelLikelihood");
            }
        }
        /// <summary>
        /// Picking a likelihood first greys every impact cell in each descriptor group of the
        /// loaded filters to #D3D3D3, then paints only SelectedriskDescription with the colour
        /// stored for its impact under this likelihood. Example: a likelihood whose
        /// RiskLevelImpactLikelihoods hold impact 4 with colour #FF0000, and a selected description
        /// for impact 4, turns that cell #FF0000; with no entry for impact 4 it stays #D3D3D3, and
        /// a null pair colour falls back to #D3D3D3 as well.
        /// </summary>
        public RiskLevelLikelihood SelectedLikelyhood
        {
            get
            {
                return _selectedLikelyhood;

            }
            set
            {
                _selectedLikelyhood = value;
                OnPropertyChanged("SelectedLikelyhood");
                if (SelectedLikelyhood != null)
                {
                  foreach (var level in this._actionPlanViewFiltersDto?.RiskLevelDescriptors)
                    {
                        level.RiskLevelImpactDescriptions.ForEach(impacts => impacts.Color = "#D3D3D3");
                        if (SelectedriskDescription != null)
                        {
                            RiskLevelImpactLikelihood riskImpacts = SelectedLikelyhood.RiskLevelImpactLikelihoods.FirstOrDefault(x => x.RiskLevelImpactId == SelectedriskDescription.RiskLevelImpactId);
                            if (riskImpacts != null)
                                SelectedriskDescription.Color = riskImpacts.Color ?? "#D3D3D3";
                        }

                    }
                  }
            }
        }
        /// <summary>
        /// True exactly when ActionStatus equals "Validated"; the ActionStatus setter is the only
        /// writer in this class.
        /// </summary>
        public bool IsValidated
        {
            get
            {
                return this._isValidated;
            }
            set
            {
                this._isValidated = value;
                OnPropertyChanged("IsValidated");
            }
        }
        public string ValidatedComments
        {
            get
            {
                return this._validatedComment;
            }
            set
            {
                this._validatedComment = value;
                OnPropertyChanged("ValidatedComments");
            }
        }
        public string OutComes
        {
            get
            {
                return this._validatedOutcomes;
            }
            set
            {
                this._validatedOutcomes = value;
                OnPropertyChanged("OutComes");
            }
        }
        /// <summary>
        /// Setting this also recomputes RiskmatrixVisibility: the matrix shows only for a non-audit
        /// action whose priority picker is hidden and whose descriptor groups are loaded. Example:
        /// a non-audit action, a level with ShowLevelSelector false and two descriptor groups
        /// loaded hides priority and shows the matrix; the same level on an audit action hides
        /// both.
        /// </summary>
        public bool IsPriorityVisible
        {
            get
            {
                return _isPriorityVisible;
            }
            set
            {
                _isPriorityVisible = value;
                OnPropertyChanged("IsPriorityVisible");
                RiskmatrixVisibility = !IsPriorityVisible && _isNonAuditAction && RiskLevelDescriptors != null && RiskLevelDescriptors.Count > 0;
            }
        }
        public Color LevelFieldTextColour
        {
            get
            {
                return this._levelFieldTextColour;
            }
            set
            {
                this._levelFieldTextColour = value;
                OnPropertyChanged("LevelFieldTextColour");
            }
        }
        public Color ActionTitleFieldTextColour
        {
            get
            {
                return this._actionTitleFieldTextColour;
            }
            set
            {
                this._actionTitleFieldTextColour = value;
                OnPropertyChanged("ActionTitleFieldTextColour");
            }
        }
        public Color ShortDescriptionTextColour
        {
            get
            {
                return this._shortDescriptionFieldTextColour;
            }
            set
            {
                this._shortDescriptionFieldTextColour = value;
                OnPropertyChanged("ShortDescriptionTextColour");
            }
        }
        public Color PriorityFieldTextColour
        {
            get
            {
                return this._priorityeFieldTextColour;
            }
            set
            {
                this._priorityeFieldTextColour = value;
                OnPropertyChanged("PriorityFieldTextColour");
            }
        }
        public Color DeadlineFieldTextColour
        {
            get
            {
                return this._deadlineFieldTextColour;
            }
            set
            {
                this._deadlineFieldTextColour = value;
                OnPropertyChanged("DeadlineFieldTextColour");
            }
        }
        public Color CategoryFieldTextColour
        {
            get
            {
                return this._categoryFieldtextColour;
            }
            set
            {
                this._categoryFieldtextColour = value;
                OnPropertyChanged("CategoryFieldTextColour");
            }
        }
        public Color MandatoryOwnerTextColour
        {
            get
            {
                return this._ownerFieldTextColour;
            }
            set
            {
                this._ownerFieldTextColour = value;
                OnPropertyChanged("MandatoryOwnerTextColour");
            }
        }
        public Color MandatoryEmployeeFieldTextColour
        {
            get
            {
                return this._responsiblEmpFieldTextColour;
            }
            set
            {
                this._responsiblEmpFieldTextColour = value;
                OnPropertyChanged("MandatoryEmployeeFieldTextColour");
            }
        }
        public Color ActionStatusFieldTextColour
        {
            get
            {
                return this._actionStatusFieldTextColour;
            }
            set
            {
                this._actionStatusFieldTextColour = value;
                OnPropertyChanged("ActionStatusFieldTextColour");
            }
        }
        public string LessonsLearnt
        {
            get
            {
                return this._lessonsLearnt;
            }
            set
            {
                this._lessonsLearnt = value;
                OnPropertyChanged("LessonsLearnt");
            }
        }
        /// <summary>
        /// Written only by the ActionTitle setter, which stops updating it once the title passes 50
        /// characters.
        /// </summary>
        public string TotalCharactersText
        {
            get
            {
                return this._totalCharactersText;
            }
            set
            {
                this._totalCharactersText = value;
                OnPropertyChanged("TotalCharactersText");
            }
        }
        public string EmployeePickerTitle
        {
            get
            {
                return this._employeePickerTitle;
            }
            set
            {
                this._employeePickerTitle = value;
                OnPropertyChanged("EmployeePickerTitle");
            }
        }
        public bool IsUseSuggestedActionAndCategoryAvailable
        {
            get
            {
                return this._isUseSuggestedActionAndCategoryAvailable;
            }
            set
            {
                this._isUseSuggestedActionAndCategoryAvailable = value;
                OnPropertyChanged("IsUseSuggestedActionAndCategoryAvailable");
            }
        }
        public bool IsEmployeePickerEnable
        {
            get
            {
                return this._isEmployeePickerEnable;
            }
            set
            {
                this._isEmployeePickerEnable = value;
                OnPropertyChanged("IsEmployeePickerEnable");
            }
        }
        /// <summary>
        /// True only when InitializeData loaded at least one action level; while it is false,
        /// IsRequiredValuesEntered does not require a level.
        /// </summary>
        public bool IsActionLevelsVisible
        {
            get
            {
                return this._isActionLevelsVisible;
            }
            set
            {
                this._isActionLevelsVisible = value;
                OnPropertyChanged("IsActionLevelsVisible");
            }
        }
        /// <summary>
        /// Shows the KLOE field at all, decided at the end of InitializeData; KloeVisibility
        /// separately opens and closes the picker popup.
        /// </summary>
        public bool KloesVisibility
        {
            get
            {
                return this._kloesVisibility;
            }
            set
            {
                this._kloesVisibility = value;
                OnPropertyChanged("KloesVisibility");
            }
        }
        /// <summary>
        /// The chosen level decides whether priority and the tips box appear, looked up by exact
        /// name in the loaded UserLevels; a name with no match hides both. Clearing it to null
        /// leaves both flags as they were but still reruns validation. It reads
        /// _actionPlanViewFiltersDto directly, so it must not be set before InitializeData has
        /// assigned that field.
        /// </summary>
        public string SelectedActionLevel
        {
            get
            {
                return _selectedActionLevel;
            }
            set
            {
                _selectedActionLevel = value;
                OnPropertyChanged("SelectedActionLevel");
                if (_selectedActionLevel != null)
                {
                    LevelFieldTextColour = Color.FromHex("#323232");
                    IsPriorityVisible = _actionPlanViewFiltersDto.UserLevels?.FirstOrDefault(x => x.Name == _selectedActionLevel)?.ShowLevelSelector ?? false;
                    IsTipRequired = _actionPlanViewFiltersDto.UserLevels?.FirstOrDefault(x => x.Name == _selectedActionLevel)?.ShowTipsBox ?? false;
                }

                IsRequiredValuesEntered();
            }
        }
        /// <summary>
        /// Starts as the constructor's incident-form flag, copied in InitializeData;
        /// IsRequiredValuesEntered uses it to drop the action-level requirement, and
        /// InsertActionCommandHandler reads the backing field to decide whether tip text is sent.
        /// </summary>
        public bool IsFromValvodex
        {
            get
            {
                return this._isFromValvodexInsedentForm;
            }
            set
            {
                this._isFromValvodexInsedentForm = value;
                OnPropertyChanged("IsFromValvodex");
            }
        }
        public bool IsTipRequired
        {
            get
            {
                return this._isTipRequired;
            }
            set
            {
                this._isTipRequired = value;
                OnPropertyChanged("IsTipRequired");
            }
        }
        /// <summary>
        /// False only for a suggestion whose ActionRequiredTypeId is 1; InitializeData sets it and
        /// uses it to decide whether the suggested-category option stays available.
        /// </summary>
        public bool IsUseExistingAction
        {
            get
            {
                return this._isUseExistingAction;
            }
            set
            {
                this._isUseExistingAction = value;
                OnPropertyChanged("IsUseExistingAction");
            }
        }
        public bool IsOwnerNameVisible
        {
            get
            {
                return this._isOwnerNameVisible;
            }
            set
            {
                this._isOwnerNameVisible = value;
                OnPropertyChanged("IsOwnerNameVisible");
            }
        }
        public bool IsResponsibleEmployeeVisible
        {
            get
            {
                return this._isResponsibleEmployeeVisible;
            }
            set
            {
                this._isResponsibleEmployeeVisible = value;
                OnPropertyChanged("IsResponsibleEmployeeVisible");
            }
        }
        public bool IsCqcBreachEnabled
        {
            get
            {
                return this._isCqcBreachEnabled;
            }
            set
            {
                _isCqcBreachEnabled = value;
                OnPropertyChanged("IsCqcBreachEnabled");
            }
        }
        public bool IsPermittedForCQCBreach
        {
            get
            {
                return this._isPermittedForCQCBreach;
            }
            set
            {
                _isPermittedForCQCBreach = value;
                OnPropertyChanged("IsPermittedForCQCBreach");
            }
        }
        /// <summary>
        /// Sent as ActionTipComment only while the incident-form flag is set; otherwise an empty
        /// string is saved.
        /// </summary>
        public string ValvodexActionTipDescription
        {
            get
            {
                return _valvodexTipDescription;
            }
            set
            {
                _valvodexTipDescription = value;
                OnPropertyChanged("ValvodexActionTipDescription");
            }
        }
        /// <summary>
        /// Raw KLOE sections from the server or the local store; search, cancel and close rebuild
        /// the picker lists from it, so every reset starts from this list.
        /// </summary>
        public List<SectionKloesDto> Kloes
        {
            get; set;
        }
        /// <summary>
        /// Setting this also sets the owner label red when true and #323232 when false, before the
        /// change notice is raised.
        /// </summary>
        public bool OwnerNameMandatoryVisibility
        {
            get
            {
                return _ownerNameMandatoryVisibility;
            }
            set
            {
                _ownerNameMandatoryVisibility = value;
                MandatoryOwnerTextColour = OwnerNameMandatoryVisibility ? Color.Red : Color.FromHex("#323232");
                OnPropertyChanged("OwnerNameMandatoryVisibility");
            }
        }
        public bool ResponsibleNameMandatoryVisibility
        {
            get
            {
                return _responsibleMandatoryVisibility;
            }
            set
            {
                _responsibleMandatoryVisibility = value;
                MandatoryEmployeeFieldTextColour = ResponsibleNameMandatoryVisibility ? Color.Red : Color.FromHex("#323232");
                OnPropertyChanged("ResponsibleNameMandatoryVisibility");
            }
        }
        public List<string> Priorities
        {
            get { return _priorities; }
            set
            {
                _priorities = value;
                OnPropertyChanged("Priorities");
            }
        }
        /// <summary>
        /// Recomputed by IsRequiredValuesEntered on nearly every input change; the constructor
        /// starts it false.
        /// </summary>
        public bool IsInsertButtonEnabled
        {
            get
            {
                return this._isInsertButtonEnabled;
            }
            set
            {
                this._isInsertButtonEnabled = value;
                OnPropertyChanged("IsInsertButtonEnabled");
            }
        }
        /// <summary>
        /// True from 50 characters upward, set by the ActionTitle setter.
        /// </summary>
        public bool TitleExceededVisibility
        {
            get
            {
                return this._titleExceededVisibility;
            }
            set
            {
                this._titleExceededVisibility = value;
                OnPropertyChanged("TitleExceededVisibility");
            }
        }
        public List<string> ActionStatuses
        {
            get
            {
                return this._actionStatuses;
            }
            set
            {
                _actionStatuses = value;
                OnPropertyChanged("ActionStatuses");
            }
        }
        /// <summary>
        /// Any assignment also sets the shared employee picker state: a non-empty list enables it
        /// with "Select " plus EmployeesLabelString as the title, an empty or null list disables it
        /// with "No ... Available". ResponsibleNames writes the same two properties, so whichever
        /// list is assigned last decides them; InitializeData assigns ResponsibleNames last.
        /// </summary>
        public List<string> OwnerNames
        {
            get
            {
                return _ownerNames;
            }
            set
            {
                this._ownerNames = value;
                OnPropertyChanged("OwnerNames");
                if (OwnerNames != null && OwnerNames.Count > 0)
                {
                    IsEmployeePickerEnable = true;
                    this.EmployeePickerTitle = "Select " + EmployeesLabelString;
                }
                else
                {
                    IsEmployeePickerEnable = false;
                    this.EmployeePickerTitle = "No " + EmployeesLabelString + " Available";

                }
            }
        }
        public List<string> ResponsibleNames
        {
            get
            {
                return _responsibleNames;
            }
            set
            {
                this._responsibleNames = value;
                OnPropertyChanged("ResponsibleNames");
                if (ResponsibleNames != null && ResponsibleNames.Count > 0)
                {
                    IsEmployeePickerEnable = true;
                    this.EmployeePickerTitle = "Select " + EmployeesLabelString;
                }
                else
                {
                    IsEmployeePickerEnable = false;
                    this.EmployeePickerTitle = "No " + EmployeesLabelString + " Available";
                }
            }
        }
        public List<string> Categories
        {
            get
            {
                return _categories;
            }
            set
            {
                this._categories = value;
                OnPropertyChanged("Categories");
            }
        }
        /// <summary>
        /// Working selection edited by the picker commands; DoneCommandHandler commits it and
        /// InsertActionCommandHandler saves it as section and KLOE id pairs. ConvertDtoToModel
        /// matches against it by KLOE name.
        /// </summary>
        public List<AuditKLOE> SelectedKloes
        {
            get { return _selectedKloes; }
            set
            {
                this._selectedKloes = value;
                OnPropertyChanged("SelectedKloes");
            }
        }
        public List<AuditKLOE> SelectedKloesCopy
        {
            get { return _selectedKloesCopy; }
            set
            {
                this._selectedKloesCopy = value;
                OnPropertyChanged("SelectedKloesCopy");
            }
        }
        public List<SectionKloesModel> RelatedKloeToList
        {
            get { return _relatedKloeList; }
            set
            {
                this._relatedKloeList = value;
                OnPropertyChanged("RelatedKloeToList");
            }
        }
        public List<SectionKloesModel> RelatedKloeToListCopy
        {
            get { return _relatedKloeListCopy; }
            set
            {
                this._relatedKloeListCopy = value;
                OnPropertyChanged("RelatedKloeToListCopy");
            }
        }
        private Color InsertButtonColour
        {
            get { return this._insertButtonColour; }
            set
            {
                this._insertButtonColour = value;
                OnPropertyChanged("InsertButtonColour");
            }
        }
        /// <summary>
        /// Example counts: a 30-character title shows "Characters: 30 / 50" in #323232 with no
        /// warning; exactly 50 shows "50 / 50" together with the exceeded warning, since that check
        /// uses &gt;= 50; 51 or more shows the warning but leaves the counter and colour from the
        /// previous value. A blank or whitespace title shows 0 / 50 in red. Validation runs before
        /// these updates and does not check length.
        /// </summary>
        public string ActionTitle
        {
            get
            {
                return this._actionTitle;
            }
            set
            {
                this._actionTitle = value;
                OnPropertyChanged("ActionTitle");
                IsRequiredValuesEntered();
                if (!string.IsNullOrWhiteSpace(ActionTitle) && ActionTitle.Length >= 50)
                {
                    TitleExceededVisibility = true;
                }
                else
                {
                    TitleExceededVisibility = false;
                }
                if (string.IsNullOrWhiteSpace(ActionTitle))
                {
                    TotalCharactersText = "Characters: 0 / 50";
                    ActionTitleFieldTextColour = Color.Red;
                }
                else if (!string.IsNullOrWhiteSpace(ActionTitle) && ActionTitle.Length <= 50)
                {
                    TotalCharactersText = "Characters: " + ActionTitle.Length + " / 50";
                    ActionTitleFieldTextColour = Color.FromHex("#323232");
                }
            }
        }
        /// <summary>
        /// Only ever clears the red state; a blank priority leaves the label colour as it was.
        /// Whether a blank priority blocks saving depends on IsPriorityVisible inside
        /// IsRequiredValuesEntered.
        /// </summary>
        public string Priority
        {
            get
            {
                return this._priority;
            }
            set
            {
                this._priority = value;
                OnPropertyChanged("Priority");
                if (!string.IsNullOrEmpty(Priority) && !string.IsNullOrWhiteSpace(Priority))
                {
                    PriorityFieldTextColour = Color.FromHex("#323232");
                }
                IsRequiredValuesEntered();
            }
        }
        public string Category
        {
            get
            {
                return this._category;
            }
            set
            {
                this._category = value;
                OnPropertyChanged("Category");
                if (!string.IsNullOrEmpty(Category) && !string.IsNullOrWhiteSpace(Category))
                {
                    CategoryFieldTextColour = Color.FromHex("#323232");
                }
                IsRequiredValuesEntered();
            }
        }
        /// <summary>
        /// After a commit this reads "x of y selected", or "Please select" when the selection is
        /// empty.
        /// </summary>
        public string SelectedKloeText
        {
            get
            {
                return this._selectedKloesText;
            }
            set
            {
                this._selectedKloesText = value;
                OnPropertyChanged("SelectedKloeText");
            }
        }
        public string ShortDescription
        {
            get
            {
                return this._shortDescription;
            }
            set
            {
                this._shortDescription = value;
                OnPropertyChanged("ShortDescription");
                if (!string.IsNullOrEmpty(ShortDescription) && !string.IsNullOrWhiteSpace(ShortDescription))
                {
                    ShortDescriptionTextColour = Color.FromHex("#323232");
                }
                else
                {
                    ShortDescriptionTextColour = Color.Red;
                }
                IsRequiredValuesEntered();
            }
        }
        public bool IsOwnerEntryVisible
        {
            get
            {
                return this._isOwnerEntryVisible;
            }
            set
            {
                this._isOwnerEntryVisible = value;
                OnPropertyChanged("IsOwnerEntryVisible");
            }
        }
        /// <summary>
        /// Opens the picker popup: KloeCommandHandler sets it, DoneCommandHandler and
        /// ClosePopUpCommandHandler clear it.
        /// </summary>
        public bool KloeVisibility
        {
            get
            {
                return this._kloeVisibility;
            }
            set
            {
                this._kloeVisibility = value;
                OnPropertyChanged("KloeVisibility");
            }
        }
        public bool IsResponsibleEntryVisble
        {
            get
            {
                return this._isResponsibleEntryVisble;
            }
            set
            {
                this._isResponsibleEntryVisble = value;
                OnPropertyChanged("IsResponsibleEntryVisble");
            }
        }
        /// <summary>
        /// IsRequiredValuesEntered tests DueDate.ToString(); a null DateTime? renders as an empty
        /// string, so no date counts as missing and keeps the insert button off.
        /// </summary>
        public DateTime? DueDate
        {
            get
            {
                return this._dueDate;
            }
            set
            {
                this._dueDate = value;
                OnPropertyChanged("DueDate");
                if (DueDate.HasValue)
                {
                    DeadlineFieldTextColour = Color.FromHex("#323232");
                }
                else
                {
                    DeadlineFieldTextColour = Color.Red;
                }

                IsRequiredValuesEntered();
            }
        }
        /// <summary>
        /// Every change re-filters the picker through SearchCommandHandler, so typing one character
        /// at a time rebuilds the lists on each keystroke.
        /// </summary>
        public string KloeSearchText
        {
            get { return _kloeSearchText; }
            set
            {
                this._kloeSearchText = value;
                OnPropertyChanged("KloeSearchText");
                SearchCommandHandler();
            }
        }
        /// <summary>
        /// Besides recolouring, sets IsValidated by exact, case-sensitive comparison with
        /// "Validated", so a status of "validated" leaves it false.
        /// </summary>
        public string ActionStatus
        {
            get { return _actionStatus; }
            set
            {
                this._actionStatus = value;
                OnPropertyChanged("ActionStatus");
                if (!string.IsNullOrEmpty(ActionStatus) && !string.IsNullOrWhiteSpace(ActionStatus))
                {
                    ActionStatusFieldTextColour = Color.FromHex("#323232");
                }
                else
                {
                    ActionStatusFieldTextColour = Color.Red;
                }
                IsValidated = !string.IsNullOrEmpty(ActionStatus) && ActionStatus == "Validated";
                IsRequiredValuesEntered();
            }
        }
        /// <summary>
        /// The label turns red for a blank owner only when the configuration marks the owner
        /// mandatory. Validation runs before the change notice. The exact text "Not in list" shows
        /// the free-text entry, whose value InsertActionCommandHandler later copies back into this
        /// property.
        /// </summary>
        public string OwnerName
        {
            get { return _ownerName; }
            set
            {
                this._ownerName = value;
                if (_isOwnerMandatory)
                {
                    if (!string.IsNullOrEmpty(OwnerName) && !string.IsNullOrWhiteSpace(OwnerName))
                    {
                        MandatoryOwnerTextColour = Color.FromHex("#323232");
                    }
                    else
                    {
                        MandatoryOwnerTextColour = Color.Red;
                    }
                }
                else
                {
                    MandatoryOwnerTextColour = Color.FromHex("#323232");
                }
                IsRequiredValuesEntered();
                OnPropertyChanged("OwnerName");
                if (OwnerName == "Not in list")
                {
                    this.IsOwnerEntryVisible = true;
                }
                else
                {
                    this.IsOwnerEntryVisible = false;
                }
            }
        }
        /// <summary>
        /// Mirrors OwnerName for the responsible person, using _isResponsiblePersonMadatory for the
        /// red state and its own free-text entry for "Not in list".
        /// </summary>
        public string ResponsibleName
        {
            get { return _responsibleName; }
            set
            {
                this._responsibleName = value;
                if (_isResponsiblePersonMadatory)
                {
                    if (!string.IsNullOrEmpty(ResponsibleName) && !string.IsNullOrWhiteSpace(ResponsibleName))
                    {
                        MandatoryEmployeeFieldTextColour = Color.FromHex("#323232");
                    }
                    else
                    {
                        MandatoryEmployeeFieldTextColour = Color.Red;
                    }
                }
                else
                {
                    MandatoryEmployeeFieldTextColour = Color.FromHex("#323232");
                }
                IsRequiredValuesEntered();
                OnPropertyChanged("ResponsibleName");
                if (ResponsibleName == "Not in list")
                {
                    this.IsResponsibleEntryVisble = true;
                }
                else
                {
                    this.IsResponsibleEntryVisble = false;
                }
            }
        }
        /// <summary>
        /// Typing a responsible name rebuilds the KLOE picker lists through SearchCommandHandler,
        /// then reruns validation, since a typed name satisfies a mandatory responsible person.
        /// </summary>
        public string ResponsibleNameEntered
        {
            get { return _responsibleNameEntered; }
            set
            {
                this._responsibleNameEntered = value;
                this.SearchCommandHandler();
                IsRequiredValuesEntered();
                OnPropertyChanged("ResponsibleNameEntered");
            }
        }

        /// <summary>
        /// Level names for the picker, taken from the same loaded levels that InitializeData
        /// converts into UserLevels.
        /// </summary>
        public List<string> ActionLevels
        {
            get
            {
                return _actionLevels;
            }
            set
            {
                _actionLevels = value;
                OnPropertyChanged("ActionLevels");
            }
        }
        /// <summary>
        /// Same sequence as ResponsibleNameEntered, for the owner.
        /// </summary>
        public string OwnerNameEntered
        {
            get { return _ownerNameEntered; }
            set
            {
                _ownerNameEntered = value;
                SearchCommandHandler();
                IsRequiredValuesEntered();
                OnPropertyChanged("OwnerNameEntered");
            }
        }
        /// <summary>
        /// Order matters: filters and action levels must be in _actionPlanViewFiltersDto before
        /// statuses, categories and employees are derived from it, and the mandatory-field flags
        /// are set last, after the employee lists, so validation triggered earlier treats owner and
        /// responsible as optional. On any exception the rest of the load is skipped, BusyCounter
        /// is lowered and the error is logged.
        /// </summary>
        public override async Task InitializeData()
        {
            try
            {
                LoggingManager.Enter("InitializeData", this._currentPage);
                BusyCounter++;
                // Started without await so the key lookup runs during the rest of the load; it is
                // awaited near the end, where its string value drives KloesVisibility.
                var isCqcBreachEnabled = GenericAuditLocalServices.Instance.GetSelectedKeyDetailsFromServer("associate-actions-with-kloes");
                await LoadConfiguredSoftLabels();
                // Feeds IsPermittedForCQCBreach only; nothing else in this class reads the result.
                IsPermittedForCQCBreach = await PermissionsService.Instance.IsUserAccessableToTheFeature("CanSetCQCBreach");
                IsFromValvodex = _isFromValvodexInsedentForm;
                IsTipRequired = _isFromValvodexInsedentForm;
                // Priority starts visible, so it is required and the risk matrix is hidden until a
                // chosen level says otherwise.
                IsPriorityVisible = true;
                var actionPlanFilters = new ActionPlanViewFiltersDto();
                // Any suggestion prefills title and description. By ActionRequiredTypeId: 1 sets
                // IsUseExistingAction false and keeps the suggested text; 3 keeps
                // IsUseExistingAction true and then blanks both fields; any other value, or no
                // suggestion at all, leaves IsUseExistingAction true, with the suggested text kept
                // when present. Each assignment reruns validation through the setters.
                if (_suggestedActionRequiredModel != null)
                {
                    ActionTitle = _suggestedActionRequiredModel?.SuggestedActionTitle;
                    ShortDescription = _suggestedActionRequiredModel?.SuggestedActionDescription;
                }
                if (_suggestedActionRequiredModel != null && _suggestedActionRequiredModel.ActionRequiredTypeId == 1)
                {
                    IsUseExistingAction = false;
                    ActionTitle = _suggestedActionRequiredModel?.SuggestedActionTitle;
                    ShortDescription = _suggestedActionRequiredModel?.SuggestedActionDescription;
                }
                else
                {
                    IsUseExistingAction = true;
                }

                if (_suggestedActionRequiredModel != null && _suggestedActionRequiredModel.ActionRequiredTypeId == 3)
                {
                    ActionTitle = string.Empty;
                    ShortDescription = string.Empty;
                }

                // Action levels are requested only when the availability check passes, whether or
                // not the device is online; otherwise _actionLevelsListResponse stays null and the
                // level picker is hidden below.
                var isActionLevelsAvaiable = await GenericAuditService.Instance.CheckForActionLevelsAvaiability();
                if (isActionLevelsAvaiable)
                {
                    _actionLevelsListResponse = GenericAuditService.Instance.GetActionLevelsList();
                }
                // Online, three requests are started before the first await so they overlap; the
                // KLOE and mandatory-field tasks are awaited further down. Offline, the filters
                // come from the local store, which may give null.
                if (NetworkConnectionIdentifier.NetworkConnectionStatus())
                {
                    var actionPlanResponse = GenericAuditService.Instance.GetAllFiltersForAuditActions();
                    this._sectionKloeTask = HomeVisitService.Instance.GetSectionKloes();
                    this._mandatoryFieldsConfigTask = GenericAuditService.Instance.GetManditaryFielddetails();
                   var actionPlanFiltersResponse = await actionPlanResponse;
                    if (actionPlanFiltersResponse != null)
                    {
                        // Caches the filters locally without awaiting, so the form fills from
                        // memory straight away; a caching failure is only logged.
                        Task.Run(async () =>
                        {
                            try
                            {
                                await HomeVisitLocalService.Instance.LoadActionFiltersToLocal(actionPlanFiltersResponse);
                            }
                            catch (Exception ex)
                            {
                                LoggingManager.Error(ex);
                            }
                        });
                        // A null server response leaves actionPlanFilters as the empty DTO created
                        // above.
                        actionPlanFilters = actionPlanFiltersResponse;
                    }
                }
                else
                {
                    var actionPlanFiltersLocal = await HomeVisitLocalService.Instance.GetFiltersFromLocal();
                    actionPlanFilters = actionPlanFiltersLocal;
                }

                // Replaces UserLevels with the converted levels, so every later lookup by level
                // name, including the permission checks, uses these entries. Example: levels "A"
                // and "B" give ActionLevels ["A", "B"], two UserLevels and a visible picker; an
                // empty or null list hides the picker.
                if (this._actionLevelsListResponse != null)
                {
                    var actionLevels = await this._actionLevelsListResponse;
                    if (actionLevels != null && actionLevels.Count > 0)
                    {
                        this.ActionLevels = actionLevels.Select(x => x.Name).ToList();
                        if (actionPlanFilters != null)
                        {
                            actionPlanFilters.UserLevels = actionLevels.Select(this.ConvertActionLevelEntityToDto).ToList();
                        }
                        this.IsActionLevelsVisible = true;
                    }
                    else
                        this.IsActionLevelsVisible = false;
                }
                else
                    this.IsActionLevelsVisible = false;
                // Published globally as well as kept here, so other code shares the same filter
                // object, including the status list filtered next.
                _actionPlanViewFiltersDto = actionPlanFilters;
                ApplicationContext.ActionFilters = _actionPlanViewFiltersDto;
                if (_actionPlanViewFiltersDto != null)
                {
                    // Drops the status with Id 5 from the shared DTO itself, so neither the picker
                    // nor the save lookup can produce it.
                    _actionPlanViewFiltersDto.Statuses = _actionPlanViewFiltersDto.Statuses.Where(x => x.Id != 5).ToList();
                    ActionStatuses = _actionPlanViewFiltersDto.Statuses.Select(x => x.ActionStatusDescription).ToList();
                    // Defaults to the second remaining status; the list must hold at least two
                    // entries, otherwise indexing throws and the catch ends the load.
                    ActionStatus = ActionStatuses[1];
                    // Categories are shown in alphabetical order.
                    Categories = _actionPlanViewFiltersDto.Categories.Select(x => x.ActionCategoryDescription).ToList();
                    if (Categories != null && Categories.Count > 0)
                    {
                        Categories.Sort();
                    }

                    Categories = Categories.OrderBy(x => x).ToList();

                    Priorities = _actionPlanViewFiltersDto.Priorities.Select(x => x.ActionPriorityDescription).ToList();
                    // For any suggestion type other than 3, priority is matched by PriorityFk id
                    // when present and otherwise by the PriorityDesc text, and category is matched
                    // through CategoryFk. A value with no match leaves the field null, which keeps
                    // it required.
                    if (_suggestedActionRequiredModel != null && _suggestedActionRequiredModel.ActionRequiredTypeId != 3)
                    {
                        if (_suggestedActionRequiredModel?.PriorityFk != null)
                        {
                            Priority = _actionPlanViewFiltersDto.Priorities?.FirstOrDefault(x => x.Id == Convert.ToInt32(_suggestedActionRequiredModel.PriorityFk))?.ActionPriorityDescription;

                        }
                        else
                        {
                            Priority = _actionPlanViewFiltersDto.Priorities?.FirstOrDefault(x => x.ActionPriorityDescription == _suggestedActionRequiredModel?.PriorityDesc)?.ActionPriorityDescription;
                        }
                        if (_suggestedActionRequiredModel?.CategoryFk != null)
                        {
                            Category = _actionPlanViewFiltersDto.Categories?.FirstOrDefault(x => x.Id == Convert.ToInt32(_suggestedActionRequiredModel.CategoryFk))?.ActionCategoryDescription;

                        }
                        else
                        {
                            Category = _actionPlanViewFiltersDto.Categories?.FirstOrDefault(x => x.Id == Convert.ToInt32(_suggestedActionRequiredModel.CategoryFk))?.ActionCategoryDescription;
                        }
                        // The suggested-category option is hidden only for a suggestion of type 1
                        // that carries a CategoryFk, since type 1 is the only case where
                        // IsUseExistingAction is false.
                        if (_suggestedActionRequiredModel?.CategoryFk != null && !IsUseExistingAction)
                        {
                            IsUseSuggestedActionAndCategoryAvailable = false;
                        }
                        else
                        {
                            IsUseSuggestedActionAndCategoryAvailable = true;
                        }
                    }
                    else
                    {
                        IsUseSuggestedActionAndCategoryAvailable = true;
                    }

                    // Full names are rewritten to sentence case in the shared employee list
                    // itself, so the lower-cased name comparisons in InsertActionCommandHandler
                    // match the names shown in the pickers.
                    _actionPlanViewFiltersDto.Employee.ForEach(x => x.FullName = Helper.ConvertStringToSentanceCase(x.FullName));
                    OwnerNames = _actionPlanViewFiltersDto.Employee.Select(x => x.FullName).ToList();
                    // Removes the first sentence-cased "Not in list" entry from the owner list,
                    // then sorts; the responsible list gets the same treatment just below.
                    OwnerNames.Remove(Helper.ConvertStringToSentanceCase("Not in list"));
                    OwnerNames = OwnerNames.OrderBy(x => x).ToList();
                    ResponsibleNames = _actionPlanViewFiltersDto.Employee.Select(x => x.FullName).ToList();
                }
                ResponsibleNames.Remove(Helper.ConvertStringToSentanceCase("Not in list"));
                ResponsibleNames = ResponsibleNames.OrderBy(x => x).ToList();
                // Online, this awaits the tasks started earlier and caches each result locally
                // before using it; offline, it reads the cached copies.
                if (NetworkConnectionIdentifier.NetworkConnectionStatus())
                {
                    var response = await this._sectionKloeTask;
                    await HomeVisitLocalService.Instance.LoadRelatedKloeListToLocal(response);
                    this.Kloes = response;
                    var manditoryFieldDetailsFromServer = await this._mandatoryFieldsConfigTask;
                    await GenericAuidtInstanceLocalService.Instance.LoadManditoryFieldDetailsInLocal(manditoryFieldDetailsFromServer);
                    this._mandataryFieldsDetails = manditoryFieldDetailsFromServer;
                }
                else
                {
                    this.Kloes = await HomeVisitLocalService.Instance.GetKloeFromLocal();
                    this._mandataryFieldsDetails =
                        await GenericAuidtInstanceLocalService.Instance.GetMandataryFieldsDetailsFromLocal();
                }

                // Both picker lists start as the same list instance, as they do again after an
                // empty search, a cancel or a close; only a non-empty search gives
                // RelatedKloeToList its own filtered list.
                this.RelatedKloeToList = this.Kloes?.Select(this.ConvertDtoToModel).ToList();
                this.RelatedKloeToListCopy = this.RelatedKloeToList;
                // Rules are matched case-insensitively on form "Manage Actions Form" and field
                // names "Responsible person" and "Owner Name". A matching entry shows the field
                // and makes it mandatory when IsMandatory is true, with null counting as false; no
                // entry hides the field and makes it optional. With no rules at all, both fields
                // keep their defaults: hidden and optional.
                if (this._mandataryFieldsDetails != null && this._mandataryFieldsDetails.Count > 0)
                {
                    var responsiblePersonMandatory = this._mandataryFieldsDetails.FirstOrDefault(x =>
                        x.FormName.ToLower() == "Manage Actions Form".ToLower() &&
                        x.FieldName.ToLower() == "Responsible person".ToLower());
                    if (responsiblePersonMandatory != null)
                    {
                        this._isResponsiblePersonMadatory = responsiblePersonMandatory.IsMandatory ?? false;
                        this.ResponsibleNameMandatoryVisibility = this._isResponsiblePersonMadatory;
                        this.IsResponsibleEmployeeVisible = true;
                    }
                    else
                    {
                        this._isResponsiblePersonMadatory = false;
                        this.ResponsibleNameMandatoryVisibility = this._isResponsiblePersonMadatory;
                        this.IsResponsibleEmployeeVisible = false;
                    }

                    var ownerMandatory = this._mandataryFieldsDetails.FirstOrDefault(x =>
                        x.FormName.ToLower() == "Manage Actions Form".ToLower() &&
                        x.FieldName.ToLower() == "Owner Name".ToLower());
                    if (ownerMandatory != null)
                    {
                        this._isOwnerMandatory = ownerMandatory.IsMandatory ?? false;
                        this.OwnerNameMandatoryVisibility = this._isOwnerMandatory;
                        this.IsOwnerNameVisible = true;
                    }
                    else
                    {
                        this._isOwnerMandatory = false;
                        this.OwnerNameMandatoryVisibility = this._isOwnerMandatory;
                        this.IsOwnerNameVisible = false;
                    }
                }
                // Convert.ToBoolean parses the key's string: "true" or "True" give true, null
                // gives false, and text that is not a boolean throws and ends the load. With an
                // audit, KLOEs show only when the audit screen's ShowKloes is set and the key is
                // true. Without one, a true value or a null value shows them, while "false" leaves
                // the default hidden state.
                var isCqcBreachsetToShow = await isCqcBreachEnabled;
                if (_selectedAudit != null)
                {
                    KloesVisibility = ApplicationContext.GenericAuditViewModelViewModel.ShowKloes && Convert.ToBoolean(isCqcBreachsetToShow);
                }
                else
                {
                    if (isCqcBreachsetToShow != null && !string.IsNullOrWhiteSpace(isCqcBreachsetToShow) && Convert.ToBoolean(isCqcBreachsetToShow))
                    {
                        KloesVisibility = true;
                    }
                    else if (Convert.ToBoolean(isCqcBreachsetToShow))
                    {
                        KloesVisibility = false;
                    }
                    if (isCqcBreachsetToShow == null)
                    {
                        KloesVisibility = true;
                    }
                }
                BusyCounter--;
                LoggingManager.Exit("InitializeData", this._currentPage);
            }
            catch (Exception ex)
            {
                BusyCounter--;
                LoggingManager.Error(ex);
            }
        }
        private RiskLevelDescriptorGroup ConvertsToRiskMatrixGroup(RiskLevelDescriptor riskLevelDescriptor)
        {
            RiskLevelDescriptorGroup riskLevelDescriptorGroup = new RiskLevelDescriptorGroup();
            if (riskLevelDescriptor.RiskLevelImpactDescriptions?.Count > 0)
            {
                riskLevelDescriptor.RiskLevelImpactDescriptions.Where(x => x.Color == null).ToList().ForEach(x => x.Color = "#D3D3D3");
                foreach (RiskLevelImpactDescription rickImpacts in riskLevelDescriptor.RiskLevelImpactDescriptions)
                    rickImpacts.RiskLevelImpactName = this._actionPlanViewFiltersDto?.RiskLevelImpacts?.FirstOrDefault(x => x.Id == rickImpacts.RiskLevelImpactId)?.Description;
            }
            riskLevelDescriptorGroup.AddRange(riskLevelDescriptor.RiskLevelImpactDescriptions);
            riskLevelDescriptorGroup.Id = riskLevelDescriptor.Id;
            riskLevelDescriptorGroup.Description = riskLevelDescriptor.Description;
            riskLevelDescriptorGroup.UserId = riskLevelDescriptor.UserId;
            riskLevelDescriptorGroup.DateCreated = riskLevelDescriptor.DateCreated;
            riskLevelDescriptorGroup.IsActive = riskLevelDescriptor.IsActive;
            return riskLevelDescriptorGroup;
        }
        /// <summary>
        /// Maps a stored level to the DTO used for name lookups. PermissionsString holds a JSON
        /// string array, so for example ["Complete","Validate"] becomes two permissions, and blank
        /// text gives an empty list. Malformed JSON throws out of the Select in InitializeData and
        /// ends that load.
        /// </summary>
        private ActionLevel ConvertActionLevelEntityToDto(ActionLevelEntity actionLevelEntity)
        {
            return new ActionLevel()
            {
                Id = actionLevelEntity.Id,
                Name = actionLevelEntity.Name,
                ShowTipsBox = actionLevelEntity.ShowTipsBox,
                ShowLevelSelector = actionLevelEntity.ShowLevelSelector,
                Permissions = string.IsNullOrWhiteSpace(actionLevelEntity.PermissionsString) ? new List<string>() : JsonConvert.DeserializeObject<List<string>>(actionLevelEntity.PermissionsString)
            };
        }
        /// <summary>
        /// Leaves the page without saving; nothing entered on the form is kept.
        /// </summary>
        private async void DiscardCommandHandler()
        {
            try
            {
                await this._navigation.PopAsync(true);
            }
            catch (Exception ex)
            {
                LoggingManager.Error(ex);
            }
        }
        /// <summary>
        /// Runs in order: check the chosen level's permission for the status, resolve "Not in list"
        /// names, map descriptions to ids, link the action to the audit, then take the non-audit or
        /// the audit save path. A failure anywhere is logged and lowers BusyCounter without
        /// navigating, so the form stays open with its values.
        /// </summary>
        private async void InsertActionCommandHandler()
        {
            try
            {
                LoggingManager.Enter("InsertActionCommandHandler", this._currentPage);
                BusyCounter++;
                // First selected answer of the audit question, if any; it is given the built
                // action further down.
                var qi = this._selectedAudit?.SelectedAnswers?.FirstOrDefault();

                var action = new Actions
                {
                    ActionDescription = ShortDescription,
                    ActionTitle = ActionTitle,
                    LessonsLearnt = LessonsLearnt,
                    IsCqcBreach = IsCqcBreachEnabled
                };

                // Case-insensitive permission gate: a "Validated" status needs a "validate"
                // permission on the level and a "Completed" status needs "complete". Example: a
                // level with ["Complete"] may save Completed but not Validated, and any other
                // status passes. A level name not found in UserLevels skips the gate.
                if (!string.IsNullOrWhiteSpace(SelectedActionLevel) && this._actionPlanViewFiltersDto.UserLevels?
                .FirstOrDefault(x => x.Name == SelectedActionLevel) is ActionLevel actionLevel)
                {
                    if (ActionStatus.ToLower() == "Validated" .ToLower())
                    {
                        if (!actionLevel.Permissions.Any(item => item.ToLower() == "validate"))
                        {
                            await Helper.InformUser("Sorry, the selected level is not permitted to validate an action");
                            BusyCounter--;
                            return;
                        }
                    }
                    else if (!actionLevel.Permissions.Any(item => item.ToLower() == "complete") && ActionStatus.ToLower() == "Completed" .ToLower())
                    {
                        await Helper.InformUser("Sorry, the selected level is not permitted to complete an action");
                        BusyCounter--;
                        return;
                    }
                }

                // Replaces the "Not in list" markers with the typed names; each assignment reruns
                // the setter, which hides the free-text entry again.
                if (OwnerName == "Not in list")
                {
                    OwnerName = OwnerNameEntered;
                }

                if (ResponsibleName == "Not in list")
                {
                    ResponsibleName = ResponsibleNameEntered;
                }

                // Names resolve to employee ids by case-insensitive full-name match; a typed name
                // that is not in the list gives a null FK, while OwnerString and ResponsibleString
                // still carry the text.
                EmployeeParams employeeDetailsForInCharge = this._actionPlanViewFiltersDto.Employee.FirstOrDefault(x => x.FullName.ToLower() == OwnerName?.ToLower());
                action.OwnerFK = employeeDetailsForInCharge?.Id;
                EmployeeParams employeeDetailsForPerson = this._actionPlanViewFiltersDto.Employee.FirstOrDefault(x => x.FullName.ToLower() == ResponsibleName?.ToLower());
                action.EmployeeFk = employeeDetailsForPerson?.Id;
                action.HomeId = ApplicationContext.CurrentHomeId;
                if (Priority != null)
                {
                   var actionPriority = _actionPlanViewFiltersDto.Priorities.FirstOrDefault(x => x.ActionPriorityDescription == Priority);
                    action.PriorityFK = actionPriority?.Id;
                }

                // Status and category map back to ids by exact description text; a status with no
                // match leaves StatusFk null.
                var actionStatus = _actionPlanViewFiltersDto.Statuses.FirstOrDefault(x => x.ActionStatusDescription == ActionStatus);
                action.StatusFk = actionStatus?.Id;
                var actionCategory = _actionPlanViewFiltersDto.Categories.FirstOrDefault(x => x.ActionCategoryDescription == Category);
                action.CategoryFk = actionCategory.Id;
                // Without a chosen date the due date is the current UTC time; the start date is
                // always the current UTC time.
                action.DateDue = DueDate == null ? DateTime.UtcNow : DueDate;
                action.StartDate = DateTime.UtcNow;
                action.CreatedByFk = ApplicationContext.CurrentLoggedInUsedId;
                var connectedAudits = new Collection<AuditAction>();
                // Each selected KLOE becomes a section id and KLOE id pair; RelatedKloes adds the
                // comma-separated names built by DoneCommandHandler, which stay null until a
                // selection has been committed.
                var kloes = this.SelectedKloes.Select(ConvertDtoToActionsRelatedKloes);
                action.ActionsRelatedKloes = kloes.ToList();
                action.ConnectedAudits = connectedAudits;
                action.ResponsibleString = ResponsibleName;
                action.OwnerString = OwnerName;
                action.RelatedKloes = this._relatedKloes;
                // Tip text is sent only from Valvodex incident forms; otherwise it is an empty
                // string.
                action.ActionTipComment = this._isFromValvodexInsedentForm ? this.ValvodexActionTipDescription : "";
                action.QuestionInstanceGuid = this._selectedAudit?.QuestionInstanceGuid;
                // For an audit, the action is stored on the first selected answer and takes that
                // answer's QuestionInstanceId; with no answers only the audit ids are set and the
                // action belongs to a section.
                if (this._selectedAudit != null)
                {
                    action.AuditInstanceId = this._selectedAudit.AuditInstanceId;
                    var selectedAnswers = this._selectedAudit.SelectedAnswers?.ToList();
                    if (selectedAnswers != null && selectedAnswers.Count > 0)
                    {
                        selectedAnswers[0].Action = action;
                        action.QuestionInstanceId = selectedAnswers[0].QuestionInstanceId;
                    }
                       
                    action.AuditInstanceGuid = this._selectedAudit.AuditInstanceGild;
                }
                if (!string.IsNullOrWhiteSpace(this.SelectedActionLevel))
                {
                    // Level id by exact name; null when no level is chosen or none matches.
                    action.LevelId = this._actionPlanViewFiltersDto.UserLevels?.FirstOrDefault(x => x.Name == this.SelectedActionLevel)?.Id;
                }
                if (qi != null)
                {
                    qi.Action = action;
                }
                // Non-audit path: online, the server creates the action and its returned id is
                // kept both on the action and in ApplicationContext.ValvodexInsidentActionId;
                // offline the id stays unset. The local copy is written either way, and its guid
                // is stored in ApplicationContext.IncidentActionGuid.
                if (this._isNonAuditAction)
                {
                    // Risk matrix picks are saved only on non-audit actions; either may be null.
                    action.RiskLevelLikelihoodId = this.SelectedLikelyhood?.Id;
                    action.RiskLevelImpactDescriptorId = this.SelectedriskDescription?.Id;
                    if (NetworkConnectionIdentifier.NetworkConnectionStatus())
                    {
                        // The returned id goes through Convert.ToInt32, so a null return gives 0.
                        ApplicationContext.ValvodexInsidentActionId = await HomeVisitService.Instance.CreateNewAction(action);
                        action.Id = Convert.ToInt32(ApplicationContext.ValvodexInsidentActionId);
                    }
                    ApplicationContext.IncidentActionGuid = await GenericAuditLocalServices.Instance.CreateNonAuditActionInLocal(action);
                    await Helper.InformUser("Action Created");
                    await this._navigation.PopAsync(true);
                }
                else
                {
                    // Audit path. SaveActions only wraps the action in a question DTO; nothing is
                    // stored until the service calls below.
                    var question = SaveActions(action);
                    var mockedQuestion = new GenericQuestionDto();
                    // The server is used only when online and the audit has a non-zero
                    // AuditInstanceId; otherwise action.Id stays 0 and only the local save below
                    // runs.
                    if (NetworkConnectionIdentifier.NetworkConnectionStatus() && this._selectedAudit.AuditInstanceId != 0)
                    {
                        // With selected answers the action is sent inside the question and its id
                        // is read from the first returned answer; without answers it is a section
                        // action, sent on its own with AuditInstanceId cleared, after which the
                        // section instance is updated to reference the new id.
                        if (this._selectedAudit.SelectedAnswers != null && this._selectedAudit.SelectedAnswers.ToList().Count > 0)
                        {
                            var result = await GenericAuditService.Instance.CreateNewAction(question);
                            if (result != null)
                            {
                                mockedQuestion.SelectedAnswers = result.SelectedAnswers;
                                action.Id = Convert.ToInt32(mockedQuestion.SelectedAnswers?.ToList()[0]?.ActionId);
                            }
                        }
                        else
                        {

                            action.AuditInstanceId = null;
                            var relatedKloeList = await HomeVisitService.Instance.CreateNewAction(action);
                            action.Id = Convert.ToInt32(relatedKloeList);
                            await GenericAuditService.Instance.UpdateSectionInstance(
                                 new AuditSectionInstances
                                 {
                                     ActionId = action.Id,
                                     AuditInstanceId = this._selectedAudit.AuditInstanceId,
                                     SectionId = this._selectedAudit.SectionId
                                 });
                            action.SectionId = this._selectedAudit.SectionId;
                        }
                    }
                    // The local save receives the server id or 0; its result carries the local
                    // ActionGuid and ActionId used below. A null result skips every cache update
                    // and the suggestion timeline.
                    var localResponse = await GenericAuidtInstanceLocalService.Instance.CreateNewActionInLocal(action, action.Id, this._isFromValvodexInsedentForm);
                    // Patches the locally cached audit JSON so the audit shows the question or
                    // section as having an action; skipped for actions opened from an incident
                    // form.
                    if (localResponse != null && !this._isFromIncidentFrom)
                    {
                        // Reads the cached details by the audit's id and guid; the guid text is
                        // parsed with new Guid, which throws for text that is not a guid, landing
                        // in the catch after the saves above have already run.
                        var auditInstanceDetailsDto = await GenericAuditInstanceService.Instance.AuditInstanceDetailsFromLocal(this._selectedAudit.AuditInstanceId, new Guid(this._selectedAudit.AuditInstanceGild));
                        if (auditInstanceDetailsDto != null && auditInstanceDetailsDto.Questions != null && auditInstanceDetailsDto.Questions.ToList().Count > 0 && this._selectedAudit.SelectedAnswers != null && this._selectedAudit.SelectedAnswers.ToList().Count > 0)
                        {
                            // Top-level questions and their sub-questions are flattened into one
                            // list so the current question is found at either depth; it is matched
                            // by Id when non-zero, otherwise by QuestionInstanceGuid.
                            var questions = new List<QuestionInstanceDetailsDto>();
                            questions.AddRange(auditInstanceDetailsDto.Questions);
                            foreach (var questionInstance in auditInstanceDetailsDto.Questions)
                            {
                                if (questionInstance.SubQuestions != null && questionInstance.SubQuestions.ToList().Count > 0)
                                {
                                    questions.AddRange(questionInstance.SubQuestions);
                                }
                            }
                            QuestionInstanceDetailsDto currentQuestion;
                            if (this._selectedAudit.Id != 0)
                            {
                                currentQuestion = questions.FirstOrDefault(x => x.Id == this._selectedAudit.Id);
                            }
                            else
                            {
                                currentQuestion = questions.FirstOrDefault(x => x.QuestionInstanceGuid == this._selectedAudit.QuestionInstanceGuid);
                            }
                            if (currentQuestion != null)
                            {
                                // Marks the first answer as having an action, clears its comment
                                // and stores the server action id, or 0 when no server call
                                // returned one.
                                currentQuestion.SelectedAnswers.ToList()[0].ActionCreated = true;
                                currentQuestion.SelectedAnswers.ToList()[0].Comment = null;
                                currentQuestion.SelectedAnswers.ToList()[0].ActionId = mockedQuestion.SelectedAnswers?.ToList()[0]?.ActionId ?? 0;
                                questions.ToList()[questions.IndexOf(currentQuestion)] = currentQuestion;
                                // For a sub-question the parent entry is found by its guid and the
                                // answers are reassigned there; a top-level question gets its
                                // answers reassigned directly.
                                if (!string.IsNullOrWhiteSpace(currentQuestion.ParentQuestionInstanceGuid))
                                {
                                    var parentQuestion = auditInstanceDetailsDto.Questions.FirstOrDefault(x => x.QuestionInstanceGuid == currentQuestion.ParentQuestionInstanceGuid);
                                    if (parentQuestion != null && parentQuestion.SubQuestions != null && parentQuestion.SubQuestions.ToList().Count > 0)
                                    {
                                        var subQuestion = parentQuestion.SubQuestions.FirstOrDefault(x => x.QuestionInstanceGuid == currentQuestion.QuestionInstanceGuid);
                                        if (subQuestion != null)
                                        {
                                            parentQuestion.SubQuestions.ToList()[parentQuestion.SubQuestions.IndexOf(subQuestion)].SelectedAnswers = subQuestion.SelectedAnswers;
                                            auditInstanceDetailsDto.Questions.ToList()[auditInstanceDetailsDto.Questions.IndexOf(parentQuestion)].SelectedAnswers = parentQuestion.SelectedAnswers;
                                        }
                                    }
                                }
                                else
                                {
                                    auditInstanceDetailsDto.Questions.ToList()[auditInstanceDetailsDto.Questions.IndexOf(currentQuestion)].SelectedAnswers = currentQuestion.SelectedAnswers;

                                }
                            }

                            // The cached JSON row is found by AuditInstanceId when the instance
                            // has a server id, else by AuditInstanceGuid, and its
                            // GenericAuditString is replaced by the re-serialized details; with no
                            // row nothing is written.
                            if (auditInstanceDetailsDto.Id != 0)
                            {
                                var questionInstanceString = await LocalDatabaseService.Instance.GenericAuditInstanceStringTable
                    .Where(x => x.AuditInstanceId == auditInstanceDetailsDto.Id).FirstOrDefaultAsync();
                                if (questionInstanceString != null)
                                {
                                    questionInstanceString.GenericAuditString = JsonConvert.SerializeObject(auditInstanceDetailsDto);

                                    var instanceString = await LocalDatabaseService.Instance.UpdateAsync(questionInstanceString);
                                }
                            }
                            else
                            {
                                Guid auditInstanceGuid = new Guid(auditInstanceDetailsDto.AuditInstanceGuid);
                                var questionInstanceString = await LocalDatabaseService.Instance.GenericAuditInstanceStringTable.Where(x => x.AuditInstanceGuid == auditInstanceGuid).FirstOrDefaultAsync();
                                if (questionInstanceString != null)
                                {
                                    questionInstanceString.GenericAuditString = JsonConvert.SerializeObject(auditInstanceDetailsDto);

                                    var instanceString = await LocalDatabaseService.Instance.UpdateAsync(questionInstanceString);
                                }
                            }

                        }
                        else if (auditInstanceDetailsDto != null && this._selectedAudit.SelectedAnswers == null && (auditInstanceDetailsDto.Sections.FirstOrDefault(x => x.Id == this._selectedAudit.SectionId) != null))
                        {
                            var isSectionExist = auditInstanceDetailsDto.Sections.FirstOrDefault(x => x.Id == this._selectedAudit.SectionId);
                            isSectionExist.ActionGuid = localResponse.ActionGuid;
                            isSectionExist.ActionId = localResponse.ActionId;
                            if (auditInstanceDetailsDto.Id != 0)
                            {
                                var questionInstanceString = await LocalDatabaseService.Instance.GenericAuditInstanceStringTable
                    .Where(x => x.AuditInstanceId == auditInstanceDetailsDto.Id).FirstOrDefaultAsync();
                                if (questionInstanceString != null)
                                {
                                    questionInstanceString.GenericAuditString = JsonConvert.SerializeObject(auditInstanceDetailsDto);

                                    var instanceString = await LocalDatabaseService.Instance.UpdateAsync(questionInstanceString);
                                }
                            }
                            else
                            {
                                Guid auditInstanceGuid = new Guid(auditInstanceDetailsDto.AuditInstanceGuid);
                                var questionInstanceString = await LocalDatabaseService.Instance.GenericAuditInstanceStringTable.Where(x => x.AuditInstanceGuid == auditInstanceGuid).FirstOrDefaultAsync();
                                if (questionInstanceString != null)
                                {
                                    questionInstanceString.GenericAuditString = JsonConvert.SerializeObject(auditInstanceDetailsDto);

                                    var instanceString = await LocalDatabaseService.Instance.UpdateAsync(questionInstanceString);
                                }
                            }

                        }
                    }
                    // Records how the user changed a suggested action's title and description.
                    // Both saves run as unawaited tasks that only log failures, so the page closes
                    // without waiting; the server copy is sent only when online and the suggestion
                    // has a non-zero AuditInstanceId, and the local copy each time this block
                    // runs.
                    if (localResponse != null && !this._isFromIncidentFrom && this._suggestedActionRequiredModel != null)
                    {
                        var suggestedActionDetailsDto =
                            this.GetSuggestedActionTimeLineDt(this._suggestedActionRequiredModel, mockedQuestion.SelectedAnswers?.ToList()[0]?.ActionId);
                        if (suggestedActionDetailsDto != null)
                        {
                            suggestedActionDetailsDto.ActionGuild = localResponse.ActionGuid;
                            if (NetworkConnectionIdentifier.NetworkConnectionStatus() && this._suggestedActionRequiredModel.AuditInstanceId != 0)
                            {
                                Task.Run(async () =>
                                {
                                    try
                                    {
                                        await GenericAuditService.Instance.SaveSuggestedActionTimeLineDetailsToServer(suggestedActionDetailsDto);
                                    }
                                    catch (Exception ex)
                                    {
                                        LoggingManager.Error(ex);
                                    }
                                });
                            }
                            Task.Run(async () =>
                            {
                                try
                                {
                                    await GenericAuditLocalServices.Instance.SaveSuggestedActionTimeLineDetailsToLocal(suggestedActionDetailsDto);
                                }
                                catch (Exception ex)
                                {
                                    LoggingManager.Error(ex);
                                }
                            });
                        }
                    }
                    // The caller's lists are refreshed before the confirmation and the page pop.
                    await this._refreshLists();
                    await Helper.InformUser("Action Created");
                    await this._navigation.PopAsync(true);
                }
                // Set only when one of the save paths completes without an exception; the
                // permission early returns and the catch never reach it.
                ApplicationContext.IsFromActionRequiredView = true;
                LoggingManager.Exit("InsertActionCommandHandler", this._currentPage);
                BusyCounter--;
            }
            catch (Exception ex)
            {
                BusyCounter--;
                LoggingManager.Error(ex);
            }
        }
        /// <summary>
        /// Pairs the suggestion's original title and description with the edited values now on the
        /// form; actionId is the id read from the server response and is null when no server call
        /// returned answers.
        /// </summary>
        private SuggestedActionTimeLineDto GetSuggestedActionTimeLineDt(SuggestedActionRequiredModel suggestedActionRequiredModel, int? actionId)
        {
            return new SuggestedActionTimeLineDto
            {
                ActionId = actionId,
                AuditInstanceId = suggestedActionRequiredModel.AuditInstanceId,
                IsActive = true,
                NewDescription = this.ShortDescription,
                NewTitle = this.ActionTitle,
                OldDescription = suggestedActionRequiredModel.SuggestedActionDescription,
                OldTitle = suggestedActionRequiredModel.SuggestedActionTitle,
                QuestionInstanceId = suggestedActionRequiredModel.QuestionInstanceId,
                QuestionInstanceGuid = suggestedActionRequiredModel.QuestionInstanceGuid,
                AuditInstanceGuid = suggestedActionRequiredModel.AuditInstanceGuid
            };
        }
        /// <summary>
        /// Builds the question DTO sent to the server by copying the selected audit's fields;
        /// SelectedAnswers is the audit's own collection, whose first answer was assigned the
        /// action in InsertActionCommandHandler.
        /// </summary>
        private GenericQuestionDto SaveActions(Actions actions)
        {
            var anwersList = new List<AnswerDto> { new AnswerDto { Action = actions } };
            var question = new GenericQuestionDto
            {
                Id = _selectedAudit.Id,
                QuestionInstanceCustomId = _selectedAudit.QuestionInstanceCustomId,
                AnswerTypeDescription = _selectedAudit.AnswerTypeDescription,
                AuditInstanceId = _selectedAudit.AuditInstanceId,
                QuestionTypeId = _selectedAudit.QuestionTypeId,
                QuestionHeading = _selectedAudit.QuestionHeading,
                Question = _selectedAudit.Question,
                IsAnswerRequired = _selectedAudit.IsAnswerRequired,
                QuestionInstanceStatusId = _selectedAudit.QuestionInstanceStatusId,
                QuestionInstanceStatusDescription = _selectedAudit.QuestionInstanceStatusDescription,
                ParentId = _selectedAudit.ParentId,
                HasComment = _selectedAudit.HasComment,
                QuestionComment = _selectedAudit.QuestionComment,
                InfectionControlQuestionTypeId = _selectedAudit.InfectionControlQuestionTypeId,
                RequiresDateAudited = _selectedAudit.RequiresDateAudited,
                AuditedDate = _selectedAudit.AuditedDate,
                DefinitionOrTerms = _selectedAudit.DefinitionOrTerms,
                MattressTypeName = _selectedAudit.MattressTypeName,
                SelectedMattressTypeId = _selectedAudit.SelectedMattressTypeId,
                SubQuestions = _selectedAudit.SubQuestions,
                SelectedAnswers = _selectedAudit.SelectedAnswers,
                Answers = _selectedAudit.Answers,
                QuestionInstanceGuid = _selectedAudit.QuestionInstanceGuid,
                AuditInstanceGild = _selectedAudit.AuditInstanceGild,
            };
            return question;
        }
        /// <summary>
        /// Sets each required label red when its flag is false; the constructor passes false for
        /// every flag, so the form opens with every required label red.
        /// </summary>
        private void HighlightMandatoryFields(bool islevelFilled = false, bool isTitleGiven = false, bool isDescriptionFilled = false, bool isPriorityFilled = false, bool isDeadlineFilled = false, bool isownerFilled = false, bool isResponsibleFilled = false, bool isActionStatusFilled = false)
        {
            try
            {
                LevelFieldTextColour = islevelFilled ? Color.FromHex("323232") : Color.Red;
                ActionTitleFieldTextColour = isTitleGiven ? Color.FromHex("") : Color.Red;
                ShortDescriptionTextColour = isDescriptionFilled ? Color.FromHex("323232") : Color.Red;
                PriorityFieldTextColour = isPriorityFilled ? Color.FromHex("323232") : Color.Red;
                DeadlineFieldTextColour = isDeadlineFilled ? Color.FromHex("323232") : Color.Red;
                CategoryFieldTextColour = isDeadlineFilled ? Color.FromHex("323232") : Color.Red;
                MandatoryOwnerTextColour = isownerFilled ? Color.FromHex("323232") : Color.Red;
                MandatoryEmployeeFieldTextColour = isResponsibleFilled ? Color.FromHex("323232") : Color.Red;
                ActionStatusFieldTextColour = isActionStatusFilled ? Color.FromHex("323232") : Color.Red;
            }
            catch (Exception ex)
            {
                LoggingManager.Error(ex);
            }
        }
        /// <summary>
        /// Recomputes and returns IsInsertButtonEnabled. Outside incident forms it requires title,
        /// description, due date, category, status, and a level whenever the level picker is
        /// visible; incident forms skip the level. Priority is added while its picker is visible.
        /// When these hold, any owner or responsible field configured as mandatory must also be
        /// filled, by either the picker or the typed name.
        /// </summary>
        public bool IsRequiredValuesEntered()
        {
            LoggingManager.Enter("IsRequiredValuesEntered", this._currentPage);
            bool isValuesEntered;
            if (!IsFromValvodex)
            {
                isValuesEntered = !string.IsNullOrWhiteSpace(ActionTitle) && !string.IsNullOrWhiteSpace(ShortDescription)
                    && !string.IsNullOrWhiteSpace(DueDate.ToString()) && !string.IsNullOrWhiteSpace(Category) && !string.IsNullOrWhiteSpace(ActionStatus)
                    && (!IsActionLevelsVisible || !string.IsNullOrWhiteSpace(SelectedActionLevel));
            }
            else
            {
                // Valvodex incident forms need the same fields except the action level.
                isValuesEntered = !string.IsNullOrWhiteSpace(ActionTitle) && !string.IsNullOrWhiteSpace(ShortDescription)
                    && !string.IsNullOrWhiteSpace(DueDate.ToString()) && !string.IsNullOrWhiteSpace(Category) && !string.IsNullOrWhiteSpace(ActionStatus);
            }
            if (IsPriorityVisible && string.IsNullOrWhiteSpace(Priority))
            {
                isValuesEntered = false;
            }
            if (this._actionPlanViewFiltersDto?.UserLevels != null)
            {
                if (SelectedActionLevel != null)
                {
                    if (ActionStatus == "Completed")
                    {
                        IsInsertButtonEnabled = this._actionPlanViewFiltersDto?.UserLevels.FirstOrDefault(x => x.Name == SelectedActionLevel)?.Permissions.Any(item => item.Contains("Complete")) ?? false;
                    }
                    else if (ActionStatus.Contains("Validated"))
                    {
                        IsInsertButtonEnabled = this._actionPlanViewFiltersDto?.UserLevels.FirstOrDefault(x => x.Name == SelectedActionLevel)?.Permissions.Any(item => item.Contains("Validate")) ?? false;
                    }
                }
            }
            else
            {
                IsInsertButtonEnabled = false;
            }
            // Example: owner and responsible both mandatory, owner picked, responsible blank gives
            // a disabled button; typing a responsible name then enables it. With neither
            // mandatory, the required fields alone enable saving.
            if (isValuesEntered)
            {
                if (_isOwnerMandatory || _isResponsiblePersonMadatory)
                {
                    if (_isOwnerMandatory)
                    {
                        IsInsertButtonEnabled = !string.IsNullOrWhiteSpace(OwnerNameEntered) || !string.IsNullOrWhiteSpace(OwnerName);
                    }
                    if (_isResponsiblePersonMadatory)
                    {
                        IsInsertButtonEnabled = (!_isOwnerMandatory || IsInsertButtonEnabled) && (!string.IsNullOrWhiteSpace(ResponsibleNameEntered) || !string.IsNullOrWhiteSpace(ResponsibleName));
                    }
                }
                else
                {
                    IsInsertButtonEnabled = true;
                }
            }
            else if (!string.IsNullOrWhiteSpace(ActionTitle) && !string.IsNullOrWhiteSpace(ShortDescription) && !string.IsNullOrWhiteSpace(Priority)
                && !string.IsNullOrWhiteSpace(DueDate.ToString()) && !string.IsNullOrWhiteSpace(Category) && !string.IsNullOrWhiteSpace(ActionStatus)
                && (!IsActionLevelsVisible || !string.IsNullOrWhiteSpace(SelectedActionLevel)))
            {
                if (_isOwnerMandatory || _isResponsiblePersonMadatory)
                {
                    if (_isOwnerMandatory)
                    {
                        IsInsertButtonEnabled = !string.IsNullOrWhiteSpace(OwnerNameEntered) || !string.IsNullOrWhiteSpace(OwnerName);
                    }
                    if (_isResponsiblePersonMadatory)
                    {
                        if (!string.IsNullOrWhiteSpace(ResponsibleNameEntered) || !string.IsNullOrWhiteSpace(ResponsibleName))
                        {
                            MandatoryEmployeeFieldTextColour = Color.FromHex("#323232");
                            IsInsertButtonEnabled = true;
                        }
                        else
                        {
                            MandatoryEmployeeFieldTextColour = Color.Red;
                            IsInsertButtonEnabled = false;
                        }
                    }
                }
                else
                {
                    IsInsertButtonEnabled = true;
                }
            }
            else
            {
                IsInsertButtonEnabled = false;
            }
            LoggingManager.Exit("IsRequiredValuesEntered", this._currentPage);
            return IsInsertButtonEnabled;
        }
        /// <summary>
        /// Opens the picker and re-ticks entries whose Id is in the current selection; it never
        /// clears ticks, so earlier ticks stay visible.
        /// </summary>
        private void KloeCommandHandler()
        {
            try
            {
                KloeVisibility = true;
                if (SelectedKloes != null && SelectedKloes.Count > 0 && RelatedKloeToList.Count > 0)
                {
                    foreach (var section in RelatedKloeToList)
                    {
                        foreach (var singleKleo in section)
                        {
                            if (SelectedKloes.FirstOrDefault(x => x.Id == singleKleo.Id) != null)
                            {
                                singleKleo.TickMarkVisibility = true;
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                LoggingManager.Error(ex);
            }
        }
        /// <summary>
        /// Ticks every KLOE in both lists and selects all of them from the copy, so entries hidden
        /// by the current search are selected too; nothing is committed until DoneCommandHandler
        /// runs.
        /// </summary>
        private void SelectAllCommandHandler()
        {
            try
            {
                RelatedKloeToList.ForEach(x => x.ForEach(y => y.IsKloeSelected = true));
                RelatedKloeToListCopy.ForEach(x => x.ForEach(y => y.IsKloeSelected = true));
                var selectedKloes = new List<AuditKLOE>();
                foreach (var section in RelatedKloeToListCopy)
                {
                    foreach (var kloe in section)
                    {
                        selectedKloes.Add(kloe);
                        kloe.TickMarkVisibility = true;
                    }
                }
                SelectedKloes = selectedKloes;
            }
            catch (Exception ex)
            {
                LoggingManager.Error(ex);
            }
        }
        /// <summary>
        /// Commits the selection. Names are joined with commas: A and B build ",A,B" and the
        /// leading comma is dropped to give "A,B" in _relatedKloes, while an empty selection leaves
        /// _relatedKloes as it was. The label counts against every KLOE in the copy, for example "2
        /// of 12 selected", or reads "Please select" when nothing is chosen.
        /// </summary>
        private void DoneCommandHandler()
        {
            try
            {
                LoggingManager.Enter("DoneCommandHandler", this._currentPage);
                RelatedKloeToList.ForEach(x => x.ForEach(y => y.IsKloeSelected = false));
                var selectedCount = SelectedKloes.Count();
                _selectedKleoCount = selectedCount;
                var relatedKloes = new StringBuilder();
                foreach (var kloe in SelectedKloes)
                {
                    relatedKloes.Append(",");
                    relatedKloes.Append(kloe.KLOEname);
                }
                if (relatedKloes.Length > 0)
                {
                    relatedKloes.Remove(0, 1);
                    _relatedKloes = relatedKloes.ToString();
                }
                var totalCount = 0;
                foreach (var section in RelatedKloeToListCopy)
                {
                    totalCount += section.Count;
                }
                if (selectedCount > 0)
                {
                    SelectedKloeText = _selectedKleoCount + " of " + totalCount + " selected";
                }
                else
                {
                    SelectedKloeText = "Please select";
                }
                KloeVisibility = false;
                SelectedKloesCopy = SelectedKloes;
                LoggingManager.Exit("DoneCommandHandler", this._currentPage);
            }
            catch (Exception ex)
            {
                LoggingManager.Error(ex);
            }
        }
        /// <summary>
        /// Clears the selection and rebuilds both lists from Kloes with every tick off; the label,
        /// _relatedKloes and the committed copy keep their previous values, and the popup stays
        /// open.
        /// </summary>
        private void CancelSelectionCommandHandler()
        {
            try
            {
                LoggingManager.Enter("CancelSelectionCommandHandler", this._currentPage);
                RelatedKloeToListCopy = this.Kloes?.Select(this.ConvertDtoToModel).ToList();
                RelatedKloeToList = RelatedKloeToListCopy;
                foreach (var section in RelatedKloeToListCopy)
                {
                    foreach (var kloe in section)
                    {
                        kloe.TickMarkVisibility = false;
                    }
                }
                SelectedKloes = new List<AuditKLOE>();
                LoggingManager.Exit("CancelSelectionCommandHandler", this._currentPage);
            }
            catch (Exception ex)
            {
                LoggingManager.Error(ex);
            }
        }
        /// <summary>
        /// Keeps only entries that are ticked and not flagged IsKloeSelected, rebuilds the lists
        /// from Kloes with ticks matching that selection, drops duplicates by KLOE name keeping the
        /// first, then commits through DoneCommandHandler. Example: A ticked, B ticked and flagged,
        /// C unticked gives the selection [A].
        /// </summary>
        private void ClosePopUpCommandHandler()
        {
            try
            {
                SelectedKloes = new List<AuditKLOE>();
                foreach (var section in RelatedKloeToList)
                {
                    section.Where(x => x.IsKloeSelected).ForEach(x => x.TickMarkVisibility = false);
                    SelectedKloes.AddRange(section.Where(x => x.TickMarkVisibility).ToList());
                }
                RelatedKloeToListCopy = this.Kloes?.Select(this.ConvertDtoToModel).ToList();
                RelatedKloeToList = RelatedKloeToListCopy;
                RelatedKloeToList.ForEach(x => x.ForEach(y => y.IsKloeSelected = false));
                SelectedKloes = SelectedKloes.GroupBy(x => x.KLOEname).Select(x => x.FirstOrDefault()).ToList();
                DoneCommandHandler();
                KloeVisibility = false;
            }
            catch (Exception ex)
            {
                LoggingManager.Error(ex);
            }
        }
        /// <summary>
        /// Filters by case-insensitive prefix of the KLOE name, keeping only sections with at least
        /// one match and only their matching entries; "sa" keeps "Safe" but not "Is safe". Blank
        /// text restores the full list. The copy is rebuilt from Kloes on every call, so ticks
        /// follow SelectedKloes by name.
        /// </summary>
        private void SearchCommandHandler()
        {
            try
            {
                LoggingManager.Enter("SearchCommandHandler", this._currentPage);
                RelatedKloeToListCopy = this.Kloes?.Select(this.ConvertDtoToModel).ToList();
                if (!string.IsNullOrWhiteSpace(KloeSearchText))
                {
                    var filteredSections = new List<SectionKloesModel>();
                    if (RelatedKloeToListCopy != null)
                    {
                        foreach (var section in RelatedKloeToListCopy)
                        {
                            var matchingKloes = section.Where(x => x.KLOEname.ToLower().StartsWith(KloeSearchText.ToLower(), StringComparison.OrdinalIgnoreCase)).ToList();
                            if (matchingKloes.Count != 0)
                            {
                                var filteredSection = new SectionKloesModel();
                                foreach (var kloe in matchingKloes)
                                {
                                    filteredSection.Add(kloe);
                                }
                                filteredSection.SectionId = section.SectionId;
                                filteredSection.SectionName = section.SectionName;
                                filteredSections.Add(filteredSection);
                            }
                        }
                    }
                    RelatedKloeToList?.Clear();
                    RelatedKloeToList = filteredSections;
                }
                else
                {
                    RelatedKloeToList = RelatedKloeToListCopy;
                }
                LoggingManager.Exit("SearchCommandHandler", this._currentPage);
            }
            catch (Exception ex)
            {
                LoggingManager.Error(ex);
            }
        }
        /// <summary>
        /// Null input gives an empty pair; an exception is logged and null is returned.
        /// </summary>
        private ActionsRelatedKloes ConvertDtoToActionsRelatedKloes(AuditKLOE auditKLOE)
        {
            try
            {
                var actionsRelatedKloes = new ActionsRelatedKloes();
                if (auditKLOE != null)
                {
                    actionsRelatedKloes.SectionId = auditKLOE.SectionId;
                    actionsRelatedKloes.KloeId = auditKLOE.Id;
                }
                return actionsRelatedKloes;
            }
            catch (Exception ex)
            {
                LoggingManager.Error(ex);
                return null;
            }
        }
        private List<AuditKLOE> ConvertDtoToModelForSelectAll(SectionKloesDto totalList)
        {
            try
            {
                var kloeList = new List<AuditKLOE>();
                if (totalList.Kloes != null && totalList.Kloes.Any())
                {
                    foreach (var kloe in totalList.Kloes)
                    {
                        kloe.TickMarkVisibility = true;
                        kloeList.Add(kloe);
                    }
                }
                return kloeList;
            }
            catch (Exception ex)
            {
                LoggingManager.Error(ex);
                return null;
            }
        }
        /// <summary>
        /// Wraps one section's KLOEs in a model and sets each tick by name match against
        /// SelectedKloes, so ticks survive every rebuild; a section with no KLOEs gives an empty
        /// model that still carries the section id and name. Errors are logged and null is
        /// returned.
        /// </summary>
        private SectionKloesModel ConvertDtoToModel(SectionKloesDto totalList)
        {
            try
            {
                var sectionKloes = new SectionKloesModel();
                if (totalList.Kloes != null && totalList.Kloes.Any())
                {
                    foreach (var kloes in totalList.Kloes)
                    {
                        var selectedKloe = SelectedKloes.FirstOrDefault(x => x.KLOEname == kloes.KLOEname);
                        kloes.TickMarkVisibility = selectedKloe != null;
                        sectionKloes.Add(kloes);
                    }
                }
                sectionKloes.SectionId = totalList.SectionId;
                sectionKloes.SectionName = totalList.SectionName;
                return sectionKloes;
            }
            catch (Exception ex)
            {
                LoggingManager.Error(ex);
                return null;
            }
        }
    }
}
