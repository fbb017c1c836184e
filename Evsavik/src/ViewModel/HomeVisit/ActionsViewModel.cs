/*
 * Backs a home-visit actions list: it loads the filter choices and the locally stored actions,
 * turns them into display rows and keeps four per-status counts. Filter lists come from the
 * home-visit service when a network is available, and a copy is saved to local storage; otherwise
 * they are read from local storage. Assigning a non-null home, priority, category, status,
 * employee or KLOE value runs GetAllFilteredList. That method maps each selected name to an id
 * through the cached filter DTO and filters the full local action set in memory. Three pieces of
 * state work together: _actionsLocal holds every local action, ActionsCopy holds the current
 * filtered DTOs, and Actions holds the rows shown. Filtering does nothing useful until
 * InitializeData has filled _actionPlanViewFiltersDto and _actionsLocal, and the constructor
 * starts InitializeData on a background task without waiting for it.
 */
using Evsavik.Common;
using Evsavik.Controls;
using Evsavik.Dtos;
using Evsavik.Dtos.Audits;
using Evsavik.Dtos.HomeVisit;
using Evsavik.Helpers;
using Evsavik.Models.HomeVisit;
using Evsavik.Services;
using Evsavik.Services.Local;
using Evsavik.ViewModel.Base;
using Evsavik.Views.HomeVisit;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace Evsavik.ViewModel.HomeVisit
{
    /// <summary>
    /// Defines the <see cref="ActionsViewModel" />.
    /// </summary>
    public class ActionsViewModel : ViewModelBase
    {
        #region Fields

        /// <summary>
        /// Defines the _actionPlanViewFiltersDto.
        /// </summary>
        private ActionPlanViewFiltersDto _actionPlanViewFiltersDto;

        /// <summary>
        /// Defines the _actionOverViewDtos.
        /// </summary>
        private List<ActionsModel> _actionOverViewDtos;

        /// <summary>
        /// Defines the _reportInfo.
        /// </summary>
        private readonly ReportInfoModel _reportInfo;

        /// <summary>
        /// Defines the _navigation.
        /// </summary>
        private readonly INavigation _navigation;

        /// <summary>
        /// Defines the _pendingCount.
        /// </summary>
        private string _pendingCount;

        /// <summary>
        /// Defines the _inprogressCount.
        /// </summary>
        private string _inprogressCount;

        /// <summary>
        /// Defines the _onHoldCount.
        /// </summary>
        private string _onHoldCount;

        /// <summary>
        /// Defines the _completedCount.
        /// </summary>
        private string _completedCount;

        /// <summary>
        /// Defines the _employee.
        /// </summary>
        private string _employee;

        /// <summary>
        /// Defines the _actionStatus.
        /// </summary>
        private string _actionStatus;

        /// <summary>
        /// Defines the _priority.
        /// </summary>
        private string _priority;

        /// <summary>
        /// Defines the _category.
        /// </summary>
        private string _category;

        /// <summary>
        /// Defines the _home.
        /// </summary>
        private string _home;

        /// <summary>
        /// Defines the _kleo.
        /// </summary>
        private string _kleo;

        /// <summary>
        /// Defines the _selectedHomeId.
        /// </summary>
        private int _selectedHomeId;

        /// <summary>
        /// Defines the _isCreateButtonVisible.
        /// </summary>
        private bool _isCreateButtonVisible = false;

        /// <summary>
        /// Defines the _actions.
        /// </summary>
        private List<ActionsModel> _actions;

        /// <summary>
        /// Defines the _actionsCopy.
        /// </summary>
        private List<ActionOverviewDto> _actionsCopy;

        /// <summary>
        /// Defines the _actionsLocal.
        /// </summary>
        private List<ActionOverviewDto> _actionsLocal;

        /// <summary>
        /// Defines the _startDate.
        /// </summary>
        private DateTime? _startDate;

        /// <summary>
        /// Defines the _endDate.
        /// </summary>
        private DateTime? _endDate;

        /// <summary>
        /// Defines the _priorities.
        /// </summary>
        private List<string> _priorities;

        /// <summary>
        /// Defines the _categories.
        /// </summary>
        private List<string> _categories;

        /// <summary>
        /// Defines the _employees.
        /// </summary>
        private List<string> _employees;

        /// <summary>
        /// Defines the _actionStatuses.
        /// </summary>
        private List<string> _actionStatuses;

        /// <summary>
        /// Defines the _homes.
        /// </summary>
        private List<string> _homes;

        /// <summary>
        /// Defines the _kloes.
        /// </summary>
        private List<string> _kloes;

        /// <summary>
        /// Defines the _refreshDate.
        /// </summary>
        private readonly Action<DateTime?> _refreshDate;

        #endregion Fields
        public ActionsView ActionsView { get; set; }
        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="ActionsViewModel"/> class.
        /// </summary>
        /// <param name="reportInfo">The reportInfo<see cref="ReportInfoModel"/>.</param>
        /// <param name="refreshDate">The refreshDate<see cref="Action{DateTime?}"/>.</param>
        /// <param name="navigation">The navigation<see cref="INavigation"/>.</param>
        public ActionsViewModel(ReportInfoModel reportInfo, Action<DateTime?> refreshDate, INavigation navigation)
        {
            // The constructor only stores its arguments and wires the commands. Every list and
            // count property stays null until the background InitializeData call started below has
            // finished.
            LoggingManager.Enter($"ActionsViewModel-Constructor", null);
            _reportInfo = reportInfo;
            _navigation = navigation;
            _refreshDate = refreshDate;
            // The flag is copied from ApplicationContext once, at construction; nothing else in
            // this class reads ApplicationContext.IsFromInprogressPage again.
            IsCreateButtonVisible = ApplicationContext.IsFromInprogressPage;
            CreateNewActionCommand = new RelayCommand(CreateNewActionCommandHandler);
            ResetCommand = new RelayCommand(ResetCommandHandler);
            // The task is not awaited, so the constructor returns at once. InitializeData catches
            // and logs its own exceptions, so a failure there does not reach the caller.
            Task.Run(() => InitializeData());
            LoggingManager.Exit($"ActionsViewModel-Constructor", null);
        }

        #endregion Constructors

        #region Properties

        /// <summary>
        /// Gets or sets the CreateNewActionCommand.
        /// </summary>
        public RelayCommand CreateNewActionCommand { get; set; }

        /// <summary>
        /// Gets or sets the ResetCommand.
        /// </summary>
        public RelayCommand ResetCommand { get; set; }

        /// <summary>
        /// Gets or sets the ActionView.
        /// </summary>
        public ActionsView ActionView { get; set; }

        /// <summary>
        /// Gets or sets the Priorities.
        /// </summary>
        public List<string> Priorities
        {
            get
            {
                return _priorities;
            }
            set
            {
                // This setter and the other list setters raise a change notification only. Unlike
                // the selection setters further down, they never trigger filtering.
                _priorities = value;
                OnPropertyChanged(nameof(Priorities));
            }
        }

        /// <summary>
        /// Gets or sets the Kloes.
        /// </summary>
        public List<string> Kloes
        {
            get
            {
                return _kloes;
            }
            set
            {
                _kloes = value;
                OnPropertyChanged(nameof(Kloes));
            }
        }

        /// <summary>
        /// Gets or sets the ActionStatuses.
        /// </summary>
        public List<string> ActionStatuses
        {
            get
            {
                return _actionStatuses;
            }
            set
            {
                _actionStatuses = value;
                OnPropertyChanged(nameof(ActionStatuses));
            }
        }

        /// <summary>
        /// Gets or sets the Employees.
        /// </summary>
        public List<string> Employees
        {
            get
            {
                return _employees;
            }
            set
            {
                _employees = value;
                OnPropertyChanged(nameof(Employees));
            }
        }

        /// <summary>
        /// Gets or sets the Categories.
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

        /// <summary>
        /// Gets or sets the Homes.
        /// </summary>
        public List<string> Homes
        {
            get
            {
                return _homes;
            }
            set
            {
                _homes = value;
                OnPropertyChanged(nameof(Homes));
            }
        }

        /// <summary>
        /// Gets or sets the StartDate.
        /// </summary>
        public DateTime? StartDate
        {
            get
            {
                return _startDate;
            }
            set
            {
                // Setting StartDate does not refilter by itself. The new value takes effect the
                // next time GetAllFilteredList runs, because that method copies it into the filter
                // DTO.
                _startDate = value;
                OnPropertyChanged(nameof(StartDate));
            }
        }

        /// <summary>
        /// Gets or sets the EndDate.
        /// </summary>
        public DateTime? EndDate
        {
            get
            {
                return _endDate;
            }
            set
            {
                // As with StartDate, the new EndDate is only used on the next filter pass.
                _endDate = value;
                OnPropertyChanged(nameof(EndDate));
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether IsCreateButtonVisible.
        /// </summary>
        public bool IsCreateButtonVisible
        {
            get
            {
                return _isCreateButtonVisible;
            }
            set
            {
                _isCreateButtonVisible = value;
                OnPropertyChanged(nameof(IsCreateButtonVisible));
            }
        }

        /// <summary>
        /// Gets or sets the SelectedHome.
        /// </summary>
        public string SelectedHome
        {
            get
            {
                return _home;
            }
            set
            {
                _home = value;
                OnPropertyChanged(nameof(SelectedHome));

                // A null home skips filtering, so clearing the selection leaves the current list
                // as it is. Any non-null value, "All" included, runs a full filter pass.
                if (SelectedHome != null)
                {
                    // GetAllFilteredList has no await, so it runs to completion before the next
                    // line. That means _selectedHomeId has already been updated when
                    // GetEmployeeList reads it.
                    GetAllFilteredList();
                }
                // The employee list is reloaded on every home assignment, null included, using
                // whichever home id GetAllFilteredList last matched.
                GetEmployeeList();
            }
        }

        /// <summary>
        /// Gets or sets the Priority.
        /// </summary>
        public string Priority
        {
            get
            {
                return _priority;
            }
            set
            {
                _priority = value;
                OnPropertyChanged(nameof(Priority));

                // Like the other selection setters, a null value only stores the field and skips
                // the filter pass; "All" still triggers one.
                if (Priority != null)
                {
                    GetAllFilteredList();
                }
            }
        }

        /// <summary>
        /// Gets or sets the Category.
        /// </summary>
        public string Category
        {
            get
            {
                return _category;
            }
            set
            {
                _category = value;
                OnPropertyChanged(nameof(Category));

                if (Category != null)
                {
                    GetAllFilteredList();
                }
            }
        }

        /// <summary>
        /// Gets or sets the ActionStatus.
        /// </summary>
        public string ActionStatus
        {
            get
            {
                return _actionStatus;
            }
            set
            {
                _actionStatus = value;
                OnPropertyChanged(nameof(ActionStatus));

                // The raw ActionStatus string is used twice in GetAllFilteredList: once to look up
                // a status id and once by GetStatusCount.
                if (ActionStatus != null)
                {
                    GetAllFilteredList();
                }
            }
        }

        /// <summary>
        /// Gets or sets the Employee.
        /// </summary>
        public string Employee
        {
            get
            {
                return _employee;
            }
            set
            {
                _employee = value;
                OnPropertyChanged(nameof(Employee));

                if (Employee != null)
                {
                    GetAllFilteredList();
                }
            }
        }

        /// <summary>
        /// Gets or sets the Kloe.
        /// </summary>
        public string Kloe
        {
            get
            {
                return _kleo;
            }
            set
            {
                _kleo = value;
                OnPropertyChanged(nameof(Kloe));

                // A non-null KLOE runs the same filter pass as the other selections.
                if (Kloe != null)
                {
                    GetAllFilteredList();
                }
            }
        }

        /// <summary>
        /// Gets or sets the PendingCount.
        /// </summary>
        public string PendingCount
        {
            get
            {
                return _pendingCount;
            }
            set
            {
                _pendingCount = value;
                OnPropertyChanged(nameof(PendingCount));
            }
        }

        /// <summary>
        /// Gets or sets the CompletedCount.
        /// </summary>
        public string CompletedCount
        {
            get
            {
                return _completedCount;
            }
            set
            {
                _completedCount = value;
                OnPropertyChanged(nameof(CompletedCount));
            }
        }

        /// <summary>
        /// Gets or sets the InProgressCount.
        /// </summary>
        public string InProgressCount
        {
            get
            {
                return _inprogressCount;
            }
            set
            {
                _inprogressCount = value;
                OnPropertyChanged(nameof(InProgressCount));
            }
        }

        /// <summary>
        /// Gets or sets the OnHoldCount.
        /// </summary>
        public string OnHoldCount
        {
            get
            {
                return _onHoldCount;
            }
            set
            {
                _onHoldCount = value;
                OnPropertyChanged(nameof(OnHoldCount));
            }
        }

        /// <summary>
        /// Gets or sets the Actions.
        /// </summary>
        public List<ActionsModel> Actions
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
        /// Gets or sets the ActionsCopy.
        /// </summary>
        public List<ActionOverviewDto> ActionsCopy
        {
            get
            {
                return _actionsCopy;
            }
            set
            {
                _actionsCopy = value;
                OnPropertyChanged(nameof(ActionsCopy));
            }
        }

        #endregion Properties

        #region Override Methods

        /// <summary>
        /// The InitializeData.
        /// </summary>
        /// <returns>The <see cref="Task"/>.</returns>
        public async override Task InitializeData()
        {
            // BusyCounter is incremented at the start and decremented both on success and in the
            // catch, so a failed load still releases the busy state.
            try
            {
                LoggingManager.Enter($"InitializeData", null);
                BusyCounter++;

                // EndDate is cleared before the selection assignments below, so the filter passes
                // they trigger run without an upper date bound.
                EndDate = null;
                // The online branch fetches filters for ApplicationContext.CurrentHomeId and saves
                // them locally, so a later offline start can read them back. Both branches publish
                // the result to ApplicationContext.ActionFilters and cache it in
                // _actionPlanViewFiltersDto for the name-to-id lookups in GetAllFilteredList.
                if (NetworkConnectionIdentifier.NetworkConnectionStatus())
                {
                    var actionPlanViewFiltersDto = await HomeVisitService.Instance.GetAllActions(ApplicationContext.CurrentHomeId);
                    ApplicationContext.ActionFilters = actionPlanViewFiltersDto;
                    await HomeVisitLocalService.Instance.LoadActionFiltersToLocal(actionPlanViewFiltersDto);
                    _actionPlanViewFiltersDto = actionPlanViewFiltersDto;
                    // Each list gets "All" as its first entry. If the matching collection in the
                    // DTO is null, the helper logs the error and the property becomes null.
                    ActionStatuses = AddAllToStatusesList(actionPlanViewFiltersDto);
                    Categories = AddAllToCategoriesList(actionPlanViewFiltersDto);
                    Priorities = AddAllToPrioritiesList(actionPlanViewFiltersDto);
                    Employees = AddAllToEmployeesList(actionPlanViewFiltersDto);
                    Homes = AddAllToHomeList(actionPlanViewFiltersDto);
                    Kloes = AddAllToKleoList(actionPlanViewFiltersDto);
                }
                else
                {
                    // The offline branch reads back the filters saved by an earlier online load
                    // and skips the save step.
                    var actionPlanViewFiltersDto = await HomeVisitLocalService.Instance.GetFiltersFromLocal();
                    ApplicationContext.ActionFilters = actionPlanViewFiltersDto;
                    _actionPlanViewFiltersDto = actionPlanViewFiltersDto;
                    ActionStatuses = AddAllToStatusesList(actionPlanViewFiltersDto);
                    Categories = AddAllToCategoriesList(actionPlanViewFiltersDto);
                    Priorities = AddAllToPrioritiesList(actionPlanViewFiltersDto);
                    Employees = AddAllToEmployeesList(actionPlanViewFiltersDto);
                    Homes = AddAllToHomeList(actionPlanViewFiltersDto);
                    Kloes = AddAllToKleoList(actionPlanViewFiltersDto);
                }

                // This assignment and the Priority one both run filter passes. On the first load
                // _actionsLocal is still null at this point, because it is only read further down,
                // so those passes leave the list untouched.
                SelectedHome = _reportInfo?.ReportInfo.HomeName;
                // StartDate has not been set yet when this pass runs, so the pass filters without
                // the departure date; the date only applies to later passes.
                Priority = "All";

                // When the visit has a departure date, its date part becomes the default start
                // filter. The creator's refreshDate callback receives it on the UI thread.
                if (_reportInfo is not null && _reportInfo.ReportInfo.DateDeparted.HasValue)
                {
                    StartDate = _reportInfo.ReportInfo.DateDeparted.Value.Date;
                    Device.BeginInvokeOnMainThread(() =>
                    {
                        _refreshDate(StartDate);
                    });
                }
                // The full local action list is kept in _actionsLocal as the source for every
                // later filter pass. The screen's initial rows are narrowed to the report's home.
                var actions = await HomeVisitLocalService.Instance.GetActions();
                _actionsLocal = actions;
                var localActionsList = actions?.Where(x => x.HomeId == _reportInfo.ReportInfo.HomeId).ToList();
                // ActionsCopy keeps archived actions, while Actions drops them: ConvertDtoToModel
                // returns null for archived items, and the Where removes those nulls. For example,
                // 5 local actions for the home with 2 archived give ActionsCopy 5 entries and
                // Actions 3 rows, and the counts come from all 5.
                ActionsCopy = localActionsList != null ? localActionsList.ToList() : null;
                var actionsViewDto = localActionsList != null ? localActionsList.Select(ConvertDtoToModel).ToList() : null;
                Actions = actionsViewDto != null ? actionsViewDto.Where(x => x?.ActionDto != null).ToList() : null;
                _actionOverViewDtos = Actions;
                // The counts are computed from ActionsCopy, so they reflect every action for the
                // home, whatever the filter selections.
                LoadCountForActions();
                BusyCounter--;
                LoggingManager.Exit($"InitializeData", null);
            }
            catch (Exception ex)
            {
                BusyCounter--;
                LoggingManager.Error(ex);
            }
        }

        /// <summary>
        /// The RefereshList.
        /// </summary>
        public async Task RefereshList()
        {
            // This repeats the action-loading half of InitializeData and does not refetch the
            // filters. It is passed as the callback to CreateNewActionView, so the list reloads
            // after an action is created.
            try
            {
                LoggingManager.Enter($"RefereshList", null);
                BusyCounter++;
                // Clearing in place also empties _actionOverViewDtos, which refers to the same
                // list instance, before both are replaced.
                Actions?.Clear();
                var actions = await HomeVisitLocalService.Instance.GetActions();
                _actionsLocal = actions;
                // The reload shows every non-archived action for the report's home and ignores the
                // current filter selections, which stay as they were.
                var localActionsList = actions?.Where(x => x.HomeId == _reportInfo.ReportInfo.HomeId).ToList();
                ActionsCopy = localActionsList != null ? localActionsList.ToList() : null;
                var actionsViewDto = localActionsList != null ? localActionsList.Select(ConvertDtoToModel).ToList() : null;
                Actions = actionsViewDto != null ? actionsViewDto.Where(x => x?.ActionDto != null).ToList() : null;
                _actionOverViewDtos = Actions;
                // Counts are recomputed over the whole home set, in line with the reset rows.
                LoadCountForActions();
                BusyCounter--;
                LoggingManager.Exit($"RefereshList", null);
            }
            catch (Exception ex)
            {
                BusyCounter--;
                LoggingManager.Error(ex);
            }
        }

        /// <summary>
        /// The GetAllFilteredList.
        /// </summary>
        public async void GetAllFilteredList()
        {
            // This method is async void but contains no await, so it runs synchronously on the
            // caller's thread. The property setters depend on that for _selectedHomeId to be
            // current afterwards.
            try
            {
                LoggingManager.Enter("GetAllFilteredList", null);
                BusyCounter++;
                ActionPlanFilterDto actionPlanFilterDto = new ActionPlanFilterDto();
                // "All" is mapped to null so the name lookup finds no home and the id stays null,
                // which means "no home filter". The other filters below follow the same pattern.
                string isSelectedHomeAll = SelectedHome == "All" ? null : SelectedHome;
                // The null-conditional only guards a missing filter DTO. A null HomesList inside
                // it throws, and the catch below handles that.
                var home = _actionPlanViewFiltersDto?.HomesList.FirstOrDefault(x => x.Name == isSelectedHomeAll);

                if (home is not null)
                {
                    actionPlanFilterDto.HomeId = home?.Id;
                    // _selectedHomeId changes only when a home matches. Choosing "All" keeps the
                    // previous id, initially 0, for GetEmployeeList to use.
                    _selectedHomeId = (home?.Id).Value;
                }
                else
                {
                    actionPlanFilterDto.HomeId = null;
                }

                string isSelectedCategory = Category == "All" ? null : Category;
                // Matching is by exact description text. A name that is not in the cached list,
                // just like "All", leaves CategoryId null and so applies no category filter.
                var category = _actionPlanViewFiltersDto?.Categories.FirstOrDefault(x => x.ActionCategoryDescription == isSelectedCategory);
                actionPlanFilterDto.CategoryId = category?.Id;

                string isSelectedPriority = Priority == "All" ? null : Priority;
                var priority = _actionPlanViewFiltersDto?.Priorities.FirstOrDefault(x => x.ActionPriorityDescription == isSelectedPriority);
                actionPlanFilterDto.PriorityId = priority?.Id;

                string isSelectedEmployee = Employee == "All" ? null : Employee;
                // Employees are matched by full name. Two employees with the same full name both
                // resolve to the first one's id.
                var employee = _actionPlanViewFiltersDto?.Employee.FirstOrDefault(x => x.FullName == isSelectedEmployee);
                actionPlanFilterDto.EmployeeId = employee?.Id;

                string isSelectedKelo = Kloe == "All" ? null : Kloe;
                // KLOEs is the only collection here with a null-conditional, so a missing KLOE
                // list just means no KLOE filter.
                var kelo = _actionPlanViewFiltersDto?.KLOEs?.FirstOrDefault(x => x.SectionName == isSelectedKelo);
                actionPlanFilterDto.KLOEId = kelo?.Id;

                // Both dates are copied as they stand; a null on either side removes that bound in
                // GetFilteredListForLocal.
                actionPlanFilterDto.StartDate = StartDate;
                actionPlanFilterDto.EndDate = EndDate;
                // Here ActionStatus is compared as-is, without mapping "All". "All", or a name not
                // in Statuses, finds no entry, so StatusIds stays null and no status filter
                // applies. This line dereferences _actionPlanViewFiltersDto without a null check,
                // so if no filters are loaded the method ends in the catch.
                var actionStatus = _actionPlanViewFiltersDto.Statuses?.FirstOrDefault(x => x.ActionStatusDescription == ActionStatus);
                if (actionStatus != null)
                {
                    int id = actionStatus.Id;
                    // A single status id is sent, so the status loop in GetFilteredListForLocal
                    // always runs at most once for calls from here.
                    List<int> actionStatusValues = new List<int>() { id };
                    actionPlanFilterDto.StatusIds = actionStatusValues;
                }
                else
                {
                    actionPlanFilterDto.StatusIds = null;
                }

                // Order matters. GetStatusCount works on the ActionsCopy left by the previous
                // pass. GetFilteredListForLocal then replaces ActionsCopy and Actions, and
                // LoadCountForActions recomputes all four counts from the new ActionsCopy,
                // overwriting the values GetStatusCount set.
                GetStatusCount(ActionStatus);
                GetFilteredListForLocal(actionPlanFilterDto);
                _actionOverViewDtos = Actions;
                LoadCountForActions();
                // The sort options in the view are hidden after every filter pass.
                ActionView.MakeSortOptionStackInvisible();
                BusyCounter--;
                LoggingManager.Exit($"GetAllFilteredList", null);
            }
            catch (Exception ex)
            {
                // Any exception in the lookups or in GetStatusCount lands here. The busy counter
                // is released and the list keeps whatever state it had reached.
                BusyCounter--;
                LoggingManager.Error(ex);
            }
        }

        /// <summary>
        /// The GetFilteredListForLocal.
        /// </summary>
        /// <param name="actionPlanFilterDto">The actionPlanFilterDto<see cref="ActionPlanFilterDto"/>.</param>
        private void GetFilteredListForLocal(ActionPlanFilterDto actionPlanFilterDto)
        {
            try
            {
                LoggingManager.Enter($"GetFilteredListForLocal", null);
                // Without a loaded local set nothing is changed, and Actions and ActionsCopy keep
                // their previous values.
                if (_actionsLocal != null)
                {
                    // Every pass starts again from the full local set, covering all homes and
                    // archived items. Filters therefore never pile up from one pass to the next.
                    ActionsCopy = _actionsLocal;
                    if (actionPlanFilterDto.HomeId == null &&
                        actionPlanFilterDto.CategoryId == null &&
                        actionPlanFilterDto.EmployeeId == null &&
                        actionPlanFilterDto.EndDate == null &&
                        actionPlanFilterDto.PriorityId == null &&
                        actionPlanFilterDto.KLOEId == null &&
                        actionPlanFilterDto.StatusIds == null
                        )
                    {
                        ActionsCopy = _actionsLocal;
                    }

                    // Each non-null id narrows the previous result, so the filters combine with
                    // AND. For example, HomeId 4 with CategoryId 2 keeps only actions that have
                    // HomeId 4 and CategoryFk 2.
                    if (actionPlanFilterDto.HomeId != null)
                    {
                        ActionsCopy = ActionsCopy.Where(x => x.HomeId == actionPlanFilterDto.HomeId).ToList();
                    }

                    if (actionPlanFilterDto.CategoryId != null)
                    {
                        ActionsCopy = ActionsCopy.Where(x => x.CategoryFk == actionPlanFilterDto.CategoryId).ToList();
                    }

                    if (actionPlanFilterDto.EmployeeId != null)
                    {
                        ActionsCopy = ActionsCopy.Where(x => x.EmployeeFk == actionPlanFilterDto.EmployeeId).ToList();
                    }

                    if (actionPlanFilterDto.KLOEId != null)
                    {
                        ActionsCopy = ActionsCopy.Where(x => x.KLOEId == actionPlanFilterDto.KLOEId).ToList();
                    }

                    if (actionPlanFilterDto.PriorityId != null)
                    {
                        ActionsCopy = ActionsCopy.Where(x => x.PriorityFK == actionPlanFilterDto.PriorityId).ToList();
                    }

                    // The date range is applied to the day each action was created.
                    if (actionPlanFilterDto.StartDate != null)
                    {
                        // Actions with no StartDate give a null Date, and a lifted comparison with
                        // null is false. They are therefore dropped whenever either bound is set.
                        // Both bounds compare whole days and are inclusive: a start of day D and
                        // an end of day D+2 keep actions created at any time on D, D+1 or D+2.
                        ActionsCopy = ActionsCopy.Where(x => x.StartDate?.Date >= actionPlanFilterDto.StartDate.Value.Date).ToList();
                    }

                    if (actionPlanFilterDto.EndDate != null)
                    {
                        ActionsCopy = ActionsCopy.Where(x => x.StartDate?.Date <= actionPlanFilterDto.EndDate.Value.Date).ToList();
                    }

                    if (actionPlanFilterDto.StatusIds != null)
                    {
                        // Each id narrows the set further, so several ids would keep only actions
                        // matching every one of them. With a single id this is a plain equality
                        // filter.
                        foreach (var status in actionPlanFilterDto.StatusIds)
                        {
                            ActionsCopy = ActionsCopy.Where(x => x.StatusFk == status).ToList();
                        }
                    }
                    // The null-conditional operators leave Actions null only if ActionsCopy itself
                    // is null. The Where drops the null rows that ConvertDtoToModel returns for
                    // archived actions.
                    var actionsViewDto = ActionsCopy?.Select(ConvertDtoToModel).ToList();
                    Actions = actionsViewDto?.Where(x => x?.ActionDto is not null).ToList();
                }
                LoggingManager.Exit($"GetFilteredListForLocal", null);
            }
            catch (Exception ex)
            {
                LoggingManager.Error(ex);
            }
        }

        /// <summary>
        /// The GetEmployeeList.
        /// </summary>
        private async void GetEmployeeList()
        {
            // This call is fire-and-forget from the SelectedHome setter and uses the service
            // without checking the network. On failure the error is only logged and Employees
            // keeps its previous list.
            try
            {
                LoggingManager.Enter($"GetEmployeeList", null);
                // _selectedHomeId is 0 until a home name has matched in GetAllFilteredList, so an
                // early call requests filters for home id 0.
                var actionPlanViewFiltersDto = await HomeVisitService.Instance.GetAllActions(_selectedHomeId);
                Employees = AddAllToEmployeesList(actionPlanViewFiltersDto);
                LoggingManager.Exit($"GetEmployeeList", null);
            }
            catch (Exception ex)
            {
                LoggingManager.Error(ex);
            }
        }

        /// <summary>
        /// The AddAllToHomeList.
        /// </summary>
        /// <param name="actionPlanViewFiltersDto">The actionPlanViewFiltersDto<see cref="ActionPlanViewFiltersDto"/>.</param>
        /// <returns>The <see cref="List{string}"/>.</returns>
        private List<string> AddAllToHomeList(ActionPlanViewFiltersDto actionPlanViewFiltersDto)
        {
            try
            {
                LoggingManager.Enter($"AddAllToHomeList", null);
                // "All" always comes first, followed by home names in the order the DTO lists
                // them; duplicates are kept.
                var homes = new List<string> { "All" };
                homes.AddRange(actionPlanViewFiltersDto.HomesList.Select(x => x.Name).ToList());
                LoggingManager.Exit($"AddAllToHomeList", null);
                return homes;
            }
            catch (Exception ex)
            {
                LoggingManager.Error(ex);
                // A null HomesList throws inside the try, so the method returns null and Homes
                // becomes null instead of an empty list.
                return null;
            }
        }

        /// <summary>
        /// The AddAllToKleoList.
        /// </summary>
        /// <param name="actionPlanViewFiltersDto">The actionPlanViewFiltersDto<see cref="ActionPlanViewFiltersDto"/>.</param>
        /// <returns>The <see cref="List{string}"/>.</returns>
        private List<string> AddAllToKleoList(ActionPlanViewFiltersDto actionPlanViewFiltersDto)
        {
            try
            {
                LoggingManager.Enter($"AddAllToKleoList", null);
                // This follows the same pattern as the home list, using each KLOE's SectionName as
                // the display text that GetAllFilteredList later matches against.
                var kleo = new List<string> { "All" };
                kleo.AddRange(actionPlanViewFiltersDto.KLOEs.Select(x => x.SectionName).ToList());
                LoggingManager.Exit($"AddAllToKleoList", null);
                return kleo;
            }
            catch (Exception ex)
            {
                LoggingManager.Error(ex);
                return null;
            }
        }

        /// <summary>
        /// The AddAllToCategoriesList.
        /// </summary>
        /// <param name="actionPlanViewFiltersDto">The actionPlanViewFiltersDto<see cref="ActionPlanViewFiltersDto"/>.</param>
        /// <returns>The <see cref="List{string}"/>.</returns>
        private List<string> AddAllToCategoriesList(ActionPlanViewFiltersDto actionPlanViewFiltersDto)
        {
            try
            {
                LoggingManager.Enter($"AddAllToCategoriesList", null);
                // Category descriptions here must match ActionCategoryDescription exactly, because
                // that is the text GetAllFilteredList compares.
                var categories = new List<string> { "All" };
                categories.AddRange(actionPlanViewFiltersDto.Categories.Select(x => x.ActionCategoryDescription).ToList());
                LoggingManager.Exit($"AddAllToCategoriesList", null);
                return categories;
            }
            catch (Exception ex)
            {
                LoggingManager.Error(ex);
                return null;
            }
        }

        /// <summary>
        /// The AddAllToPrioritiesList.
        /// </summary>
        /// <param name="actionPlanViewFiltersDto">The actionPlanViewFiltersDto<see cref="ActionPlanViewFiltersDto"/>.</param>
        /// <returns>The <see cref="List{string}"/>.</returns>
        private List<string> AddAllToPrioritiesList(ActionPlanViewFiltersDto actionPlanViewFiltersDto)
        {
            try
            {
                LoggingManager.Enter($"AddAllToPrioritiesList", null);
                // The priority descriptions listed here are the same strings the priority lookup
                // compares against.
                var priorities = new List<string> { "All" };
                priorities.AddRange(actionPlanViewFiltersDto.Priorities.Select(x => x.ActionPriorityDescription).ToList());
                LoggingManager.Exit($"AddAllToPrioritiesList", null);
                return priorities;
            }
            catch (Exception ex)
            {
                LoggingManager.Error(ex);
                return null;
            }
        }

        /// <summary>
        /// The AddAllToEmployeesList.
        /// </summary>
        /// <param name="actionPlanViewFiltersDto">The actionPlanViewFiltersDto<see cref="ActionPlanViewFiltersDto"/>.</param>
        /// <returns>The <see cref="List{string}"/>.</returns>
        private List<string> AddAllToEmployeesList(ActionPlanViewFiltersDto actionPlanViewFiltersDto)
        {
            try
            {
                LoggingManager.Enter($"AddAllToEmployeesList", null);
                var employees = new List<string> { "All" };

                // Every employee name is copied except the exact text "Not in list", which is
                // skipped and so cannot be chosen as a filter.
                foreach (var employee in actionPlanViewFiltersDto.Employee.Select(x => x.FullName).ToList())
                {
                    if (employee == "Not in list")
                        continue;
                    employees.Add(employee);
                }
                LoggingManager.Exit($"AddAllToEmployeesList", null);
                return employees;
            }
            catch (Exception ex)
            {
                LoggingManager.Error(ex);
                return null;
            }
        }

        /// <summary>
        /// The AddAllToStatusesList.
        /// </summary>
        /// <param name="actionPlanViewFiltersDto">The actionPlanViewFiltersDto<see cref="ActionPlanViewFiltersDto"/>.</param>
        /// <returns>The <see cref="List{string}"/>.</returns>
        private List<string> AddAllToStatusesList(ActionPlanViewFiltersDto actionPlanViewFiltersDto)
        {
            try
            {
                LoggingManager.Enter($"AddAllToEmployeesList", null);
                // The status names listed after "All" are the same descriptions GetAllFilteredList
                // and GetStatusCount compare against ActionStatus.
                var statuses = new List<string> { "All" };
                statuses.AddRange(actionPlanViewFiltersDto.Statuses.Select(x => x.ActionStatusDescription).ToList());
                LoggingManager.Exit($"AddAllToEmployeesList", null);
                return statuses;
            }
            catch (Exception ex)
            {
                LoggingManager.Error(ex);
                return null;
            }
        }

        /// <summary>
        /// Colour of the priority label: "Low" is Green, "Medium" Orange, anything else Red.
        /// </summary>
        private string GetPriorityColor(string priority)
        {
            // The priority description is passed straight to the shared helper.
            return Helper.GetPriorityLabelColor(priority);
        }

        /// <summary>
        /// The ConvertDtoToModel.
        /// </summary>
        /// <param name="actionOverviewDto">The actionOverviewDto<see cref="ActionOverviewDto"/>.</param>
        /// <returns>The <see cref="ActionsModel"/>.</returns>
        private ActionsModel ConvertDtoToModel(ActionOverviewDto actionOverviewDto)
        {
            try
            {
                LoggingManager.Enter($"ConvertDtoToModel", null);
                // Only non-archived actions become rows. Archived ones fall through to return
                // null, and the callers filter those nulls out.
                if (actionOverviewDto.IsArchived == false)
                {
                    // Dates are formatted as day-month-year text and stay null when absent. The
                    // displayed Id is prefixed, so ActionId 57 becomes "Id #57". ActionDto keeps
                    // the source DTO, which the callers' null checks rely on.
                    ActionsModel actionsModel = new ActionsModel()
                    {
                        ActionDto = actionOverviewDto,
                        Category = actionOverviewDto.CategoryDesc,
                        CreatedDate = actionOverviewDto.StartDate != null ? actionOverviewDto.StartDate.Value.ToString("dd-MM-yyyy") : null,
                        DueDate = actionOverviewDto.DateDue != null ? actionOverviewDto.DateDue.Value.ToString("dd-MM-yyyy") : null,
                        Priority = actionOverviewDto.PriorityDesc,
                        PriorityColor = GetPriorityColor(actionOverviewDto.PriorityDesc),
                        Title = actionOverviewDto.ActionTitle,
                        Status = actionOverviewDto.StatusDescription,
                        Id = "Id #" + actionOverviewDto.ActionId.ToString(),
                        Assigned = actionOverviewDto.ActionResponsibleEmpFullName,
                        Kloe = actionOverviewDto.RelatedKloes
                    };
                    LoggingManager.Exit($"ConvertDtoToModel", null);
                    return actionsModel;
                }
                LoggingManager.Exit($"ConvertDtoToModel", null);
                return null;
            }
            catch (Exception ex)
            {
                LoggingManager.Error(ex);
                // A conversion error gives a null row, which the same caller filters remove.
                return null;
            }
        }

        /// <summary>
        /// The CreateNewActionCommandHandler.
        /// </summary>
        private async void CreateNewActionCommandHandler()
        {
            try
            {
                LoggingManager.Enter($"CreateNewActionCommandHandler", null);
                // RefereshList is handed to the new-action screen so this list can reload after an
                // action is saved.
                await Helpers.Helper.NavigateToAsync(new CreateNewActionView(_reportInfo, RefereshList), _navigation);
                LoggingManager.Exit($"CreateNewActionCommandHandler", null);
            }
            catch (Exception ex)
            {
                LoggingManager.Error(ex);
            }
        }

        /// <summary>
        /// The GetStatusCount.
        /// </summary>
        /// <param name="status">The status<see cref="string"/>.</param>
        private void GetStatusCount(string status)
        {
            LoggingManager.Enter($"GetStatusCount", null);
            // The condition passes for any non-null, non-empty string, whitespace included. Null
            // or empty leaves counts and rows untouched.
            if (!string.IsNullOrEmpty(status) || !string.IsNullOrWhiteSpace(status))
            {
                // The status name is compared with the first four AppConstants.ActionStatuses
                // entries. "All", or any other value, matches no branch and changes nothing.
                if (status == AppConstants.ActionStatuses[0].Name)
                {
                    // ActionsCopy is used without a null check. If it is null this throws, and
                    // since the method has no catch, GetAllFilteredList's handler deals with it.
                    var pendingStatus = ActionsCopy.Where(x => x.StatusDescription == status).ToList();
                    PendingCount = pendingStatus != null ? pendingStatus.Count().ToString() : null;
                    InProgressCount = "0";
                    OnHoldCount = "0";
                    CompletedCount = "0";
                    // Each branch sets its own count to the number of matches and sets the other
                    // three to "0". For example, 3 matching actions give "3" here and "0"
                    // elsewhere. Unlike the other callers, the rows built here keep any null
                    // entries from archived actions.
                    Actions = pendingStatus != null ? pendingStatus.Select(ConvertDtoToModel).ToList() : null;
                }
                else if (status == AppConstants.ActionStatuses[1].Name)
                {
                    // This branch follows the same pattern for the second status constant, using
                    // that status name.
                    var inprogressStatus = ActionsCopy.Where(x => x.StatusDescription == status).ToList();
                    InProgressCount = inprogressStatus != null ? inprogressStatus.Count().ToString() : null;
                    OnHoldCount = "0";
                    CompletedCount = "0";
                    PendingCount = "0";
                    Actions = inprogressStatus != null ? inprogressStatus.Select(ConvertDtoToModel).ToList() : null;
                }
                else if (status == AppConstants.ActionStatuses[2].Name)
                {
                    // This branch does the same for the third status constant.
                    var onholdStatus = ActionsCopy.Where(x => x.StatusDescription == status).ToList();
                    OnHoldCount = onholdStatus != null ? onholdStatus.Count().ToString() : null;
                    CompletedCount = "0";
                    PendingCount = "0";
                    InProgressCount = "0";
                    Actions = onholdStatus != null ? onholdStatus.Select(ConvertDtoToModel).ToList() : null;
                }
                else if (status == AppConstants.ActionStatuses[3].Name)
                {
                    // This branch does the same for the fourth status constant.
                    var completedStatus = ActionsCopy.Where(x => x.StatusDescription == status).ToList();
                    CompletedCount = completedStatus != null ? completedStatus.Count().ToString() : null;
                    PendingCount = "0";
                    InProgressCount = "0";
                    OnHoldCount = "0";
                    Actions = completedStatus != null ? completedStatus.Select(ConvertDtoToModel).ToList() : null;
                }
            }
            LoggingManager.Exit($"GetStatusCount", null);
        }

        /// <summary>
        /// The LoadCountForActions.
        /// </summary>
        private void LoadCountForActions()
        {
            try
            {
                LoggingManager.Enter($"LoadCountForActions", null);
                // Each count is the number of ActionsCopy entries whose StatusDescription equals
                // one of the four constant names, stored as a string for binding. If ActionsCopy
                // is null, the null-conditional makes all four counts null.
                PendingCount = ActionsCopy?.Where(x => x.StatusDescription == AppConstants.ActionStatuses[0].Name).ToList().Count.ToString();
                InProgressCount = ActionsCopy?.Where(x => x.StatusDescription == AppConstants.ActionStatuses[1].Name).ToList().Count.ToString();
                OnHoldCount = ActionsCopy?.Where(x => x.StatusDescription == AppConstants.ActionStatuses[2].Name).ToList().Count.ToString();
                CompletedCount = ActionsCopy?.Where(x => x.StatusDescription == AppConstants.ActionStatuses[3].Name).ToList().Count.ToString();
                LoggingManager.Exit($"LoadCountForActions", null);
            }
            catch (Exception ex)
            {
                LoggingManager.Error(ex);
            }
        }

        /// <summary>
        /// The ResetCommandHandler.
        /// </summary>
        private void ResetCommandHandler()
        {
            try
            {
                LoggingManager.Enter($"ResetCommandHandler", null);
                // The dates are reset first, so the filter passes below use them. The end date is
                // cleared, as its picker is below.
                EndDate = null;
                // The departure-date default from InitializeData is restored, again passed to the
                // callback on the UI thread.
                if (_reportInfo is not null && _reportInfo.ReportInfo.DateDeparted.HasValue)
                {
                    StartDate = _reportInfo.ReportInfo.DateDeparted.Value.Date;
                    Device.BeginInvokeOnMainThread(() =>
                    {
                        _refreshDate(StartDate);
                    });
                }

                // Each of these six assignments is non-null, so each runs a complete filter pass.
                // The home assignment also reloads the employee list. Unlike InitializeData, this
                // line needs a non-null _reportInfo.
                SelectedHome = _reportInfo.ReportInfo.HomeName;
                Priority = "All";
                Category = "All";
                // "All" matches none of the four status constants and no status entry, so the
                // passes from here on apply no status filter.
                ActionStatus = "All";
                Employee = "All";
                Kloe = "All";

                // ResetDate is queued on the UI thread, so it runs after this handler has returned
                // rather than before the rows are rebuilt.
                Device.BeginInvokeOnMainThread(() =>
                {
                    ActionView?.ResetDate();
                });
                // The rows are rebuilt from the ActionsCopy left by the last filter pass, narrowed
                // by the reset home and start date, with archived items removed.
                Actions = ActionsCopy.Select(ConvertDtoToModel).Where(x => x?.ActionDto != null).ToList();
                ActionView.MakeSortOptionStackInvisible();
                LoggingManager.Exit($"ResetCommandHandler", null);
            }
            catch (Exception ex)
            {
                LoggingManager.Error(ex);
            }
        }

        #endregion
    }
}
