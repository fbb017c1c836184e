/*
 * Backing state and bindable properties for a view model behind an audit question screen with
 * sections, plus a constructor that wires each listed command (except CreateAuditCommand) to its
 * handler and sets the starting screen state. Most properties store a field and then raise
 * OnPropertyChanged with their own name, so the bound view refreshes. A few setters do more: the
 * resident, employee and timeline-filter search texts each run a search method after notifying,
 * and ActionsListVisibility keeps AlertVisibility as its opposite. The constructor also publishes
 * the instance and several values through ApplicationContext, where other code can read them. It
 * starts InitializeData on a background task without waiting for it.
 */
using Evsavik.Controls;
using Evsavik.Dal.Entities.Audits;
using Evsavik.Dal.Entities.HomeVisit;
using Evsavik.Dtos.Audits;
using Evsavik.Helpers;
using Evsavik.Models;
using Evsavik.Models.Audit;
using Evsavik.ViewModel.Base;
using Evsavik.Views.Audit;
using Microsoft.AppCenter.Crashes;
using Plugin.Connectivity;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace Evsavik.ViewModel.Audit
{
    public partial class QuestionDetailWithSectionsViewModel : ViewModelBase
    {
        #region PrivateDataVariables
        /// <summary>
        /// Fixed tag passed to LoggingManager.Enter and Exit so this view model's log entries can
        /// be told apart. It is a literal, so renaming the class leaves the tag unchanged.
        /// </summary>
        private readonly string _currentPage = "QuestionDetailWithSectionsViewModel";
        /// <summary>
        /// The audit instance given to the constructor. It is not readonly, so other members of
        /// this partial class may replace it after construction.
        /// </summary>
        private AuditInstanceModel _auditInstance;
        /// <summary>
        /// Stored from the constructor and readonly. The constructor reads CanConduct from
        /// ApplicationContext.CurrentGenericAuditsModel instead, so the two objects are not
        /// required to be the same.
        /// </summary>
        private readonly GenericAuditsModel _genericAuditsModel;
        /// <summary>
        /// Home identifier from the constructor. The constructor also copies it into
        /// ApplicationContext.CurrentHomeId, so code outside this class sees the same home.
        /// </summary>
        private readonly int _homeId;
        private int _auditInstanceId;
        private string _newResident;
        private string _newEmployee;
        private readonly string _questionNumber;
        private string _levelOfhazard;
        private string _actionNumber;
        private string _selectAllText;
        private string _search;
        private readonly string _selectAllSource;
        private readonly string _section;
        private string _auditStatus;
        private string _currentAuditRating;
        private string _auditRating;
        private string _auditComment;
        private string _riskLevelStatusColor;
        private string _riskLevel;
        private string _factor;
        private string _severity;
        private string _likelihood;
        private string _impacts;
        private string _riskCategory;
        private string _previousStatus;
        private string _previousAuditRating;
        private string _previousratingOfAudit;
        private string _previousAuditFactorStatus;
        private string _previousAuditComment;
        private string _previousRiskLevelStatus;
        private string _previousRiskCategory;
        private string _previousFactor;
        private string _previousSeverity;
        private string _previousLikelihood;
        private string _previousImpacts;
        private readonly string _likelyhood;
        private string _overallComments;
        private string _riskComments;
        private string _riskComment;
        private string _riskImpacts;
        private string _creatorName;
        private string _createdDate;
        private string _selectedResident;
        private string _title;
        private string _selectedimpactsText;
        private string _residentName;
        private string _residentType;
        private string _residentNameText;
        private string _residentTypeText;
        private string _dateOfBirthText;
        private string _auditor;
        private string _questionComment;
        private string _answerOneColor;
        private string _homeName;
        private string _selectedEmployee;
        private string _employeeNameText;
        private string _employeeName;
        private string _outcomeSelected;
        private string _submittedDate;
        private string _auditReportUri;
        private string _niNumber;
        private string _timeLineFilterSearchText;
        private string _impactsearchText;
        private string _isOnlyActionsRadio;
        private string _residentSearchText;
        private string _employeesearchText;
        private string _selectedMonth;
        private string _selectedSection;
        /// <summary>
        /// Both period bounds are nullable, so either bound can be left empty rather than forced to
        /// a default date.
        /// </summary>
        private DateTime? _startPeriod;
        private DateTime? _endPeriod;
        private Color _auditStatusColor;
        private Color _previousAuditStatusColor;
        private Color _previousRiskLevelStatusColor;
        private Color _previousAuditRateBackgroundColor;
        private Color _yesBtnColor;
        private Color _noBtnColor;
        /// <summary>
        /// With _isActionsColour, _isSummaryColour and _reportColor, this tracks which tab looks
        /// selected. The constructor starts with questions White and the other three Transparent.
        /// </summary>
        private Color _isQuestionsColour;
        private Color _isActionsColour;
        private Color _isSummaryColour;
        private Color _reportColor;
        private Color _currentAuditRateBackground;
        private Color _previousRateColor;
        private double _height;
        private double _timelinefilterHeight;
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
        private bool _isOverAllCommentEnable;
        private bool _impactsVisibility;
        /// <summary>
        /// Set to true by the constructor, so the first load can be told apart from later ones by
        /// code that checks it.
        /// </summary>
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
        private readonly bool _isEmployeeSelected;
        private bool _isResidentSelected;
        private bool _moreQuestionsButtonVisibility;
        private readonly bool _sectionsVisibility;
        private bool _sectionsPopUpVisibility;
        private bool _auditRatingVisibility;
        private bool _riskRequiredVisibility;
        private bool _reopenAuditVisibility;
        private bool _isFoldersListVisible;

        /// <summary>
        /// An ObservableCollection, so a bound list updates when items are added or removed. The
        /// List fields that follow raise no such change events by themselves.
        /// </summary>
        private ObservableCollection<QuestionModel> _questions;
        private List<QuestionModel> _questionsList;
        private List<QuestionModel> _carePlanAuditQuestions;
        private ObservableCollection<ActionsEntity> _actions;
        private readonly ObservableCollection<ActionsEntity> _manageActions;
        private readonly ObservableCollection<ActionsEntity> _actionsCopy;
        private readonly List<SectionModel> _sectionModels;
        private List<QuestionModel> _subQuestions;
        private List<RiskImpactsModel> _riskImpactsModels;
        private ObservableCollection<GenericQuestionModel> _actionsList;
        private List<ResidentDto> _residentsListCopy;
        private List<EmployeeDto> _employeeList;
        private List<AuditOutcomesDto> _outcomeListCopy;
        private List<ResidentTypeDto> _residentsTypeCopy;
        private List<AuditSectionFolderDto> _auditSectionFolders;
        private List<string> _options;
        private List<SectionDto> _sections;
        private List<GenericAuditSectionModel> _sectionsList;
        private List<string> _categories;
        private List<string> _hazards;
        private List<string> _likelihoods;
        private List<string> _residentTypes;
        private List<string> _ratingsList;
        private List<string> _residentsList;
        private List<string> _auditorList;
        private List<string> _employeesList;
        private List<string> _outcomeList;
        private List<string> _residentsCopyList;
        private List<string> _employeesCopyList;
        private List<string> _monthsList;
        private List<RiskImpactsModel> _riskImpactsListCopy;
        private DateTime _dateOfBirth;
        private DateTime _employeeDateOfBirth;
        private AuditInstanceDetailsModel _instanceDetails;
        private readonly AuditInstanceActionOverViewDto _auditActionsOverView;
        private AuditSectionFolderDto _selectedAuditSectionFolder;

        /// <summary>
        /// Public backing field for SelectedTimeLineFilterList1. It is a different list from the
        /// public SelectedTimeLineFilterList field declared below, and writing it directly skips
        /// change notification.
        /// </summary>
        public List<string> _selctedTimeLineFilterList;
        private List<TimeLineModel> _timeLineList;
        private List<TimeLineModel> _timeLineListCopy;
        private List<EmployeeGradeModel> _employeeGrades;
        private List<TimeLineFilterModel> _timeLineFilterList;
        /// <summary>
        /// Public field, so other classes can read and replace it directly, with no change
        /// notification.
        /// </summary>
        public List<QuestionInstanceDetailsDto> _instanceQuestions;
        public ResidentListView residentListView;
        public EmployeeListView employeeListView;

        private readonly Func<string, Task> _refreshAudits;
        /// <summary>
        /// Navigation stack passed in by the constructor. It is readonly, so it stays the one the
        /// view model was created with.
        /// </summary>
        private readonly INavigation _navigation;
        private string _reasonOfRejection;
        /// <summary>
        /// Public field read and written without notification. Bindings will not see changes made
        /// to it unless the view re-reads it.
        /// </summary>
        public GenericQuestionModel _genericQuestionModel;
        private AuditInstanceDetailsDto _auditInstanceDetails;
        /// <summary>
        /// Backing field of ImapactsSelected. Because it is public, a direct write bypasses
        /// OnPropertyChanged and a bound label keeps the old text.
        /// </summary>
        public string _selectedImpactList;
        public string _categoryOfRisk;
        public string _currentAuditlikliHood;
        public AuditQuestionsControlView AuditQuestionsControlView;
        #endregion
        #region PublicDataVariables

        /// <summary>
        /// Both lists are created here, so they are non-null from construction. Code can add to
        /// them without a null check unless something assigns null later.
        /// </summary>
        public List<string> ImpactSelectedList = new List<string>();
        public List<string> SelectedTimeLineFilterList = new List<string>();

        /// <summary>
        /// Both filter-list copies also start empty rather than null. Code that enumerates them
        /// before data arrives simply sees no items.
        /// </summary>
        private List<TimeLineFilterModel> _timeLineFilterListCopy = new List<TimeLineFilterModel>();
        private List<TimeLineFilterModel> _timeLineFilterListCopy2 = new List<TimeLineFilterModel>();
        public List<EmployeeGradeModel> EmployeeGradesCopy = new List<EmployeeGradeModel>();
        #endregion
        /// <summary>
        /// Plain auto-property with no change notification. Reassigning it after binding does not
        /// refresh the view.
        /// </summary>
        public CarePlanQuestionModel CurrentQuestionEntity { get; set; }
        #region Commands        
        /// <summary>
        /// All command properties have public setters. The constructor creates each instance once.
        /// AsyncRelayCommand wraps handlers that return a Task, and RelayCommand wraps the
        /// synchronous ones.
        /// </summary>
        public RelayCommand ClearAllImpactsCommand { get; set; }
        public RelayCommand SelectAllImpactsCommand { get; set; }
        public RelayCommand ClearAllFiltersCommand { get; set; }
        public RelayCommand SelectAllFiltersCommand { get; set; }
        public AsyncRelayCommand QuestionsCommand { get; set; }
        public AsyncRelayCommand ActionsCommand { get; set; }
        public RelayCommand SummaryCommand { get; set; }
        public RelayCommand SearchCommand { get; set; }
        public RelayCommand CancelCommand { get; set; }
        public RelayCommand CancelResidentCommand { get; set; }
        public RelayCommand SaveCommand { get; set; }
        public RelayCommand AddCommentCancelCommand { get; set; }
        public RelayCommand SaveCommentCommand { get; set; }
        public AsyncRelayCommand SelectResidentCommand { get; set; }
        public RelayCommand ImactsCommand { get; set; }
        public RelayCommand RiskImapctsPopOverControlDoneCommand { get; set; }
        public RelayCommand VillagedPopOverCancelCommand { get; set; }
        public RelayCommand TimeLineFilterCommand { get; set; }
        public RelayCommand TimeLineFilterDoneCommand { get; set; }
        public RelayCommand SaveResidentCommand { get; set; }
        public AsyncRelayCommand SelectEmployeeCommand { get; set; }
        public RelayCommand CancelEmployeeCommand { get; set; }
        public RelayCommand SaveEmployeeCommand { get; set; }
        public RelayCommand FilterOnlyActionsCommand { get; set; }
        public RelayCommand ViewAuditReportCommand { get; set; }
        public AsyncRelayCommand SaveOverAllCommand { get; set; }
        public AsyncRelayCommand SaveRiskCommand { get; set; }
        public RelayCommand DiscardAuditCommand { get; set; }
        public RelayCommand IsOnlyActionsRadioCommand { get; set; }
        public RelayCommand SendMailCommand { get; set; }
        public RelayCommand CreateAuditCommand { get; set; }
        public RelayCommand SubmitCommand { get; set; }
        public RelayCommand CancelSectionsCommand { get; set; }
        public RelayCommand ReopenAuditCommand { get; set; }
        #endregion

        #region Constructor
        /// <summary>
        /// Every statement runs inside one try block. If any line throws, the exception is logged
        /// and swallowed, so the object is still returned. Any commands and properties after the
        /// failing line stay null or at their defaults.
        /// </summary>
        public QuestionDetailWithSectionsViewModel(AuditInstanceModel auditInstance, GenericAuditsModel genericAuditsModel, int homeId, bool residentButtonVisibilty, INavigation navigation)
        {
            try
            {
                LoggingManager.Enter("QuestionDetailWithSectionsViewModel-Constructor", _currentPage);
                // InitializeData runs on a thread-pool thread and is not awaited. The constructor
                // continues and can return before it finishes, and its progress is not ordered
                // against the assignments that follow.
                Task.Run(InitializeData);

                // Publishes this instance through ApplicationContext. A later-constructed instance
                // replaces it, so readers always get the most recent one.
                ApplicationContext.QuestionDetailWithSectionsViewModel = this;
                // These two flags in the shared context are overwritten by each construction. Code
                // reading them sees whatever the latest view model left.
                ApplicationContext.IsGenericAuditViewModel = false;
                ApplicationContext.IsFromQuestionsPage = true;
                // All four tab buttons start disabled. Something outside this constructor must set
                // them true before the tabs can be used.
                IsQuestionsButtonEnabled = false;
                IsActionsButtonEnabled = false;
                IsSummaryButtonEnabled = false;
                IsReportButtonEnabled = false;
                _auditInstance = auditInstance;
                _genericAuditsModel = genericAuditsModel;
                _homeId = homeId;
                _isFirstTime = true;
                _navigation = navigation;
                // The radio state is held as an image file name, not a bool. The string switches
                // the picture that the view shows.
                IsOnlyActionsRadio = "uncheck.png";
                ApplicationContext.CurrentHomeId = _homeId;
                // Each command is bound to its handler here, and only after the fields above are
                // set. A handler that runs later can therefore rely on _homeId, _navigation and
                // _auditInstance being assigned.
                SelectAllImpactsCommand = new RelayCommand(SelecteAllImpactsCmdHandler);
                ClearAllImpactsCommand = new RelayCommand(ClearAllImpactsCmdhandler);
                SaveRiskCommand = new AsyncRelayCommand(SaveRiskCommandhandler);
                SaveOverAllCommand = new AsyncRelayCommand(SaveoverAllCmdHandler);
                ClearAllFiltersCommand = new RelayCommand(ClearAllFiltersCommandHandler);
                SelectAllFiltersCommand = new RelayCommand(SelectAllFiltersCmdHandler);
                TimeLineFilterDoneCommand = new RelayCommand(TimeLineDoneCmdHandler);
                TimeLineFilterCommand = new RelayCommand(TimeLineCmdHandler);
                VillagedPopOverCancelCommand = new RelayCommand(VillagedPopOverCancelCmdHandler);
                RiskImapctsPopOverControlDoneCommand = new RelayCommand(RiskImpactPopOverCmdHandler);
                ImactsCommand = new RelayCommand(ImapactsCmdHandler);
                AddCommentCancelCommand = new RelayCommand(CommentCancelCommandHandler);
                SaveCommand = new RelayCommand(SaveCommandHandler);
                QuestionsCommand = new AsyncRelayCommand(QuestionsCommandHandler);
                ActionsCommand = new AsyncRelayCommand(ActionsCommandHandler);
                SummaryCommand = new RelayCommand(SummaryCommandHandler);
                SearchCommand = new RelayCommand(SearchCommandHandler);
                CancelCommand = new RelayCommand(CancelCommandHandler);
                SaveResidentCommand = new RelayCommand(SaveResidentCommandHandler);
                CancelResidentCommand = new RelayCommand(CancelResidentCommandHandler);
                SaveCommentCommand = new RelayCommand(SaveCommentCommandHandler);
                SelectResidentCommand = new AsyncRelayCommand(SelectResidentCommandHandler);
                SelectEmployeeCommand = new AsyncRelayCommand(SelectEmployeeCommandHandler);
                CancelEmployeeCommand = new RelayCommand(CancelEmployeeCommandHandler);
                SaveEmployeeCommand = new RelayCommand(SaveEmployeeCommandHandler);
                FilterOnlyActionsCommand = new RelayCommand(FilterOnlyActionsCommandHandler);
                ViewAuditReportCommand = new RelayCommand(ViewAuditReportCommandHandler);
                DiscardAuditCommand = new RelayCommand(DiscardAuditCommandHandler);
                IsOnlyActionsRadioCommand = new RelayCommand(IsOnlyActionsRadioCommandHandler);
                SendMailCommand = new RelayCommand(SendMailCommandHandler);
                SubmitCommand = new RelayCommand(SubmitCommandHandler);
                CancelSectionsCommand = new RelayCommand(CancelSectionsCommandHandler);
                ReopenAuditCommand = new RelayCommand(ReopenAuditCommandHandler);
                // Reads from ApplicationContext.CurrentGenericAuditsModel, not from the
                // genericAuditsModel parameter. If that context value is null, the resulting
                // exception is caught below and the remaining assignments are skipped.
                CanConductAudit = ApplicationContext.CurrentGenericAuditsModel.CanConduct;
                // A hex colour string, not a Color. The view converts it when binding.
                AnswerOneColor = "#f5f5f5";
                IsResidentDetailsVisibility = false;
                EmployeeSelectionVisibility = false;
                IsEmployeeDetailsVisibility = false;
                // Questions is the highlighted tab at start: White against Transparent for
                // actions, summary and report. This matches the fields listed earlier.
                ActionsColour = Color.Transparent;
                IsSummaryColour = Color.Transparent;
                QuestionsColour = Color.White;
                ReportColor = Color.Transparent;
                // The starting layout shows the search image and the audit details, and hides the
                // manage-actions area and the audit report. The tab handlers are expected to
                // change these flags.
                IsSearchImageVisibility = true;
                ManageActionsVisibility = false;
                AuditDetailsVisibility = true;
                AuditReportVisibility = false;
                LoggingManager.Exit("QuestionDetailWithSectionsViewModel-Constructor", _currentPage);
            }
            catch (Exception exception)
            {
                // Only logs the exception. The caller gets no signal that construction stopped
                // partway.
                LoggingManager.Error(exception);
            }
        }
        #endregion       

        #region Properties
        /// <summary>
        /// Each setter passes its own property name as a string literal to OnPropertyChanged.
        /// Renaming a property without changing the literal stops bindings from refreshing.
        /// </summary>
        public string ResidentSearchText
        {
            // Every assignment, including one with the same value or null, notifies first and then
            // calls ResidentSearch. A text box bound to this property therefore re-runs the search
            // on each keystroke.
            get { return _residentSearchText; }
            set
            {
                _residentSearchText = value;
                OnPropertyChanged("ResidentSearchText");
                ResidentSearch();
            }
        }

        public string EmployeeSearchText
        {
            // Works the same way as ResidentSearchText: it notifies, then calls EmployeeSearch on
            // every set.
            get { return _employeesearchText; }
            set
            {
                _employeesearchText = value;
                OnPropertyChanged("EmployeeSearchText");
                EmployeeSearch();
            }
        }

        public string SelectedMonth
        {
            get { return _selectedMonth; }
            set
            {
                _selectedMonth = value;
                OnPropertyChanged("SelectedMonth");
            }
        }

        /// <summary>
        /// Both period properties hold nullable dates. Null is a valid value to bind, and it shows
        /// an empty bound date.
        /// </summary>
        public DateTime? StartPeriod
        {
            get { return _startPeriod; }
            set
            {
                _startPeriod = value;
                OnPropertyChanged("StartPeriod");
            }
        }

        public DateTime? EndPeriod
        {
            get { return _endPeriod; }
            set
            {
                _endPeriod = value;
                OnPropertyChanged("EndPeriod");
            }
        }

        public string SelectedSection
        {
            get { return _selectedSection; }
            set
            {
                _selectedSection = value;
                OnPropertyChanged("SelectedSection");
            }
        }

        public Color CurrentAuditRateBackground
        {
            get { return _currentAuditRateBackground; }
            set
            {
                _currentAuditRateBackground = value;
                OnPropertyChanged("CurrentAuditRateBackground");
            }
        }

        /// <summary>
        /// Backed by the public field _currentAuditlikliHood. A write to that field from elsewhere
        /// bypasses this setter and raises no notification.
        /// </summary>
        public string CurrentAuditlikliHood
        {
            get { return _currentAuditlikliHood; }
            set
            {
                _currentAuditlikliHood = value;
                OnPropertyChanged("CurrentAuditlikliHood");
            }
        }

        /// <summary>
        /// Unlike its neighbours, this setter raises no OnPropertyChanged. A view bound to it keeps
        /// the colour it read first, even after the value changes.
        /// </summary>
        public Color PreviousRateColor
        {
            get { return _previousRateColor; }
            set { _previousRateColor = value; }
        }

        /// <summary>
        /// Backed by the public _categoryOfRisk field, so the same rule applies: only writes
        /// through this property notify the view.
        /// </summary>
        public string CategoryOfRisk
        {
            get { return _categoryOfRisk; }
            set
            {
                _categoryOfRisk = value;
                OnPropertyChanged("CategoryOfRisk");
            }
        }

        public string TimeLineFilterSearchText
        {
            // Notifies, then calls searchTimeLineFilters. The filter list is re-searched on every
            // change, including clearing the text.
            get { return _timeLineFilterSearchText; }
            set
            {
                _timeLineFilterSearchText = value;
                OnPropertyChanged("TimeLineFilterSearchText");
                searchTimeLineFilters();
            }
        }

        /// <summary>
        /// Wraps _selctedTimeLineFilterList, not the public SelectedTimeLineFilterList field. The
        /// two names refer to separate lists.
        /// </summary>
        public List<string> SelectedTimeLineFilterList1
        {
            get { return _selctedTimeLineFilterList; }
            set
            {
                _selctedTimeLineFilterList = value;
                OnPropertyChanged("SelectedTimeLineFilterList1");
            }
        }

        public bool IsFoldersListVisible
        {
            get { return _isFoldersListVisible; }
            set
            {
                _isFoldersListVisible = value;
                OnPropertyChanged("IsFoldersListVisible");
            }
        }

        public bool MoreQuestionsButtonVisibility
        {
            get { return _moreQuestionsButtonVisibility; }
            set
            {
                _moreQuestionsButtonVisibility = value;
                OnPropertyChanged("MoreQuestionsButtonVisibility");
            }
        }

        public bool OnlyActionsReportToggle
        {
            get { return _onlyActionsReportToggle; }
            set
            {
                _onlyActionsReportToggle = value;
                OnPropertyChanged("OnlyActionsReportToggle");
            }
        }

        /// <summary>
        /// The property name differs from its field _previousAuditRiskDetailsVisibility. The
        /// notification uses the property name, which is what a binding must use.
        /// </summary>
        public bool PreviousAuditRiskdetails
        {
            get { return _previousAuditRiskDetailsVisibility; }
            set
            {
                _previousAuditRiskDetailsVisibility = value;
                OnPropertyChanged("PreviousAuditRiskdetails");
            }
        }

        public bool RiskDetailsOfCurrentAuditVisibility
        {
            get { return _riskDetailsOfCurrentAuditVisibility; }
            set
            {
                _riskDetailsOfCurrentAuditVisibility = value;
                OnPropertyChanged("RiskDetailsOfCurrentAuditVisibility");
            }
        }

        public bool IsRiskEnable
        {
            get { return _isRiskenable; }
            set
            {
                _isRiskenable = value;
                OnPropertyChanged("IsRiskEnable");
            }
        }

        public bool NoPreviousRiskVisibility
        {
            get { return _noPreviousRiskVisibility; }
            set
            {
                _noPreviousRiskVisibility = value;
                OnPropertyChanged("NoPreviousRiskVisibility");
            }
        }

        /// <summary>
        /// Stores into _isResidentSelected and notifies under the property's own spelling. A
        /// binding must use that exact spelling to refresh.
        /// </summary>
        public bool IsResidentsSeleted
        {
            get { return _isResidentSelected; }
            set
            {
                _isResidentSelected = value;
                OnPropertyChanged("IsResidentsSeleted");
            }
        }

        public bool SectionsPopUpVisibility
        {
            get { return _sectionsPopUpVisibility; }
            set
            {
                _sectionsPopUpVisibility = value;
                OnPropertyChanged("SectionsPopUpVisibility");
            }
        }

        public bool AuditRatingVisibility
        {
            get { return _auditRatingVisibility; }
            set
            {
                _auditRatingVisibility = value;
                OnPropertyChanged("AuditRatingVisibility");
            }
        }

        public bool RiskRequiredVisibility
        {
            get { return _riskRequiredVisibility; }
            set
            {
                _riskRequiredVisibility = value;
                OnPropertyChanged("RiskRequiredVisibility");
            }
        }

        public string AuditReportUri
        {
            get { return _auditReportUri; }
            set
            {
                _auditReportUri = value;
                OnPropertyChanged("AuditReportUri");
            }
        }

        /// <summary>
        /// Backed by _reasonOfRejection. The bound name and the field name differ, so search for
        /// either when tracing where the reason is set.
        /// </summary>
        public string ReasonofRejectingAction
        {
            get { return _reasonOfRejection; }
            set
            {
                _reasonOfRejection = value;
                OnPropertyChanged("ReasonofRejectingAction");
            }
        }

        /// <summary>
        /// Property over the public _selectedImpactList string. Writes through this property update
        /// the bound text. Direct writes to the field do not.
        /// </summary>
        public string ImapactsSelected
        {
            get { return _selectedImpactList; }
            set
            {
                _selectedImpactList = value;
                OnPropertyChanged("ImapactsSelected");
            }
        }

        public Color ReportColor
        {
            get { return _reportColor; }
            set
            {
                _reportColor = value;
                OnPropertyChanged("ReportColor");
            }
        }

        public bool CurrentAuditRatingVisibility
        {
            get { return _currentAuditRatingVisibility; }
            set
            {
                _currentAuditRatingVisibility = value;
                OnPropertyChanged("CurrentAuditRatingVisibility");
            }
        }

        public bool NoRiskDetailsAlertForCurrentAuditVisibility
        {
            get { return _noRiskAlertForCurrentAuditVisibility; }
            set
            {
                _noRiskAlertForCurrentAuditVisibility = value;
                OnPropertyChanged("NoRiskDetailsAlertForCurrentAuditVisibility");
            }
        }

        /// <summary>
        /// Uses _noRatingAlertForCurrentAuditVisibility. Compare with
        /// NoRatingAlertForCurrentAuditVisibility below, whose name differs only in letter case.
        /// </summary>
        public bool NoratingAlertForCurrentAuditVisibility
        {
            get { return _noRatingAlertForCurrentAuditVisibility; }
            set
            {
                _noRatingAlertForCurrentAuditVisibility = value;
                OnPropertyChanged("NoratingAlertForCurrentAuditVisibility");
            }
        }

        /// <summary>
        /// Uses _noRiskAlertForPreviousAuditVisibility, the previous-audit field, unlike
        /// NoRiskDetailsAlertForCurrentAuditVisibility above.
        /// </summary>
        public bool NoRiskDetailsAlertForPrevoiusAuditVisibility
        {
            get { return _noRiskAlertForPreviousAuditVisibility; }
            set
            {
                _noRiskAlertForPreviousAuditVisibility = value;
                OnPropertyChanged("NoRiskDetailsAlertForPrevoiusAuditVisibility");
            }
        }

        /// <summary>
        /// Reads and writes _noRatingAlertForPreviousAuditVisibility, the previous-audit field. It
        /// is a different value from NoratingAlertForCurrentAuditVisibility, although the names
        /// differ only in letter case.
        /// </summary>
        public bool NoRatingAlertForCurrentAuditVisibility
        {
            get { return _noRatingAlertForPreviousAuditVisibility; }
            set
            {
                _noRatingAlertForPreviousAuditVisibility = value;
                OnPropertyChanged("NoRatingAlertForCurrentAuditVisibility");
            }
        }

        public bool PreviousratingDetailsVisibility
        {
            get { return _previousratingDetailsVisibility; }
            set
            {
                _previousratingDetailsVisibility = value;
                OnPropertyChanged("PreviousratingDetailsVisibility");
            }
        }

        /// <summary>
        /// Two separate report-visibility flags, so each can be turned on or off without touching
        /// the other.
        /// </summary>
        public bool AuditIOSReportVisibility
        {
            get { return _auditIOSReportVisibility; }
            set
            {
                _auditIOSReportVisibility = value;
                OnPropertyChanged("AuditIOSReportVisibility");
            }
        }

        public bool AuditAndroidReportVisibility
        {
            get { return _auditAndroidReportVisibility; }
            set
            {
                _auditAndroidReportVisibility = value;
                OnPropertyChanged("AuditAndroidReportVisibility");
            }
        }

        public bool CommentControlVisibility
        {
            get { return _commentControlVisibility; }
            set
            {
                _commentControlVisibility = value;
                OnPropertyChanged("CommentControlVisibility");
            }
        }

        /// <summary>
        /// Set to true by the constructor, so the audit details section is shown first.
        /// </summary>
        public bool AuditDetailsVisibility
        {
            get { return _auditDetailsVisibility; }
            set
            {
                _auditDetailsVisibility = value;
                OnPropertyChanged("AuditDetailsVisibility");
            }
        }

        public bool NewEmployeeVisibility
        {
            get { return _newEmployeeVisibility; }
            set
            {
                _newEmployeeVisibility = value;
                OnPropertyChanged("NewEmployeeVisibility");
            }
        }

        public bool EmployeeSelectionVisibility
        {
            get { return _employeeSelectionVisibility; }
            set
            {
                _employeeSelectionVisibility = value;
                OnPropertyChanged("EmployeeSelectionVisibility");
            }
        }

        public bool AlertVisibility
        {
            get { return _alertVisibility; }
            set
            {
                _alertVisibility = value;
                OnPropertyChanged("AlertVisibility");
            }
        }

        public bool ActionsListVisibility
        {
            // Setting this also sets AlertVisibility to the opposite, through its property so both
            // notify. Setting true hides the alert and setting false shows it, and the
            // actions-list notification is raised first.
            get { return _actionsListVisibility; }
            set
            {
                _actionsListVisibility = value;
                OnPropertyChanged("ActionsListVisibility");
                AlertVisibility = !_actionsListVisibility;
            }
        }

        /// <summary>
        /// Starts false from the constructor, so the report area is hidden until something sets it.
        /// </summary>
        public bool AuditReportVisibility
        {
            get { return _auditReportVisibility; }
            set
            {
                _auditReportVisibility = value;
                OnPropertyChanged("AuditReportVisibility");
            }
        }

        public bool IsQuestionsButtonEnabled
        {
            // This and the next three tab-enabled flags are all set false in the constructor. They
            // stay false until other code enables them.
            get { return _isQuestionsButtonEnabled; }
            set
            {
                _isQuestionsButtonEnabled = value;
                OnPropertyChanged("IsQuestionsButtonEnabled");
            }
        }

        public bool IsActionsButtonEnabled
        {
            get { return _isActionsButtonEnabled; }
            set
            {
                _isActionsButtonEnabled = value;
                OnPropertyChanged("IsActionsButtonEnabled");
            }
        }

        public bool IsSummaryButtonEnabled
        {
            get { return _isSummaryButtonEnabled; }
            set
            {
                _isSummaryButtonEnabled = value;
                OnPropertyChanged("IsSummaryButtonEnabled");
            }
        }

        public bool IsReportButtonEnabled
        {
            get { return _isReportButtonEnabled; }
            set
            {
                _isReportButtonEnabled = value;
                OnPropertyChanged("IsReportButtonEnabled");
            }
        }

        public string CreatorName
        {
            get { return _creatorName; }
            set
            {
                _creatorName = value;
                OnPropertyChanged("CreatorName");
            }
        }

        /// <summary>
        /// Backed by _previousAuditFactorStatus, not by a field named for rating status. Trace
        /// writes through that field when changing how the previous status is shown.
        /// </summary>
        public string PreviousAuditatingSatus
        {
            get { return _previousAuditFactorStatus; }
            set
            {
                _previousAuditFactorStatus = value;
                OnPropertyChanged("PreviousAuditatingSatus");
            }
        }
        #endregion
    }
}
