/*
 * Drives the audit summary screen for one audit instance. When online it fetches data from the
 * server and caches it in the local store, then always reads it back from that store and turns it
 * into bindable strings, colours, lists and visibility flags. The constructor registers the
 * instance in Helpers.ApplicationContext and starts InitializeData (employees, outcomes) and
 * SummaryHandler (instance details, risk overview, timeline, submit check) without awaiting
 * either, so they run concurrently. The timeline filter commands and SearchTimeLine share
 * SelectedTimeLineFilterList, the full entry-type list and the full timeline copy. Discard, submit
 * and the overall-comment save each call the server and then update local state or reload the
 * summary.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using Evsavik.Controls;
using Evsavik.Dal;
using Evsavik.Dal.Entities.Audits;
using Evsavik.Helpers;
using Evsavik.Models;
using Evsavik.Models.Audit;
using Evsavik.Dtos.Audits;
using Evsavik.Services;
using Evsavik.Services.Local.AuditLocalServices;
using Evsavik.ViewModel.Base;
using Microsoft.AppCenter.Crashes;
using Plugin.Toasts;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using CategoriesDto = Evsavik.Dtos.Audits.CategoriesDto;
namespace Evsavik.ViewModel.GenericAudits
{

    /// <summary>
    /// Gets OnPropertyChanged, BusyCounter and BusyIndicatorMessage from ViewModelBase. Every
    /// bindable property below stores its value and raises change notification each time it is set,
    /// even when the new value equals the old one.
    /// </summary>
    public class AuditSummaryViewModel : ViewModelBase
    {
        #region Backing Fields

        private Color _yesBtnColor;
        private Color _noBtnColor;
        /// <summary>
        /// Supplied by the caller and not replaced. Its AuditInstanceId keys server calls and its
        /// AuditInstanceGuid keys the local store. An id of 0 skips the server summary fetch and
        /// the background submit check, and makes discard refuse.
        /// </summary>
        private readonly AuditInstanceModel _auditInstance;
        /// <summary>
        /// Raw details read from the local store. SubmitCommandHandler reads GenericAuditTypeId and
        /// Id from it and sets StateKey on it before sending it back to the server. It stays null
        /// until ReloadAuditInstanceDetails finds a local record.
        /// </summary>
        private AuditInstanceDetailsDto _auditInstanceDetails;
        /// <summary>
        /// Model copy of the same details. It supplies IsEditable and the auditor and outcome
        /// values used to preselect Auditor and OutcomeSelected.
        /// </summary>
        private AuditInstanceDetailsModel _instanceDetails;
        private string _currentAuditRating;
        private string _auditRating;
        private string _auditComment;
        private string _riskLevel;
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
        private string _overallComments;
        private string _auditStatus;
        private string _timeLineFilterSearchText;
        private string _auditor;
        private string _outcomeSelected;
        /// <summary>
        /// Page name passed to the logging calls.
        /// </summary>
        private string _currentPage = "AuditSummaryViewModel";
        private double _timelinefilterHeight;
        public string _selectedImpactList;
        public string _categoryOfRisk;
        public string _currentAuditlikliHood;
        /// <summary>
        /// Entry-type names that SearchTimeLine uses to filter the timeline. LoadSummaryData resets
        /// it to every type. The select-all, clear-all and search handlers edit it through
        /// Helpers.ApplicationContext.AuditSummaryViewModel rather than through this.
        /// </summary>
        public List<string> SelectedTimeLineFilterList = new List<string>();
        /// <summary>
        /// Snapshot of TimeLineFilterItems taken at the start of each search, so the prefix match
        /// runs over the list currently shown.
        /// </summary>
        private List<TimeLineFilterModel> _timeLineFilterListCopy = new List<TimeLineFilterModel>();
        /// <summary>
        /// Full list of entry types from the last summary load. Select-all, clear-all and an empty
        /// search restore TimeLineFilterItems from it, and its items are the same objects whose
        /// IsSelected flags those handlers change.
        /// </summary>
        private List<TimeLineFilterModel> _timeLineFilterListCopy2 = new List<TimeLineFilterModel>();
        private Color _auditStatusColor;
        private Color _previousAuditStatusColor;
        private Color _previousRiskLevelStatusColor;
        private Color _previousAuditRateBackgroundColor;
        private Color _currentAuditRateBackground;
        private bool _riskDetailsOfCurrentAuditVisibility;
        private bool _isRiskenable;
        private bool _previousAuditRiskDetailsVisibility;
        private bool _isOverAllCommentEnable;
        private bool _noRiskAlertForCurrentAuditVisibility;
        private bool _noRatingAlertForCurrentAuditVisibility;
        private bool _noRiskAlertForPreviousAuditVisibility;
        private bool _noRatingAlertForPreviousAuditVisibility;
        private bool _previousratingDetailsVisibility;
        private bool _currentAuditRatingVisibility;
        private bool _noPreviousRiskVisibility;
        private bool _AuditSummaryTimeLineControlVisibility;
        private bool _isSubmitEnabled;
        private bool _canConductAudit;
        /// <summary>
        /// Whether the audit may still be edited. It starts true, takes the instance's IsEditable
        /// on reload and is cleared after a submit. LoadSummaryData copies it into IsRiskEnable and
        /// IsOverAllCommentBtnenable, so it has to be set before that load runs.
        /// </summary>
        private bool IsEditEnable;
        /// <summary>
        /// Passed to SendMail as its second argument on submit.
        /// </summary>
        private bool _isOnlyActions;
        private bool _isFinalizedStackVisble;
        private bool _isPickerEnable;
        private bool _auditRatingVisibility;
        private bool _riskRequiredVisibility;
        private bool _actionTimeLineListVisibility;
        private bool _timelineAlertVisibility;
        List<TimeLineFilterModel> _timeLineFilterList;
        public List<string> ImpactSelectedList = new List<string>();
        public List<string> _selctedTimeLineFilterList;
        private List<TimeLineModel> _timeLineList;
        /// <summary>
        /// Full, unfiltered timeline built from the summary. SearchTimeLine always filters from
        /// this list, not from the displayed one, so a filter can both narrow and widen the result.
        /// </summary>
        private List<TimeLineModel> _timeLineListCopy;
        public List<string> _categories;
        public List<string> _likelihoods;
        public List<string> _hazards;
        private List<RiskImpactsModel> _riskImpactsListCopy;
        private List<RiskImpactsModel> _riskImpactsModels;
        private List<string> _auditorList;
        private List<string> _outcomeList;
        /// <summary>
        /// Outcome DTOs behind OutcomeList. ReloadAuditInstanceDetails searches it to turn the
        /// instance's stored outcome description into a display name.
        /// </summary>
        private List<AuditOutcomesDto> _outcomeListCopy;
        /// <summary>
        /// Employees for the current home from the local store, without the logged-in user entry
        /// added in InitializeData. It is used to resolve AuditedByEmployeeId to a name.
        /// </summary>
        private List<EmployeeDto> _employeeList;
        private ObservableCollection<QuestionModel> _questions;

        #endregion

        #region Constructors
        /// <summary>
        /// Makes this object the one that Helpers.ApplicationContext.AuditSummaryViewModel refers
        /// to, which the filter handlers go through. Constructing a later AuditSummaryViewModel
        /// replaces that reference.
        /// </summary>
        public AuditSummaryViewModel(AuditInstanceModel auditInstance)
        {
            _auditInstance = auditInstance;
            IsEditEnable = true;
            CanConductAudit = Helpers.ApplicationContext.CurrentGenericAuditsModel.CanConduct;
            Helpers.ApplicationContext.AuditSummaryViewModel = this;
            // Not awaited. InitializeData and SummaryHandler both start here and continue on their
            // own after their first pending await, so their order of completion is not fixed.
            // Auditor is filled in only by whichever of them runs after both _employeeList and
            // _instanceDetails are set.
            InitializeData();
            SummaryHandler();
            // The commands are created once both loads have yielded, so they are in place when the
            // constructor returns.
            TimeLineFilterCommand = new RelayCommand(TimeLineCmdHandler);
            TimeLineFilterDoneCommand = new RelayCommand(TimeLineDoneCmdHandler);
            SelectAllFiltersCommand = new RelayCommand(SelectAllFiltersCmdHandler);
            ClearAllFiltersCommand = new RelayCommand(ClearAllFiltersCommandHandler);
            CustomTimeLineFilterCancelCommand = new RelayCommand(CustomTimeLineFilterCancelCommandHandler);
            DiscardAuditCommand = new RelayCommand(DiscardAuditCommandHandler);
            SubmitCommand = new RelayCommand(SubmitCommandHandler);
            SaveOverAllCommand = new AsyncRelayCommand(SaveoverAllCmdHandler);
            // CanConduct is read again from the shared generic audits model. The reload, the
            // summary load and submit also refresh it from that model.
            CanConductAudit = Helpers.ApplicationContext.CurrentGenericAuditsModel.CanConduct;
        }
        #endregion

        #region Bindable Properties

        public bool CanConductAudit
        {
            get => _canConductAudit;
            set
            {
                _canConductAudit = value;
                OnPropertyChanged(nameof(CanConductAudit));
            }
        }

        /// <summary>
        /// YesBtnColor and NoBtnColor are set only by LoadSummaryData in this class, and both go to
        /// #D3D3D3 there.
        /// </summary>
        public Color YesBtnColor
        {
            get => _yesBtnColor;
            set
            {
                _yesBtnColor = value;
                OnPropertyChanged(nameof(YesBtnColor));
            }
        }

        public Color NoBtnColor
        {
            get => _noBtnColor;
            set
            {
                _noBtnColor = value;
                OnPropertyChanged(nameof(NoBtnColor));
            }
        }

        /// <summary>
        /// Badge colour for CurrentAuditStaus, taken from GetRsikFactorColor with the same risk
        /// factor.
        /// </summary>
        public Color AuditStatusColor
        {
            get => _auditStatusColor;
            set
            {
                _auditStatusColor = value;
                OnPropertyChanged(nameof(AuditStatusColor));
            }
        }

        /// <summary>
        /// Background from the current audit's Outcome2HexColor, or #D3D3D3 when that is missing.
        /// </summary>
        public Color CurrentAuditRateBackground
        {
            get => _currentAuditRateBackground;
            set
            {
                _currentAuditRateBackground = value;
                OnPropertyChanged(nameof(CurrentAuditRateBackground));
            }
        }

        /// <summary>
        /// The current audit's latest risk factor text, or "no risk" when there is none.
        /// </summary>
        public string CurrentAuditStaus
        {
            get => _auditStatus;
            set
            {
                _auditStatus = value;
                OnPropertyChanged(nameof(CurrentAuditStaus));
            }
        }

        /// <summary>
        /// Backed by _currentAuditRating. It holds the current audit's Outcome2Name, or "no rating"
        /// when that is absent.
        /// </summary>
        public string CurrentAuditRiskStatus
        {
            get => _currentAuditRating;
            set
            {
                _currentAuditRating = value;
                OnPropertyChanged(nameof(CurrentAuditRiskStatus));
            }
        }

        public string PreviousRiskLevelStatus
        {
            get => _previousRiskLevelStatus;
            set
            {
                _previousRiskLevelStatus = value;
                OnPropertyChanged(nameof(PreviousRiskLevelStatus));
            }
        }


        /// <summary>
        /// The raw Outcome2Name of the current audit. It is left null when missing so that
        /// CurrentAuditRatingVisibility can test it.
        /// </summary>
        public string AuditRating
        {
            get => _auditRating;
            set
            {
                _auditRating = value;
                OnPropertyChanged(nameof(AuditRating));
            }
        }

        public string AuditComment
        {
            get => _auditComment;
            set
            {
                _auditComment = value;
                OnPropertyChanged(nameof(AuditComment));
            }
        }

        public string RiskLevelStatus
        {
            get => _riskLevel;
            set
            {
                _riskLevel = value;
                OnPropertyChanged(nameof(RiskLevelStatus));
            }
        }

        /// <summary>
        /// Factor, Severity, CurrentAuditlikliHood, Impacts and CategoryOfRisk hold the current
        /// audit's last risk fields. They stay null when there is no such risk.
        /// </summary>
        public string Factor
        {
            get => _factor;
            set
            {
                _factor = value;
                OnPropertyChanged(nameof(Factor));
            }
        }

        public string Severity
        {
            get => _severity;
            set
            {
                _severity = value;
                OnPropertyChanged(nameof(Severity));
            }
        }

        /// <summary>
        /// The same details for the previous audit's last risk. PreviousFactor also decides
        /// PreviousAuditRiskdetails.
        /// </summary>
        public string PreviousFactor
        {
            get => _previousFactor;
            set
            {
                _previousFactor = value;
                OnPropertyChanged(nameof(PreviousFactor));
            }
        }

        public string PreviousSeverity
        {
            get => _previousSeverity;
            set
            {
                _previousSeverity = value;
                OnPropertyChanged(nameof(PreviousSeverity));
            }
        }

        public string PreviousLikelihood
        {
            get => _previousLikelihood;
            set
            {
                _previousLikelihood = value;
                OnPropertyChanged(nameof(PreviousLikelihood));
            }
        }

        public string PreviousImpacts
        {
            get => _previousImpacts;
            set
            {
                _previousImpacts = value;
                OnPropertyChanged(nameof(PreviousImpacts));
            }
        }

        /// <summary>
        /// Text typed for a new overall comment. It is cleared only after the server accepts the
        /// save.
        /// </summary>
        public string OverallComments
        {
            get => _overallComments;
            set
            {
                _overallComments = value;
                OnPropertyChanged(nameof(OverallComments));
            }
        }

        public string PreviousCategory
        {
            get => _previousRiskCategory;
            set
            {
                _previousRiskCategory = value;
                OnPropertyChanged(nameof(PreviousCategory));
            }
        }

        public string CurrentAuditlikliHood
        {
            get => _currentAuditlikliHood;
            set
            {
                _currentAuditlikliHood = value;
                OnPropertyChanged(nameof(CurrentAuditlikliHood));
            }
        }

        public string Impacts
        {
            get => _impacts;
            set
            {
                _impacts = value;
                OnPropertyChanged(nameof(Impacts));
            }
        }

        public string CategoryOfRisk
        {
            get => _categoryOfRisk;
            set
            {
                _categoryOfRisk = value;
                OnPropertyChanged(nameof(CategoryOfRisk));
            }
        }

        /// <summary>
        /// Display name of the auditor. It is set when AuditedByEmployeeId matches a loaded
        /// employee and left unchanged when nothing matches.
        /// </summary>
        public string Auditor
        {
            get => _auditor;
            set
            {
                _auditor = value;
                OnPropertyChanged(nameof(Auditor));
            }
        }

        /// <summary>
        /// Name of the selected outcome. On reload it is preselected from the stored outcome when a
        /// matching DTO exists.
        /// </summary>
        public string OutcomeSelected
        {
            get => _outcomeSelected;
            set
            {
                _outcomeSelected = value;
                OnPropertyChanged(nameof(OutcomeSelected));
            }
        }
        /// <summary>
        /// True when the current audit's last risk has a non-null RiskFactor. LoadSummaryData sets
        /// NoRiskDetailsAlertForCurrentAuditVisibility to its inverse right after it.
        /// </summary>
        public bool RiskDetailsOfCurrentAuditVisibility
        {
            get => _riskDetailsOfCurrentAuditVisibility;
            set
            {
                _riskDetailsOfCurrentAuditVisibility = value;
                OnPropertyChanged(nameof(RiskDetailsOfCurrentAuditVisibility));
            }
        }

        /// <summary>
        /// Copied from IsEditEnable on each summary load and cleared on submit.
        /// </summary>
        public bool IsRiskEnable
        {
            get => _isRiskenable;
            set
            {
                _isRiskenable = value;
                OnPropertyChanged(nameof(IsRiskEnable));
            }
        }
        public bool IsOverAllCommentBtnenable
        {
            get => _isOverAllCommentEnable;
            set
            {
                _isOverAllCommentEnable = value;
                OnPropertyChanged(nameof(IsOverAllCommentBtnenable));
            }
        }
        public bool NoRiskDetailsAlertForCurrentAuditVisibility
        {
            get => _noRiskAlertForCurrentAuditVisibility;
            set
            {
                _noRiskAlertForCurrentAuditVisibility = value;
                OnPropertyChanged(nameof(NoRiskDetailsAlertForCurrentAuditVisibility));
            }
        }
        /// <summary>
        /// Inverse of CurrentAuditRatingVisibility, set in LoadSummaryData.
        /// </summary>
        public bool NoratingAlertForCurrentAuditVisibility
        {
            get =>
                _noRatingAlertForCurrentAuditVisibility;
            set
            {
                _noRatingAlertForCurrentAuditVisibility = value;
                OnPropertyChanged(nameof(NoratingAlertForCurrentAuditVisibility));
            }
        }
        public bool NoRiskDetailsAlertForPrevoiusAuditVisibility
        {
            get => _noRiskAlertForPreviousAuditVisibility;
            set
            {
                _noRiskAlertForPreviousAuditVisibility = value;
                OnPropertyChanged(nameof(NoRiskDetailsAlertForPrevoiusAuditVisibility));
            }
        }
        /// <summary>
        /// Backed by _noRatingAlertForPreviousAuditVisibility. LoadSummaryData sets it to the
        /// inverse of PreviousratingDetailsVisibility, which is the previous audit's rating flag.
        /// </summary>
        public bool NoRatingAlertForCurrentAuditVisibility
        {
            get => _noRatingAlertForPreviousAuditVisibility;
            set
            {
                _noRatingAlertForPreviousAuditVisibility = value;
                OnPropertyChanged(nameof(NoRatingAlertForCurrentAuditVisibility));
            }
        }

        /// <summary>
        /// True when the previous audit has a non-blank Outcome2Name.
        /// </summary>
        public bool PreviousratingDetailsVisibility
        {
            get => _previousratingDetailsVisibility;
            set
            {
                _previousratingDetailsVisibility = value;
                OnPropertyChanged(nameof(PreviousratingDetailsVisibility));
            }
        }

        /// <summary>
        /// True when AuditRating is not null or whitespace.
        /// </summary>
        public bool CurrentAuditRatingVisibility
        {
            get => _currentAuditRatingVisibility;
            set
            {
                _currentAuditRatingVisibility = value;
                OnPropertyChanged(nameof(CurrentAuditRatingVisibility));
            }
        }
        public Color PreviousAuditStatusColor
        {
            get => _previousAuditStatusColor;
            set
            {
                _previousAuditStatusColor = value;
                OnPropertyChanged(nameof(PreviousAuditStatusColor));
            }
        }
        /// <summary>
        /// The previous audit's risk factor text, or "no risks" when there is none.
        /// </summary>
        public string PreviousAuditStatus
        {
            get => _previousStatus;
            set
            {
                _previousStatus = value;
                OnPropertyChanged(nameof(PreviousAuditStatus));
            }
        }
        /// <summary>
        /// Colour for the previous audit's risk factor, from GetRsikFactorColor.
        /// </summary>
        public Color PreviousRiskLevelStatusColor
        {
            get => _previousRiskLevelStatusColor;
            set
            {
                _previousRiskLevelStatusColor = value;
                OnPropertyChanged(nameof(PreviousRiskLevelStatusColor));
            }
        }
        /// <summary>
        /// True when the previous audit's risk factor is not null or whitespace.
        /// NoPreviousRiskVisibility is set to its inverse.
        /// </summary>
        public bool PreviousAuditRiskdetails
        {
            get => _previousAuditRiskDetailsVisibility;
            set
            {
                _previousAuditRiskDetailsVisibility = value;
                OnPropertyChanged(nameof(PreviousAuditRiskdetails));
            }
        }

        public bool NoPreviousRiskVisibility
        {
            get => _noPreviousRiskVisibility;
            set
            {
                _noPreviousRiskVisibility = value;
                OnPropertyChanged(nameof(NoPreviousRiskVisibility));
            }
        }
        /// <summary>
        /// Shows the timeline filter panel. TimeLineFilterCommand opens it, and Done or Cancel
        /// closes it.
        /// </summary>
        public bool AuditSummaryTimeLineControlVisibility
        {
            get => _AuditSummaryTimeLineControlVisibility;
            set
            {
                _AuditSummaryTimeLineControlVisibility = value;
                OnPropertyChanged(nameof(AuditSummaryTimeLineControlVisibility));
            }
        }
        /// <summary>
        /// Set only by CheckComplete, which runs on a background task. SubmitCommandHandler does
        /// nothing while this is false, and it keeps its default false when the check does not run
        /// (offline, or an instance id of 0).
        /// </summary>
        public bool IsSubmitEnabled
        {
            get => _isSubmitEnabled;
            set
            {
                _isSubmitEnabled = value;
                OnPropertyChanged(nameof(IsSubmitEnabled));
            }
        }
        /// <summary>
        /// Follows the instance's IsEditable on reload and is cleared after a submit, together with
        /// IsPickerEnable.
        /// </summary>
        public bool IsFinalizedStackVisble
        {
            get => _isFinalizedStackVisble;
            set
            {
                _isFinalizedStackVisble = value;
                OnPropertyChanged(nameof(IsFinalizedStackVisble));
            }
        }
        public bool IsPickerEnable
        {
            get => _isPickerEnable;
            set
            {
                _isPickerEnable = value;
                OnPropertyChanged(nameof(IsPickerEnable));
            }
        }
        /// <summary>
        /// When true, CheckComplete also requires an outcome status before it enables submit.
        /// </summary>
        public bool AuditRatingVisibility
        {
            get => _auditRatingVisibility;
            set
            {
                _auditRatingVisibility = value;
                OnPropertyChanged(nameof(AuditRatingVisibility));
            }
        }
        public bool RiskRequiredVisibility
        {
            get => _riskRequiredVisibility;
            set
            {
                _riskRequiredVisibility = value;
                OnPropertyChanged(nameof(RiskRequiredVisibility));
            }
        }
        /// <summary>
        /// SearchTimeLine sets this and TimeLineAlertVisibility as opposites. The list shows when
        /// the filter matched at least one entry, and the alert shows otherwise.
        /// </summary>
        public bool ActionTimeLineListVisibility
        {
            get => _actionTimeLineListVisibility;
            set
            {
                _actionTimeLineListVisibility = value;
                OnPropertyChanged(nameof(ActionTimeLineListVisibility));
            }
        }

        public bool TimeLineAlertVisibility
        {
            get => _timelineAlertVisibility;
            set
            {
                _timelineAlertVisibility = value;
                OnPropertyChanged(nameof(TimeLineAlertVisibility));
            }
        }

        /// <summary>
        /// Backed by _previousAuditFactorStatus. It holds the previous audit's Outcome2Name, or "no
        /// rating" when that is absent.
        /// </summary>
        public string PreviousAuditatingSatus
        {
            get => _previousAuditFactorStatus;
            set
            {
                _previousAuditFactorStatus = value;
                OnPropertyChanged(nameof(PreviousAuditatingSatus));
            }
        }

        /// <summary>
        /// From the previous audit's Outcome2HexColor, or #D3D3D3 when that is missing.
        /// </summary>
        public Color PreviousAuditRateBackgroundColor
        {
            get => _previousAuditRateBackgroundColor;
            set
            {
                _previousAuditRateBackgroundColor = value;
                OnPropertyChanged(nameof(PreviousAuditRateBackgroundColor));
            }
        }

        /// <summary>
        /// The raw previous Outcome2Name. It is null when absent so that the visibility test can
        /// use it.
        /// </summary>
        public string PreviousAuditRating
        {
            get => _previousAuditRating;
            set
            {
                _previousAuditRating = value;
                OnPropertyChanged(nameof(PreviousAuditRating));
            }
        }

        /// <summary>
        /// Every change reruns searchTimeLineFilters, which rebuilds TimeLineFilterItems and
        /// SelectedTimeLineFilterList from the typed prefix.
        /// </summary>
        public string TimeLineFilterSearchText
        {
            get => _timeLineFilterSearchText;
            set
            {
                _timeLineFilterSearchText = value;
                OnPropertyChanged(nameof(TimeLineFilterSearchText));
                searchTimeLineFilters();
            }
        }

        /// <summary>
        /// Entry types shown in the filter panel. This may be a prefix-filtered subset of
        /// _timeLineFilterListCopy2.
        /// </summary>
        public List<TimeLineFilterModel> TimeLineFilterItems
        {
            get => _timeLineFilterList;
            set
            {
                _timeLineFilterList = value;
                OnPropertyChanged(nameof(TimeLineFilterItems));
            }
        }
        /// <summary>
        /// Panel height, set to 33 per entry type when the summary loads; for example, 4 types give
        /// 132. A search that narrows the list does not recompute it.
        /// </summary>
        public double TimeLinefilterHeight
        {
            get => _timelinefilterHeight;
            set
            {
                _timelinefilterHeight = value;
                OnPropertyChanged(nameof(TimeLinefilterHeight));
            }
        }

        /// <summary>
        /// Set once per summary load and kept in arrival order. The displayed TimrLineItemSource is
        /// derived from it.
        /// </summary>
        public List<TimeLineModel> TimrLineItemSourceCopy
        {
            get => _timeLineListCopy;
            set
            {
                _timeLineListCopy = value;
                OnPropertyChanged(nameof(TimrLineItemSourceCopy));
            }
        }

        /// <summary>
        /// The displayed timeline. Right after a load it is newest first; after SearchTimeLine
        /// replaces it, entries are grouped by type in the filter's order.
        /// </summary>
        public List<TimeLineModel> TimrLineItemSource
        {
            get => _timeLineList;
            set
            {
                _timeLineList = value;
                OnPropertyChanged(nameof(TimrLineItemSource));
            }
        }

        /// <summary>
        /// Categories, Hazards and Likelihoods hold only the Description of each risk option from
        /// GetRiskOverViewDetailsFromServer, in the order received.
        /// </summary>
        public List<string> Categories
        {
            get => _categories;
            set
            {
                _categories = value;
                OnPropertyChanged(nameof(Categories));
            }
        }
        public List<string> Hazards
        {
            get => _hazards;
            set
            {
                _hazards = value;
                OnPropertyChanged(nameof(Hazards));
            }
        }

        public List<string> Likelihoods
        {
            get => _likelihoods;
            set
            {
                _likelihoods = value;
                OnPropertyChanged(nameof(Likelihoods));
            }
        }

        /// <summary>
        /// Impact options, each starting unselected. _riskImpactsListCopy points to the same list
        /// instance.
        /// </summary>
        public List<RiskImpactsModel> ImpactsList
        {
            get => _riskImpactsModels;
            set
            {
                _riskImpactsModels = value;
                OnPropertyChanged(nameof(ImpactsList));
            }
        }

        /// <summary>
        /// Names of the home's employees, built in InitializeData. The logged-in user's own entry
        /// is added and then removed again there.
        /// </summary>
        public List<string> AuditorList
        {
            get => _auditorList;
            set
            {
                _auditorList = value;
                OnPropertyChanged(nameof(AuditorList));

            }
        }

        /// <summary>
        /// Distinct outcome names taken from the outcome DTOs.
        /// </summary>
        public List<string> OutcomeList
        {
            get => _outcomeList;
            set
            {
                _outcomeList = value;
                OnPropertyChanged(nameof(OutcomeList));
            }
        }

        /// <summary>
        /// Used on submit, where each question's IsEditEnable is cleared.
        /// </summary>
        public ObservableCollection<QuestionModel> Questions
        {
            get => _questions;
            set
            {
                _questions = value;
                OnPropertyChanged(nameof(Questions));
            }
        }
        #endregion

        #region Commands Defination
        /// <summary>
        /// Filter panel commands. TimeLineFilterCommand opens the panel, TimeLineFilterDoneCommand
        /// applies the selection and closes it, CustomTimeLineFilterCancelCommand closes it without
        /// applying, and the select-all and clear-all commands edit the selection.
        /// </summary>
        public RelayCommand TimeLineFilterCommand { get; set; }
        public RelayCommand TimeLineFilterDoneCommand { get; set; }
        public RelayCommand SelectAllFiltersCommand { get; set; }
        public RelayCommand ClearAllFiltersCommand { get; set; }
        public RelayCommand CustomTimeLineFilterCancelCommand { get; set; }
        /// <summary>
        /// SubmitCommand and DiscardAuditCommand use async void handlers, so each catches and logs
        /// its own exceptions. SaveOverAllCommand wraps an awaitable Task.
        /// </summary>
        public RelayCommand SubmitCommand { get; set; }
        public RelayCommand DiscardAuditCommand { get; set; }
        public AsyncRelayCommand SaveOverAllCommand { get; set; }
        #endregion

        #region private Helpers

        /// <summary>
        /// Refreshes the risk overview, the timeline and the risk option lists. When online and the
        /// instance has a server id, it first caches the server summary locally by GUID. It then
        /// always reads the summary back from the local store, so offline use shows the last cached
        /// copy. An exception is logged, and properties set before it keep their new values.
        /// </summary>
        private async Task LoadSummaryData()
        {
            try
            {
                LoggingManager.Enter("LoadSummaryData", _currentPage);
                CanConductAudit = Helpers.ApplicationContext.CurrentGenericAuditsModel.CanConduct;
                // These flags come from IsEditEnable, which ReloadAuditInstanceDetails sets before
                // SummaryHandler calls this method.
                IsRiskEnable = IsEditEnable;
                IsOverAllCommentBtnenable = IsEditEnable;
                // Both answer buttons go back to #D3D3D3 on every load, the same colour used for
                // missing risk factors and ratings.
                YesBtnColor = Color.FromHex("#D3D3D3");
                NoBtnColor = Color.FromHex("#D3D3D3");
                var temp = new AuditSummaryDto();
                if (NetworkConnectionIdentifier.NetworkConnectionStatus() && _auditInstance.AuditInstanceId != 0)
                {
                    temp = await GenericAuditService.Instance.GetAuditSummary(_auditInstance.AuditInstanceId);
                    await GenericAuditLocalServices.Instance.LoadAuditSummaryToLocal(temp, _auditInstance.AuditInstanceGuid);
                }

                temp = await GenericAuditLocalServices.Instance.GetAuditSummaryFromLocal(_auditInstance.AuditInstanceGuid);
                if (temp != null)
                {
                    // The null-conditional chains let a summary with no risk overview or no
                    // current risk yield nulls. The display strings then fall back to "no risk"
                    // and "no rating", while Factor, Severity and the other detail fields stay
                    // null.
                    CurrentAuditStaus = temp.RiskOverviewDetails?.CurrentAuditLastRisk?.RiskFactor ?? "no risk";
                    AuditStatusColor = GetRsikFactorColor(temp.RiskOverviewDetails?.CurrentAuditLastRisk?.RiskFactor);
                    Factor = temp.RiskOverviewDetails?.CurrentAuditLastRisk?.RiskFactor;
                    Severity = temp.RiskOverviewDetails?.CurrentAuditLastRisk?.RiskSeverity;
                    CurrentAuditlikliHood = temp.RiskOverviewDetails?.CurrentAuditLastRisk?.RiskLikelihood;
                    Impacts = temp.RiskOverviewDetails?.CurrentAuditLastRisk?.Impacts;
                    CategoryOfRisk = temp.RiskOverviewDetails?.CurrentAuditLastRisk?.RiskCategory;
                    // This visibility tests RiskFactor for null only, so an empty factor string
                    // still shows the details panel. The previous-audit section below tests with
                    // IsNullOrWhiteSpace instead.
                    RiskDetailsOfCurrentAuditVisibility = temp.RiskOverviewDetails?.CurrentAuditLastRisk?.RiskFactor != null;
                    NoRiskDetailsAlertForCurrentAuditVisibility = !RiskDetailsOfCurrentAuditVisibility;
                    CurrentAuditRiskStatus = temp?.RiskOverviewDetails?.CurrentAuditLastRisk?.Outcome2Name ?? "no rating";
                    // Outcome2HexColor has to be a string Color.FromHex accepts. A missing value
                    // falls back to #D3D3D3.
                    CurrentAuditRateBackground = Color.FromHex(temp.RiskOverviewDetails?.CurrentAuditLastRisk?.Outcome2HexColor ?? "#D3D3D3");
                    AuditRating = temp?.RiskOverviewDetails?.CurrentAuditLastRisk?.Outcome2Name;
                    CurrentAuditRatingVisibility = !string.IsNullOrWhiteSpace(AuditRating);
                    NoratingAlertForCurrentAuditVisibility = !CurrentAuditRatingVisibility;
                    // Repeats the current-audit block for PreviousAuditLastRisk, with "no risks"
                    // as the fallback label.
                    PreviousAuditStatus = temp.RiskOverviewDetails?.PreviousAuditLastRisk?.RiskFactor ?? "no risks";
                    PreviousRiskLevelStatusColor = GetRsikFactorColor(temp.RiskOverviewDetails?.PreviousAuditLastRisk?.RiskFactor);
                    PreviousFactor = temp.RiskOverviewDetails?.PreviousAuditLastRisk?.RiskFactor;
                    PreviousSeverity = temp.RiskOverviewDetails?.PreviousAuditLastRisk?.RiskSeverity;
                    PreviousLikelihood = temp.RiskOverviewDetails?.PreviousAuditLastRisk?.RiskLikelihood;
                    PreviousImpacts = temp.RiskOverviewDetails?.PreviousAuditLastRisk?.Impacts;
                    PreviousCategory = temp.RiskOverviewDetails?.PreviousAuditLastRisk?.RiskCategory;
                    PreviousAuditRiskdetails = !string.IsNullOrWhiteSpace(PreviousFactor);
                    NoPreviousRiskVisibility = !PreviousAuditRiskdetails;
                    PreviousAuditatingSatus = temp.RiskOverviewDetails?.PreviousAuditLastRisk?.Outcome2Name ?? "no rating";
                    PreviousAuditRateBackgroundColor = Color.FromHex(temp.RiskOverviewDetails?.PreviousAuditLastRisk?.Outcome2HexColor ?? "#D3D3D3");
                    PreviousAuditRating = temp.RiskOverviewDetails?.PreviousAuditLastRisk?.Outcome2Name;
                    PreviousratingDetailsVisibility = !string.IsNullOrWhiteSpace(PreviousAuditRating);
                    NoRatingAlertForCurrentAuditVisibility = !PreviousratingDetailsVisibility;

                    // Each entry type becomes a filter item with IsSelected true. The same list
                    // instance is kept in _timeLineFilterListCopy2 as the full list for later
                    // restores.
                    if (temp.TimelineEntryTypes != null)
                    {
                        var tempList = new List<TimeLineFilterModel>();
                        foreach (var model in temp.TimelineEntryTypes)
                        {
                            var typeModel = ConvertDtoToModel(model);
                            tempList.Add(typeModel);
                        }
                        TimeLineFilterItems = tempList;
                        _timeLineFilterListCopy2 = tempList;
                    }

                    // Every loaded type starts selected, matching the IsSelected flags just set.
                    // This also undoes any earlier filter choice when the summary is reloaded, for
                    // example after saving an overall comment.
                    SelectedTimeLineFilterList = TimeLineFilterItems.Select(x => x.Name).ToList();
                    TimeLinefilterHeight = TimeLineFilterItems.Count * 33;

                    var tempTimeLineList = new List<TimeLineModel>();

                    // Entries are converted one at a time. A conversion that throws yields null,
                    // and that null is still added.
                    foreach (var model in temp.AuditTimelineEntries)
                    {
                        var timelinemodel = ConvertDtoToModel(model);
                        tempTimeLineList.Add(timelinemodel);
                    }

                    // The copy keeps arrival order for filtering. The displayed list is a separate
                    // list sorted newest first by the model's shifted TimeOfEntry.
                    TimrLineItemSourceCopy = tempTimeLineList;
                    TimrLineItemSource = TimrLineItemSourceCopy;
                    TimrLineItemSource = TimrLineItemSource.OrderByDescending(x => x.TimeOfEntry).ToList();
                }

                // Risk option lists come from GetRiskOverViewDetailsFromServer on the local
                // service and are reduced to their Description strings. If the response or one of
                // its collections is null, the foreach throws into the catch after the summary
                // fields above are already set.
                var responseListBasedOnModule = await GenericAuditLocalServices.Instance.GetRiskOverViewDetailsFromServer();
                var riskCategories = responseListBasedOnModule?.RiskCategories;
                var categoryDescriptions = new List<string>();

                foreach (var objectList in riskCategories)
                {
                    categoryDescriptions.Add(objectList.Description);
                }
                Categories = categoryDescriptions;

                var riskLikelihoods = responseListBasedOnModule?.RiskLikelihoods;
                var likelihoodDescriptions = new List<string>();

                foreach (var objectList in riskLikelihoods)
                {
                    likelihoodDescriptions.Add(objectList.Description);
                }
                Likelihoods = likelihoodDescriptions;

                var levelOfHazards = responseListBasedOnModule?.LevelOfHazards;
                var hazardDescriptions = new List<string>();

                foreach (var objectList in levelOfHazards)
                {
                    hazardDescriptions.Add(objectList.Description);
                }
                Hazards = hazardDescriptions;

                var riskImpacts = responseListBasedOnModule?.Impacts;
                var impactModels = new List<RiskImpactsModel>();

                foreach (var dto in riskImpacts)
                {
                    var model = ConvertDtoToModel(dto);
                    impactModels.Add(model);
                }
                // Both names refer to one categoryDescriptions, and every impact in it starts unselected.
                _riskImpactsListCopy = impactModels;
                ImpactsList = _riskImpactsListCopy;
                LoggingManager.Exit("LoadSummaryData", _currentPage);
            }
            catch (Exception e)
            {
                LoggingManager.Error(e);
            }
        }

        /// <summary>
        /// Loads the employee and outcome picker lists. Employees are refreshed from the server
        /// into the local store when online and the server returns any, and they are always read
        /// back from local storage for the current home. Outcomes are read locally first and
        /// fetched from the server only when the local list is empty and the device is online.
        /// </summary>
        public override async Task InitializeData()
        {
            try
            {
                BusyCounter = 1;
                List<EmployeeDto> list;
                if (NetworkConnectionIdentifier.NetworkConnectionStatus())
                {
                    var employeeListFromServer = await GenericAuditService.Instance.GetEmployeeList(Helpers.ApplicationContext.CurrentHomeId);
                    if (employeeListFromServer != null && employeeListFromServer.Count > 0)
                    {
                        await GenericAuditLocalServices.Instance.LoadEmployeesToLocalForHome(employeeListFromServer);
                    }
                }
                list = await GenericAuditLocalServices.Instance.GetEmployeesListBasedOnHomeId();
                // Distinct relies on EmployeeDto's equality. A null local list passes through as
                // null.
                list = list != null ? list.Distinct().ToList() : null;

                // Adding current logged in employee to employee list
                var employeeDto = new EmployeeDto
                {
                    Id = Helpers.ApplicationContext.CurrentLoggedInUsedId,
                    FullName = Helpers.ApplicationContext.CurrentLoggedUserName,
                };
                // The logged-in user is placed first so that the Remove call below drops that
                // entry. Example: with user "A" and employees "B" and "A", mList becomes
                // "A","B","A" and then "B","A", which keeps the user's own employee record.
                var tempEmployeesDto = new List<EmployeeDto> { employeeDto };
                AuditorList = new List<string>();
                var mList = new List<string>();

                foreach (var employee in list)
                {
                    tempEmployeesDto.Add(employee);
                }

                foreach (var employee in tempEmployeesDto)
                {
                    mList.Add(employee.FullName);
                }

                _employeeList = list;
                // Preselects the auditor when ReloadAuditInstanceDetails has already filled
                // _instanceDetails. While it is still null, the lookup compares each Id with null,
                // and ReloadAuditInstanceDetails does the same lookup from its side.
                var auditedBy = _employeeList.FirstOrDefault(x => x.Id == _instanceDetails?.AuditedByEmployeeId);
                if (auditedBy != null)
                {
                    Auditor = auditedBy.FullName;
                }

                mList.Remove(employeeDto.FullName);
                AuditorList = mList;
                var auditOutcomeListFromLocal = new List<AuditOutcomesDto>();
                auditOutcomeListFromLocal = await GenericAuditLocalServices.Instance.ConvertOutcomesEntityEntityToModel();
                // Server fallback. After the server's outcomes are cached, the list is read again
                // from local storage, so OutcomeList always comes from the local store.
                if (auditOutcomeListFromLocal == null || auditOutcomeListFromLocal.Count == 0)
                {
                    if (NetworkConnectionIdentifier.NetworkConnectionStatus())
                    {
                        var dataFromServer = await GenericAuditService.Instance.GetOutcomeList();
                        if (dataFromServer != null && dataFromServer.Count > 0)
                        {
                            await GenericAuditLocalServices.Instance.LoadOutcomesToLocal(dataFromServer);
                        }
                        auditOutcomeListFromLocal = await GenericAuditLocalServices.Instance.ConvertOutcomesEntityEntityToModel();
                    }
                }

                if (auditOutcomeListFromLocal != null)
                {
                    // _outcomeListCopy keeps the DTOs for mapping descriptions to names.
                    // OutcomeList gets only the distinct names.
                    auditOutcomeListFromLocal = auditOutcomeListFromLocal.Distinct().ToList();
                    _outcomeListCopy = auditOutcomeListFromLocal;
                    OutcomeList = new List<string>();
                    var outcomeList = new List<string>();

                    foreach (var outcome in auditOutcomeListFromLocal)
                    {
                        outcomeList.Add(outcome.Name);
                    }
                    OutcomeList = outcomeList.Distinct().ToList();
                }

                BusyCounter = 0;
                BusyIndicatorMessage = string.Empty;
            }
            catch (Exception e)
            {
                LoggingManager.Error(e);
            }
        }
        /// <summary>
        /// An async void entry point started from the constructor. Callers cannot await it, so
        /// errors are logged here. Order matters: instance details are reloaded before
        /// LoadSummaryData because that load reads IsEditEnable, and SearchTimeLine runs only after
        /// the timeline and the filter list exist.
        /// </summary>
        public async void SummaryHandler()
        {
            try
            {
                LoggingManager.Enter("SummaryCommandHandler", _currentPage);
                BusyCounter = 1;

                await ReloadAuditInstanceDetails(true);
                await LoadSummaryData();
                // The completeness check needs the server and an instance id. It runs on a
                // background task that is not awaited, so IsSubmitEnabled may change after the
                // summary is already shown.
                if (NetworkConnectionIdentifier.NetworkConnectionStatus() && _auditInstance.AuditInstanceId != 0)
                {
                    #pragma warning disable 4014
                    Task.Run(async () =>
                    #pragma warning restore 4014
                    {
                        try
                        {
                            await CheckComplete();
                        }
                        catch (Exception e)
                        {
                            LoggingManager.Error(e);
                        }
                    });
                }
                // Applies the all-types selection that the load just set, which replaces the
                // newest-first list with entries grouped by type.
                SearchTimeLine();
                BusyCounter = 0;
                LoggingManager.Exit("SummaryCommandHandler", _currentPage);
            }
            catch (Exception e)
            {
                LoggingManager.Error(e);
            }
        }

        /// <summary>
        /// Decides whether submit is allowed from the server's full copy of the instance. It both
        /// stores the answer in IsSubmitEnabled and returns it. The first failing rule returns
        /// false at once; an exception returns false but leaves IsSubmitEnabled unchanged.
        /// </summary>
        public async Task<bool> CheckComplete()
        {
            try
            {
                LoggingManager.Enter("CheckComplete", _currentPage);
                var fullInstance = await GenericAuditService.Instance.GetAuditInstanceDetails(_auditInstance.AuditInstanceId, true);
                var shouldEnableSubmitBtn = true;

                // When any question belongs to a section, questions without a SectionId are
                // dropped before checking. When none do, every question is checked.
                if (fullInstance.Questions.Any(x => x.SectionId.HasValue))
                {
                    fullInstance.Questions = fullInstance.Questions.Where(x => x.SectionId.HasValue).ToList();
                }
                // All Questions in the instance
                foreach (var question in fullInstance.Questions)
                {
                    // A required question needs at least one answer. If its first answer produces
                    // no action and has ShowSubQuestion true, every sub-question needs an answer
                    // too. Example: such a first answer with one unanswered sub-question makes the
                    // result false.
                    if (question.IsAnswerRequired == true)
                    {
                        if (question.SelectedAnswers == null || question.SelectedAnswers.Count() <= 0)
                        {
                            shouldEnableSubmitBtn = false;
                            IsSubmitEnabled = shouldEnableSubmitBtn;
                            return shouldEnableSubmitBtn;
                        }
                        else
                        {
                            if (question.SelectedAnswers?.FirstOrDefault() != null)
                            {
                                var tempAnswer = question.SelectedAnswers?.FirstOrDefault();
                                if (tempAnswer != null && tempAnswer.ProduceAction == false && tempAnswer.ShowSubQuestion == true)
                                {
                                    foreach (var subq in question.SubQuestions)
                                    {
                                        if (subq.SelectedAnswers == null || subq.SelectedAnswers.Count() <= 0)
                                        {
                                            shouldEnableSubmitBtn = false;
                                            IsSubmitEnabled = shouldEnableSubmitBtn;
                                            return shouldEnableSubmitBtn;
                                        }
                                    }
                                }
                            }
                        }
                    }
                }

                // Pending Action Questions
                if (fullInstance.PendingActionQuestions != null && fullInstance.PendingActionQuestions.Count() > 0)
                {
                    // For each pending action question, the first selected answer has to either
                    // have created an action or carry a non-blank comment.
                    foreach (var pendingQuestion in fullInstance.PendingActionQuestions)
                    {
                        if (pendingQuestion.SelectedAnswers.ToList()[0].ActionCreated == false)
                        {
                            if (string.IsNullOrWhiteSpace(pendingQuestion.SelectedAnswers.ToList()[0].Comment))
                            {
                                shouldEnableSubmitBtn = false;
                                IsSubmitEnabled = shouldEnableSubmitBtn;
                                return shouldEnableSubmitBtn;
                            }
                        }
                    }
                }
                // Submit also needs an auditor, plus an outcome status when AuditRatingVisibility
                // is true. These are checked against the server copy, not against the local
                // pickers.
                if (fullInstance.AuditedByEmployeeId == null || (AuditRatingVisibility && fullInstance.AuditOutcomeStatusId == null))
                {
                    shouldEnableSubmitBtn = false;
                    IsSubmitEnabled = shouldEnableSubmitBtn;
                    return shouldEnableSubmitBtn;
                }

                IsSubmitEnabled = shouldEnableSubmitBtn;
                LoggingManager.Exit("CheckComplete", _currentPage);
                return shouldEnableSubmitBtn;
            }
            catch (Exception e)
            {
                LoggingManager.Error(e);
                return false;
            }
        }

        /// <summary>
        /// Reads the instance details from the local store by GUID. When found, it refreshes the
        /// editability flags and preselects the auditor and outcome. When nothing is stored, every
        /// field keeps its earlier value.
        /// </summary>
        private async Task ReloadAuditInstanceDetails(bool summaryVisibiloity = false)
        {
            try
            {
                LoggingManager.Enter("GetInstanceAuditRelatedQuestions", _currentPage);
                var temp = new AuditInstanceDetailsDto();
                temp = await GenericAuditLocalServices.Instance.GetAuditInstanceDetailsFromLocal(_auditInstance.AuditInstanceGuid);

                if (temp != null)
                {
                    _auditInstanceDetails = temp;
                    _instanceDetails = ConvertAuditInstanceDtoToModel(temp);
                    IsFinalizedStackVisble = _instanceDetails.IsEditable;
                    IsPickerEnable = _instanceDetails.IsEditable;
                    if (_instanceDetails.AuditedByEmployeeId != null)
                    {
                        // _employeeList may still be null if InitializeData has not finished. In
                        // that case Auditor is left for InitializeData to set.
                        var val = _employeeList?.Where(x => x.Id == _instanceDetails.AuditedByEmployeeId)?.FirstOrDefault();
                        if (val != null)
                        {
                            Auditor = val.FullName;
                        }
                    }
                    if (_instanceDetails.AuditOutcomeStatusId != null)
                    {
                        // Matches the stored outcome by comparing each DTO's Description with
                        // AuditOutcomeStatusName, then shows the matching Name. _outcomeListCopy
                        // may also still be null here, and then nothing is preselected.
                        var value = _outcomeListCopy?.FirstOrDefault(x => x.Description == _instanceDetails.AuditOutcomeStatusName);
                        if (value != null)
                        {
                            OutcomeSelected = value.Name;
                        }
                    }

                    IsEditEnable = _instanceDetails.IsEditable;
                    // CanConduct is re-read from the shared generic audits model on each reload.
                    CanConductAudit = Helpers.ApplicationContext.CurrentGenericAuditsModel.CanConduct;
                    LoggingManager.Debug("Getting CarePlanAuditQuestions list.");
                }
                LoggingManager.Exit("GetInstanceAuditRelatedQuestions", _currentPage);
            }
            catch (Exception e)
            {
                LoggingManager.Error(e);
            }
        }

        /// <summary>
        /// Copies the listed fields one for one. Any model property not listed keeps its default
        /// value.
        /// </summary>
        private AuditInstanceDetailsModel ConvertAuditInstanceDtoToModel(AuditInstanceDetailsDto auditInstanceDetailsDto)
        {
            return new AuditInstanceDetailsModel
            {
                Id = auditInstanceDetailsDto.Id,
                AuditDate = auditInstanceDetailsDto.AuditDate,
                AuditedByEmployeeId = auditInstanceDetailsDto.AuditedByEmployeeId,
                AuditFunctionalityTypeDescription = auditInstanceDetailsDto.AuditFunctionalityTypeDescription,
                AuditInstanceRatingComment = auditInstanceDetailsDto.AuditInstanceRatingComment,
                AuditInstanceStatusId = auditInstanceDetailsDto.AuditInstanceStatusId,
                AuditInstanceStatusName = auditInstanceDetailsDto.AuditInstanceStatusName,
                AuditOutcomeStatusId = auditInstanceDetailsDto.AuditOutcomeStatusId,
                AuditOutcomeStatusName = auditInstanceDetailsDto.AuditOutcomeStatusName,
                CreatedDate = auditInstanceDetailsDto.CreatedDate,
                CreatedBy = auditInstanceDetailsDto.CreatedBy,
                SubmittedDate = auditInstanceDetailsDto.SubmittedDate,
                CreatedByEmployeeId = auditInstanceDetailsDto.CreatedByEmployeeId,
                EmployeeFullName = auditInstanceDetailsDto.EmployeeFullName,
                EmployeeId = auditInstanceDetailsDto.EmployeeId,
                Frequency = auditInstanceDetailsDto.Frequency,
                GenericAuditTypeId = auditInstanceDetailsDto.GenericAuditTypeId,
                GenericAuditTypeName = auditInstanceDetailsDto.GenericAuditTypeName,
                HomeId = auditInstanceDetailsDto.HomeId,
                HomeName = auditInstanceDetailsDto.HomeName,
                IsActive = auditInstanceDetailsDto.IsActive,
                IsEditable = auditInstanceDetailsDto.IsEditable,
                PdfType = auditInstanceDetailsDto.PdfType,
                RequiresResident = auditInstanceDetailsDto.RequiresResident,
                RequiresEmployee = auditInstanceDetailsDto.RequiresEmployee,
                ResidentId = auditInstanceDetailsDto.ResidentId,
                StateId = auditInstanceDetailsDto.StateId,
                StateKey = auditInstanceDetailsDto.StateKey,
                StateName = auditInstanceDetailsDto.StateName,
                AuditInstanceGuid = auditInstanceDetailsDto.AuditInstanceGuid,
                IsNewEmployee = auditInstanceDetailsDto.IsNewEmployee,
                AuditMonth = auditInstanceDetailsDto.AuditMonth,
                RequiresDate = auditInstanceDetailsDto.RequiresDate,
                IsAccessible = auditInstanceDetailsDto.IsAccessible
            };
        }

        /// <summary>
        /// Builds an unselected impact option. Any exception is logged and null is returned, and
        /// the caller adds that null to the list as is.
        /// </summary>
        private RiskImpactsModel ConvertDtoToModel(ImpactsDto impactsDto)
        {
            try
            {
                return new RiskImpactsModel
                {
                    Name = impactsDto.Name,
                    Id = impactsDto.Id,
                    IsSelected = false,
                    Description = impactsDto.Description
                };
            }
            catch (Exception e)
            {
                LoggingManager.Error(e);
                return null;
            }
        }

        /// <summary>
        /// Filter items start selected, in line with SelectedTimeLineFilterList being filled with
        /// every type name after loading.
        /// </summary>
        private TimeLineFilterModel ConvertDtoToModel(TimelineEntryTypeDto timelineEntryTypeDto)
        {
            try
            {
                return new TimeLineFilterModel
                {
                    Id = timelineEntryTypeDto.Id,
                    Name = timelineEntryTypeDto.Name,
                    Description = timelineEntryTypeDto.Description,
                    IsSelected = true
                };
            }
            catch (Exception e)
            {
                LoggingManager.Error(e);
                return null;
            }
        }

        /// <summary>
        /// Maps a risk factor to its badge colour, ignoring case: "low", "medium" and "high" each
        /// get their own colour, and null, blank or any other text gets #D3D3D3. Example: "HIGH"
        /// lowercases to "high" and returns #FF0000.
        /// </summary>
        private Color GetRsikFactorColor(string riskFactor)
        {
            try
            {
                if (string.IsNullOrWhiteSpace(riskFactor))
                {
                    return Color.FromHex("#D3D3D3");
                }
                if (riskFactor.ToLower() == "low")
                {
                    return Color.FromHex("#228B22");
                }
                if (riskFactor?.ToLower() == "medium")
                {
                    return Color.FromHex("#FFA500");
                }
                if (riskFactor?.ToLower() == "high")
                {
                    return Color.FromHex("#FF0000");
                }
            }
            catch (Exception e)
            {
                LoggingManager.Error(e);
            }
            return Color.FromHex("#D3D3D3");
        }

        /// <summary>
        /// Turns a server timeline entry into a display model. The display date and time strings
        /// and TimeOffset come from the DTO's TimeOfEntry as given, while the model's own
        /// TimeOfEntry, which is used for sorting, is four hours earlier. Any exception returns
        /// null.
        /// </summary>
        private TimeLineModel ConvertDtoToModel(AuditTimelineEntriesDto auditTimelineEntriesDto)
        {
            try
            {
                LoggingManager.Enter("ConvertDtoToModel", "");
                var timeline = new TimeLineModel
                {
                    Comment = auditTimelineEntriesDto.CommentTitle,
                    CommentedBy = auditTimelineEntriesDto.UserName,
                    DateOfComment = auditTimelineEntriesDto.TimeOfEntry.ToString("dd/MM/yyyy"),
                    TimeOfComment = auditTimelineEntriesDto.TimeOfEntry.ToString("HH:mm"),
                    EntryTypeDescription = auditTimelineEntriesDto.EntryTypeDescription,
                    RiskCategory = auditTimelineEntriesDto.RiskCategoryDescription,
                    RiskCreatedBy = auditTimelineEntriesDto.UserName,
                    RiskLevel = auditTimelineEntriesDto.RiskFactorDescription,
                    RiskCreatedDate = auditTimelineEntriesDto.TimeOfEntry.ToString("dd/MM/yyyy"),
                    RiskCreatedTime = auditTimelineEntriesDto.TimeOfEntry.ToString("HH:mm"),
                    Factor = auditTimelineEntriesDto.RiskFactorDescription,
                    Severity = auditTimelineEntriesDto.RiskSeverityDescription,
                    Likelihood = auditTimelineEntriesDto.RiskLikehoodDescription,
                    Impacts = auditTimelineEntriesDto.Impacts,
                    TimeOfCreation = auditTimelineEntriesDto.TimeOfEntry.ToString("dd/MM/yyyy"),
                    CreatedOn = auditTimelineEntriesDto.TimeOfEntry.ToString("HH:mm"),
                    HeadingDetails = auditTimelineEntriesDto.EntryTypeDescription,
                    DetailCreatedBy = auditTimelineEntriesDto.UserName,
                    TimeOffset = CalculateTimeSpan(auditTimelineEntriesDto.TimeOfEntry),
                    ActionId = auditTimelineEntriesDto.ActionId,
                    ActionTitle = auditTimelineEntriesDto.ActionTitle,
                    AuditInstanceId = auditTimelineEntriesDto.AuditInstanceId,
                    CommentId = auditTimelineEntriesDto.CommentId,
                    CommentTitle = auditTimelineEntriesDto.CommentTitle,
                    EntryId = auditTimelineEntriesDto.EntryId,
                    EntryTypeId = auditTimelineEntriesDto.EntryTypeId,
                    Id = auditTimelineEntriesDto.Id,
                    QuestionInstanceId = auditTimelineEntriesDto.QuestionInstanceId,
                    RiskCategoryDescription = auditTimelineEntriesDto.RiskCategoryDescription,
                    RiskCategoryId = auditTimelineEntriesDto.RiskCategoryId,
                    RiskDescription = auditTimelineEntriesDto.RiskDescription,
                    RiskFactorDescription = auditTimelineEntriesDto.RiskFactorDescription,
                    RiskId = auditTimelineEntriesDto.RiskId,
                    RiskLikehoodId = auditTimelineEntriesDto.RiskLikehoodId,
                    RiskLikehoodDescription = auditTimelineEntriesDto.RiskLikehoodDescription,
                    EntryDescription = auditTimelineEntriesDto.EntryDescription,
                    RiskSeverity = auditTimelineEntriesDto.RiskSeverity,
                    RiskSeverityDescription = auditTimelineEntriesDto.RiskSeverityDescription,
                    RiskTitle = auditTimelineEntriesDto.RiskTitle,
                    StateId = auditTimelineEntriesDto.StateId,
                    StateName = auditTimelineEntriesDto.StateName,
                    TabId = auditTimelineEntriesDto.TabId,
                    TabName = auditTimelineEntriesDto.TabName,
                    TimeLineComment = auditTimelineEntriesDto.TimeLineComment,
                    TimeOfEntry = auditTimelineEntriesDto.TimeOfEntry.AddHours(-4),
                    UserId = auditTimelineEntriesDto.UserId,
                    UserName = auditTimelineEntriesDto.UserName,
                };
                // Entry type comment
                if (auditTimelineEntriesDto.EntryTypeDescription == "Comment")
                {
                    // Comment entries show only the comment block. Matching on
                    // EntryTypeDescription is exact and case-sensitive.
                    timeline.CommentVisibility = true;
                    timeline.RiskVisibility = false;
                    timeline.RemainingDetailsVisibility = false;
                }
                // Entry type Risk
                else if (auditTimelineEntriesDto.EntryTypeDescription == "Risk")
                {
                    timeline.CommentVisibility = false;
                    timeline.RiskVisibility = true;
                    timeline.RemainingDetailsVisibility = false;
                    // The risk badge colour uses exact, case-sensitive matches on "Low", "Medium"
                    // and "High", unlike GetRsikFactorColor. Any other value leaves
                    // RiskLevelBackgroundColor unset.
                    if (auditTimelineEntriesDto.RiskFactorDescription == "Low")
                    {
                        timeline.RiskLevelBackgroundColor = Color.FromHex("#228B22");
                    }
                    else
                    {
                        if (auditTimelineEntriesDto.RiskFactorDescription == "Medium")
                        {
                            timeline.RiskLevelBackgroundColor = Color.FromHex("#FFA500");
                        }
                        else
                        {
                            if (auditTimelineEntriesDto.RiskFactorDescription == "High")
                            {
                                timeline.RiskLevelBackgroundColor = Color.FromHex("#FF0000");
                            }

                        }
                    }
                }
                // Entry type audit status
                else if (auditTimelineEntriesDto.EntryDescription.Contains("Changed"))
                {
                    // An entry that is neither Comment nor Risk and whose EntryDescription
                    // contains "Changed" (case-sensitive) is shown as a state change. Example:
                    // "State Changed" with StateName "Submitted" gives "State Changed to
                    // Submitted".
                    timeline.DetailsMessage = auditTimelineEntriesDto.EntryDescription + " to " + auditTimelineEntriesDto?.StateName;
                    timeline.CommentVisibility = false;
                    timeline.RiskVisibility = false;
                    timeline.RemainingDetailsVisibility = true;
                }
                // Entry type action
                else
                {
                    // Every remaining entry is shown as an action: EntryDescription becomes the
                    // action name and ActionTitle becomes the message.
                    timeline.CommentVisibility = false;
                    timeline.RiskVisibility = false;
                    timeline.RemainingDetailsVisibility = true;
                    timeline.ActionName = auditTimelineEntriesDto.EntryDescription;
                    timeline.DetailsMessage = auditTimelineEntriesDto.ActionTitle;
                }
                LoggingManager.Exit("ConvertDtoToModel", _currentPage);
                return timeline;
            }
            catch (Exception e)
            {
                LoggingManager.Error(e);
                return null;
            }
        }
        /// <summary>
        /// Returns how long ago the given date was, as readable text
        /// </summary>
        /// <param name="dt"></param>
        /// <returns></returns>
        private string CalculateTimeSpan(DateTime dt)
        {
            try
            {
                LoggingManager.Enter("CalculateTimeSpan", _currentPage);
                var varDate = dt;
                // Whole days and seconds are truncated from the difference between DateTime.Now
                // and the entry time. Example: 90 seconds gives "1 minute ago", and 300 seconds
                // gives Floor(300/60) = "5 minutes ago".
                var d = DateTime.Now.Subtract(varDate);
                var days = (int)d.TotalDays;
                var seconds = (int)d.TotalSeconds;
                // Only entries a full day or more in the future return null here. The int cast
                // truncates toward zero, so an entry a few hours ahead gives days 0 and negative
                // seconds, which comes out as "less than a minute ago".
                if (days < 0)
                {
                    return null;
                }
                if (days == 0)
                {
                    if (seconds < 60) return "less than a minute ago";
                    if (seconds < 120) return "1 minute ago";
                    if (seconds < 3600) return $"{Math.Floor((double)seconds / 60)} minutes ago";
                    if (seconds < 7200) return "1 hour ago";
                    if (seconds < 86400) return $"{Math.Floor((double)seconds / 3600)} hours ago";
                }
                // From one day on, 1 day gives "yesterday", 2 to 6 days give "N days ago", and
                // weeks round up, so 10 days gives Ceiling(10/7) = 2 weeks. Months divide the
                // exact TotalDays by 30 and round up, so 100 days gives 4 months. Years divide by
                // 365 and round up, so 400 days gives 2 years.
                if (days == 1) return "yesterday";
                if (days < 7) return $"{days} days ago";
                if (days < 31) return $"{Math.Ceiling((double)days / 7)} weeks ago";
                if (days > 31 && days < 365) return $"{Math.Ceiling(d.TotalDays / 30)} months ago";
                if (days >= 365) return $"{Math.Ceiling(d.TotalDays / 365)} years ago";
                LoggingManager.Exit("CalculateTimeSpan", _currentPage);
                return null;
            }
            catch (Exception e)
            {
                LoggingManager.Error(e);
                return null;
            }
        }

        private void TimeLineCmdHandler()
        {
            try
            {
                // Only opens the filter panel. The selection is applied later by Done.
                LoggingManager.Enter("TimeLineCmdHandler");
                AuditSummaryTimeLineControlVisibility = true;
                LoggingManager.Exit("TimeLineCmdHandler");
            }
            catch (Exception e)
            {
                LoggingManager.Error(e);
            }
        }

        private void TimeLineDoneCmdHandler()
        {
            try
            {
                // Applies the current SelectedTimeLineFilterList to the timeline before hiding the
                // panel.
                LoggingManager.Enter("TimeLineDoneCmdHandler");
                SearchTimeLine();
                AuditSummaryTimeLineControlVisibility = false;
                LoggingManager.Exit("TimeLineDoneCmdHandler");

            }
            catch (Exception e)
            {
                LoggingManager.Error(e);
            }
        }

        /// <summary>
        /// Marks every loaded entry type selected, including ones hidden by a search, and rebuilds
        /// SelectedTimeLineFilterList from the full list. TimeLineFilterItems gets a fresh list
        /// holding the same item objects, which also undoes a narrowed search view. The timeline
        /// itself changes only when Done runs.
        /// </summary>
        private void SelectAllFiltersCmdHandler()
        {
            try
            {
                LoggingManager.Enter("SelectAllFiltersCmdHandler");
                var currentFilters = new List<TimeLineFilterModel>();
                Helpers.ApplicationContext.AuditSummaryViewModel.SelectedTimeLineFilterList.Clear();
                foreach (var item in _timeLineFilterListCopy2)
                {
                    currentFilters.Add(item);
                    item.IsSelected = true;
                    Helpers.ApplicationContext.AuditSummaryViewModel.SelectedTimeLineFilterList.Add(item.Name);
                }
                Helpers.ApplicationContext.AuditSummaryViewModel.SelectedTimeLineFilterList.Distinct();
                TimeLineFilterItems = currentFilters;
                LoggingManager.Exit("SelectAllFiltersCmdHandler");
            }
            catch (Exception e)
            {
                LoggingManager.Error(e);
            }
        }

        /// <summary>
        /// Unselects every type and empties SelectedTimeLineFilterList, so a following Done shows
        /// the timeline alert instead of entries.
        /// </summary>
        private void ClearAllFiltersCommandHandler()
        {
            try
            {
                LoggingManager.Enter("ClearAllFiltersCommandHandler");
                var currentFilters = new List<TimeLineFilterModel>();
                Helpers.ApplicationContext.AuditSummaryViewModel.SelectedTimeLineFilterList.Clear();
                foreach (var item in _timeLineFilterListCopy2)
                {
                    currentFilters.Add(item);
                    item.IsSelected = false;
                }
                TimeLineFilterItems = currentFilters;
                LoggingManager.Exit("ClearAllFiltersCommandHandler");
            }
            catch (Exception e)
            {
                LoggingManager.Error(e);
            }
        }
        /// <summary>
        /// Runs on every change of TimeLineFilterSearchText and clears the selection first. Names
        /// are matched by case-insensitive prefix against the list currently shown, so each extra
        /// character narrows further, and deleting characters does not widen again until the text
        /// is empty. Matching types become both the shown list and the selection. When nothing
        /// matches, the shown list stays as it was and the selection stays empty. Empty text or
        /// "None" restores the full list with no selection.
        /// </summary>
        private void searchTimeLineFilters()
        {
            LoggingManager.Enter("searchTimeLineFilters");
            Helpers.ApplicationContext.AuditSummaryViewModel.SelectedTimeLineFilterList.Clear();
            _timeLineFilterListCopy = TimeLineFilterItems;
            if (!string.IsNullOrEmpty(TimeLineFilterSearchText) && TimeLineFilterItems != null && TimeLineFilterItems.Any() && TimeLineFilterSearchText != "None")
            {
                if (_timeLineFilterListCopy != null && _timeLineFilterListCopy.Count > 0)
                {
                    // Example: with Comment, Risk and Action shown, typing "r" leaves only Risk,
                    // which is shown and added to the selection.
                    var filteredList = _timeLineFilterListCopy.Where(x => x.Name.ToLower().StartsWith(TimeLineFilterSearchText.ToLower(),
                        StringComparison.OrdinalIgnoreCase)).ToList();
                    if (filteredList.Count != 0)
                    {

                        TimeLineFilterItems = filteredList;
                        foreach (var item in TimeLineFilterItems)
                        {
                            Helpers.ApplicationContext.AuditSummaryViewModel.SelectedTimeLineFilterList.Add(item.Name);
                        }
                        Helpers.ApplicationContext.AuditSummaryViewModel.SelectedTimeLineFilterList.Distinct();
                    }
                }
            }
            else
            {
                TimeLineFilterItems = _timeLineFilterListCopy2;
            }
            LoggingManager.Exit("searchTimeLineFilters");

        }

        /// <summary>
        /// Rebuilds the displayed timeline from the full copy, one selected type name at a time.
        /// Entries are therefore grouped by type in the selection's order, and a name listed twice
        /// adds its entries twice. Example: a selection of Risk then Comment, with 2 risks and 3
        /// comments, yields 5 entries with the risks first.
        /// </summary>
        private void SearchTimeLine()
        {
            try
            {
                LoggingManager.Enter("SearchTimeLine");
                var filterList = new List<TimeLineModel>();
                var temp = new List<TimeLineModel>();
                if (SelectedTimeLineFilterList != null && SelectedTimeLineFilterList.Count > 0)
                {
                    foreach (var item in SelectedTimeLineFilterList)
                    {
                        var tempList = TimrLineItemSourceCopy.Where(x => x.EntryTypeDescription == item).ToList();
                        if (tempList != null)
                        {
                            foreach (var eachData in tempList)
                            {
                                temp.Add(eachData);
                            }

                        }
                        filterList = temp;
                    }
                    if (filterList.Count > 0 && filterList != null)
                    {
                        if (filterList.Any())
                        {
                            TimrLineItemSource = filterList;
                            TimeLineAlertVisibility = false;
                            ActionTimeLineListVisibility = true;
                        }
                    }
                    else
                    {
                        // When nothing matches, or nothing is selected, the alert is shown and the
                        // list hidden, but TimrLineItemSource keeps its previous contents.
                        TimeLineAlertVisibility = true;
                        ActionTimeLineListVisibility = false;
                    }
                }
                else
                {
                    TimeLineAlertVisibility = true;
                    ActionTimeLineListVisibility = false;
                }
                LoggingManager.Exit("SearchTimeLine");
            }
            catch (Exception e)
            {
                LoggingManager.Error(e);
            }
        }

        /// <summary>
        /// Hides the panel without applying it. Changes that select-all, clear-all or search have
        /// already made to SelectedTimeLineFilterList remain, and they take effect at the next
        /// Done.
        /// </summary>
        private void CustomTimeLineFilterCancelCommandHandler()
        {
            try
            {
                AuditSummaryTimeLineControlVisibility = false;
            }
            catch (Exception e)
            {
                LoggingManager.Error(e);
            }
        }

        /// <summary>
        /// Discards the audit on the server, then removes its overview row from the local database
        /// by GUID and returns to the tabbed page. It requires a connection and a server id;
        /// otherwise the user is told and nothing changes. Any failure clears the busy state and
        /// shows the generic message.
        /// </summary>
        private async void DiscardAuditCommandHandler()
        {
            try
            {
                LoggingManager.Enter("DiscardAuditCommandHandler", _currentPage);
                if (!NetworkConnectionIdentifier.NetworkConnectionStatus())
                {
                    await Helper.InformUser("You cannot discard the audit in offline");
                    return;
                }
                if (_auditInstance.AuditInstanceId == 0)
                {
                    await Helper.InformUser("You cannot discard this audit");
                    return;
                }
                BusyCounter = 1;
                var auditInstanceStatusDto = new ChangeAuditInstanceStatusDto()
                {
                    InstanceId = _auditInstance.AuditInstanceId,
                    Status = false
                };
                await GenericAuditService.Instance.DiscardAuditInstance(auditInstanceStatusDto);
                // The local row is deleted only after the server call returns, so a server call
                // that throws leaves the local overview in place.
                var deleteAuditItem = await LocalDatabaseService.Instance.GenericAuditInstanceOverViewTable.Where(x => x.AuditInstanceGuid == _auditInstance.AuditInstanceGuid).FirstOrDefaultAsync();
                if (deleteAuditItem != null)
                {
                    await LocalDatabaseService.Instance.DeleteAsync(deleteAuditItem);
                }
                await App.SetTabbedPage();
                BusyCounter = 0;
                LoggingManager.Exit("DiscardAuditCommandHandler", _currentPage);

            }
            catch (Exception e)
            {
                BusyCounter = 0;
                LoggingManager.Error(e);
                await Helper.InformUser("You cannot discard this audit");
            }
        }

        /// <summary>
        /// Submits only when CheckComplete has enabled it. It requires a connection, refuses
        /// time-restricted audit types the user cannot conduct now, and refuses details with Id 0.
        /// It then starts the mail send, sends the Submitted details, shows a toast, marks the
        /// local record non-editable in the background and locks the screen. The finally block
        /// clears BusyCounter on every path, including the early returns.
        /// </summary>
        private async void SubmitCommandHandler()
        {
            try
            {
                LoggingManager.Enter("SubmitCommandHandler", _currentPage);
                if (IsSubmitEnabled)
                {
                    BusyCounter = 1;
                    if (!NetworkConnectionIdentifier.NetworkConnectionStatus())
                    {
                        BusyCounter = 0;
                        await Helper.InformUser("You cannot submit the audit in offline");
                        return;
                    }
                    if (NetworkConnectionIdentifier.NetworkConnectionStatus())
                    {
                        var generic = await GenericAuditService.Instance.GetGenericAuditTypesForHome(Helpers.ApplicationContext.CurrentHomeId);
                        // If the home's audit types cannot be fetched, or this type is not among
                        // them, the time restriction is not checked and submission continues.
                        var temp = generic?.FirstOrDefault(x => x.GenericAuditTypeId == _auditInstanceDetails.GenericAuditTypeId);
                        if (temp != null)
                        {
                            if (temp.IsTimeRestricted && !temp.CanConduct)
                            {
                                BusyCounter = 0;
                                await Helper.InformUser("It seems you cannot submit this audit at this time. Please contact your administrator");
                                return;
                            }
                        }
                    }
                    if (_auditInstanceDetails.Id == 0)
                    {
                        BusyCounter = 0;
                        await Helper.InformUser("You cannot submit this audit");
                        return;
                    }
                    #pragma warning disable 4014
                    // Mail is sent on a background task that is not awaited. A failure there is
                    // only logged and does not stop the submit.
                    Task.Run(async () =>
                    #pragma warning restore 4014
                    {
                        try
                        {
                            await GenericAuditService.Instance.SendMail(_auditInstanceDetails.Id, _isOnlyActions);
                        }
                        catch (Exception e)
                        {
                            LoggingManager.Error(e);
                        }
                    });
                    // StateKey is set on the cached details object before UpdateAuditor sends it,
                    // so that call carries the Submitted state.
                    _auditInstanceDetails.StateKey = "Submitted";
                    await GenericAuditService.Instance.UpdateAuditor(_auditInstanceDetails);
                    await SubmitToaster();
                    #pragma warning disable 4014
                    // The local IsEditable update runs in the background without being awaited.
                    // The screen flags below are cleared without waiting for it.
                    Task.Run(async () =>
                    #pragma warning restore 4014
                    {
                        var entity = await LocalDatabaseService.Instance.GenericAuditInstanceDetailsTable.Where(x => x.AuditInstanceGuid == _auditInstance.AuditInstanceGuid).FirstOrDefaultAsync();
                        entity.IsEditable = false;
                        await LocalDatabaseService.Instance.UpdateAsync(entity);
                    });
                    // Locks editing on this screen by switching off IsEditEnable and the finalize,
                    // picker and risk controls.
                    IsEditEnable = false;
                    CanConductAudit = Helpers.ApplicationContext.CurrentGenericAuditsModel.CanConduct;
                    IsFinalizedStackVisble = false;
                    IsPickerEnable = false;
                    IsRiskEnable = false;
                    #pragma warning disable 4014
                    Task.Run(() =>
                    #pragma warning restore 4014
                    {
                        // Each question's IsEditEnable is cleared on a background task.
                        Questions.ForEach(x => x.IsEditEnable = false);
                    });
                }
                LoggingManager.Exit("SubmitCommandHandler", _currentPage);
            }
            catch (Exception e)
            {
                BusyCounter = 0;
                LoggingManager.Error(e);
            }
            finally
            {
                BusyCounter = 0;
            }
        }

        /// <summary>
        /// Shows the success toast through the IToastNotificator from DependencyService, scheduled
        /// one second ahead. Failures are only logged.
        /// </summary>
        public async Task SubmitToaster()
        {
            try
            {
                LoggingManager.Enter("ShowAuditorToaster", _currentPage);
                await DependencyService.Get<IToastNotificator>().Notify(new NotificationOptions()
                {
                    Title = "Success",
                    Description = "Audit Submitted Successfully",
                    DelayUntil = DateTime.Now.AddSeconds(1)
                });
                LoggingManager.Exit("ShowAuditorToaster", _currentPage);
            }
            catch (Exception e)
            {
                LoggingManager.Error(e);
            }
        }

        /// <summary>
        /// Sends OverallComments as a comment on this instance's server id, clears the input, then
        /// reloads the summary so the new entry can appear. The reload resets the filter to every
        /// type and shows the full newest-first timeline without calling SearchTimeLine.
        /// </summary>
        private async Task SaveoverAllCmdHandler()
        {
            try
            {
                LoggingManager.Enter("SaveoverAllCmdHandler", _currentPage);
                var overAllComment = new AuditInstanceCommentDto
                {
                    Content = OverallComments,
                    AuditInstanceId = _auditInstance.AuditInstanceId
                };
                await GenericAuditService.Instance.SaveOverAllcomment(overAllComment);
                // The input is cleared only after the server call returns. If that call throws,
                // the text stays for another try.
                OverallComments = string.Empty;
                await LoadSummaryData();
                LoggingManager.Exit("SaveoverAllCmdHandler", _currentPage);
            }
            catch (Exception e)
            {
                LoggingManager.Error(e);
            }
        }
        #endregion
    }
}
