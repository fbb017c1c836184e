/*
 * Holds the bindable state for one audit screen: visibility flags, colours, risk and rating text,
 * and the question, section-folder, timeline, impact and action lists. Each value is a property
 * whose setter stores it and raises a change notification through the inherited OnPropertyChanged.
 * The constructor registers the instance in ApplicationContext, keeps the navigation, audit model
 * and audit instance, runs InitializeData and only then creates the relay commands. A few setters
 * do more than notify: the folder and sections flags together drive the folder-and-sections bar,
 * the submitted date decides reopen visibility, auditor and outcome text pick field colours, the
 * timeline list sets its own height, and a non-empty questions list is pushed to a view held in
 * ApplicationContext. No setter compares the old and new values, so every assignment raises a
 * notification, even when the value is unchanged.
 */
using Evsavik.Dtos.Audits;
using Evsavik.Helpers;
using Evsavik.Models;
using Evsavik.Models.Audit;
using Evsavik.ViewModel.Base;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Xamarin.Forms;

namespace Evsavik.ViewModel.GenericAudits
{
    public partial class GenericAuditViewModel : ViewModelBase
    {
        private int _auditInstanceId;
        private bool _sectionsVisibility;
        private bool _isFoldersListVisible;
        private Color _yesBtnColor;
        private Color _noBtnColor;
        private Color _currentAuditRateBackground;
        private Color _auditStatusColor;
        private Color _previousAuditStatusColor;
        private Color _previousRiskLevelStatusColor;
        private Color _previousAuditRateBackgroundColor;
        private Color _isQuestionsColour;
        private Color _isActionsColour;
        private Color _isSummaryColour;
        private Color _reportColor;
        private Color _auditedByTextColour;
        private Color _actionmandatorybackgroundColour;
        private Color _auditRatingFieldColour;
        private double _timelinefilterHeight;
        private double _timeLineHeight;
        private bool _previousAuditRiskDetailsVisibility;
        private bool _isRiskenable;
        private bool _manageActionsVisibility;
        private bool _questionVisibility;
        private bool _searchImageVisiblity;
        private bool _searchvisibility;
        private bool _summaryVisibility;
        private bool _sectionVisiblity;
        private bool _isNAButtonVisibility;
        private bool _residentSelectionVisibility;
        private bool _commentControlVisibility;
        private bool _newResidentVisibility;
        private bool _isResidentDetailsVisibility;
        private bool _isResidentSelectionEnabled;
        private bool _auditDetailsVisibility;
        private bool _isSelectResidentVisibility;
        private bool _isResidentPickerVisibility;
        private bool _isEditEnable;
        private bool _canConductAudit;
        private bool _newEmployeeVisibility;
        private bool _employeeSelectionVisibility;
        private bool _isEmployeeDetailsVisibility;
        private bool _isSelectEmployeeVisibility;
        private bool _alertVisibility;
        private bool _actionsListVisibility;
        private bool _isSubmitEnabled;
        private bool _isDiscardEnabled;
        private bool _isFinalizedStackVisble;
        private bool _isSubmitStackVisble;
        private bool _auditReportVisibility;
        private bool _isPickerEnable;
        private bool _timelineAlertVisibility;
        private bool _actionTimeLineListVisibility;
        private bool _isSaveCommentEnabled;
        private bool _isOverAllCommentEnable;
        private bool _impactsVisibility;
        private bool _isFirstTime;
        private bool _auditIOSReportVisibility;
        private bool _auditAndroidReportVisibility;
        private bool _isOnlyActions;
        private bool _isQuestionsButtonEnabled;
        private bool _noRiskAlertForCurrentAuditVisibility;
        private bool _noRatingAlertForCurrentAuditVisibility;
        private bool _noRiskAlertForPreviousAuditVisibility;
        private bool _noRatingAlertForPreviousAuditVisibility;
        private bool _previousratingDetailsVisibility;
        private bool _isActionsButtonEnabled;
        private bool _riskDetailsOfCurrentAuditVisibility;
        private bool _currentAuditRatingVisibility;
        private bool _isSummaryButtonEnabled;
        private bool _isReportButtonEnabled;
        private bool _onlyActionsReportToggle;
        private bool _noPreviousRiskVisibility;
        private bool _timeLineFilterVisibility;
        /// <summary>
        /// Readonly, with no initializer and no assignment in the constructor below, so it keeps
        /// the default false for the whole life of the instance.
        /// </summary>
        private readonly bool _isEmployeeSelected;
        private bool _isResidentSelected;
        private bool _moreQuestionsButtonVisibility;
        private bool _sectionsPopUpVisibility;
        private bool _auditRatingVisibility;
        private bool _riskRequiredVisibility;
        private bool _reopenAuditVisibility;
        private bool _auditSummaryTimeLineControlVisibility;
        private bool _isOnlyActionsRadioToggle;
        private bool _editDeleteVisibility;
        private bool _isTimeEditVisible;
        private bool _timePeriodPopupVisibility;
        private bool _isFolderAndSectionsBarVisible;
        private bool _auditRatingQuestionVisibiity;
        private string _selectedSection;
        private string _homeName;
        private string _creatorName;
        private string _riskCategory;
        private string _likelihood;
        private string _levelOfhazard;
        private string _title;
        private string _riskComment;
        private string _createdDate;
        private string _submittedDate;
        private string _auditor;
        private string _overallComments;
        private string _timeLineFilterSearchText;
        private string _auditStatus;
        private string _factor;
        private string _severity;
        private string _impacts;
        private string _previousStatus;
        private string _previousAuditRating;
        private string _previousAuditFactorStatus;
        private string _previousRiskLevelStatus;
        private string _previousRiskCategory;
        private string _previousFactor;
        private string _previousSeverity;
        private string _previousLikelihood;
        private string _previousImpacts;
        private string _outcomeSelected;
        /// <summary>
        /// Public backing field for CategoryOfRisk. Code that writes this field directly skips
        /// OnPropertyChanged, so bound views do not refresh until the property itself is set. The
        /// same holds for _currentAuditlikliHood below.
        /// </summary>
        public string _categoryOfRisk;
        public string _currentAuditlikliHood;
        /// <summary>
        /// Backs CurrentAuditRiskStatus, not AuditRating; AuditRating uses the separate
        /// _auditRating field.
        /// </summary>
        private string _currentAuditRating;
        private string _auditRating;
        private string _reasonOfRejection;
        /// <summary>
        /// Public string backing ImapactsSelected. Writing it directly raises no change
        /// notification.
        /// </summary>
        public string _selectedImpactList;
        private string _selectedimpactsText;
        private string _auditReportUri;
        private string _selectedFolderName;
        private string _impactsearchText;
        private string _auditSubmittedDate;
        private string _submitAuditString;
        private int _totalAvailableImpacts;
        private AuditInstanceModel _auditInstance;
        private GenericAuditsModel _genericAuditsModel;
        /// <summary>
        /// Public field. Assigning it raises no change notification.
        /// </summary>
        public GenericQuestionModel _genericQuestionModel;
        private AuditSectionFolderDto _selectedAuditSectionFolder;
        private AuditInstanceDetailsModel _instanceDetails;
        private List<QuestionInstanceDetailsDto> _instanceQuestions;
        private List<QuestionModel> _questionsList;
        private List<AuditSectionFolderDto> _auditSectionFolders;
        private List<GenericAuditSectionModel> _sectionsList;
        private List<EmployeeDto> _employeeList;
        private List<QuestionModel> _subQuestions;
        /// <summary>
        /// Backs TimrLineItemSourceCopy. It is kept apart from _timeLineList, and only
        /// _timeLineList drives TimeLineHeight.
        /// </summary>
        private List<TimeLineModel> _timeLineListCopy;
        private List<TimeLineModel> _timeLineList;
        private List<TimeLineFilterModel> _timeLineFilterList;
        private ObservableCollection<QuestionModel> _questions;
        private List<RiskImpactsModel> _riskImpactsListCopy;
        private List<RiskImpactsModel> _riskImpactsModels;
        private List<AuditOutcomesDto> _outcomeListCopy;
        /// <summary>
        /// Public backing fields for Hazards, Categories and Likelihoods. Assigning them directly
        /// bypasses the setters' notifications.
        /// </summary>
        public List<string> _hazards;
        public List<string> _categories;
        public List<string> _likelihoods;
        private List<string> _auditorList;
        private List<string> _outcomeList;
        private ObservableCollection<GenericQuestionModel> _actionsList;
        private DateTime? _startPeriod;
        private DateTime? _endPeriod;
        private DateTime? _minimumAuditDate;
        private DateTime? _maximumAuditDate;
        private INavigation _navigation;
        private AuditInstanceDetailsDto _auditInstanceDetails;
        /// <summary>
        /// Public section lists with no notifying property here. Replacing or changing them raises
        /// no binding update.
        /// </summary>
        public List<SectionDto> _sections;
        public List<SectionDto> _allAvailableSections;
        /// <summary>
        /// Both filter copies start as empty, non-null lists, so code can add to them or enumerate
        /// them from construction onward.
        /// </summary>
        private List<TimeLineFilterModel> _timeLineFilterListCopy = new List<TimeLineFilterModel>();
        private List<TimeLineFilterModel> _timeLineFilterListCopy2 = new List<TimeLineFilterModel>();
        /// <summary>
        /// Public, mutable, and initialized empty. Adding or removing items raises no notification,
        /// because a plain List has no change events.
        /// </summary>
        public List<string> SelectedTimeLineFilterList = new List<string>();
        public List<string> ImpactSelectedList = new List<string>();
        /// <summary>
        /// Starts empty. Callers fill it in place; no property wraps it.
        /// </summary>
        public List<QuestionModel> QuestionsListForUI = new List<QuestionModel>();
        double _sectionStackHeight;
        /// <summary>
        /// Both question lists start empty and are public fields, so any holder of the view model
        /// can change them without notifying bindings.
        /// </summary>
        public List<QuestionModel> AllQuestionsForthisAudit = new List<QuestionModel>();
        public List<QuestionModel> SubQuestionsForThisAudit = new List<QuestionModel>();
        /// <summary>
        /// Defaults to the class name, kept as a string.
        /// </summary>
        private string _currentPage = "GenericAuditViewModel";
        /// <summary>
        /// The title, homeId and residentButtonVisibility arguments are not read in this body. The
        /// body registers the instance, stores its inputs, initializes data, builds commands and
        /// sets the date bounds, all inside one try block.
        /// </summary>
        public GenericAuditViewModel(string title, AuditInstanceModel auditInstance, GenericAuditsModel genericAuditsModel, int homeId, bool residentButtonVisibility, INavigation navigation)
        {
            try
            {
                // Registration comes first, so any code that reads
                // ApplicationContext.GenericAuditViewModelViewModel while InitializeData runs
                // already gets this instance.
                ApplicationContext.GenericAuditViewModelViewModel = this;
                ApplicationContext.IsGenericAuditViewModel = true;
                // Enter is paired with the Exit call at the end of the try block. If a step in
                // between throws, Exit is not logged; only the error is.
                LoggingManager.Enter(nameof(GenericAuditViewModel) + "-Contructor", nameof(GenericAuditViewModel));
                _navigation = navigation;
                _genericAuditsModel = genericAuditsModel;
                _auditInstance = auditInstance;
                // Set before InitializeData, so the toggle starts on unless InitializeData changes
                // it.
                OnlyActionsReportToggle = true;
                // Runs before any command is assigned. If it throws, control jumps to the catch,
                // and every command below stays null, along with the date bounds and
                // CanConductAudit.
                InitializeData();
                FilterFoldersCommand = new AsyncRelayCommand(FilterFoldersCommandHandler);
                TimeLineFilterCommand = new RelayCommand(TimeLineCmdHandler);
                TimeLineFilterDoneCommand = new RelayCommand(TimeLineDoneCmdHandler);
                SelectAllFiltersCommand = new RelayCommand(SelectAllFiltersCmdHandler);
                ClearAllFiltersCommand = new RelayCommand(ClearAllFiltersCommandHandler);
                CustomTimeLineFilterCancelCommand = new RelayCommand(CustomTimeLineFilterCancelCommandHandler);
                DiscardAuditCommand = new RelayCommand(DiscardAuditCommandHandler);
                SubmitCommand = new RelayCommand(SubmitCommandHandler);
                SaveOverAllCommand = new AsyncRelayCommand(SaveoverAllCmdHandler);
                AddCommentCancelCommand = new RelayCommand(CommentCancelCommandHandler);
                SaveCommand = new RelayCommand(SaveCommandHandler);
                ImpactsCommand = new RelayCommand(ImapactsCmdHandler);
                SelectAllImpactsCommand = new RelayCommand(SelecteAllImpactsCmdHandler);
                ClearAllImpactsCommand = new RelayCommand(ClearAllImpactsCmdhandler);
                RiskImapctsPopOverControlDoneCommand = new RelayCommand(RiskImpactPopOverCmdHandler);
                ReopenAuditCommand = new RelayCommand(ReopenAuditCommandHandler);
                EditTimePeriodCommand = new RelayCommand(EditTimePeriodCommandHandler);
                SaveTimePeriodCommand = new RelayCommand(SaveTimePeriodCommandHandler);
                CancelTimePeriodCommand = new RelayCommand(CancelTimePeriodCommandHandler);
                GoToHomeCommand = new RelayCommand(GoToHomeCommandHandler);
                VillagedPopOverCancelCommand = new RelayCommand(VillagedPopOverCancelCmdHandler);
                // MaxValue and MinValue leave the audit date range effectively unbounded until
                // other code narrows it.
                MaximumAuditDate = DateTime.MaxValue;
                MinimumAuditDate = DateTime.MinValue;
                // Read from the shared ApplicationContext.CurrentGenericAuditsModel, not from the
                // genericAuditsModel argument. If that context model is null, the member access
                // throws, and the exception is caught and logged below.
                CanConductAudit = ApplicationContext.CurrentGenericAuditsModel.CanConduct;
                LoggingManager.Exit(nameof(GenericAuditViewModel) + "-Contructor", nameof(GenericAuditViewModel));
            }

            catch (Exception exception)
            {
                // The exception is logged and not rethrown, so the caller still receives an
                // instance in which only the steps before the failure have run.
                LoggingManager.Error(exception);
            }
        }
        /// <summary>
        /// Nullable, so a binding can clear it. The setter stores any value without checking it
        /// against MinimumAuditDate or MaximumAuditDate.
        /// </summary>
        public DateTime? StartPeriod
        {
            set
            {
                _startPeriod = value;
                OnPropertyChanged(nameof(StartPeriod));
            }
            get
            {
                return _startPeriod;
            }
        }

        public DateTime? EndPeriod
        {
            set
            {
                _endPeriod = value;
                OnPropertyChanged(nameof(EndPeriod));
            }
            get
            {
                return _endPeriod;
            }
        }

        /// <summary>
        /// Starts at DateTime.MinValue from the constructor. The setter only stores and notifies;
        /// it does not enforce any order against MaximumAuditDate.
        /// </summary>
        public DateTime? MinimumAuditDate
        {
            set
            {
                _minimumAuditDate = value;
                OnPropertyChanged(nameof(MinimumAuditDate));
            }
            get
            {
                return _minimumAuditDate;
            }
        }

        /// <summary>
        /// Normally written by the TimrLineItemSource setter as item count times 150, or 0 for an
        /// empty or null list.
        /// </summary>
        public double TimeLineHeight
        {
            set
            {
                _timeLineHeight = value;
                OnPropertyChanged(nameof(TimeLineHeight));
            }
            get
            {
                return _timeLineHeight;
            }
        }

        public DateTime? MaximumAuditDate
        {
            set
            {
                _maximumAuditDate = value;
                OnPropertyChanged(nameof(MaximumAuditDate));
            }
            get
            {
                return _maximumAuditDate;
            }
        }

        /// <summary>
        /// Storing a non-blank date makes the setter run the reopen check. A null, empty or
        /// whitespace-only date hides reopen outright.
        /// </summary>
        public string AuditSubmittedDate
        {
            set
            {
                _auditSubmittedDate = value;
                OnPropertyChanged(nameof(AuditSubmittedDate));
                // The getter returns the field stored two lines above, so the test sees the new
                // value. For example, "  " is whitespace-only, so it goes to the else branch.
                if(!string.IsNullOrWhiteSpace(AuditSubmittedDate))
                {
                    // The reopen decision is made by CheckForAuditreopenVisibiity only when a date
                    // is present. The setter itself never sets ReopenAuditVisibility to true.
                    CheckForAuditreopenVisibiity();
                }
                else
                {
                    ReopenAuditVisibility = false;
                }
            }
            get
            {
                return _auditSubmittedDate;
            }
        }

        public string AuditReportUri
        {
            set
            {
                _auditReportUri = value;
                OnPropertyChanged(nameof(AuditReportUri));
            }
            get
            {
                return _auditReportUri;
            }
        }

        /// <summary>
        /// Backed by _sectionStackHeight, which is declared without an access modifier and is
        /// therefore private.
        /// </summary>
        public double SectionsStackHeight
        {
            set
            {
                _sectionStackHeight = value;
                OnPropertyChanged(nameof(SectionsStackHeight));
            }
            get
            {
                return _sectionStackHeight;
            }
        }

        public double TimeLinefilterHeight
        {
            set
            {
                _timelinefilterHeight = value;
                OnPropertyChanged(nameof(TimeLinefilterHeight));
            }
            get
            {
                return _timelinefilterHeight;
            }
        }

        public string HomeName
        {
            set
            {
                _homeName = value;
                // The string literal must match the property name exactly for bindings to refresh.
                // Renaming the property without changing the literal silently stops notifications.
                // The same holds for every setter below that passes a literal instead of nameof.
                OnPropertyChanged("HomeName");
            }
            get
            {
                return _homeName;
            }
        }

        public string CreatorName
        {
            set
            {
                _creatorName = value;
                OnPropertyChanged("CreatorName");
            }
            get
            {
                return _creatorName;
            }
        }

        /// <summary>
        /// Backs _riskCategory. It is separate from CategoryOfRisk (_categoryOfRisk) and
        /// PreviousCategory (_previousRiskCategory).
        /// </summary>
        public string Category
        {
            set
            {
                _riskCategory = value;
                OnPropertyChanged("Category");
            }
            get
            {
                return _riskCategory;
            }
        }

        public string CreatedDate
        {
            set
            {
                _createdDate = value;
                OnPropertyChanged("CreatedDate");
            }
            get
            {
                return _createdDate;
            }
        }

        public string Likelihood
        {
            set
            {
                _likelihood = value;
                OnPropertyChanged("Likelihood");
            }
            get
            {
                return _likelihood;
            }
        }

        public string LevelOfHazard
        {
            set
            {
                _levelOfhazard = value;
                OnPropertyChanged("LevelOfHazard");
            }
            get
            {
                return _levelOfhazard;
            }
        }

        public string Title
        {
            set
            {
                _title = value;
                OnPropertyChanged("Title");
            }
            get
            {
                return _title;
            }
        }

        public string SubmittedDate
        {
            set
            {
                _submittedDate = value;
                OnPropertyChanged("SubmittedDate");
            }
            get
            {
                return _submittedDate;
            }
        }

        public string OverallComments
        {
            set
            {
                _overallComments = value;
                OnPropertyChanged("OverallComments");
            }
            get
            {
                return _overallComments;
            }
        }

        /// <summary>
        /// Every assignment calls searchTimeLineFilters after the notification, including
        /// assignments of null or of the text already held.
        /// </summary>
        public string TimeLineFilterSearchText
        {
            set
            {
                _timeLineFilterSearchText = value;
                OnPropertyChanged(nameof(TimeLineFilterSearchText));
                searchTimeLineFilters();
            }
            get
            {
                return _timeLineFilterSearchText;
            }
        }

        public string CurrentAuditStaus
        {
            set
            {
                _auditStatus = value;
                OnPropertyChanged(nameof(CurrentAuditStaus));
            }
            get
            {
                return _auditStatus;
            }
        }

        public string SubmitAuditString
        {
            set
            {
                _submitAuditString = value;
                OnPropertyChanged(nameof(SubmitAuditString));
            }
            get
            {
                return _submitAuditString;
            }
        }

        /// <summary>
        /// After storing, the setter recomputes the shared bar flag as IsFoldersListVisible OR
        /// SectionsVisibility. IsFoldersListVisible's setter does the same.
        /// </summary>
        public bool SectionsVisibility
        {
            set
            {
                _sectionsVisibility = value;
                OnPropertyChanged("SectionsVisibility");
                // Example: folders false and sections true give a visible bar; both false hide it.
                // Either flag alone keeps the bar shown.
                if (IsFoldersListVisible||SectionsVisibility)
                {
                    IsFolderAndSectionsBarVisible = true;
                }
                else
                {
                    IsFolderAndSectionsBarVisible = false;
                }
            }
            get
            {
                return _sectionsVisibility;
            }
        }

        public bool IsTimeEditVisible
        {
            set
            {
                _isTimeEditVisible = value;
                OnPropertyChanged("IsTimeEditVisible");
            }
            get
            {
                return _isTimeEditVisible;
            }
        }

        public bool TimePeriodPopupVisibility
        {
            set
            {
                _timePeriodPopupVisibility = value;
                OnPropertyChanged("TimePeriodPopupVisibility");
            }
            get
            {
                return _timePeriodPopupVisibility;
            }
        }

        /// <summary>
        /// Derived from IsFoldersListVisible and SectionsVisibility. A value assigned directly
        /// lasts only until one of those two flags is set again and overwrites it.
        /// </summary>
        public bool IsFolderAndSectionsBarVisible
        {
            set
            {
                _isFolderAndSectionsBarVisible = value;
                OnPropertyChanged("IsFolderAndSectionsBarVisible");
            }
            get
            {
                return _isFolderAndSectionsBarVisible;
            }
        }

        public string SelectedSection
        {
            set
            {
                _selectedSection = value;
                OnPropertyChanged("SelectedSection");
            }
            get
            {
                return _selectedSection;
            }
        }

        public string Factor
        {
            set
            {
                _factor = value;
                OnPropertyChanged("Factor");
            }
            get
            {
                return _factor;
            }
        }

        public string Severity
        {
            set
            {
                _severity = value;
                OnPropertyChanged("Severity");
            }
            get
            {
                return _severity;
            }
        }

        public string PreviousFactor
        {
            set
            {
                _previousFactor = value;
                OnPropertyChanged("PreviousFactor");
            }
            get
            {
                return _previousFactor;
            }
        }

        public string PreviousSeverity
        {
            set
            {
                _previousSeverity = value;
                OnPropertyChanged("PreviousSeverity");
            }
            get
            {
                return _previousSeverity;
            }
        }

        public string PreviousLikelihood
        {
            set
            {
                _previousLikelihood = value;
                OnPropertyChanged("PreviousLikelihood");
            }
            get
            {
                return _previousLikelihood;
            }
        }

        public string PreviousImpacts
        {
            set
            {
                _previousImpacts = value;
                OnPropertyChanged("PreviousImpacts");
            }
            get
            {
                return _previousImpacts;
            }
        }

        public string PreviousCategory
        {
            set
            {
                _previousRiskCategory = value;
                OnPropertyChanged("PreviousCategory");
            }
            get
            {
                return _previousRiskCategory;
            }
        }

        /// <summary>
        /// Stores into _currentAuditRating, whose name differs from the property's.
        /// </summary>
        public string CurrentAuditRiskStatus
        {
            set
            {
                _currentAuditRating = value;
                OnPropertyChanged("CurrentAuditRiskStatus");
            }
            get { return _currentAuditRating; }
        }

        public string CurrentAuditlikliHood
        {
            set
            {
                _currentAuditlikliHood = value;
                OnPropertyChanged("CurrentAuditlikliHood");

            }
            get { return _currentAuditlikliHood; }
        }

        public string Impacts
        {
            set
            {
                _impacts = value;
                OnPropertyChanged("Impacts");
            }
            get
            {
                return _impacts;
            }
        }

        public string CategoryOfRisk
        {
            set
            {
                _categoryOfRisk = value;
                OnPropertyChanged("CategoryOfRisk");
            }
            get { return _categoryOfRisk; }
        }

        /// <summary>
        /// A non-blank auditor turns the label dark grey. A null, empty or whitespace-only auditor
        /// turns it red.
        /// </summary>
        public string Auditor
        {
            set
            {
                _auditor = value;
                OnPropertyChanged("Auditor");
                // The three checks together amount to a whitespace test, since IsNullOrWhiteSpace
                // already covers null and empty. For example, "  " goes to red.
                if (Auditor != null && !string.IsNullOrEmpty(Auditor) && !string.IsNullOrWhiteSpace(Auditor))
                {
                    AuditedByTextColour = Color.FromHex("#323232");
                }
                else
                {
                    AuditedByTextColour = Color.Red;
                }
            }
            get
            {
                return _auditor;
            }
        }

        public string AuditRating
        {
            set
            {
                _auditRating = value;
                OnPropertyChanged("AuditRating");
            }
            get
            {
                return _auditRating;
            }
        }

        /// <summary>
        /// Mirrors the Auditor setter: non-blank text makes the rating field black, and blank text
        /// makes it red.
        /// </summary>
        public string OutcomeSelected
        {
            set
            {
                _outcomeSelected = value;
                OnPropertyChanged("OutcomeSelected");
                // For example, null, "" and "   " all take the else branch and colour the field
                // red.
                if (OutcomeSelected != null && !string.IsNullOrEmpty(OutcomeSelected) && !string.IsNullOrWhiteSpace(OutcomeSelected))
                {
                    AuditRatingFieldColour = Color.Black;
                }
                else
                {
                    AuditRatingFieldColour = Color.Red;
                }
            }
            get
            {
                return _outcomeSelected;
            }
        }

        public string PreviousAuditStatus
        {
            set
            {
                _previousStatus = value;
                OnPropertyChanged("PreviousAuditStatus");
            }
            get
            {
                return _previousStatus;
            }
        }

        /// <summary>
        /// Backed by _previousAuditFactorStatus. It is distinct from PreviousAuditRating, which
        /// uses _previousAuditRating.
        /// </summary>
        public string PreviousAuditatingSatus
        {
            set
            {
                _previousAuditFactorStatus = value;
                OnPropertyChanged("PreviousAuditatingSatus");
            }
            get
            {
                return _previousAuditFactorStatus;
            }
        }

        public string PreviousAuditRating
        {
            set
            {
                _previousAuditRating = value;
                OnPropertyChanged("PreviousAuditRating");
            }
            get
            {
                return _previousAuditRating;
            }
        }

        public string ReasonofRejectingAction
        {
            set
            {
                _reasonOfRejection = value;
                OnPropertyChanged("ReasonofRejectingAction");
            }
            get
            {
                return _reasonOfRejection;
            }
        }

        /// <summary>
        /// A single string backed by the public _selectedImpactList, not a list. Selectedimpacts
        /// below is a separate string backed by _selectedimpactsText.
        /// </summary>
        public string ImapactsSelected
        {
            set
            {
                _selectedImpactList = value;
                OnPropertyChanged("ImapactsSelected");
            }
            get
            {
                return _selectedImpactList;
            }
        }

        public string RiskComment
        {
            set
            {
                _riskComment = value;
                OnPropertyChanged("RiskComment");
            }
            get
            {
                return _riskComment;
            }
        }

        public string Selectedimpacts
        {
            set
            {
                _selectedimpactsText = value;
                OnPropertyChanged("Selectedimpacts");
            }
            get
            {
                return _selectedimpactsText;
            }
        }

        public string SelectedFolderName
        {
            set
            {
                _selectedFolderName = value;
                OnPropertyChanged("SelectedFolderName");
            }
            get
            {
                return _selectedFolderName;
            }
        }

        public Color YesBtnColor
        {
            set
            {
                _yesBtnColor = value;
                OnPropertyChanged("YesBtnColor");
            }
            get
            {
                return _yesBtnColor;
            }
        }


        public Color NoBtnColor
        {
            set
            {
                _noBtnColor = value;
                OnPropertyChanged("NoBtnColor");
            }
            get
            {
                return _noBtnColor;
            }
        }

        public Color AuditStatusColor
        {
            set
            {
                _auditStatusColor = value;
                OnPropertyChanged("AuditStatusColor");
            }
            get
            {
                return _auditStatusColor;
            }
        }

        public Color CurrentAuditRateBackground
        {
            set
            {
                _currentAuditRateBackground = value;
                OnPropertyChanged("CurrentAuditRateBackground");
            }
            get
            {
                return _currentAuditRateBackground;
            }
        }

        public Color PreviousRiskLevelStatusColor
        {
            set
            {
                _previousRiskLevelStatusColor = value;
                OnPropertyChanged("PreviousRiskLevelStatusColor");
            }
            get
            {
                return _previousRiskLevelStatusColor;
            }
        }

        public Color PreviousAuditRateBackgroundColor
        {
            set
            {
                _previousAuditRateBackgroundColor = value;
                OnPropertyChanged("PreviousAuditRateBackgroundColor");
            }
            get
            {
                return _previousAuditRateBackgroundColor;
            }
        }

        public Color ActionsColour
        {
            set
            {
                _isActionsColour = value;
                OnPropertyChanged("ActionsColour");
            }
            get
            {
                return _isActionsColour;
            }
        }

        public Color QuestionsColour
        {
            set
            {
                _isQuestionsColour = value;
                OnPropertyChanged("QuestionsColour");
            }
            get
            {
                return _isQuestionsColour;
            }
        }

        public Color IsSummaryColour
        {
            set
            {
                _isSummaryColour = value;
                OnPropertyChanged("IsSummaryColour");
            }
            get
            {
                return _isSummaryColour;
            }
        }

        public Color ReportColor
        {
            set
            {
                _reportColor = value;
                OnPropertyChanged("ReportColor");
            }
            get
            {
                return _reportColor;
            }
        }
        /// <summary>
        /// Written by the Auditor setter. A value assigned directly is replaced on the next Auditor
        /// assignment.
        /// </summary>
        public Color AuditedByTextColour
        {
            set
            {
                _auditedByTextColour = value;
                OnPropertyChanged(nameof(AuditedByTextColour));
            }
            get
            {
                return _auditedByTextColour;
            }
        }
        /// <summary>
        /// Written by the OutcomeSelected setter. A value assigned directly is replaced on the next
        /// OutcomeSelected assignment.
        /// </summary>
        public Color AuditRatingFieldColour
        {
            set
            {
                _auditRatingFieldColour = value;
                OnPropertyChanged(nameof(AuditRatingFieldColour));
            }
            get
            {
                return _auditRatingFieldColour;
            }
        }
        
        /// <summary>
        /// Setting null triggers a fallback: if a folder name is remembered and folders are loaded,
        /// the setter picks the first folder whose Name equals SelectedFolderName.
        /// </summary>
        public AuditSectionFolderDto SelectedAuditSectionFolder
        {
            set
            {
                _selectedAuditSectionFolder = value;
                OnPropertyChanged(nameof(SelectedAuditSectionFolder));
                // All three conditions must hold. A null SelectedFolderName, an empty
                // SelectedFolderName, or a null or empty AuditSectionFolders list leaves the
                // selection null.
                if (SelectedAuditSectionFolder == null && !string.IsNullOrEmpty(SelectedFolderName) && AuditSectionFolders != null && AuditSectionFolders.Count > 0)
                {
                    // Compares with ==, so the match is exact and case-sensitive. With duplicate
                    // names, the first folder in list order wins.
                    var matchedFolder = AuditSectionFolders.FirstOrDefault(x => x.Name == SelectedFolderName);
                    if (matchedFolder != null)
                    {
                        // Re-enters this setter, so the change is notified twice: once for null
                        // and once for the match. Recursion stops because the second call's value
                        // is not null. Example: setting null while SelectedFolderName is "A" and
                        // the folders include "A" ends with that folder selected.
                        SelectedAuditSectionFolder = matchedFolder;
                    }
                }
            }
            get
            {
                return _selectedAuditSectionFolder;
            }
        }

        /// <summary>
        /// Replacing the list notifies bindings and, when possible, loads the list into the
        /// questions view held by ApplicationContext.
        /// </summary>
        public List<QuestionModel> QuestionsList
        {
            set
            {
                _questionsList = value;
                OnPropertyChanged("QuestionsList");
                // The view is updated only for a non-empty list with a registered view. Assigning
                // null or an empty list notifies bindings but leaves the view's existing questions
                // in place.
                if (QuestionsList != null && QuestionsList.Count > 0 && ApplicationContext.AuditQuestionsView!=null)
                {
                    // Both flags are passed as false. Changing the list in place instead of
                    // reassigning it does not reach this call.
                    ApplicationContext.AuditQuestionsView.LoadAllQuestionsToUIFromViewModel(QuestionsList,false,false);
                }
            }
            get
            {
                return _questionsList;
            }
        }
        
        public List<AuditSectionFolderDto> AuditSectionFolders
        {
            set
            {
                _auditSectionFolders = value;
                OnPropertyChanged("AuditSectionFolders");
            }
            get
            {
                return _auditSectionFolders;
            }
        }
        
        public List<GenericAuditSectionModel> SectionsList
        {
            set
            {
                _sectionsList = value;
                OnPropertyChanged("SectionsList");
            }
            get
            {
                return _sectionsList;
            }
        }

        /// <summary>
        /// Stores and notifies only. Unlike TimrLineItemSource, it does not change TimeLineHeight.
        /// </summary>
        public List<TimeLineModel> TimrLineItemSourceCopy
        {
            set
            {
                _timeLineListCopy = value;
                OnPropertyChanged(nameof(TimrLineItemSourceCopy));
            }
            get
            {
                return _timeLineListCopy;
            }
        }

        /// <summary>
        /// Each assignment also sets TimeLineHeight, at 150 units per timeline item.
        /// </summary>
        public List<TimeLineModel> TimrLineItemSource
        {
            set
            {
                _timeLineList = value;
                OnPropertyChanged("TimrLineItemSource");
                if (TimrLineItemSource != null && TimrLineItemSource.Count > 0)
                {
                    // For example, 4 items give 600. A null or empty list takes the else branch
                    // and gives 0.
                    TimeLineHeight = TimrLineItemSource.Count * 150;
                }
                else
                {
                    TimeLineHeight = 0;
                }

            }
            get
            {
                return _timeLineList;
            }
        }

        public List<TimeLineFilterModel> TimeLineFilterItems
        {
            set
            {
                _timeLineFilterList = value;
                OnPropertyChanged("TimeLineFilterItems");
            }
            get
            {
                return _timeLineFilterList;
            }
        }

        /// <summary>
        /// Backed by _riskImpactsModels. _riskImpactsListCopy is a separate field and is not
        /// touched here.
        /// </summary>
        public List<RiskImpactsModel> ImpactsList
        {
            set
            {
                _riskImpactsModels = value;
                OnPropertyChanged("ImpactsList");
            }
            get
            {
                return _riskImpactsModels;
            }
        }

        public List<string> Hazards
        {
            set
            {
                _hazards = value;
                OnPropertyChanged("Hazards");
            }
            get
            {
                return _hazards;
            }
        }

        public List<string> Categories
        {
            set
            {
                _categories = value;
                OnPropertyChanged("Categories");
            }
            get
            {
                return _categories;
            }
        }

        public List<string> Likelihoods
        {
            set
            {
                _likelihoods = value;
                OnPropertyChanged("Likelihoods");
            }
            get
            {
                return _likelihoods;
            }
        }

        public List<string> AuditorList
        {
            get
            {
                return _auditorList;
            }

            set
            {
                _auditorList = value;
                OnPropertyChanged("AuditorList");
            }
        }

        public List<string> OutcomeList
        {
            set
            {
                _outcomeList = value;
                OnPropertyChanged("OutcomeList");
            }
            get
            {
                return _outcomeList;
            }
        }

        /// <summary>
        /// Replacing the collection raises a property change. Adding or removing items raises the
        /// ObservableCollection's own collection-change events without going through this setter.
        /// </summary>
        public ObservableCollection<GenericQuestionModel> ActionsList
        {
            set
            {
                _actionsList = value;
                OnPropertyChanged(nameof(ActionsList));
            }
            get
            {
                return _actionsList;
            }
        }

        /// <summary>
        /// Unlike the QuestionsList setter, this setter does not push anything to
        /// ApplicationContext.AuditQuestionsView.
        /// </summary>
        public ObservableCollection<QuestionModel> Questions
        {
            set
            {
                _questions = value;
                OnPropertyChanged(nameof(Questions));
            }
            get
            {
                return _questions;
            }
        }

        /// <summary>
        /// Mirrors SectionsVisibility: after storing, it sets the bar flag to true when either flag
        /// is true and to false only when both are false.
        /// </summary>
        public bool IsFoldersListVisible
        {
            set
            {
                _isFoldersListVisible = value;
                OnPropertyChanged(nameof(IsFoldersListVisible));
                if (IsFoldersListVisible || SectionsVisibility)
                {
                    IsFolderAndSectionsBarVisible = true;
                }
                else
                {
                    IsFolderAndSectionsBarVisible = false;
                }
            }
            get
            {
                return _isFoldersListVisible;
            }
        }

        public bool MoreQuestionsButtonVisibility
        {
            get
            {
                return _moreQuestionsButtonVisibility;
            }
            set
            {
                _moreQuestionsButtonVisibility = value;
                OnPropertyChanged(nameof(MoreQuestionsButtonVisibility));
            }
        }

        /// <summary>
        /// The constructor sets this to true before InitializeData runs.
        /// </summary>
        public bool OnlyActionsReportToggle
        {
            get
            {
                return _onlyActionsReportToggle;
            }
            set
            {
                _onlyActionsReportToggle = value;
                OnPropertyChanged(nameof(OnlyActionsReportToggle));
            }
        }

        public bool IsOnlyActionsRadioToggle
        {
            get
            {
                return _isOnlyActionsRadioToggle;
            }
            set
            {
                _isOnlyActionsRadioToggle = value;
                OnPropertyChanged(nameof(IsOnlyActionsRadioToggle));
            }
        }

        /// <summary>
        /// Backed by _previousAuditRiskDetailsVisibility. It only stores and notifies.
        /// </summary>
        public bool PreviousAuditRiskdetails
        {
            set
            {
                _previousAuditRiskDetailsVisibility = value;
                OnPropertyChanged("PreviousAuditRiskdetails");
            }
            get
            {
                return _previousAuditRiskDetailsVisibility;
            }
        }
    }
}
