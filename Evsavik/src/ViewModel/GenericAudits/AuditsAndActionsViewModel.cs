/*
 * Backs a Xamarin.Forms page that lists audits for the current home grouped by folder, with
 * per-status totals, a filter popup, a title search and a separate actions list. InitializeData
 * first stores server data locally, then branches. From the generic dashboard, it expands stored
 * schedules into dated occurrences (ConvertGenericAuditHomeFerequencyDtoToModel, addEvent),
 * narrows them by the saved filter configuration and groups them. Otherwise, it maps local audit
 * overviews into the audits and actions lists. LoadFilters builds the popup from the saved
 * configuration, and LoadAuditList writes the user's choices back before reloading. Grouped
 * results and flat copies kept in fields serve search and action filtering.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Evsavik.Controls;
using Evsavik.Dal;
using Evsavik.Dal.Entities;
using Evsavik.Dal.Entities.Audits;
using Evsavik.Dtos;
using Evsavik.Dtos.Audits;
using Evsavik.Dtos.GenericAudit;
using Evsavik.Dtos.HomeVisit;
using Evsavik.Helpers;
using Evsavik.Models;
using Evsavik.Models.Audit;
using Evsavik.Services;
using Evsavik.Services.Local;
using Evsavik.Services.Local.AuditLocalServices;
using Evsavik.ViewModel.Base;
using Evsavik.Views;
using Evsavik.Views.Audit;
using Newtonsoft.Json;
using Xamarin.Forms;

namespace Evsavik.ViewModel.GenericAudits
{
    public class AuditsAndActionsViewModel : ViewModelBase
    {
        /// <summary>
        /// Used to push the new-action page from AddNonAuditActionCommandHandler.
        /// </summary>
        private readonly INavigation _navigation;
        private List<GroupedAudits> _genericAuditsList;
        private List<Evsavik.Models.Audit.GroupedGenericAudits> _groupedGenericAudits;
        private List<GroupedAudits> _genericAuditsActionsList;
        private bool _auditsListVisibility;
        private bool _auditsAlertVisibility;
        private bool _actionsListVisibility;
        private bool _actionsAlertVisibility;
        private bool _auditDetailsVisibility;
        private bool _actionDetailsVisibility;
        private bool _filterPopupVisibility;
        private string _auditName;
        private string _dueDate;
        private string _toDoAuditsCount;
        private string _completedAuditsCount;
        private string _overDueActionsCount;
        private string _dueNowActionsCount;
        private string _notDueActionsCount;
        private string _overDueAuditsTotalCount;
        private string _notStartedAuditTotalsCount;
        private string _inProgressAuditsTotalCount;
        private string _completedAuditsTotalCount;
        private string _searchAuditText;
        /// <summary>
        /// Its SelectedPeriodFilter is rewritten from the saved period code for each repeating
        /// schedule row in ConvertGenericAuditHomeFerequencyDtoToModel, and it then picks the date
        /// window for that row.
        /// </summary>
        public GenericAuditFilterModel genericAuditFilterModel = new GenericAuditFilterModel();
        /// <summary>
        /// Last grouped list built by GenerateGroupedListGenericAudits. SearchAuditsByAuditName
        /// restores it when the search text is cleared, and it must be non-empty before a search
        /// runs.
        /// </summary>
        private List<Evsavik.Models.Audit.GroupedGenericAudits> _copyOfGenericAuditsList = new List<Evsavik.Models.Audit.GroupedGenericAudits>();
        /// <summary>
        /// Flat occurrence list behind the grouped copy, taken after the open/closed and quick
        /// status filters. Search regroups from it, so search results respect those filters.
        /// </summary>
        private List<GenericAuditHomeFrequencyModel> _listOfGenericAudits = new List<GenericAuditHomeFrequencyModel>();
        public List<GenericAuditsModel> GenericAuditsListCopy = new List<GenericAuditsModel>();
        /// <summary>
        /// Occurrences after folder naming and title ordering, before the open/closed and quick
        /// status filters are applied.
        /// </summary>
        public List<GenericAuditHomeFrequencyModel> GenericAuditsListGroupedCopy = new List<GenericAuditHomeFrequencyModel>();
        /// <summary>
        /// On the non-dashboard path this and GenericAuditsListCopy are assigned the same list
        /// object. FilterActionsCommandHandler filters from this one and regroups the result into
        /// the actions list.
        /// </summary>
        public List<GenericAuditsModel> GenerciAuditsActionsListCopy = new List<GenericAuditsModel>();
        private bool _searchEnabilityibility;
        private bool _isNotStarted;
        private bool _isOverDue;
        private bool _isInProgress;
        private bool _isCompleted;
        /// <summary>
        /// The four popup groups built by LoadFilters, in the order Category, Status, Open/Closed,
        /// Select Period. LoadAuditList reads them by index 0 to 3, so that order must hold.
        /// </summary>
        private List<MyAuditsFilterModelcs> _filterList = null;

        /// <summary>
        /// Only stores the navigation and creates the commands. No data is loaded here, so the
        /// lists stay null until InitializeData runs.
        /// </summary>
        public AuditsAndActionsViewModel(INavigation navigation)
        {
            try
            {
                LoggingManager.Enter(GetType().Name + "-Constructor", GetType().Name);
                _navigation = navigation;
                FilterAuditsCommand = new AsyncRelayCommand(FilterAuditsCommandHandler);
                FilterActionsCommand = new AsyncRelayCommand(FilterActionsCommandHandler);
                CloseAuditDetailsCommand = new AsyncRelayCommand(CloseAuditDetailsCommandHandler);
                CloseActionDetailsCommand = new AsyncRelayCommand(CloseActionDetailsCommandHandler);
                AddNonAuditActionCommand = new AsyncRelayCommand(AddNonAuditActionCommandHandler);
                // The popup buttons use plain RelayCommand. The Done handler is async void, so it
                // catches and logs its own errors and resets the busy flag there.
                FilterDoneCommand = new RelayCommand(DoneFilterPopupCommandhandler);
                CloseFilterPopUpCommand = new RelayCommand(CloseFilterPopupCommandhandler);
                LoggingManager.Exit(GetType().Name + "-Constructor", GetType().Name);

            }
            catch (Exception ex)
            {
                LoggingManager.Error(ex);
            }
        }

        /// <summary>
        /// The four status toggles act as a quick single-status filter in
        /// GenerateGroupedListGenericAudits. It applies the first true one in the order overdue,
        /// not started, in progress, completed, and clears the rest. DoneFilterPopupCommandhandler
        /// resets all four before reloading.
        /// </summary>
        public bool IsNotStarted
        {
            get { return _isNotStarted; }
            set
            {
                _isNotStarted = value;
                OnPropertyChanged();
            }
        }
        public bool IsInProgress
        {
            get { return _isInProgress; }
            set
            {
                _isInProgress = value;
                OnPropertyChanged();
            }
        }
        public bool IsCompleted
        {
            get { return _isCompleted; }
            set
            {
                _isCompleted = value;
                OnPropertyChanged();
            }
        }
        public bool IsOverDue
        {
            get { return _isOverDue; }
            set
            {
                _isOverDue = value;
                OnPropertyChanged();
            }
        }
        public bool AuditsListVisibility
        {
            get { return _auditsListVisibility; }
            set
            {
                _auditsListVisibility = value;
                OnPropertyChanged();
            }
        }
        public bool ActionsAlertVisibility
        {
            get { return _actionsAlertVisibility; }
            set
            {
                _actionsAlertVisibility = value;
                OnPropertyChanged();
            }
        }
        public bool ActionsListVisibility
        {
            get { return _actionsListVisibility; }
            set
            {
                _actionsListVisibility = value;
                OnPropertyChanged();
            }
        }
        /// <summary>
        /// Setting the alert flag also sets SearchEnabilitybility to its inverse, so the search
        /// field is disabled while the empty-list alert shows. SearchAuditsByAuditName sets it back
        /// to true at its end.
        /// </summary>
        public bool AuditsAlertVisibility
        {
            get { return _auditsAlertVisibility; }
            set
            {
                _auditsAlertVisibility = value;
                SearchEnabilitybility = !AuditsAlertVisibility;
                OnPropertyChanged();
            }
        }
        public bool SearchEnabilitybility
        {
            get { return _searchEnabilityibility; }
            set
            {
                _searchEnabilityibility = value;
                OnPropertyChanged();
            }
        }
        public bool AuditDetailsVisibility
        {
            get { return _auditDetailsVisibility; }
            set
            {
                _auditDetailsVisibility = value;
                OnPropertyChanged();
            }
        }
        public bool ActionDetailsVisibility
        {
            get { return _actionDetailsVisibility; }
            set
            {
                _actionDetailsVisibility = value;
                OnPropertyChanged();
            }
        }
        public bool FilterPopupVisibility
        {
            get { return _filterPopupVisibility; }
            set
            {
                _filterPopupVisibility = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Each assignment reruns the search at once. This includes the empty string InitializeData
        /// assigns, which restores the last grouped list when one exists.
        /// </summary>
        public string SearchAuditText
        {
            get { return _searchAuditText; }
            set
            {
                _searchAuditText = value;
                SearchAuditsByAuditName();
                OnPropertyChanged();
            }
        }
        public string AuditName
        {
            get
            {
                return _auditName;
            }
            set
            {
                _auditName = value;
                OnPropertyChanged();
            }
        }
        public string DueDate
        {
            get
            {
                return _dueDate;
            }
            set
            {
                _dueDate = value;
                OnPropertyChanged();
            }
        }
        public string ToDoAuditsCount
        {
            get { return _toDoAuditsCount; }
            set
            {
                _toDoAuditsCount = value;
                OnPropertyChanged();
            }
        }
        public string CompletedAuditsCount
        {
            get { return _completedAuditsCount; }
            set
            {
                _completedAuditsCount = value;
                OnPropertyChanged();
            }
        }
        public string OverDueActionsCount
        {
            get { return _overDueActionsCount; }
            set
            {
                _overDueActionsCount = value;
                OnPropertyChanged();
            }
        }
        public string DueNowActionsCount
        {
            get { return _dueNowActionsCount; }
            set
            {
                _dueNowActionsCount = value;
                OnPropertyChanged();
            }
        }
        public string NotDueActionsCount
        {
            get { return _notDueActionsCount; }
            set
            {
                _notDueActionsCount = value;
                OnPropertyChanged();
            }
        }
        public string CompltedAuditsTotalCount
        {
            get { return _completedAuditsTotalCount; }
            set
            {
                _completedAuditsTotalCount = value;
                OnPropertyChanged();
            }
        }
        public string InProgressAuditsTotalCount
        {
            get { return _inProgressAuditsTotalCount; }
            set
            {
                _inProgressAuditsTotalCount = value;
                OnPropertyChanged();
            }
        }
        public string NotStartedAuditsTotalCount
        {
            get { return _notStartedAuditTotalsCount; }
            set
            {
                _notStartedAuditTotalsCount = value;
                OnPropertyChanged();
            }
        }
        public string OverDueAuditsTotalCount
        {
            get { return _overDueAuditsTotalCount; }
            set
            {
                _overDueAuditsTotalCount = value;
                OnPropertyChanged();
            }
        }
        /// <summary>
        /// Assigning also chooses between the list and the empty-state alert: a null or empty list
        /// shows the alert. Through the AuditsAlertVisibility setter, this also turns search off or
        /// on.
        /// </summary>
        public List<GroupedAudits> GenericAuditsList
        {
            get { return _genericAuditsList; }
            set
            {
                _genericAuditsList = value;
                OnPropertyChanged();

                if (GenericAuditsList != null && GenericAuditsList.Count > 0)
                {
                    AuditsListVisibility = true;
                    AuditsAlertVisibility = false;
                }
                else
                {
                    AuditsListVisibility = false;
                    AuditsAlertVisibility = true;
                }
            }
        }

        /// <summary>
        /// Same list/alert switch as GenericAuditsList. GenerateGroupedListGenericAudits first
        /// assigns an empty list, so the alert shows until the final list replaces it.
        /// </summary>
        public List<Evsavik.Models.Audit.GroupedGenericAudits> GroupedGenericAudits
        {
            get { return _groupedGenericAudits; }
            set
            {
                _groupedGenericAudits = value;
                OnPropertyChanged();

                if (GroupedGenericAudits != null && GroupedGenericAudits.Count > 0)
                {
                    AuditsListVisibility = true;
                    AuditsAlertVisibility = false;
                }
                else
                {
                    AuditsListVisibility = false;
                    AuditsAlertVisibility = true;
                }
            }
        }
        /// <summary>
        /// Switches only the actions list and actions alert pair. It does not touch search
        /// enablement.
        /// </summary>
        public List<GroupedAudits> GenericAuditsActionsList
        {
            get { return _genericAuditsActionsList; }
            set
            {
                _genericAuditsActionsList = value;
                OnPropertyChanged();

                if (GenericAuditsActionsList != null && GenericAuditsActionsList.Count > 0)
                {
                    ActionsListVisibility = true;
                    ActionsAlertVisibility = false;
                }
                else
                {
                    ActionsListVisibility = false;
                    ActionsAlertVisibility = true;
                }
            }
        }

        public List<MyAuditsFilterModelcs> FiltersList
        {
            get { return _filterList; }
            set
            {
                _filterList = value;
                OnPropertyChanged();
            }
        }

        public AsyncRelayCommand FilterAuditsCommand { get; set; }
        public AsyncRelayCommand FilterActionsCommand { get; set; }
        public AsyncRelayCommand CloseAuditDetailsCommand { get; set; }
        public AsyncRelayCommand CloseActionDetailsCommand { get; set; }
        public AsyncRelayCommand AddNonAuditActionCommand { get; set; }
        public RelayCommand FilterDoneCommand { get; set; }
        public RelayCommand CloseFilterPopUpCommand { get; set; }

        /// <summary>
        /// Loads the page data while holding the busy indicator, which the finally block resets on
        /// every exit path. Server results are stored locally before the local reads below, so
        /// those reads see the fresh data when the calls succeed.
        /// </summary>
        public override async Task InitializeData()
        {
            try
            {
                BusyCounter = 1;
                // Empty lists are assigned first, so both alerts show until one of the paths below
                // fills the lists.
                GenericAuditsList = new List<GroupedAudits>();
                GenericAuditsActionsList = new List<GroupedAudits>();
                SearchAuditText = string.Empty;
                // Audit types for the current home and role are fetched and, when a list comes
                // back, stored locally for GetAuditsListFromLocal on the non-dashboard path.
                List<AuditPlannerOverviewDto> result = await GenericAuditService.Instance.GetGenericAuditTypesForHome(ApplicationContext.CurrentHomeId, ApplicationContext.RoleId);
                if (result != null)
                    await GenericAuditLocalServices.Instance.LoadAuditOverViewDetailsInLocal(result);

                // Schedules are refreshed only when online and on the dashboard path. Otherwise
                // the expansion below works from schedules stored by an earlier run.
                if (NetworkConnectionIdentifier.NetworkConnectionStatus() && ApplicationContext.IsFromGenericDashBoard)
                {
                    List<GenericAuditHomeFrequencyDto> auditsListFromServer = await GenericAuditService.Instance.GetMyAuditSchedules(ApplicationContext.CurrentHomeId, ApplicationContext.RoleId);
                    if (auditsListFromServer != null && auditsListFromServer.Count > 0)
                    {
                        // The whole schedule list is stored as one JSON string keyed by home id,
                        // replacing any earlier copy for that home.
                        await LocalDatabaseService.Instance.InsertOrReplaceAsync<AuditHomeSchedulerEntity>(new AuditHomeSchedulerEntity { HomeId = ApplicationContext.CurrentHomeId, GenericAuditHomeFrequencyJsonString = JsonConvert.SerializeObject(auditsListFromServer) });
                        List<AuditInstanceOverviewDto> auditInstancesOverview = new List<AuditInstanceOverviewDto>();
                        // Instances from every schedule are flattened into one list so they are
                        // stored in a single call.
                        foreach (GenericAuditHomeFrequencyDto audit in auditsListFromServer)
                        {
                            if (audit.AuditInstances != null && audit.AuditInstances.Count > 0)
                            {
                                auditInstancesOverview.AddRange(audit.AuditInstances);
                            }
                        }
                        await GenericAuditLocalServices.Instance.LoadAuditInstanceOverViewDetailsInLocal(auditInstancesOverview);
                    }
                }

                // Folders are read here for both paths. On the dashboard path, this same list
                // object goes to LoadFilters, which appends an Other entry to it, and then to
                // LoadAllAuditDetailsToUI.
                List<AuditFolder> auditFolders = await GenericAuditLocalServices.Instance.GetAuditFoldersFromLocal();
                if (ApplicationContext.IsFromGenericDashBoard)
                {
                    List<GenericAuditFilterConfigurationDto> auditFilterConfiguration = await GenericAuditLocalServices.Instance.GetAuditFilterConfigurationDetails();
                    // The dashboard path needs at least one saved filter with a non-empty
                    // DefaultFilter. Without one, it shows the empty state with zero totals, and
                    // LoadFilters is not run, so FiltersList keeps its previous value.
                    if (auditFilterConfiguration.Any(x => x.DefaultFilter != null && x.DefaultFilter != string.Empty))
                    {
                        await LoadFilters(auditFilterConfiguration, auditFolders);
                        await LoadAllAuditDetailsToUI(auditFilterConfiguration, auditFolders);
                    }
                    else
                    {
                        GroupedGenericAudits = new List<Evsavik.Models.Audit.GroupedGenericAudits>();
                        AuditsAlertVisibility = true;
                        OverDueAuditsTotalCount = "0";
                        NotStartedAuditsTotalCount = "0";
                        InProgressAuditsTotalCount = "0";
                        CompltedAuditsTotalCount = "0";
                    }
                }
                else
                {
                    List<AuditPlannerOverviewDto> auditsListFromLocal = await GenericAuditLocalServices.Instance.GetAuditsListFromLocal();
                    if (auditsListFromLocal != null)
                    {
                        // Checked before names are assigned: if some audit has no folder id, an
                        // Other folder with a null Id is added. Those audits then get the name
                        // Other through the null-id match below.
                        bool isAnyWhithOutFolder = auditsListFromLocal.Any(x => !x.FolderId.HasValue);
                        if (auditFolders == null || auditFolders.Count == 0)
                        {
                            auditFolders = new List<AuditFolder>();
                        }

                        if (isAnyWhithOutFolder)
                        {
                            auditFolders.Add(new AuditFolder { Description = "Other", Id = null, IsActive = true, Name = "Other" });
                        }

                        List<GenericAuditsModel> listOfAudits = new List<GenericAuditsModel>();
                        foreach (AuditPlannerOverviewDto auditPlannerOverviewDto in auditsListFromLocal)
                        {
                            if (auditPlannerOverviewDto != null)
                            {
                                GenericAuditsModel genericAuditLocalModel = ConvertDtoToModel(auditPlannerOverviewDto);
                                if (auditFolders != null && auditFolders.Count > 0)
                                {
                                    // The lookup compares nullable ids, so an audit with no
                                    // FolderId matches the Other entry whose Id is null. An id
                                    // with no matching folder leaves FolderName null, and such
                                    // audits group under a null name.
                                    genericAuditLocalModel.FolderName = auditFolders.FirstOrDefault(x => x.Id == genericAuditLocalModel.FolderId)?.Name;
                                }

                                genericAuditLocalModel.DuedateVisible = GetDueDateVisibility(auditPlannerOverviewDto.FrequencyPer);
                                // FrequencyPer is replaced by display text here. Later code on
                                // these models sees text such as "3 times per week" instead of the
                                // code letter.
                                genericAuditLocalModel.FrequencyPer = GetAuditFrequency(auditPlannerOverviewDto.FrequencyPer, genericAuditLocalModel.Frequency);
                                listOfAudits.Add(genericAuditLocalModel);
                            }
                        }

                        // Both grouped lists come from the same models. The two copies share one
                        // list object, which the action filter regroups later.
                        GenerateGroupedListAudits(listOfAudits);
                        GenerateGroupedListActions(listOfAudits);
                        GenericAuditsListCopy = listOfAudits;
                        GenerciAuditsActionsListCopy = listOfAudits;
                    }
                }

                // Static reference data is pulled in the background without awaiting.
                // InitializeData returns and clears the busy flag before that pull finishes, and
                // failures inside it are logged there.
                Task.Run(async () => { await PullAllStaticDataFromServer(); });
                BusyCounter = 0;
            }
            catch (Exception ex)
            {
                // An exception leaves the lists as far as they got. The finally block still clears
                // the busy flag.
                LoggingManager.Error(ex);
            }
            finally
            {
                BusyCounter = 0;
            }
        }

        /// <summary>
        /// Reads the stored schedules for the current home and expands them into occurrences for
        /// the saved period. It applies the saved folder and status filters, names folders, totals
        /// statuses and passes the result to GenerateGroupedListGenericAudits. When no folders are
        /// passed, as from LoadAuditList, it reads them from local storage. No stored schedules
        /// leads to the empty state with zero totals.
        /// </summary>
        private async Task LoadAllAuditDetailsToUI(List<GenericAuditFilterConfigurationDto> auditFilterConfiguration, List<AuditFolder> auditFolders = null)
        {
            try
            {
                if (auditFolders == null)
                {
                    auditFolders = await GenericAuditLocalServices.Instance.GetAuditFoldersFromLocal();
                }
                List<GenericAuditHomeFrequencyDto> auditsListFromLocal = await GenericAuditLocalServices.Instance.GetAuditDetailsFromLocal(ApplicationContext.CurrentHomeId);
                if (auditsListFromLocal != null && auditsListFromLocal.Count > 0)
                {
                    List<GenericAuditHomeFrequencyModel> listOfAudits = await ConvertGenericAuditHomeFerequencyDtoToModel(auditsListFromLocal, auditFilterConfiguration);

                    // Other is appended when some occurrence has no folder, so the folder-name
                    // lookup further down can name those occurrences.
                    if (listOfAudits.Any(x => x.FolderId == null))
                    {
                        auditFolders.Add(new AuditFolder { Description = "Other", Id = null, IsActive = true, Name = "Other" });
                    }

                    if (listOfAudits != null && listOfAudits.Count > 0 && auditFilterConfiguration != null && auditFilterConfiguration.Count > 0)
                    {
                        // The type 1 filter holds comma-separated folder ids. Example: "3,7,"
                        // splits into "3", "7" and "", keeping folder 3, folder 7 and, for the
                        // empty part, occurrences with no folder. A "-1" part replaces the
                        // selection with the full list.
                        GenericAuditFilterConfigurationDto filterConfigurationDto = auditFilterConfiguration.FirstOrDefault(x => x.FilterType == 1);
                        if (filterConfigurationDto != null)
                        {
                            string[] folderIds = filterConfigurationDto.DefaultFilter.Split(',');
                            List<GenericAuditHomeFrequencyModel> auditsInSelectedFolders = new List<GenericAuditHomeFrequencyModel>();
                            foreach (string folderId in folderIds)
                            {
                                if (folderId == "-1")
                                {
                                    auditsInSelectedFolders = listOfAudits;
                                }
                                else if (!string.IsNullOrWhiteSpace(folderId))
                                {
                                    auditsInSelectedFolders.AddRange(listOfAudits.Where(x => x.FolderId == Convert.ToInt32(folderId)).ToList());
                                }
                                else
                                {
                                    auditsInSelectedFolders.AddRange(listOfAudits.Where(x => x.FolderId == null).ToList());
                                }
                            }

                            listOfAudits = auditsInSelectedFolders;
                        }

                        // The type 2 filter holds status names such as "Overdue,Completed".
                        // Matching ignores case, and results are appended in the order of the
                        // saved names. An empty saved value splits into one empty name and keeps
                        // only occurrences whose status is empty.
                        GenericAuditFilterConfigurationDto statusFilterset = auditFilterConfiguration.FirstOrDefault(x => x.FilterType == 2);
                        if (statusFilterset != null)
                        {
                            List<string> statuses = statusFilterset.DefaultFilter.Split(',').ToList();
                            List<GenericAuditHomeFrequencyModel> auditsByStatus = new List<GenericAuditHomeFrequencyModel>();
                            foreach (string status in statuses)
                            {
                                if (status != null)
                                {
                                    auditsByStatus.AddRange(listOfAudits.Where(x => x.Status.ToLower() == status.ToLower()).ToList());
                                }
                            }

                            listOfAudits = auditsByStatus;
                        }
                    }

                    // Only occurrences whose FolderName is still empty are carried forward, each
                    // named from the folder with its id (a null id gives Other). If auditFolders
                    // is empty, nothing is carried forward and every total becomes 0.
                    List<GenericAuditHomeFrequencyModel> auditsInLocalOffline = new List<GenericAuditHomeFrequencyModel>();
                    if (auditFolders.Any())
                    {
                        foreach (GenericAuditHomeFrequencyModel auditInLocal in listOfAudits.Where(a => string.IsNullOrEmpty(a.FolderName)))
                        {
                            auditInLocal.FolderName = auditFolders.FirstOrDefault(x => x.Id == auditInLocal.FolderId)?.Name;
                            auditsInLocalOffline.Add(auditInLocal);
                        }
                    }
                    
                    // After Distinct, occurrences are ordered by title, which fixes the order
                    // inside each folder group built later.
                    auditsInLocalOffline = auditsInLocalOffline.Distinct().OrderBy(x => x.Title).ToList();
                    // These totals count the list before the open/closed and quick status filters.
                    // GenerateGroupedListGenericAudits overwrites them with filtered totals when
                    // the list is non-empty.
                    int overdueCount = auditsInLocalOffline.Where(t => t.Status == "Overdue").ToList().Count;
                    OverDueAuditsTotalCount = overdueCount.ToString() ?? "0";
                    int notStartedCount = auditsInLocalOffline.Where(t => t.Status == "Not Started").ToList().Count;
                    NotStartedAuditsTotalCount = notStartedCount.ToString() ?? "0";
                    int inProgressCount = auditsInLocalOffline.Where(t => t.Status == "In Progress").ToList().Count;
                    InProgressAuditsTotalCount = inProgressCount.ToString() ?? "0";
                    int completedCount = auditsInLocalOffline.Where(t => t.Status == "Completed").ToList().Count;
                    CompltedAuditsTotalCount = completedCount.ToString() ?? "0";
                    GenerateGroupedListGenericAudits(auditsInLocalOffline, auditFilterConfiguration);
                    GenericAuditsListGroupedCopy = auditsInLocalOffline;
                }
                else
                {
                    AuditsAlertVisibility = true;
                    OverDueAuditsTotalCount = "0";
                    NotStartedAuditsTotalCount = "0";
                    InProgressAuditsTotalCount = "0";
                    CompltedAuditsTotalCount = "0";
                }
            }
            catch (Exception ex)
            {
                LoggingManager.Error(ex);
            }
        }

        private void CloseFilterPopupCommandhandler()
        {
            try
            {
                FilterPopupVisibility = false;
            }
            catch (Exception e)
            {
                LoggingManager.Error(e);
            }

        }

        /// <summary>
        /// The popup is hidden first. The four quick status toggles are cleared so an earlier quick
        /// selection does not narrow the saved choices further. BusyCounter is reset on both the
        /// normal and the error path.
        /// </summary>
        private async void DoneFilterPopupCommandhandler()
        {
            try
            {
                FilterPopupVisibility = false;
                BusyCounter = 1;
                IsNotStarted = IsCompleted = IsInProgress = IsOverDue = false;
                await LoadAuditList();
                BusyCounter = 0;
            }
            catch (Exception e)
            {
                LoggingManager.Error(e);
                BusyCounter = 0;
            }

        }

        /// <summary>
        /// Saves the popup choices to the local filter table, one row per FilterType (1 folders, 2
        /// statuses, 3 open/closed, 4 period), then rebuilds the list from that table. Groups 0, 1
        /// and 2 must each have a checked item; otherwise nothing is saved and the empty state with
        /// zero totals shows. The period group is not checked this way.
        /// </summary>
        public async Task LoadAuditList()
        {
            try
            {
                if (FiltersList[0].Where(x => x.IsChecked).ToList().Count>0)
                {
                    if (FiltersList[1].Where(x => x.IsChecked).ToList().Count > 0)
                    {
                        if (FiltersList[2].Where(x => x.IsChecked).ToList().Count > 0)
                        {
                            //save the selections in  filters
                            var selectedFolderFilters = FiltersList[0].Where(x => x.IsChecked && x.Name != "All").ToList();
                            GenericAuditFilterConfigurationEntity folderFilter = await LocalDatabaseService.Instance.GenericAuditFilterConfigurationTable.Where(x => x.FilterType == 1).FirstOrDefaultAsync();
                            if (folderFilter != null)
                            {
                                folderFilter.DefaultFilter = string.Empty;
                                // With only All checked, the selection without All is empty. The
                                // field is then cleared on the loaded object but not written, so
                                // the value stored before stays in the table.
                                if (selectedFolderFilters.Count > 0)
                                {
                                    foreach (FilterItemsModel filter in selectedFolderFilters)
                                    {
                                        // Builds the id string from each checked item's HomeId. A
                                        // null HomeId (the Other item, sorted last) adds an empty
                                        // part. Example: items 3, 7 and Other give "3", then
                                        // "3,7", then "3,7,". LoadAllAuditDetailsToUI reads that
                                        // back as folders 3, 7 and no folder, and LoadFilters
                                        // checks Other because it ends with a comma.
                                        folderFilter.DefaultFilter = string.IsNullOrWhiteSpace(folderFilter.DefaultFilter) ? (filter.HomeId == null ? "," : filter.HomeId.ToString()) : folderFilter.DefaultFilter + "," + filter.HomeId.ToString();
                                    }

                                    await LocalDatabaseService.Instance.InsertOrReplaceAsync<GenericAuditFilterConfigurationEntity>(folderFilter);
                                }

                            }
                            else
                            {
                                // With no folder row stored yet, one is created with "-1", meaning
                                // every folder, instead of the current selection.
                                folderFilter = new GenericAuditFilterConfigurationEntity { FilterType = 1, DefaultFilter = "-1", Id = 1 };
                                await LocalDatabaseService.Instance.InsertOrReplaceAsync<GenericAuditFilterConfigurationEntity>(folderFilter);
                            }

                            var selectedStatusFilters = FiltersList[1].Where(x => x.IsChecked && x.Name != "All").ToList();
                            GenericAuditFilterConfigurationEntity statusFilter = await LocalDatabaseService.Instance.GenericAuditFilterConfigurationTable.Where(x => x.FilterType == 2).FirstOrDefaultAsync();
                            statusFilter.DefaultFilter = string.Empty;
                            if (selectedStatusFilters.Count > 0)
                            {
                                foreach (FilterItemsModel filter in selectedStatusFilters)
                                {
                                    // Status names are joined with commas; Overdue and Completed
                                    // give "Overdue,Completed". LoadFilters finds them again by
                                    // substring search.
                                    statusFilter.DefaultFilter = string.IsNullOrWhiteSpace(statusFilter.DefaultFilter) ? filter.Name : statusFilter.DefaultFilter + "," + filter.Name;
                                }

                                await LocalDatabaseService.Instance.InsertOrReplaceAsync<GenericAuditFilterConfigurationEntity>(statusFilter);
                            }

                            var selectedOpenOrClosedFilters = FiltersList[2].Where(x => x.IsChecked).ToList();
                            GenericAuditFilterConfigurationEntity filterClosedOrOpen = await LocalDatabaseService.Instance.GenericAuditFilterConfigurationTable.Where(x => x.FilterType == 3).FirstOrDefaultAsync();
                            if (filterClosedOrOpen != null)
                            {
                                filterClosedOrOpen.DefaultFilter = string.Empty;
                                if (selectedOpenOrClosedFilters.Count > 0)
                                {
                                    foreach (FilterItemsModel filter in selectedOpenOrClosedFilters)
                                    {
                                        // Open/Closed names are joined the same way. "Open,Closed"
                                        // equals neither single value in
                                        // GenerateGroupedListGenericAudits, so it filters nothing.
                                        filterClosedOrOpen.DefaultFilter = string.IsNullOrWhiteSpace(filterClosedOrOpen.DefaultFilter) ? filter.Name : filterClosedOrOpen.DefaultFilter + "," + filter.Name;
                                    }

                                    await LocalDatabaseService.Instance.InsertOrReplaceAsync<GenericAuditFilterConfigurationEntity>(filterClosedOrOpen);
                                }
                            }

                            var selectedPeriodFilters = FiltersList[3].Where(x => x.IsChecked).ToList();
                            GenericAuditFilterConfigurationEntity filterPeriods = await LocalDatabaseService.Instance.GenericAuditFilterConfigurationTable.Where(x => x.FilterType == 4).FirstOrDefaultAsync();
                            filterPeriods.DefaultFilter = string.Empty;
                            // A checked All stores "-1" whatever else is checked in the period
                            // group.
                            if (selectedPeriodFilters.Any(x => x.Name == "All"))
                            {
                                filterPeriods.DefaultFilter = "-1";
                                await LocalDatabaseService.Instance.InsertOrReplaceAsync<GenericAuditFilterConfigurationEntity>(filterPeriods);
                            }
                            else if (selectedPeriodFilters.Count > 0)
                            {
                                for (int filterIndex = 0; filterIndex < selectedPeriodFilters.Count; filterIndex++)
                                {
                                    // Names are compared case-insensitively and mapped to the
                                    // codes 1 week, 2 month, 3 quarter, 4 year. These are the
                                    // codes ConvertGenericAuditHomeFerequencyDtoToModel and
                                    // LoadFilters read back.
                                    if (selectedPeriodFilters[filterIndex].Name.ToLower() == "This Week".ToLower())
                                    {
                                        filterPeriods.DefaultFilter = string.IsNullOrWhiteSpace(filterPeriods.DefaultFilter) ? "1" : ",1";
                                    }
                                    else if (selectedPeriodFilters[filterIndex].Name.ToLower() == "This Month".ToLower())
                                    {
                                        filterPeriods.DefaultFilter = string.IsNullOrWhiteSpace(filterPeriods.DefaultFilter) ? "2" : ",2";
                                    }
                                    else if (selectedPeriodFilters[filterIndex].Name.ToLower() == "This Quarter".ToLower())
                                    {
                                        filterPeriods.DefaultFilter = string.IsNullOrWhiteSpace(filterPeriods.DefaultFilter) ? "3" : ",3";
                                    }
                                    else if (selectedPeriodFilters[filterIndex].Name.ToLower() == "This Year".ToLower())
                                    {
                                        filterPeriods.DefaultFilter = string.IsNullOrWhiteSpace(filterPeriods.DefaultFilter) ? "4" : ",4";
                                    }
                                }

                                await LocalDatabaseService.Instance.InsertOrReplaceAsync<GenericAuditFilterConfigurationEntity>(filterPeriods);
                            }

                            // Entities become DTOs through a JSON round trip, which copies
                            // properties with matching names. The rows read here include what was
                            // just written.
                            List<GenericAuditFilterConfigurationDto> auditFilterConfiguration = JsonConvert.DeserializeObject<List<GenericAuditFilterConfigurationDto>>(JsonConvert.SerializeObject(await LocalDatabaseService.Instance.GenericAuditFilterConfigurationTable.ToListAsync()));
                            // No folder list is passed, so LoadAllAuditDetailsToUI reads folders
                            // from local storage again.
                            await LoadAllAuditDetailsToUI(auditFilterConfiguration);
                            // A background task reads the saved period code and fills period start
                            // and end strings in yyyy-MM-dd HH:mm:ss form for week, month, quarter
                            // or year. It runs unawaited and logs its own errors.
                            Task.Run(async () =>
                            {
                                try
                                {
                                    MyAuditFilterDto myAuditFilterDto = new MyAuditFilterDto();
                                    List<GenericAuditFilterConfigurationDto> dateFilterConfiguration = await GenericAuditLocalServices.Instance.GetAuditFilterConfigurationDetails();
                                    if (dateFilterConfiguration != null && dateFilterConfiguration.Count > 0)
                                    {
                                        GenericAuditFilterConfigurationDto dateFilterConfigurationDto = dateFilterConfiguration.FirstOrDefault(x => x.FilterType == 4);
                                        if (dateFilterConfigurationDto != null)
                                        {
                                            if (dateFilterConfigurationDto.DefaultFilter == "1")
                                            {
                                                myAuditFilterDto.PeriodFromStr = GenericAuditHelper.Instance.GetStartDateOfWeek().ToString("yyyy-MM-dd HH:mm:ss");
                                                myAuditFilterDto.PeriodToStr = GenericAuditHelper.Instance.GetEndDateOfWeek().ToString("yyyy-MM-dd HH:mm:ss");
                                            }
                                            else if (dateFilterConfigurationDto.DefaultFilter == "2")
                                            {
                                                myAuditFilterDto.PeriodFromStr = GenericAuditHelper.Instance.GetStartDateOfMonth().ToString("yyyy-MM-dd HH:mm:ss");
                                                myAuditFilterDto.PeriodToStr = GenericAuditHelper.Instance.GetEndDateOfMonth().ToString("yyyy-MM-dd HH:mm:ss");
                                            }
                                            else if (dateFilterConfigurationDto.DefaultFilter == "3")
                                            {
                                                myAuditFilterDto.PeriodFromStr = GenericAuditHelper.Instance.GetStartDateOfThisQuarter().ToString("yyyy-MM-dd HH:mm:ss");
                                                myAuditFilterDto.PeriodToStr = GenericAuditHelper.Instance.GetEndDateOfThisQuarter().ToString("yyyy-MM-dd HH:mm:ss");
                                            }
                                            else if (dateFilterConfigurationDto.DefaultFilter == "4")
                                            {
                                                myAuditFilterDto.PeriodFromStr = GenericAuditHelper.Instance.GetStartDateOfYear().ToString("yyyy-MM-dd HH:mm:ss");
                                                myAuditFilterDto.PeriodToStr = GenericAuditHelper.Instance.GetEndDateOfYear().ToString("yyyy-MM-dd HH:mm:ss");
                                            }
                                        }
                                    }
                                }
                                catch (Exception e)
                                {
                                    LoggingManager.Error(e);
                                }
                            });
                            // Returning here skips the empty-state reset below, which runs when
                            // one of the first three groups has nothing checked.
                            return;
                        }
                    }
                }

                AuditsAlertVisibility = true;
                GroupedGenericAudits = new List<Evsavik.Models.Audit.GroupedGenericAudits>();
                OverDueAuditsTotalCount = "0";
                NotStartedAuditsTotalCount = "0";
                InProgressAuditsTotalCount = "0";
                CompltedAuditsTotalCount = "0";
            }
            catch (Exception ex)
            {
                LoggingManager.Error(ex);
            }
        }

        /// <summary>
        /// Groups models by FolderName, one group per distinct name in first-seen order. Groups are
        /// then sorted with Other last and the rest by name. Example: names Kitchen, Other, Care
        /// give Care, Kitchen, Other. Null or empty input yields an empty list, and the setter then
        /// shows the alert.
        /// </summary>
        private void GenerateGroupedListAudits(List<GenericAuditsModel> listOfGenericAudits)
        {
            try
            {
                List<GroupedAudits> list = new List<GroupedAudits>();
                if (listOfGenericAudits != null && listOfGenericAudits.Count > 0)
                {
                    foreach (string folder in listOfGenericAudits.Select(x => x.FolderName).Distinct().ToList())
                    {
                        List<GenericAuditsModel> auditsInLocal = listOfGenericAudits.Where(x => x.FolderName == folder)
                            .ToList();
                        GroupedAudits group = new GroupedAudits { FolderName = folder };
                        group.AddRange(auditsInLocal);
                        list.Add(group);
                    }

                    // OrderByDescending on a bool puts true (not Other) before false, and ThenBy
                    // sorts the names inside each part.
                    list = list.OrderByDescending(x => x.FolderName != "Other").ThenBy(i => i.FolderName).ToList();
                }

                GenericAuditsList = list;
            }
            catch (Exception e)
            {
                LoggingManager.Error(e);
            }
        }

        /// <summary>
        /// Applies the open/closed filter and the quick status toggle, sets the four totals, groups
        /// by folder and publishes the grouped list. It keeps the flat and grouped results for
        /// search.
        /// </summary>
        private void GenerateGroupedListGenericAudits(List<GenericAuditHomeFrequencyModel> listOfGenericAudits, List<GenericAuditFilterConfigurationDto> genericAuditFilterConfigurationDtos)
        {
            try
            {
                // Assigning an empty list first raises a change and shows the alert until the
                // final list is assigned at the end.
                GroupedGenericAudits = new List<Evsavik.Models.Audit.GroupedGenericAudits>();
                List<Evsavik.Models.Audit.GroupedGenericAudits> list = new List<Evsavik.Models.Audit.GroupedGenericAudits>();
                if (listOfGenericAudits != null && listOfGenericAudits.Count > 0)
                {
                    // Type 3 values filter only when they are exactly Open or Closed. A combined
                    // value such as "Open,Closed" leaves the list unchanged.
                    List<GenericAuditFilterConfigurationDto> auditConductingFilterConfigurationDto = genericAuditFilterConfigurationDtos.Where(x => x.FilterType == 3).ToList();
                    if (auditConductingFilterConfigurationDto.Count >= 0)
                    {
                        foreach (GenericAuditFilterConfigurationDto filterConfigurationDto in auditConductingFilterConfigurationDto)
                        {
                            if (filterConfigurationDto.DefaultFilter == "Open")
                            {
                                listOfGenericAudits = listOfGenericAudits.Where(x => x.OpenClosedStr == "Open").ToList();
                            }
                            else if (filterConfigurationDto.DefaultFilter == "Closed")
                            {
                                listOfGenericAudits = listOfGenericAudits.Where(x => x.OpenClosedStr == "Closed").ToList();
                            }
                        }
                    }

                    // The toggles are tested in order, and a true one clears the others, so later
                    // tests see false and at most one status filter applies. Example: IsNotStarted
                    // and IsCompleted both true keeps only Not Started.
                    if (IsOverDue)
                    {
                        IsInProgress = IsNotStarted = IsCompleted = false;
                        listOfGenericAudits = listOfGenericAudits.Where(x => x.Status == "Overdue").ToList();
                    }

                    if (IsNotStarted)
                    {
                        IsInProgress = IsOverDue = IsCompleted = false;
                        listOfGenericAudits = listOfGenericAudits.Where(x => x.Status == "Not Started").ToList();
                    }

                    if (IsInProgress)
                    {
                        IsOverDue = IsNotStarted = IsCompleted = false;
                        listOfGenericAudits = listOfGenericAudits.Where(x => x.Status == "In Progress").ToList();
                    }

                    if (IsCompleted)
                    {
                        IsInProgress = IsNotStarted = IsOverDue = false;
                        listOfGenericAudits = listOfGenericAudits.Where(x => x.Status == "Completed").ToList();
                    }

                    // Totals are taken after all filtering. With a quick toggle set, the other
                    // three totals come out 0.
                    OverDueAuditsTotalCount = listOfGenericAudits.Where(t => t.Status == "Overdue").ToList().Count.ToString() ?? "0";
                    NotStartedAuditsTotalCount = listOfGenericAudits.Where(t => t.Status == "Not Started").ToList().Count.ToString() ?? "0";
                    InProgressAuditsTotalCount = listOfGenericAudits.Where(t => t.Status == "In Progress").ToList().Count.ToString() ?? "0";
                    CompltedAuditsTotalCount = listOfGenericAudits.Where(t => t.Status == "Completed").ToList().Count.ToString() ?? "0";
                    
                    foreach (string folder in listOfGenericAudits.Select(x => x.FolderName).Distinct().ToList())
                    {
                        List<GenericAuditHomeFrequencyModel> auditsInLocal = listOfGenericAudits.Where(x => x.FolderName == folder).ToList();
                        Evsavik.Models.Audit.GroupedGenericAudits group = new Evsavik.Models.Audit.GroupedGenericAudits { FolderName = folder };
                        group.AddRange(auditsInLocal);
                        list.Add(group);
                    }

                    list = list.OrderByDescending(x => x.FolderName != "Other").ThenBy(i => i.FolderName).ToList();
                }

                // The flat list and the grouped list are kept for SearchAuditsByAuditName, which
                // regroups from the flat one and restores the grouped one.
                GroupedGenericAudits = list;
                _listOfGenericAudits = listOfGenericAudits;
                _copyOfGenericAuditsList = list;
            }
            catch (Exception e)
            {
                LoggingManager.Error(e);
            }
        }

        /// <summary>
        /// Same grouping and ordering as GenerateGroupedListAudits. It sets the actions list
        /// instead, so it switches the actions visibility pair.
        /// </summary>
        private void GenerateGroupedListActions(List<GenericAuditsModel> listOfGenericAudits)
        {
            try
            {
                List<GroupedAudits> list = new List<GroupedAudits>();
                if (listOfGenericAudits != null && listOfGenericAudits.Count > 0)
                {
                    foreach (string folder in listOfGenericAudits.Select(x => x.FolderName).Distinct().ToList())
                    {
                        List<GenericAuditsModel> auditsInLocal = listOfGenericAudits.Where(x => x.FolderName == folder)
                            .ToList();
                        GroupedAudits group = new GroupedAudits { FolderName = folder };
                        group.AddRange(auditsInLocal);
                        list.Add(group);
                    }
    
                    list = list.OrderByDescending(x => x.FolderName != "Other").ThenBy(i => i.FolderName).ToList();
                }

                GenericAuditsActionsList = list;
            }
            catch (Exception e)
            {
                LoggingManager.Error(e);
            }
        }

        /// <summary>
        /// Does nothing offline. Action filters are fetched in their own try, so a failure there is
        /// logged and the other downloads still run. After that, a failure in one download ends the
        /// rest. Each list is stored locally only when it is non-null and non-empty.
        /// </summary>
        private async Task PullAllStaticDataFromServer()
        {
            try
            {
                if (NetworkConnectionIdentifier.NetworkConnectionStatus())
                {
                    try
                    {
                        ActionPlanViewFiltersDto auditActionFiltersFromServer = await GenericAuditService.Instance.GetAllFiltersForAuditActions();
                        if (auditActionFiltersFromServer != null)
                        {
                            await HomeVisitLocalService.Instance.LoadActionFiltersToLocal(auditActionFiltersFromServer);
                            // ApplicationContext.ActionFilters is updated along with the local
                            // copy.
                            ApplicationContext.ActionFilters = auditActionFiltersFromServer;
                        }
                    }
                    catch (Exception e)
                    {
                        LoggingManager.Error(e);
                    }


                    List<MattressTypeDto> mattressTypesFromServer = await GenericAuditService.Instance.GetMattressTypes();
                    if (mattressTypesFromServer != null && mattressTypesFromServer.Count > 0)
                    {
                        await GenericAuditLocalServices.Instance.LoadMatressTypesToLocal(mattressTypesFromServer);
                    }

                    List<EmployeeDto> employeeListFromServer = await GenericAuditService.Instance.GetEmployeeList(ApplicationContext.CurrentHomeId);
                    if (employeeListFromServer != null && employeeListFromServer.Count > 0)
                    {
                        await GenericAuditLocalServices.Instance.LoadEmployeesToLocalForHome(employeeListFromServer, null);
                    }

                    List<AuditOutcomesDto> outcomeListFromServer = await GenericAuditService.Instance.GetOutcomeList();
                    if (outcomeListFromServer != null && outcomeListFromServer.Count > 0)
                    {
                        await GenericAuditLocalServices.Instance.LoadOutcomesToLocal(outcomeListFromServer);
                    }

                    List<ResidentDto> residentListFromServer = await GenericAuditService.Instance.GetResidentsList(ApplicationContext.CurrentHomeId);
                    if (residentListFromServer != null && residentListFromServer.Count > 0)
                    {
                        await GenericAuditLocalServices.Instance.LoadResidentsToLocal(residentListFromServer);
                    }

                    List<ResidentTypeDto> residentTypeListFromServer = await GenericAuditService.Instance.GetResidentsTypeList();
                    if (residentTypeListFromServer != null && residentTypeListFromServer.Count > 0)
                    {
                        await GenericAuditLocalServices.Instance.LoadResidentTypesToLocal(residentTypeListFromServer);
                    }

                    List<SectionKloesDto> relatedKloeListFromServer = await HomeVisitService.Instance.GetSectionKloes();
                    if (relatedKloeListFromServer != null && relatedKloeListFromServer.Count > 0)
                    {
                        await HomeVisitLocalService.Instance.LoadRelatedKloeListToLocal(relatedKloeListFromServer);
                    }

                    List<EmployeeGradeDto> employeeGradesFromServer = await GenericAuditService.Instance.GetEmployeeGrades();
                    if (employeeGradesFromServer != null && employeeGradesFromServer.Count > 0)
                    {
                        await GenericAuditLocalServices.Instance.LoadEmployeeGradesToLocal(employeeGradesFromServer);
                    }

                    List<GenericAuditSectionDto> allSections = await GenericAuditService.Instance.GetAllSections();
                    if (allSections != null && allSections.Count > 0)
                    {
                        await GenericAuditLocalServices.Instance.LoadAllSectionsToLocal(allSections);
                    }

                    List<ManagerRoleDto> allManagerRoles = await GenericAuditService.Instance.GetUserRoles();
                    if (allManagerRoles != null && allManagerRoles.Count > 0)
                    {
                        await GenericAuditLocalServices.Instance.LoadUserRolesToLocal(allManagerRoles);
                    }

                    await GenericAuditService.Instance.LoadRiskDetailsFromServer();
                }
            }
            catch (Exception e)
            {
                LoggingManager.Error(e);
            }
        }


        /// <summary>
        /// Maps a frequency code and count to display text. w, m, d, q and y give "n time per ..."
        /// or, when n &gt; 1, "n times per ...", and a gives "Adhoc when required". Example: ("w",
        /// 3) gives "3 times per week", ("m", 1) gives "1 time per month", ("d", 0) gives "0 time
        /// per day". An unknown or null code gives an empty string.
        /// </summary>
        private string GetAuditFrequency(string auditFrequency, int frequencyCount)
        {
            try
            {
                LoggingManager.Enter(nameof(GetAuditFrequency), null);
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

                LoggingManager.Exit(nameof(GetAuditFrequency), null);
                return freqStr;
            }
            catch (Exception e)
            {
                LoggingManager.Error(e);
                return null;
            }
        }

        /// <summary>
        /// True for the codes w, m, d, q and y. False for a, for null and for any other code.
        /// </summary>
        private bool GetDueDateVisibility(string auditFrequency)
        {
            try
            {
                LoggingManager.Enter(nameof(GetDueDateVisibility), null);
                bool isVisible = false;

                if (auditFrequency == "w")
                {
                    isVisible = true;
                }
                else if (auditFrequency == "m")
                {
                    isVisible = true;
                }
                else if (auditFrequency == "a")
                {
                    isVisible = false;
                }
                else if (auditFrequency == "d")
                {

                    isVisible = true;
                }
                else if (auditFrequency == "q")
                {

                    isVisible = true;
                }
                else if (auditFrequency == "y")
                {
                    isVisible = true;
                }

                LoggingManager.Exit(nameof(GetDueDateVisibility), null);
                return isVisible;
            }
            catch (Exception e)
            {
                LoggingManager.Error(e);
                return false;
            }
        }

        /// <summary>
        /// Maps a local audit overview to the list model, precomputing counts, visibility flags and
        /// colors for the audit and action badges. The DTO itself is changed: RelatedToSections is
        /// replaced with an empty list, and a null Actions list becomes empty so the action queries
        /// below can run.
        /// </summary>
        private GenericAuditsModel ConvertDtoToModel(AuditPlannerOverviewDto auditPlannerOverviewDto)
        {
            auditPlannerOverviewDto.RelatedToSections = new List<object>();
            string duedate = string.Empty;
            if (ApplicationContext.IsFromGenericDashBoard)
            {
                // On the dashboard path, a non-empty DueDate is parsed with the current culture
                // and reformatted as dd/MM/yyyy. Otherwise the raw string is kept.
                duedate = string.IsNullOrEmpty(auditPlannerOverviewDto.DueDate) ? string.Empty : Convert.ToDateTime(auditPlannerOverviewDto.DueDate).ToString("dd/MM/yyyy");
            }

            if (auditPlannerOverviewDto.Actions == null)
            {
                auditPlannerOverviewDto.Actions = new List<ActionOverviewDto>();
            }

            // Actions whose StatusFk is 4 are left out. The rest are split by the date part of
            // DateDue against today: before today is overdue, today is due now, after today is not
            // due. A null DateDue falls in none, since lifted comparisons with null are false.
            // Example: open actions due yesterday, today and tomorrow give 1 in each count. Open
            // text is chosen when CloseDeadline is at or before now.
            GenericAuditsModel model = new GenericAuditsModel
            {
                GenericAuditTypeId = auditPlannerOverviewDto.GenericAuditTypeId,
                DueDate = ApplicationContext.IsFromGenericDashBoard ? duedate : auditPlannerOverviewDto.DueDate,
                ToDo = auditPlannerOverviewDto.ToDo,
                AuditName = auditPlannerOverviewDto.Title,
                RelatedToSections = auditPlannerOverviewDto.RelatedToSections,
                RelatedToSectionsFromKloes = auditPlannerOverviewDto.RelatedToSectionsFromKloes,
                Completed = auditPlannerOverviewDto.Completed,
                ParamsFrom = auditPlannerOverviewDto.ParamsFrom,
                ParamsTo = auditPlannerOverviewDto.ParamsTo,
                Frequency = auditPlannerOverviewDto.Frequency,
                FrequencyPer = auditPlannerOverviewDto.FrequencyPer,
                AuditInstances = auditPlannerOverviewDto.AuditInstances,
                AuditType = auditPlannerOverviewDto.RelatedToSections.Any() ? Common.Enum.AuditType.StandardAudit : Common.Enum.AuditType.GenericAudit,
                DueNowCount = auditPlannerOverviewDto.Completed,
                IsDueNowVisible = auditPlannerOverviewDto.ToDo > 0,
                OverDueCount = auditPlannerOverviewDto.ToDo,
                IsOverdueVisible = auditPlannerOverviewDto.Frequency > 0,
                OverDueBoxColor = auditPlannerOverviewDto.ToDo > 0 ? "#eb8931" : "#e8e8e8",
                OverDueLabelColor = auditPlannerOverviewDto.ToDo > 0 ? "#eb8931" : "#e8e8e8",
                OverDueStackColor = auditPlannerOverviewDto.ToDo > 0 ? "#fae3ce" : "#f7f7f7",
                DueNowBoxColor = auditPlannerOverviewDto.Completed > 0 ? "#82c686" : "#e8e8e8",
                DueNowLabelColor = auditPlannerOverviewDto.Completed > 0 ? "#82c686" : "#e8e8e8",
                DueNowStackColor = auditPlannerOverviewDto.Completed > 0 ? "#e1f2e2" : "#f7f7f7",
                AuditDetails = "This audit due date was set to " + auditPlannerOverviewDto.DueDate,
                Actions = auditPlannerOverviewDto.Actions,
                OverDueActionsCount = auditPlannerOverviewDto.Actions.Where(x => x.StatusFk != 4 && x.DateDue?.Date < DateTime.Now.Date)?.ToList().Count ?? 0,
                IsOverdueActionsVisible = auditPlannerOverviewDto.Actions.Where(x => x.StatusFk != 4 && x.DateDue?.Date < DateTime.Now.Date)?.ToList().Count > 0,
                OverDueActionsStackColor = auditPlannerOverviewDto.Actions.Where(x => x.StatusFk != 4 && x.DateDue?.Date < DateTime.Now.Date)?.ToList().Count > 0 ? "#f5c2c2" : "#f7f7f7",
                OverDueActionsColor = auditPlannerOverviewDto.Actions.Where(x => x.StatusFk != 4 && x.DateDue?.Date < DateTime.Now.Date)?.ToList().Count > 0 ? "#d50000" : "#e8e8e8",
                OverDueActionLabelColor = auditPlannerOverviewDto.Actions.Where(x => x.StatusFk != 4 && x.DateDue?.Date < DateTime.Now.Date)?.ToList().Count > 0 ? "#d50000" : "#e8e8e8",
                IsDueNowActionsCount = auditPlannerOverviewDto.Actions.Where(x => x.StatusFk != 4 && x.DateDue?.Date == DateTime.Now.Date)?.ToList().Count ?? 0,
                IsDueNowActionsVisible = auditPlannerOverviewDto.Actions.Where(x => x.StatusFk != 4 && x.DateDue?.Date == DateTime.Now.Date)?.ToList().Count > 0,
                IsDueNowActionsColor = auditPlannerOverviewDto.Actions.Where(x => x.StatusFk != 4 && x.DateDue?.Date == DateTime.Now.Date)?.ToList().Count > 0 ? "#eb8931" : "#e8e8e8",
                IsDueNowActionsLabelColor = auditPlannerOverviewDto.Actions.Where(x => x.StatusFk != 4 && x.DateDue?.Date == DateTime.Now.Date)?.ToList().Count > 0 ? "#d50000" : "#e8e8e8",
                DueNowActionStackColor = auditPlannerOverviewDto.Actions.Where(x => x.StatusFk != 4 && x.DateDue?.Date == DateTime.Now.Date)?.ToList().Count > 0 ? "#f5c2c2" : "#f7f7f7",
                IsNotDueActionsCount = auditPlannerOverviewDto.Actions.Where(x => x.StatusFk != 4 && x.DateDue?.Date > DateTime.Now.Date)?.ToList().Count ?? 0,
                IsNotDueActionsVisible = auditPlannerOverviewDto.Actions.Where(x => x.StatusFk != 4 && x.DateDue?.Date > DateTime.Now.Date)?.ToList().Count > 0,
                IsNotDueActionsColor = auditPlannerOverviewDto.Actions.Where(x => x.StatusFk != 4 && x.DateDue?.Date > DateTime.Now.Date)?.ToList().Count > 0 ? "#82c686" : "#e8e8e8",
                IsNotDueActionsLabelColor = auditPlannerOverviewDto.Actions.Where(x => x.StatusFk != 4 && x.DateDue?.Date > DateTime.Now.Date)?.ToList().Count > 0 ? "#82c686" : "#e8e8e8",
                NotDueActionStackColor = auditPlannerOverviewDto.Actions.Where(x => x.StatusFk != 4 && x.DateDue?.Date > DateTime.Now.Date)?.ToList().Count > 0 ? "#e1f2e2" : "#f7f7f7",
                AuditFullInstances = auditPlannerOverviewDto.AuditFullInstances,
                IsViewOptionVisibility = auditPlannerOverviewDto.Title != "Mattress Audit",
                IsAccessible = auditPlannerOverviewDto.IsAccessible,
                RequiresRoom = auditPlannerOverviewDto.RequiresRoom,
                FolderId = auditPlannerOverviewDto.FolderId,
                OpenDeadline = auditPlannerOverviewDto.OpenDeadline,
                CloseDeadline = auditPlannerOverviewDto.CloseDeadline,
                RemainderTime = auditPlannerOverviewDto.RemainderTime,
                CanConduct = auditPlannerOverviewDto.CanConduct,
                CanConductStr = auditPlannerOverviewDto.CanConductStr,
                FrequencyId = auditPlannerOverviewDto.FrequencyId,
                IsTimeRestricted = auditPlannerOverviewDto.IsTimeRestricted,
                AuditHomeFrequency = auditPlannerOverviewDto.AuditHomeFrequency,
                ClosedOrOpenBackgroundColor = auditPlannerOverviewDto.CloseDeadline <= DateTime.Now ? "Green" : "Red",
                StatusBackgroundColor = "#f05050",
                StatusOfTheAudit = "In progress",
                CloseOrOpenText = auditPlannerOverviewDto.CloseDeadline <= DateTime.Now ? "Open" : "Closed",
                CompletedFramBackgroundColor = "#ff902b",
                CompltedCount = "1"
            };
            return model;
        }

        /// <summary>
        /// Expands each stored schedule row into dated occurrences and builds a model for each
        /// through addEvent. Repeating rows step through their periods inside a window set by the
        /// saved period code; other rows give one occurrence. Rows are changed in place, with dates
        /// advanced per step and extension fields rewritten. On an exception, the models built so
        /// far are returned, since the list is declared outside the try.
        /// </summary>
        private async Task<List<GenericAuditHomeFrequencyModel>> ConvertGenericAuditHomeFerequencyDtoToModel(List<GenericAuditHomeFrequencyDto> auditPlannerOverviewDtos, List<GenericAuditFilterConfigurationDto> genericAuditFilterConfigurationDtos)
        {
            List<GenericAuditHomeFrequencyModel> resourceModels = new List<GenericAuditHomeFrequencyModel>();
            try
            {
                foreach (GenericAuditHomeFrequencyDto row in auditPlannerOverviewDtos)
                {
                    GenericAuditHomeFrequencyModel auditPlanner = new GenericAuditHomeFrequencyModel();
                    // Convert.ToBoolean turns a null flag into false, and a null RepeatCount fails
                    // the null check, so such rows take the single-occurrence path at the bottom.
                    if (Convert.ToBoolean(row.RepeatIndefinitely) || (row.RepeatCount != null && row.RepeatCount > 0))
                    {
                        // Wide starting bounds, a thousand years either side. Every branch of the
                        // period choice below replaces both.
                        DateTime min = new DateTime(DateTime.Now.Year, 1, 1).AddYears(-1000);
                        DateTime max = new DateTime(DateTime.Now.Year, 1, 1).AddYears(1000);
                        // Period code from the type 4 filter: null, "-1" and unknown codes give
                        // None; "1" to "4" give week, month, quarter and year.
                        string filterdetails = genericAuditFilterConfigurationDtos.FirstOrDefault(x => x.FilterType == 4)?.DefaultFilter;
                        if (filterdetails == null || filterdetails == "-1")
                        {
                            genericAuditFilterModel.SelectedPeriodFilter = (int)PeriodType.None;
                        }
                        else if (filterdetails == "1")
                        {
                            genericAuditFilterModel.SelectedPeriodFilter = (int)PeriodType.This_Week;
                        }
                        else if (filterdetails == "2")
                        {
                            genericAuditFilterModel.SelectedPeriodFilter = (int)PeriodType.This_Month;
                        }
                        else if (filterdetails == "3")
                        {
                            genericAuditFilterModel.SelectedPeriodFilter = (int)PeriodType.This_Quarter;
                        }
                        else if (filterdetails == "4")
                        {
                            genericAuditFilterModel.SelectedPeriodFilter = (int)PeriodType.This_Year;
                        }
                        else
                        {
                            genericAuditFilterModel.SelectedPeriodFilter = (int)PeriodType.None;
                        }

                        // None falls to the last branch, so with All selected the window is still
                        // the current year from GenericAuditHelper.
                        if (genericAuditFilterModel.SelectedPeriodFilter == (int)PeriodType.This_Month)
                        {
                            min = GenericAuditHelper.Instance.GetStartDateOfMonth();
                            max = GenericAuditHelper.Instance.GetEndDateOfMonth();
                        }
                        else if (genericAuditFilterModel.SelectedPeriodFilter == (int)PeriodType.This_Week)
                        {
                            min = GenericAuditHelper.Instance.GetStartDateOfWeek();
                            max = GenericAuditHelper.Instance.GetEndDateOfWeek();
                        }
                        else if (genericAuditFilterModel.SelectedPeriodFilter == (int)PeriodType.This_Quarter)
                        {
                            min = GenericAuditHelper.Instance.GetStartDateOfThisQuarter();
                            max = GenericAuditHelper.Instance.GetEndDateOfThisQuarter();
                        }
                        else if (genericAuditFilterModel.SelectedPeriodFilter == (int)PeriodType.This_Year)
                        {
                            min = GenericAuditHelper.Instance.GetStartDateOfYear();
                            max = GenericAuditHelper.Instance.GetEndDateOfYear();
                        }
                        else
                        {
                            min = GenericAuditHelper.Instance.GetStartDateOfYear();
                            max = GenericAuditHelper.Instance.GetEndDateOfYear();
                        }

                        // filterDate keeps the period end before max is narrowed.
                        DateTime filterDate = max;
                        if (Convert.ToBoolean(row.IsFreezed))
                        {
                            if (row.FreezedDate != null && max > row.FreezedDate.Value)
                            {
                                max = row.FreezedDate.Value;
                            }
                        }

                        // After this step, max ends at the freeze date when one is set, otherwise
                        // at the closed date when set, otherwise it stays the period end.
                        if (row.FreezedDate != null)
                        {
                            max = Convert.ToDateTime(row.FreezedDate);
                        }
                        else if (row.ClosedDate != null)
                        {
                            max = Convert.ToDateTime(row.ClosedDate);
                        }

                        // startTime is taken once from the first period (ActiveFromDate, else
                        // StartDate) and is not advanced by the loops below.
                        DateTime? startTime = row.ActiveFromDate != null ? row.ActiveFromDate : row.StartDate;
                        // SetScheduleExtendedDate returns the same row object, so modifies is row
                        // itself. Its ActiveToDate, read inside the loops, is therefore the row's
                        // current advanced value.
                        GenericAuditHomeFrequencyDto modifies = SetScheduleExtendedDate(row);
                        row.ExtendedToDate = modifies.ExtendedToDate;
                        DateTime? eventTime = row.ActiveToDate != null ? row.ActiveToDate : row.DueDate;
                        // eventTime becomes the earlier of the period end and max. If the first
                        // period has an extension, the extended date replaces it.
                        eventTime = filterDate > max ? max : filterDate;

                        if (modifies.ExtendedToDate != null)
                        {
                            eventTime = modifies.ExtendedToDate;
                        }

                        // The loop keeps stepping while eventTime's date is not after max's date;
                        // a null eventTime fails the comparison and ends it. Example: a weekly row
                        // in a month window with no freeze or close date steps one week at a time
                        // until its end date passes the month end.
                        if (row.RepeatIndefinitely == true)
                        {
                            while (eventTime?.Date <= max.Date)
                            {
                                // An occurrence is added when one of these checks holds between
                                // its span (startTime to eventTime) and the window (min to max).
                                // addEvent copies the row's current dates, so each model keeps its
                                // own period.
                                if ((eventTime?.Date >= min.Date && eventTime?.Date <= max.Date)
                                    || (startTime >= min && startTime <= max)
                                    || (min >= startTime && eventTime >= min)
                                    || (eventTime >= startTime && min <= max)
                                    || (eventTime >= startTime && min <= max))
                                {
                                    auditPlanner = addEvent(row);
                                    resourceModels.Add(auditPlanner);
                                }

                                // Each step moves start, due and active dates on by one period of
                                // FrequencyPer through GetRecurrentDate. The extension is then
                                // looked up for the new dates, and eventTime follows the extended
                                // date, else ActiveToDate, else DueDate.
                                row.StartDate = GenericAuditHelper.Instance.GetRecurrentDate(row.StartDate, 1, row.FrequencyPer);
                                row.DueDate = GenericAuditHelper.Instance.GetRecurrentDate(row.DueDate, 1, row.FrequencyPer);
                                row.ActiveFromDate = GenericAuditHelper.Instance.GetRecurrentDate(row.ActiveFromDate, 1, row.FrequencyPer);
                                row.ActiveToDate = GenericAuditHelper.Instance.GetRecurrentDate(row.ActiveToDate, 1, row.FrequencyPer);
                                GenericAuditHomeFrequencyDto modifiesExtends = SetScheduleExtendedDate(row);
                                row.ExtendedToDate = modifiesExtends.ExtendedToDate;
                                if (row.ExtendedToDate != null)
                                {
                                    eventTime = row.ExtendedToDate;
                                }
                                else if (modifies.ActiveToDate != null)
                                {
                                    eventTime = row.ActiveToDate;
                                }
                                else
                                {
                                    eventTime = row.DueDate;
                                }
                            }
                        }
                        else if (row.RepeatCount > 0)
                        {
                            // A finite series adds up to RepeatCount occurrences. As in the
                            // indefinite branch, the extension is looked up again for each
                            // occurrence.
                            for (int i = 1; i <= row.RepeatCount; i++)
                            {
                                // Same test and step as the indefinite loop, but the number of
                                // steps is fixed by RepeatCount and does not depend on max.
                                if ((eventTime?.Date >= min.Date && eventTime?.Date <= max.Date)
                                    || (startTime >= min && startTime <= max)
                                    || (min >= startTime && eventTime >= min)
                                    || (eventTime >= startTime && min <= max)
                                    || (eventTime >= startTime && min <= max))
                                {
                                    auditPlanner = addEvent(row);
                                    resourceModels.Add(auditPlanner);
                                }

                                row.StartDate = GenericAuditHelper.Instance.GetRecurrentDate(row.StartDate, 1, row.FrequencyPer);
                                row.DueDate = GenericAuditHelper.Instance.GetRecurrentDate(row.DueDate, 1, row.FrequencyPer);
                                row.ActiveFromDate = GenericAuditHelper.Instance.GetRecurrentDate(row.ActiveFromDate, 1, row.FrequencyPer);
                                row.ActiveToDate = GenericAuditHelper.Instance.GetRecurrentDate(row.ActiveToDate, 1, row.FrequencyPer);
                                GenericAuditHomeFrequencyDto modifiesCountExtends = SetScheduleExtendedDate(row);
                                row.ExtendedToDate = modifiesCountExtends.ExtendedToDate;
                                if (row.ExtendedToDate != null)
                                {
                                    eventTime = row.ExtendedToDate;
                                }
                                else if (modifies.ActiveToDate != null)
                                {
                                    eventTime = row.ActiveToDate;
                                }
                                else
                                {
                                    eventTime = row.DueDate;
                                }
                            }
                        }
                        else
                        {
                            // A row that enters neither loop becomes a single occurrence, with its
                            // extension looked up first.
                            row.ExtendedToDate = SetScheduleExtendedDate(row).ExtendedToDate;
                            auditPlanner = addEvent(row);
                            resourceModels.Add(auditPlanner);
                        }
                    }
                    else
                    {
                        // A non-repeating row gives one occurrence. The extension lookup runs
                        // first so addEvent sees ExtendedToDate and OverdueType for these dates.
                        row.ExtendedToDate = SetScheduleExtendedDate(row).ExtendedToDate;
                        GenericAuditHomeFrequencyModel resourceModel = addEvent(row);
                        resourceModels.Add(resourceModel);
                    }
                }

                // Period narrowing: a non-adhoc occurrence stays when the date of its
                // ActiveToDate, or DueDate when that is null, lies in the saved period, bounds
                // included. Adhoc occurrences stay regardless, and extension dates are not
                // considered. Any other code, including "-1", leaves the list as it is.
                if (genericAuditFilterConfigurationDtos != null)
                {
                    GenericAuditFilterConfigurationDto filterConfigurationDto = genericAuditFilterConfigurationDtos.FirstOrDefault(x => x.FilterType == 4);
                    if (filterConfigurationDto != null)
                    {
                        if (filterConfigurationDto.DefaultFilter == "1") //if "This week" is the choosen option
                        {
                            resourceModels = resourceModels.Where(x =>
                            {
                                if (x.FrequencyPer != "a")
                                {
                                    DateTime? endDate = x.ActiveToDate?.Date ?? x.DueDate?.Date;

                                    return (endDate >= GenericAuditHelper.Instance.GetStartDateOfWeek().Date &&
                                            endDate <= GenericAuditHelper.Instance.GetEndDateOfWeek().Date);
                                }

                                return true;
                            }).ToList();
                        }
                        else if (filterConfigurationDto.DefaultFilter == "2") //if "This Month" is the choosen option
                        {
                            resourceModels = resourceModels.Where(x =>
                            {
                                if (x.FrequencyPer != "a")
                                {
                                    DateTime? endDate = x.ActiveToDate?.Date ?? x.DueDate?.Date;
                                    return (endDate >=
                                            GenericAuditHelper.Instance.GetStartDateOfMonth().Date &&
                                            endDate <= GenericAuditHelper.Instance.GetEndDateOfMonth().Date);
                                }

                                return true;
                            }).ToList();
                        }
                        else if (filterConfigurationDto.DefaultFilter == "3") //if "This Quarter" is the choosen option 
                        {
                            resourceModels = resourceModels.Where(x =>
                            {
                                if (x.FrequencyPer != "a")
                                {
                                    DateTime? endDate = x.ActiveToDate?.Date ?? x.DueDate?.Date;
                                    return (endDate >=
                                            GenericAuditHelper.Instance.GetStartDateOfThisQuarter().Date &&
                                            endDate <= GenericAuditHelper.Instance.GetEndDateOfThisQuarter().Date);
                                }

                                return true;
                            }).ToList();
                        }
                        else if (filterConfigurationDto.DefaultFilter == "4") //if "This Year" is the choosen option
                        {
                            resourceModels = resourceModels.Where(x =>
                            {
                                if (x.FrequencyPer != "a")
                                {
                                    DateTime? endDate = x.ActiveToDate?.Date ?? x.DueDate?.Date;
                                    return (endDate >= GenericAuditHelper.Instance.GetStartDateOfYear().Date &&
                                            endDate <= GenericAuditHelper.Instance.GetEndDateOfYear().Date);
                                }

                                return true;
                            }).ToList();
                        }
                        else
                        {
                            resourceModels = resourceModels.ToList();
                        }
                    }
                }
            }
            catch (Exception e)
            {
                LoggingManager.Error(e);
            }

            return resourceModels;
        }

        #region Filters

        /// <summary>
        /// Only opens the popup. Its content is FiltersList as built by LoadFilters.
        /// </summary>
        private async Task FilterAuditsCommandHandler()
        {
            try
            {
                FilterPopupVisibility = true;
            }
            catch (Exception e)
            {
                LoggingManager.Error(e);
            }
        }

        /// <summary>
        /// Works on GenerciAuditsActionsListCopy, which the non-dashboard path fills. When that
        /// copy is empty, the user is told and no sheet shows.
        /// </summary>
        private async Task FilterActionsCommandHandler()
        {
            try
            {
                if (GenerciAuditsActionsListCopy == null || GenerciAuditsActionsListCopy.Count == 0)
                {
                    await Helper.InformUser("There to no actions available to filter");
                    return;
                }

                // The chosen button text picks a filter on the per-audit action flags set in
                // ConvertDtoToModel. Cancel, or dismissing the sheet, matches no branch and leaves
                // the list unchanged. All regroups the full copy.
                var filter = await Application.Current.MainPage.DisplayActionSheet("Select", "Cancel", null, "All", "Overdue", "Due now", "Not due");
                if (filter == "All")
                {
                    GenerateGroupedListActions(GenerciAuditsActionsListCopy);
                }
                else if (filter == "Overdue")
                {
                    List<GenericAuditsModel> data = GenerciAuditsActionsListCopy.Where(x => x.IsOverdueActionsVisible)
                        .ToList();
                    GenerateGroupedListActions(data);
                }
                else if (filter == "Due now")
                {
                    List<GenericAuditsModel> data = GenerciAuditsActionsListCopy.Where(x => x.IsDueNowActionsVisible)
                        .ToList();
                    GenerateGroupedListActions(data);
                }
                else if (filter == "Not due")
                {
                    List<GenericAuditsModel> data = GenerciAuditsActionsListCopy.Where(x => x.IsNotDueActionsVisible)
                        .ToList();
                    GenerateGroupedListActions(data);
                }
            }
            catch (Exception e)
            {
                LoggingManager.Error(e);
            }
        }

        private async Task CloseAuditDetailsCommandHandler()
        {
            try
            {
                LoggingManager.Enter(nameof(CloseAuditDetailsCommandHandler), null);
                AuditDetailsVisibility = false;
                LoggingManager.Exit(nameof(CloseAuditDetailsCommandHandler), null);
            }
            catch (Exception e)
            {
                LoggingManager.Error(e);
            }
        }

        private async Task CloseActionDetailsCommandHandler()
        {
            try
            {
                LoggingManager.Enter(nameof(CloseActionDetailsCommandHandler), null);
                ActionDetailsVisibility = false;
                LoggingManager.Exit(nameof(CloseActionDetailsCommandHandler), null);
            }
            catch (Exception e)
            {
                LoggingManager.Error(e);
            }
        }

        /// <summary>
        /// Checks the CreateNewAction permission, holding the busy flag only for that check, then
        /// pushes the action page or tells the user the permission is missing.
        /// </summary>
        private async Task AddNonAuditActionCommandHandler()
        {
            try
            {
                LoggingManager.Enter(nameof(AddNonAuditActionCommandHandler), null);
                BusyCounter = 1;
                bool hasPermission = await PermissionsService.Instance.IsUserAccessableToTheFeature("CreateNewAction");
                BusyCounter = 0;
                if (hasPermission)
                {
                    // InitializeData is handed to the new page as a delegate, along with a null
                    // first argument and true.
                    await _navigation.PushAsync(new RequiredActionView(null, InitializeData, true));
                }
                else
                {
                    await Helper.InformUser("You do not have permissions to create a new action");
                }

                LoggingManager.Exit(nameof(AddNonAuditActionCommandHandler), null);
            }
            catch (Exception e)
            {
                LoggingManager.Error(e);
            }
        }

        /// <summary>
        /// Builds the four popup groups from the saved configuration: Category from folders, then
        /// Status, Open/Closed and Select Period from the type 2, 3 and 4 entries found with
        /// FirstOrDefault.
        /// </summary>
        private async Task LoadFilters(List<GenericAuditFilterConfigurationDto> genericAuditFilterConfigurationDtos, List<AuditFolder> auditFolders)
        {
            try
            {
                // All starts checked. It is unchecked as soon as a folder with a real id is
                // missing from the saved type 1 list, and with no type 1 entry it stays checked.
                bool isAllSectionSelected = true;
                List<AuditFolder> auditFolders1 = new List<AuditFolder>();
                auditFolders1.Add(new AuditFolder { Description = "All", Id = null, IsActive = true, Name = "All" });
                if (auditFolders != null && auditFolders.Count > 0)
                {
                    // Other is appended to the caller's own list, so the same list later passed to
                    // LoadAllAuditDetailsToUI contains it.
                    auditFolders.Add(new AuditFolder { Description = "Other", Id = null, IsActive = true, Name = "Other" });
                    foreach (AuditFolder folder in auditFolders)
                    {
                        if (genericAuditFilterConfigurationDtos.FirstOrDefault(x => x.FilterType == 1) != null)
                        {
                            // The stored id string is split into ids and each id is matched whole.
                            // "Other" has a null id and is always treated as found.
                            if (folder.Id != null && !genericAuditFilterConfigurationDtos.FirstOrDefault(x => x.FilterType == 1).DefaultFilter.Split(',').Contains(folder.Id.ToString()))
                            {
                                isAllSectionSelected = false;
                                break;
                            }

                        }
                    }
                    
                    auditFolders1[0].IsSelected = isAllSectionSelected;

                    // Other is checked when the first configuration entry's DefaultFilter ends
                    // with a comma (the empty part written for Other) or All is checked. A folder
                    // is checked when its id is one of that string's comma parts. Example: "3,7,"
                    // checks 3, 7 and Other; folder 9 is absent, so All is unchecked.
                    foreach (AuditFolder folder in auditFolders)
                    {
                        if (folder.Name == "Other")
                        {
                            folder.IsSelected = (genericAuditFilterConfigurationDtos[0].DefaultFilter.EndsWith(",") || isAllSectionSelected);
                        }
                        else
                        {
                            folder.IsSelected = genericAuditFilterConfigurationDtos[0].DefaultFilter.Split(',').Contains(folder.Id.ToString()) || isAllSectionSelected;

                        }

                        auditFolders1.Add(folder);
                    }
                }
                // All is kept at the front, and the folders behind it are sorted with Other last
                // and the rest by name.
                auditFolders1[0].IsSelected = isAllSectionSelected;
                List<MyAuditsFilterModelcs> filterList = new List<MyAuditsFilterModelcs>();
                List<AuditFolder> auditFoldersModel1 = new List<AuditFolder>();
                auditFoldersModel1.Add(auditFolders1[0]);
                auditFolders1.Remove(auditFolders1[0]);
                auditFolders1 = auditFolders1.OrderByDescending(x => x.Name != "Other").ThenBy(i => i.Name).ToList();
                auditFoldersModel1.AddRange(auditFolders1);
                filterList.Add(new MyAuditsFilterModelcs("Category", LoadFolders(auditFoldersModel1), 1));

                // Status items are checked by substring search in the type 2 string, and All is
                // checked when all four names appear. Example: "Overdue,Completed" checks Overdue
                // and Completed only.
                filterList.Add(new MyAuditsFilterModelcs("Status", new List<FilterItemsModel>
                {
                    new FilterItemsModel("All",genericAuditFilterConfigurationDtos.FirstOrDefault(x => x.FilterType == 2).DefaultFilter.Contains("Overdue") && genericAuditFilterConfigurationDtos.FirstOrDefault(x => x.FilterType == 2).DefaultFilter.Contains("Not Started") && genericAuditFilterConfigurationDtos.FirstOrDefault(x => x.FilterType == 2).DefaultFilter.Contains("In Progress")  && genericAuditFilterConfigurationDtos.FirstOrDefault(x => x.FilterType == 2).DefaultFilter.Contains("Completed") ? true : false, false, null, 2),

                    new FilterItemsModel("Overdue",genericAuditFilterConfigurationDtos.FirstOrDefault(x => x.FilterType == 2).DefaultFilter.Contains("Overdue") ? true :false,false,null,2),
                    new FilterItemsModel("Not Started",genericAuditFilterConfigurationDtos.FirstOrDefault(x => x.FilterType == 2).DefaultFilter.Contains("Not Started") ? true : false ,false,null,2),
                    new FilterItemsModel("In Progress",genericAuditFilterConfigurationDtos.FirstOrDefault(x => x.FilterType == 2).DefaultFilter.Contains("In Progress") ?true: false,false,null,2),
                    new FilterItemsModel("Completed",genericAuditFilterConfigurationDtos.FirstOrDefault(x => x.FilterType == 2).DefaultFilter.Contains("Completed") ? true : false,false,null,2)
                }, 2));

                // Open and Closed are checked by substring search in the type 3 string, so
                // "Open,Closed" checks both.
                filterList.Add(new MyAuditsFilterModelcs("Open/Closed", new List<FilterItemsModel>
                {
                    new FilterItemsModel("Open",genericAuditFilterConfigurationDtos.FirstOrDefault(x => x.FilterType == 3).DefaultFilter.Contains("Open") ? true : false ,false,null,3),
                    new FilterItemsModel("Closed",genericAuditFilterConfigurationDtos.FirstOrDefault(x => x.FilterType == 3).DefaultFilter.Contains("Closed") ? true : false ,false,null,3)
                }, 2));

                // Period items are checked on an exact code: "-1" All, "1" week, "2" month, "3"
                // quarter, "4" year.
                filterList.Add(new MyAuditsFilterModelcs("Select Period", new List<FilterItemsModel>
                {
                    new FilterItemsModel("All",genericAuditFilterConfigurationDtos.FirstOrDefault(x => x.FilterType == 4).DefaultFilter == "-1" ?true:false,false,null,4),
                    new FilterItemsModel("This Week",genericAuditFilterConfigurationDtos.FirstOrDefault(x => x.FilterType == 4).DefaultFilter == "1" ?true :false,false,null,4),
                    new FilterItemsModel("This Month",genericAuditFilterConfigurationDtos.FirstOrDefault(x => x.FilterType == 4).DefaultFilter == "2" ?true :false,false,null,4),
                    new FilterItemsModel("This Quarter",genericAuditFilterConfigurationDtos.FirstOrDefault(x => x.FilterType == 4).DefaultFilter == "3" ?true :false,false,null,4),
                    new FilterItemsModel("This Year",genericAuditFilterConfigurationDtos.FirstOrDefault(x => x.FilterType == 4).DefaultFilter == "4" ?true :false,false,null,4)
                }, 4));
                FiltersList = filterList;
            }
            catch (Exception e)
            {
                LoggingManager.Error(e);
            }
        }


        /// <summary>
        /// Maps each folder, in the given order, to a filter item built from its Name, IsSelected,
        /// true, its Id and 1.
        /// </summary>
        public List<FilterItemsModel> LoadFolders(List<AuditFolder> auditFolders)
        {
            List<FilterItemsModel> filterFolders = new List<FilterItemsModel>();
            foreach (AuditFolder item in auditFolders)
            {
                filterFolders.Add(new FilterItemsModel(item.Name, item.IsSelected, true, item.Id, 1));
            }

            return filterFolders;
        }
        #endregion

        /// <summary>
        /// Non-blank text regroups the flat list kept by GenerateGroupedListGenericAudits, keeping
        /// folders that hold at least one matching title. Groups follow first appearance in the
        /// flat list, not the Other-last order. Blank text restores the grouped copy, and nothing
        /// changes while no grouped copy exists.
        /// </summary>
        private void SearchAuditsByAuditName()
        {
            try
            {
                LoggingManager.Enter("SearchCommandHandler", null);
                List<Evsavik.Models.Audit.GroupedGenericAudits> list = new List<Evsavik.Models.Audit.GroupedGenericAudits>();
                if (!string.IsNullOrWhiteSpace(SearchAuditText))
                {
                    if (_copyOfGenericAuditsList != null && _copyOfGenericAuditsList.Count > 0)
                    {
                        foreach (string folder in _listOfGenericAudits.Select(x => x.FolderName).Distinct().ToList())
                        {
                            List<GenericAuditHomeFrequencyModel> auditsInLocal = _listOfGenericAudits.Where(x => x.FolderName == folder).ToList();
                            Evsavik.Models.Audit.GroupedGenericAudits group = new Evsavik.Models.Audit.GroupedGenericAudits { FolderName = folder };
                            // Case-insensitive substring match on Title. Example: "kit" matches
                            // "Kitchen check".
                            List<GenericAuditHomeFrequencyModel> matchingAudits = auditsInLocal.Where(x => x.Title.ToLower().Contains(SearchAuditText.ToLower())).ToList();
                            if (matchingAudits != null && matchingAudits.Count > 0)
                            {
                                foreach (GenericAuditHomeFrequencyModel audit in matchingAudits)
                                {
                                    group.Add(audit);
                                }

                                list.Add(group);
                            }
                        }

                        GroupedGenericAudits = list;
                        // The alert shows when no folder matched. Through its setter this also
                        // disables search until the final step below enables it again.
                        AuditsAlertVisibility = GroupedGenericAudits.Count <= 0;
                    }
                }
                else if (_copyOfGenericAuditsList != null && _copyOfGenericAuditsList.Count > 0)
                {
                    GroupedGenericAudits = _copyOfGenericAuditsList;
                }

                // Search is re-enabled here after the list and alert setters may have turned it
                // off, so the user can keep typing after an empty result.
                SearchEnabilitybility = true;
                LoggingManager.Exit("SearchCommandHandler", null);
            }
            catch (Exception ex)
            {
                LoggingManager.Error(ex);
            }
        }


        /// <summary>
        /// Builds the model for one occurrence from the row's current dates. It then derives
        /// counts, status and open/closed state from the row's audit instances and the current
        /// time.
        /// </summary>
        private Evsavik.Models.Audit.GenericAuditHomeFrequencyModel addEvent(Evsavik.Dtos.GenericAudit.GenericAuditHomeFrequencyDto row)
        {
            Evsavik.Models.Audit.GenericAuditHomeFrequencyModel resource = new Evsavik.Models.Audit.GenericAuditHomeFrequencyModel()
            {
                Id = row.Id,
                HomeId = row.HomeId,
                GenericAuditTypeId = row.GenericAuditTypeId,
                Title = row.Title,
                HomeName = row.HomeName,
                FolderId = row.FolderId,
                IsAccessible = row.IsAccessible,
                RequiresRoom = row.RequiresRoom,
                Frequency = row.Frequency,
                FrequencyPer = row.FrequencyPer,
                StartDate = row.StartDate,
                DueDate = row.DueDate,
                ActiveFromDate = row.ActiveFromDate,
                ActiveToDate = row.ActiveToDate,
                AuditTypeName = row.AuditTypeName,
                ExtendedToDate = row.ExtendedToDate,
                OverdueType = row.OverdueType
            };
            // Same text as GetAuditFrequency, with a null Frequency counted as 0.
            int n = row.Frequency ?? 0;
            if (row.FrequencyPer == "w")
            {
                resource.FrequencyString = n > 1 ? n + " times per week" : n + " time per week";
            }
            else if (row.FrequencyPer == "m")
            {
                resource.FrequencyString = n > 1 ? n + " times per month" : n + " time per month";
            }
            else if (row.FrequencyPer == "a")
            {
                resource.FrequencyString = "Adhoc when required";
            }
            else if (row.FrequencyPer == "d")
            {
                resource.FrequencyString = n > 1 ? n + " times per day" : n + " time per day";
            }
            else if (row.FrequencyPer == "q")
            {
                resource.FrequencyString = n > 1 ? n + " times per quarter" : n + " time per quarter";
            }
            else if (row.FrequencyPer == "y")
            {
                resource.FrequencyString = n > 1 ? n + " times per year" : n + " time per year";
            }

            resource.StartDate = row.StartDate;
            resource.DueDate = row.DueDate;
            resource.ActiveFromDate = row.ActiveFromDate;
            resource.ActiveToDate = row.ActiveToDate;
            resource.ToDoCount = resource.Frequency ?? 0;
            resource.CompletedCount = 0;
            DateTime curent = DateTime.Now;
            // The due text and endTime use the extended date when there is one, else ActiveToDate,
            // else DueDate. startTime uses ActiveFromDate, else StartDate.
            DateTime? eventTime = row.ActiveToDate != null ? row.ActiveToDate : row.DueDate;
            if (row.ExtendedToDate != null)
            {
                eventTime = row.ExtendedToDate;
            }

            resource.DueDateStr = Convert.ToDateTime(eventTime).ToString("dd/MM/yyyy");

            DateTime? startTime = row.ActiveFromDate != null ? row.ActiveFromDate : row.StartDate;
            DateTime? endTime = row.ActiveToDate != null ? row.ActiveToDate : row.DueDate;
            if (row.ExtendedToDate != null)
            {
                endTime = row.ExtendedToDate;
            }

            // A non-adhoc occurrence takes the instances of this schedule (FrequencyId equal to
            // row.Id) whose four dates equal the occurrence's exactly. Adhoc takes every instance
            // on the row.
            List<AuditInstanceOverviewDto> auditInstanceIds =
                row.AuditInstances.Where(x =>
                {
                    if (resource.FrequencyPer != "a")
                    {
                        return x.FrequencyId == row.Id && x.StartDate == row.StartDate &&
                               x.DueDate == row.DueDate && x.ActiveFromDate == row.ActiveFromDate &&
                               x.ActiveToDate == row.ActiveToDate;
                    }

                    return true;
                }).ToList();

            resource.AuditInstances = auditInstanceIds;
            List<AuditInstanceOverviewDto> completedFilteredItems = new List<AuditInstanceOverviewDto>();
            List<AuditInstanceOverviewDto> extandedFilteredItems = new List<AuditInstanceOverviewDto>();
            if (auditInstanceIds != null && auditInstanceIds.Count > 0)
            {
                List<AuditInstanceOverviewDto> auditInstances = new List<AuditInstanceOverviewDto>();
                if (resource.FrequencyPer != "a")
                {
                    // Non-adhoc completions are submitted instances with no extension whose submit
                    // time lies between the active start and end, falling back to start and due
                    // dates. Adhoc counts every submitted instance.
                    auditInstances = auditInstanceIds.Where(x => x.SubmittedDate != null &&
                                                                 ((x.ExtendedToDate == null &&
                                                                   x.SubmittedDate >=
                                                                   (row.ActiveFromDate ?? row.StartDate) &&
                                                                   x.SubmittedDate <=
                                                                   (row.ActiveToDate ?? row.DueDate))))
                        .ToList();
                }
                else
                {
                    auditInstances = auditInstanceIds.Where(x => x.SubmittedDate != null).ToList();
                }

                resource.CompletedCount = auditInstances.Count;
                // Extended completions are submissions on or before their extended date with
                // OverdueType other than 1. Overdue completions are submissions with OverdueType
                // 1.
                completedFilteredItems = auditInstanceIds.Where(s => s.OverdueType != 1 && s.SubmittedDate != null && s.ExtendedToDate != null && (s.SubmittedDate <= s.ExtendedToDate)).ToList();
                extandedFilteredItems = auditInstanceIds.Where(s => s.OverdueType == 1 && s.SubmittedDate != null).ToList();
            }

            resource.ToDoCount = resource.CompletedCount > resource.ToDoCount ? 0 : resource.ToDoCount - resource.CompletedCount;

            // Status is picked in order: fully completed, completed with an extension, completed
            // late, then by time and activity. The three completion branches all set StatusText1
            // to Completed, so Status and the totals treat them alike; only StatusText tells them
            // apart.
            if (resource.CompletedCount > 0 && resource.ToDoCount == 0)
            {
                resource.StatusText = "Completed";
                resource.StatusText1 = "Completed";
                resource.StatusColor = Xamarin.Forms.Color.FromHex("#27c24c");
                resource.CompletedFramBackgroundColor =
                    Xamarin.Forms.Color.FromHex("#ff902b");
            }
            else if (completedFilteredItems.Count > 0)
            {
                // Here the count becomes the extended completions plus every submission without an
                // extension, whatever its date.
                resource.CompletedCount = completedFilteredItems.Count;
                List<AuditInstanceOverviewDto> auditInstances = auditInstanceIds.Where(x => x.SubmittedDate != null && x.ExtendedToDate == null).ToList();
                resource.CompletedCount = resource.CompletedCount + auditInstances.Count;
                resource.ToDoCount = resource.CompletedCount > resource.ToDoCount
                    ? 0
                    : resource.ToDoCount - resource.CompletedCount;

                resource.StatusText = "Completed - Extended";
                resource.StatusText1 = "Completed";
                resource.StatusColor = Xamarin.Forms.Color.FromHex("#27c24c");
                resource.CompletedFramBackgroundColor =
                    Xamarin.Forms.Color.FromHex("#ff902b");
            }
            else if (extandedFilteredItems.Count > 0)
            {
                resource.CompletedCount = extandedFilteredItems.Count;
                resource.ToDoCount = resource.CompletedCount > resource.ToDoCount
                    ? 0
                    : resource.ToDoCount - resource.CompletedCount;

                resource.StatusText = "Completed - Overdue";
                resource.StatusText1 = "Completed";
                resource.StatusColor = Xamarin.Forms.Color.FromHex("#27c24c");
                resource.CompletedFramBackgroundColor =
                    Xamarin.Forms.Color.FromHex("#ff902b");
            }

            else
            {
                resource.CompletedFramBackgroundColor = Xamarin.Forms.Color.Transparent;
                // With no completion, an end before now gives Overdue, except for adhoc. A matched
                // instance gives In Progress, and otherwise the status is Not Started.
                if (endTime < curent && resource.FrequencyPer != "a")
                {
                    resource.StatusText = "Overdue";
                    resource.StatusText1 = "Overdue";
                    resource.StatusColor = Xamarin.Forms.Color.FromHex("#f05050");
                }
                else if (auditInstanceIds.Count > 0)
                {
                    resource.StatusText = "In Progress";
                    resource.StatusText1 = "In Progress";
                    resource.StatusColor = Xamarin.Forms.Color.FromHex("#ff902b");
                }
                else
                {
                    resource.StatusText = "Not Started";
                    resource.StatusText1 = "Not Started";
                    // Not Started uses the same hex as Overdue while now lies strictly between
                    // start and end, and gray otherwise.
                    resource.StatusColor = curent > startTime && curent < endTime ? Xamarin.Forms.Color.FromHex("#f05050") : Xamarin.Forms.Color.Gray;
                }
            }

            // Status takes StatusText1, which is the value the totals, saved status filter and
            // quick toggles compare against.
            resource.Status = resource.StatusText1;
            resource.StatusColor = resource.StatusColor;

            // Adhoc occurrences stay open. Others are open only strictly between start and end,
            // the end including any extension, and the message gives the deadline, says closed
            // after the end, or gives the opening time when the start lies ahead. With a null
            // start or end every comparison is false, so OpenClosedStr is Closed while
            // CanConductStr keeps Open.
            resource.CanConduct = true;
            resource.CanConductStr = "Open";
            resource.OpenClosedStr = "Open";
            resource.CloseOrOpenColor = Xamarin.Forms.Color.FromHex("27c24c");
            if (resource.FrequencyPer != "a")
            {
                bool isOpen = curent > startTime && curent < endTime;
                resource.CanConduct = isOpen;
                resource.OpenClosedStr = isOpen ? "Open" : "Closed";
                resource.CloseOrOpenColor = isOpen ? Xamarin.Forms.Color.FromHex("27c24c") : Xamarin.Forms.Color.FromHex("#f05050");
                if (isOpen)
                {
                    resource.CanConductStr = "This audit is now open and must be submitted by " + endTime;
                }
                else if (endTime < curent)
                {
                    resource.CanConductStr = "This audit is closed";
                }
                else if (startTime > curent)
                {
                    DateTime? activetoDate = (resource.ActiveFromDate == null) ? resource.StartDate : resource.ActiveFromDate;
                    resource.CanConductStr = "This audit will open at " + activetoDate?.ToString("dd/MM/yyyy HH:mm");
                }
            }
            else
            {
                // Adhoc occurrences show no due text.
                resource.DueDateStr = string.Empty;
            }

            return resource;
        }

        /// <summary>
        /// Maps a schedule DTO to the flat list model, formatting the due date as dd/MM/yyyy and
        /// choosing Open text when Deadline is at or before now.
        /// </summary>
        private GenericAuditsModel ConvertGenericAuditHomeFrequencyDtoToModel(GenericAuditHomeFrequencyDto auditPlannerOverviewDto)
        {
            string duedate = string.Empty;
            if (ApplicationContext.IsFromGenericDashBoard)
            {
                duedate = auditPlannerOverviewDto.DueDate == null ? string.Empty : Convert.ToDateTime(auditPlannerOverviewDto.DueDate).ToString("dd/MM/yyyy");
            }

            GenericAuditsModel model = new GenericAuditsModel
            {
                GenericAuditTypeId = auditPlannerOverviewDto.GenericAuditTypeId,
                DueDate = ApplicationContext.IsFromGenericDashBoard ? duedate : Convert.ToDateTime(auditPlannerOverviewDto.DueDate).ToString("dd/MM/yyyy"),
                AuditName = auditPlannerOverviewDto.Title,
                Frequency = Convert.ToInt32(auditPlannerOverviewDto.Frequency),
                FrequencyPer = auditPlannerOverviewDto.FrequencyPer,
                IsOverdueVisible = auditPlannerOverviewDto.Frequency > 0,
                AuditDetails = "This audit due date was set to " +
                               auditPlannerOverviewDto.DueDate,
                IsViewOptionVisibility = auditPlannerOverviewDto.Title != "Mattress Audit",
                IsAccessible = auditPlannerOverviewDto.IsAccessible,
                RequiresRoom = auditPlannerOverviewDto.RequiresRoom,
                FolderId = auditPlannerOverviewDto.FolderId,
                CanConduct = auditPlannerOverviewDto.CanConduct,
                CanConductStr = auditPlannerOverviewDto.CanConductStr,
                FrequencyId = auditPlannerOverviewDto.Id,
                IsTimeRestricted = auditPlannerOverviewDto.IsTimeRestricted,
                ClosedOrOpenBackgroundColor = auditPlannerOverviewDto.Deadline <= DateTime.Now ? "Green" : "Red",
                StatusBackgroundColor = "#f05050",
                StatusOfTheAudit = "In progress",
                CloseOrOpenText = auditPlannerOverviewDto.Deadline <= DateTime.Now ? "Open" : "Closed",
                CompletedFramBackgroundColor = "#ff902b",
                CompltedCount = "1"
            };
            return model;
        }

        /// <summary>
        /// Clears ExtendedToDate, then for non-adhoc rows copies ExtendedToDate and OverdueType
        /// from the matching extension. The row is changed in place and returned, so the return
        /// value is the row itself.
        /// </summary>
        private GenericAuditHomeFrequencyDto SetScheduleExtendedDate(GenericAuditHomeFrequencyDto row)
        {
            row.ExtendedToDate = null;

            if (row.FrequencyPer != "a")
            {
                // The first extension whose FrequencyId and four dates equal the row's current
                // ones is used. OverdueType is written only on a match, so without one it keeps
                // the value from an earlier period.
                AuditScheduleExtension auditScheduleExtension = row.AuditScheduleExtensions.FirstOrDefault(x =>
                    x.FrequencyId == row.Id && x.StartDate == row.StartDate &&
                    x.DueDate == row.DueDate && x.ActiveFromDate == row.ActiveFromDate &&
                    x.ActiveToDate == row.ActiveToDate);

                if (auditScheduleExtension != null)
                {
                    row.ExtendedToDate = auditScheduleExtension.ExtendedToDate;
                    row.OverdueType = auditScheduleExtension.OverdueType;
                }
            }

            return row;
        }
    }
}
