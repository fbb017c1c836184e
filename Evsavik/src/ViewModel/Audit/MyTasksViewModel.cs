/*
 * Loads the audit overview of the current home and turns each record into a GenericAuditsModel
 * with its open-action counts. When the device is online the local store is refreshed from the
 * server first; the screen is then filled from that store. The full sorted list is kept in
 * _allAudits. RefreshAudits and RefreshActions both rebuild it, then publish the questions list or
 * the actions list. Every filter command and the folder picker cut down from that kept list, not
 * from what is on screen. The commands exist from the constructor on, and
 * LoadToolbarItemBasedOnType binds them into pop-up items.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Evsavik.Controls;
using Evsavik.Dtos;
using Evsavik.Dtos.Audits;
using Evsavik.Helpers;
using Evsavik.Models;
using Evsavik.Services;
using Evsavik.Services.Local.AuditLocalServices;
using Evsavik.ViewModel.Base;
using Xamarin.Forms;

namespace Evsavik.ViewModel.Audit
{
    /// <summary>
    /// View model shared by the questions and actions tabs of MyTaskMainView: the audits of the
    /// chosen home, the audits that have actions, their filters and the iOS toolbar items.
    /// </summary>
    public class MyTasksViewModel : ViewModelBase
    {
        #region Fields

        private readonly INavigation _navigation;
        /// <summary>
        /// Backs GenericAudits; only ever set to _allAudits or to a filtered copy of it, never
        /// loaded on its own.
        /// </summary>
        private List<GenericAuditsModel> _genericAudits = new List<GenericAuditsModel>();
        private List<GenericAuditsModel> _filteredActionAudits = new List<GenericAuditsModel>();
        /// <summary>
        /// Every audit of the home from the last LoadAudits, sorted by name. All filters start from
        /// here, so a filter never narrows a list that is already filtered.
        /// </summary>
        private List<GenericAuditsModel> _allAudits = new List<GenericAuditsModel>();
        private List<AuditFolder> _auditFolders = new List<AuditFolder>();
        private AuditFolder _selectedAuditFolder;
        private List<CustomToolbarItemsModel> _toolbarItemsList = new List<CustomToolbarItemsModel>();
        private CustomToolbarItemsModel _selectedToolbar;
        /// <summary>
        /// Pop-up height, 40 per item, set by LoadToolbarItemBasedOnType.
        /// </summary>
        private double _toolbarItemsHeight;
        /// <summary>
        /// Whether the iOS pop-up is open; each filter command closes it again.
        /// </summary>
        private bool _customToolbarItemVisibility;
        private bool _isQuestionsVisible;
        /// <summary>
        /// True when the last load left nothing to show, so the empty-list message appears.
        /// </summary>
        private bool _alertMessageVisibility;
        private int _homeId;

        #endregion

        #region Constructor

        /// <summary>
        /// The home id is read here and again in LoadAudits, so a home chosen after construction is
        /// picked up on the next refresh.
        /// </summary>
        public MyTasksViewModel(INavigation navigation)
        {
            try
            {
                LoggingManager.Enter("MyTasksViewModel-Constructor");
                _navigation = navigation;
                HomeId = ApplicationContext.CurrentHomeId;
                // The "All" items of both tabs share this command, which resets the questions and
                // actions lists together.
                ViewAllQuestionsCommand = new RelayCommand(ViewAllCommandHandler);
                ViewInCompleteQuestionsCommand = new RelayCommand(ViewInCompleteQuestionsCommandHandler);
                ViewCompletedQuestionsCommand = new RelayCommand(ViewCompletedQuestionsCommandHandler);
                ViewOverdueActionsCommand = new RelayCommand(ViewOverdueActionsCommandHandler);
                ViewDuenowActionsCommand = new RelayCommand(ViewDuenowActionsCommandHandler);
                ViewNotdueActionsCommand = new RelayCommand(ViewNotdueActionsCommandHandler);
                ToolbarImageVisibilityCommand = new RelayCommand(ToolbarImageVisibilityCommandHandler);
                LoggingManager.Exit("MyTasksViewModel-Constructor");
            }
            catch (Exception ex)
            {
                LoggingManager.Error(ex);
            }
        }

        #endregion

        #region Properties

        public int HomeId
        {
            get
            {
                return _homeId;
            }
            set
            {
                _homeId = value;
                OnPropertyChanged("HomeId");
            }
        }

        /// <summary>
        /// The audits shown on the questions tab.
        /// </summary>
        public List<GenericAuditsModel> GenericAudits
        {
            get
            {
                return _genericAudits;
            }
            set
            {
                _genericAudits = value;
                OnPropertyChanged("GenericAudits");
            }
        }

        /// <summary>
        /// The audits with actions shown on the actions tab.
        /// </summary>
        public List<GenericAuditsModel> FilteredActionAudits
        {
            get
            {
                return _filteredActionAudits;
            }
            set
            {
                _filteredActionAudits = value;
                OnPropertyChanged("FilteredActionAudits");
            }
        }

        public List<AuditFolder> AuditFolders
        {
            get
            {
                return _auditFolders;
            }
            set
            {
                _auditFolders = value;
                OnPropertyChanged("AuditFolders");
            }
        }

        /// <summary>
        /// Choosing a folder shows only that folder's audits and actions; null shows all.
        /// </summary>
        public AuditFolder SelectedAuditFolder
        {
            get
            {
                return _selectedAuditFolder;
            }
            set
            {
                _selectedAuditFolder = value;
                OnPropertyChanged("SelectedAuditFolder");
                // A null choice changes neither list; what is shown stays as it was until another
                // filter or a refresh.
                if (value != null)
                {
                    // Filters the full list; for example, folder Id 3 keeps only audits with
                    // FolderId 3. ShowAudits also closes the pop-up.
                    ShowAudits(_allAudits.Where(x => x.FolderId == value.Id).ToList());
                }
            }
        }

        public List<CustomToolbarItemsModel> ToolbarItemsList
        {
            get
            {
                return _toolbarItemsList;
            }
            set
            {
                _toolbarItemsList = value;
                OnPropertyChanged("ToolbarItemsList");
            }
        }

        public CustomToolbarItemsModel SelectedToolbar
        {
            get
            {
                return _selectedToolbar;
            }
            set
            {
                _selectedToolbar = value;
                OnPropertyChanged("SelectedToolbar");
            }
        }

        public double ToolbarItemsHeight
        {
            get
            {
                return _toolbarItemsHeight;
            }
            set
            {
                _toolbarItemsHeight = value;
                OnPropertyChanged("ToolbarItemsHeight");
            }
        }

        public bool CustomToolbarItemVisibility
        {
            get
            {
                return _customToolbarItemVisibility;
            }
            set
            {
                _customToolbarItemVisibility = value;
                OnPropertyChanged("CustomToolbarItemVisibility");
            }
        }

        public bool IsQuestionsVisible
        {
            get
            {
                return _isQuestionsVisible;
            }
            set
            {
                _isQuestionsVisible = value;
                OnPropertyChanged("IsQuestionsVisible");
            }
        }

        public bool AlertMessageVisibility
        {
            get
            {
                return _alertMessageVisibility;
            }
            set
            {
                _alertMessageVisibility = value;
                OnPropertyChanged("AlertMessageVisibility");
            }
        }

        #endregion

        #region Commands

        public RelayCommand ViewAllQuestionsCommand { get; set; }
        public RelayCommand ViewInCompleteQuestionsCommand { get; set; }
        public RelayCommand ViewCompletedQuestionsCommand { get; set; }
        public RelayCommand ViewOverdueActionsCommand { get; set; }
        public RelayCommand ViewDuenowActionsCommand { get; set; }
        public RelayCommand ViewNotdueActionsCommand { get; set; }
        public RelayCommand ToolbarImageVisibilityCommand { get; set; }

        #endregion

        #region Methods

        /// <summary>
        /// Loads the audits of the chosen home for the questions tab.
        /// </summary>
        public async Task RefreshAudits(string homeName)
        {
            try
            {
                // homeName is only logged; the home that is loaded comes from
                // ApplicationContext.CurrentHomeId inside LoadAudits.
                LoggingManager.Enter("RefreshAudits", homeName);
                BusyCounter = 1;
                await LoadAudits();
                // GenericAudits refers to the same list as _allAudits; filters assign new lists,
                // so neither is edited in place.
                GenericAudits = _allAudits;
                // The two flags are opposites: zero audits hides the list and shows the alert, and
                // one or more does the reverse.
                IsQuestionsVisible = GenericAudits.Count > 0;
                AlertMessageVisibility = GenericAudits.Count == 0;
                LoggingManager.Exit("RefreshAudits", homeName);
            }
            catch (Exception ex)
            {
                LoggingManager.Error(ex);
            }
            finally
            {
                // Runs on success and on error, so the busy indicator is cleared either way. An
                // exception inside LoadAudits leaves _allAudits as it was.
                BusyCounter = 0;
            }
        }

        /// <summary>
        /// Loads the audits of the chosen home that have actions, for the actions tab.
        /// </summary>
        public async Task RefreshActions(string homeName)
        {
            try
            {
                LoggingManager.Enter("RefreshActions", homeName);
                BusyCounter = 1;
                await LoadAudits();
                // Actions holds closed actions too, because ConvertDtoToModel keeps every action.
                // So an audit whose actions all have StatusFk 4 still appears on this tab.
                FilteredActionAudits = _allAudits.Where(x => x.Actions != null && x.Actions.Count > 0).ToList();
                // Unlike RefreshAudits, IsQuestionsVisible is left alone, so the questions tab
                // keeps its state.
                AlertMessageVisibility = FilteredActionAudits.Count == 0;
                LoggingManager.Exit("RefreshActions", homeName);
            }
            catch (Exception ex)
            {
                LoggingManager.Error(ex);
            }
            finally
            {
                BusyCounter = 0;
            }
        }

        public async Task LoadAllActions()
        {
            try
            {
                // SelectedRoom only becomes the log label; the loaded home still comes from
                // CurrentHomeId.
                await RefreshActions(ApplicationContext.SelectedRoom);
            }
            catch (Exception ex)
            {
                LoggingManager.Error(ex);
            }
        }

        /// <summary>
        /// Loads the folders the audits can be filtered by.
        /// </summary>
        public async Task LoadFiltersFromData()
        {
            try
            {
                List<AuditFolder> auditFolders = await GenericAuditLocalServices.Instance.GetAuditFoldersFromLocal();
                // A null from the local store becomes an empty list, so the picker always has a
                // list to bind to.
                AuditFolders = auditFolders ?? new List<AuditFolder>();
            }
            catch (Exception ex)
            {
                LoggingManager.Error(ex);
            }
        }

        /// <summary>
        /// Builds the iOS toolbar pop-up items: the questions filters or the actions filters.
        /// </summary>
        public async Task LoadToolbarItemBasedOnType(string type)
        {
            try
            {
                List<CustomToolbarItemsModel> items = new List<CustomToolbarItemsModel>();
                // type is compared exactly. Any other value, such as "questions" in lower case,
                // gives no items and a height of zero.
                if (type == "Questions")
                {
                    items.Add(new CustomToolbarItemsModel { ToolBarItemName = "All", ToolbarItemCommand = ViewAllQuestionsCommand });
                    items.Add(new CustomToolbarItemsModel { ToolBarItemName = "InComplete", ToolbarItemCommand = ViewInCompleteQuestionsCommand });
                    items.Add(new CustomToolbarItemsModel { ToolBarItemName = "Completed", ToolbarItemCommand = ViewCompletedQuestionsCommand });
                }
                else if (type == "Actions")
                {
                    // The actions "All" item reuses the questions command, which resets both lists
                    // through ShowAudits.
                    items.Add(new CustomToolbarItemsModel { ToolBarItemName = "All", ToolbarItemCommand = ViewAllQuestionsCommand });
                    items.Add(new CustomToolbarItemsModel { ToolBarItemName = "Overdue", ToolbarItemCommand = ViewOverdueActionsCommand });
                    items.Add(new CustomToolbarItemsModel { ToolBarItemName = "Due now", ToolbarItemCommand = ViewDuenowActionsCommand });
                    items.Add(new CustomToolbarItemsModel { ToolBarItemName = "Not due", ToolbarItemCommand = ViewNotdueActionsCommand });
                }

                ToolbarItemsList = items;
                // 40 per row: the three question items give 120, and the four action items give
                // 160.
                ToolbarItemsHeight = items.Count * 40;
                // Nothing here waits on work; this await only completes at once.
                await Task.CompletedTask;
            }
            catch (Exception ex)
            {
                LoggingManager.Error(ex);
            }
        }

        /// <summary>
        /// Builds the frequency wording from a one-letter code and a count; any other code, null
        /// included, gives an empty string. For example, ("w", 2) gives "2 times per week", ("m",
        /// 1) gives "1 time per month", and ("d", 0) gives "0 time per day" because only counts
        /// above 1 are plural. Code "a" ignores the count.
        /// </summary>
        public string GetAuditFrequency(string auditFrequency, int frequencyCount)
        {
            try
            {
                int count = frequencyCount;
                string freqStr = string.Empty;
                if (auditFrequency == "w")
                {
                    freqStr = count > 1 ? count + " times per week" : count + " time per week";
                }
                else if (auditFrequency == "m")
                {
                    freqStr = count > 1 ? count + " times per month" : count + " time per month";
                }
                else if (auditFrequency == "a")
                {
                    freqStr = "Adhoc when required";
                }
                else if (auditFrequency == "d")
                {
                    freqStr = count > 1 ? count + " times per day" : count + " time per day";
                }
                else if (auditFrequency == "q")
                {
                    freqStr = count > 1 ? count + " times per quarter" : count + " time per quarter";
                }
                else if (auditFrequency == "y")
                {
                    freqStr = count > 1 ? count + " times per year" : count + " time per year";
                }

                return freqStr;
            }
            catch (Exception ex)
            {
                LoggingManager.Error(ex);
                return null;
            }
        }

        /// <summary>
        /// Same codes as GetAuditFrequency except "a", so ad hoc audits and unknown codes show no
        /// due date.
        /// </summary>
        public bool GetDueDateVisibility(string auditFrequency)
        {
            return auditFrequency == "w" || auditFrequency == "m" || auditFrequency == "d" || auditFrequency == "q" || auditFrequency == "y";
        }

        /// <summary>
        /// Refreshes the home's audits from the server when online, then reads them from the
        /// local store.
        /// </summary>
        private async Task LoadAudits()
        {
            HomeId = ApplicationContext.CurrentHomeId;
            if (NetworkConnectionIdentifier.NetworkConnectionStatus())
            {
                // The server list is requested for this home and the signed-in user's role.
                List<AuditPlannerOverviewDto> result = await GenericAuditService.Instance.GetGenericAuditTypesForHome(HomeId, ApplicationContext.RoleId);
                // A null result leaves the local store untouched, and the read below returns
                // whatever overview was saved last.
                if (result != null)
                {
                    await GenericAuditLocalServices.Instance.LoadAuditOverViewDetailsInLocal(result);
                }
            }

            // The screen is always filled from the store, so online and offline loads end on the
            // same path.
            List<AuditPlannerOverviewDto> auditsFromLocal = await GenericAuditLocalServices.Instance.GetAuditsListFromLocal();
            List<GenericAuditsModel> audits = new List<GenericAuditsModel>();
            if (auditsFromLocal != null)
            {
                // Null records are skipped, because ConvertDtoToModel reads their members.
                foreach (AuditPlannerOverviewDto audit in auditsFromLocal.Where(x => x != null))
                {
                    audits.Add(ConvertDtoToModel(audit));
                }
            }

            // Assigned only after every record is converted, so an exception part way through
            // keeps the previous list.
            _allAudits = audits.OrderBy(x => x.AuditName).ToList();
        }

        private GenericAuditsModel ConvertDtoToModel(AuditPlannerOverviewDto audit)
        {
            // A null action list becomes empty, so the counts below come out as zero instead of
            // throwing.
            List<ActionOverviewDto> actions = audit.Actions ?? new List<ActionOverviewDto>();
            // Actions with StatusFk 4 are left out of the due counts but stay in Actions.
            List<ActionOverviewDto> openActions = actions.Where(x => x.StatusFk != 4).ToList();
            // Due dates are compared by day against today's local date. An open action with no
            // DateDue gives false in all three tests, so it counts as none of overdue, due now or
            // not due. For example, if today is the 10th, an action due the 9th is overdue, one
            // due the 10th is due now, and one due the 11th is not due. AuditType is standard when
            // there is at least one related section.
            return new GenericAuditsModel
            {
                GenericAuditTypeId = audit.GenericAuditTypeId,
                AuditName = audit.Title,
                DueDate = audit.DueDate,
                ToDo = audit.ToDo,
                Completed = audit.Completed,
                Frequency = audit.Frequency,
                FrequencyPer = audit.FrequencyPer,
                ParamsFrom = audit.ParamsFrom,
                ParamsTo = audit.ParamsTo,
                RelatedToSections = audit.RelatedToSections,
                RelatedToSectionsFromKloes = audit.RelatedToSectionsFromKloes,
                AuditType = audit.RelatedToSections != null && audit.RelatedToSections.Any() ? Common.Enum.AuditType.StandardAudit : Common.Enum.AuditType.GenericAudit,
                AuditInstances = audit.AuditInstances,
                AuditFullInstances = audit.AuditFullInstances,
                Actions = actions,
                OverDueActionsCount = openActions.Count(x => x.DateDue?.Date < DateTime.Now.Date),
                IsOverdueActionsVisible = openActions.Any(x => x.DateDue?.Date < DateTime.Now.Date),
                IsDueNowActionsCount = openActions.Count(x => x.DateDue?.Date == DateTime.Now.Date),
                IsDueNowActionsVisible = openActions.Any(x => x.DateDue?.Date == DateTime.Now.Date),
                IsNotDueActionsCount = openActions.Count(x => x.DateDue?.Date > DateTime.Now.Date),
                IsNotDueActionsVisible = openActions.Any(x => x.DateDue?.Date > DateTime.Now.Date),
                IsAccessible = audit.IsAccessible,
                RequiresRoom = audit.RequiresRoom,
                IsViewOptionVisibility = !audit.RequiresRoom,
                FolderId = audit.FolderId,
                OpenDeadline = audit.OpenDeadline,
                CloseDeadline = audit.CloseDeadline,
                RemainderTime = audit.RemainderTime,
                CanConduct = audit.CanConduct,
                CanConductStr = audit.CanConductStr,
                FrequencyId = audit.FrequencyId,
                IsTimeRestricted = audit.IsTimeRestricted,
                AuditHomeFrequency = audit.AuditHomeFrequency
            };
        }

        /// <summary>
        /// Applies one audit list to both tabs at once and closes the pop-up; used by the "All"
        /// items and by the folder choice.
        /// </summary>
        private void ShowAudits(List<GenericAuditsModel> audits)
        {
            GenericAudits = audits;
            FilteredActionAudits = audits.Where(x => x.Actions != null && x.Actions.Count > 0).ToList();
            CustomToolbarItemVisibility = false;
        }

        private void ViewAllCommandHandler()
        {
            try
            {
                // Drops any folder filter from both lists, though SelectedAuditFolder keeps its
                // value.
                ShowAudits(_allAudits);
            }
            catch (Exception ex)
            {
                LoggingManager.Error(ex);
            }
        }

        private void ViewInCompleteQuestionsCommandHandler()
        {
            try
            {
                GenericAudits = _allAudits.Where(x => x.ToDo > 0).ToList();
                CustomToolbarItemVisibility = false;
            }
            catch (Exception ex)
            {
                LoggingManager.Error(ex);
            }
        }

        private void ViewCompletedQuestionsCommandHandler()
        {
            try
            {
                GenericAudits = _allAudits.Where(x => x.ToDo == 0 && x.Completed > 0).ToList();
                CustomToolbarItemVisibility = false;
            }
            catch (Exception ex)
            {
                LoggingManager.Error(ex);
            }
        }

        private void ViewOverdueActionsCommandHandler()
        {
            try
            {
                // Filters the full list, not the folder choice, so a folder filter is dropped;
                // only the actions tab changes.
                FilteredActionAudits = _allAudits.Where(x => x.IsOverdueActionsVisible).ToList();
                CustomToolbarItemVisibility = false;
            }
            catch (Exception ex)
            {
                LoggingManager.Error(ex);
            }
        }

        private void ViewDuenowActionsCommandHandler()
        {
            try
            {
                // Same as the overdue filter, using the due-today flag from ConvertDtoToModel.
                FilteredActionAudits = _allAudits.Where(x => x.IsDueNowActionsVisible).ToList();
                CustomToolbarItemVisibility = false;
            }
            catch (Exception ex)
            {
                LoggingManager.Error(ex);
            }
        }

        private void ViewNotdueActionsCommandHandler()
        {
            try
            {
                // Same as the overdue filter, using the future-due flag; actions with no due date
                // never make an audit match.
                FilteredActionAudits = _allAudits.Where(x => x.IsNotDueActionsVisible).ToList();
                CustomToolbarItemVisibility = false;
            }
            catch (Exception ex)
            {
                LoggingManager.Error(ex);
            }
        }

        private void ToolbarImageVisibilityCommandHandler()
        {
            try
            {
                // Opens or closes the iOS pop-up; choosing any filter closes it again.
                CustomToolbarItemVisibility = !CustomToolbarItemVisibility;
            }
            catch (Exception ex)
            {
                LoggingManager.Error(ex);
            }
        }

        #endregion
    }
}
