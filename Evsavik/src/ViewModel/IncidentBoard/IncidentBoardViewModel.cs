/*
 * Drives the incident board screen: it keeps filter lookup lists, the selected filter values and
 * the list of incident dashboard rows that the page binds to. InitializeData starts background
 * refreshes of lookup data from the server when online, then rebuilds every filter list from the
 * local store and resets the selections to the leading "All" entries.
 * RefreshPageWhenBackButtonIsClicked pulls incidents from the server into the local store and
 * rebuilds the row list before calling InitializeData. The show-all and filter commands read
 * incidents only from the local store, and every row goes through
 * ConvertIncidentDashboardDetailsDtoToModel. AlertVisibility is always set to the opposite of
 * IncidentsListVisibility, so exactly one of the list and the empty-state alert is shown.
 */
using Evsavik.Common;
using Evsavik.Controls;
using Evsavik.Dal;
using Evsavik.Dtos;
using Evsavik.Dtos.IncidentManagement;
using Evsavik.Models.IncidentBoard;
using Evsavik.Services;
using Evsavik.Services.Local;
using Evsavik.ViewModel.Base;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Evsavik.Helpers;

namespace Evsavik.ViewModel.IncidentBoard
{
    /// <summary>
    /// Every public property raises OnPropertyChanged on each set, even when the value does not
    /// change, so bound views refresh whenever a list is replaced. Filtering works on whole new
    /// lists assigned to these properties; the lists themselves are plain List instances, not
    /// observable collections.
    /// </summary>
    public class IncidentBoardViewModel : ViewModelBase
    {
        #region Private variables
        /// <summary>
        /// Backing flag for the incident list; the handlers always set it together with
        /// _alertVisibility, which holds its negation.
        /// </summary>
        private bool _incidentsListVisibility;
        private bool _alertVisibility;
        /// <summary>
        /// Hidden by every command handler before it runs; this class never sets it to true.
        /// </summary>
        private bool _filtersVisibility;
        private HomeListItemModel _selectedHome;
        private ReviewerModel _selectedAssignedUser;
        private LookUpPeriodModel _selectedPeriod;
        private IncidentTypesModel _selectedIncidentType;
        private IncidentManagementStateModel _selectedState;
        private ServiceUserModel _selectedServiceUser;
        private List<HomeListItemModel> _villagesList;
        private List<ReviewerModel> _assignedUsersList;
        private List<LookUpPeriodModel> _periodsList;
        private List<IncidentTypesModel> _incidentTypesList;
        private List<IncidentManagementStateModel> _statesList;
        private List<ServiceUserModel> _serviceUsersList;
        private List<IncidentDashboardDetailsModel> _incidentDashboardDetailsList;
        /// <summary>
        /// Used as the page name in log entries written by InitializeData; the other methods log
        /// with nameof(IncidentBoardViewModel), which yields the same text.
        /// </summary>
        private string _currentPage = "IncidentBoardViewModel";
        #endregion

        #region Public properties
        /// <summary>
        /// Selected filter values; each is reset to index 0 of its list, the "All" placeholder, by
        /// InitializeData and ShowAllIncidentsCommandHandler.
        /// </summary>
        public HomeListItemModel SelectedHome
        {
            get => _selectedHome;
            set
            {
                _selectedHome = value;
                OnPropertyChanged(nameof(SelectedHome));
            }
        }
        public ReviewerModel SelectedAssignedUser
        {
            get => _selectedAssignedUser;
            set
            {
                _selectedAssignedUser = value;
                OnPropertyChanged(nameof(SelectedAssignedUser));
            }
        }
        public LookUpPeriodModel SelectedPeriod
        {
            get => _selectedPeriod;
            set
            {
                _selectedPeriod = value;
                OnPropertyChanged(nameof(SelectedPeriod));
            }
        }
        public IncidentTypesModel SelectedIncidentType
        {
            get => _selectedIncidentType;
            set
            {
                _selectedIncidentType = value;
                OnPropertyChanged(nameof(SelectedIncidentType));
            }
        }
        public IncidentManagementStateModel SelectedState
        {
            get => _selectedState;
            set
            {
                _selectedState = value;
                OnPropertyChanged(nameof(SelectedState));
            }
        }
        public ServiceUserModel SelectedServiceUser
        {
            get => _selectedServiceUser;
            set
            {
                _selectedServiceUser = value;
                OnPropertyChanged(nameof(SelectedServiceUser));
            }
        }
        /// <summary>
        /// Filter source lists, each rebuilt by LoadFormsFiltersToLocal with a placeholder entry at
        /// index 0 ahead of the local data.
        /// </summary>
        public List<HomeListItemModel> VillagesList
        {
            get => _villagesList;
            set
            {
                _villagesList = value;
                OnPropertyChanged(nameof(VillagesList));
            }
        }
        public List<ReviewerModel> AssignedUsersList
        {
            get => _assignedUsersList;
            set
            {
                _assignedUsersList = value;
                OnPropertyChanged(nameof(AssignedUsersList));
            }
        }
        public List<LookUpPeriodModel> PeriodsList
        {
            get => _periodsList;
            set
            {
                _periodsList = value;
                OnPropertyChanged(nameof(PeriodsList));
            }
        }
        public List<IncidentTypesModel> IncidentTypesList
        {
            get => _incidentTypesList;
            set
            {
                _incidentTypesList = value;
                OnPropertyChanged(nameof(IncidentTypesList));
            }
        }
        public List<ServiceUserModel> ServiceUsersList
        {
            get => _serviceUsersList;
            set
            {
                _serviceUsersList = value;
                OnPropertyChanged(nameof(ServiceUsersList));
            }
        }
        public List<IncidentManagementStateModel> StatesList
        {
            get => _statesList;
            set
            {
                _statesList = value;
                OnPropertyChanged(nameof(StatesList));
            }
        }
        /// <summary>
        /// Rows shown on the board; replaced as a whole list by the refresh and command methods,
        /// never edited in place except for the Id == 0 rows patched during the back-button
        /// refresh.
        /// </summary>
        public List<IncidentDashboardDetailsModel> IncidentDashboardDetailsList
        {
            get => _incidentDashboardDetailsList;
            set
            {
                _incidentDashboardDetailsList = value;
                OnPropertyChanged(nameof(IncidentDashboardDetailsList));
            }
        }
        /// <summary>
        /// True when there is at least one row to show; false makes the alert visible instead.
        /// </summary>
        public bool IncidentsListVisibility
        {
            get => _incidentsListVisibility;
            set
            {
                _incidentsListVisibility = value;
                OnPropertyChanged(nameof(IncidentsListVisibility));
            }
        }
        public bool AlertVisibility
        {
            get => _alertVisibility;
            set
            {
                _alertVisibility = value;
                OnPropertyChanged(nameof(AlertVisibility));
            }
        }
        public bool FiltersVisibility
        {
            get => _filtersVisibility;
            set
            {
                _filtersVisibility = value;
                OnPropertyChanged(nameof(FiltersVisibility));
            }
        }
        #endregion

        #region Relay commands
        /// <summary>
        /// Bound by the view; assigned once in the constructor and not replaced afterwards.
        /// </summary>
        public RelayCommand ShowAllIncidentsCommand { get; set; }
        public RelayCommand FilterIncidentsCommand { get; set; }
        public RelayCommand CloseFiltersCommand { get; set; }
        #endregion

        #region Constructor
        /// <summary>
        /// Only wires the three commands; loading data is left to InitializeData, which the caller
        /// has to invoke for the filter lists to exist.
        /// </summary>
        public IncidentBoardViewModel()
        {
            try
            {
                LoggingManager.Enter(methodName: $"{nameof(IncidentBoardViewModel)}-Constructor", pageName: $"{nameof(IncidentBoardViewModel)}");

                // Commands
                ShowAllIncidentsCommand = new RelayCommand(ShowAllIncidentsCommandHandler);
                // The filter command runs LoadFiltererdIncidentCommandHandler, which applies the
                // current selections to local incidents.
                FilterIncidentsCommand = new RelayCommand(LoadFiltererdIncidentCommandHandler);
                CloseFiltersCommand = new RelayCommand(CloseFiltersCommandHandler);

                LoggingManager.Exit(methodName: $"{nameof(IncidentBoardViewModel)}-Constructor", pageName: $"{nameof(IncidentBoardViewModel)}");

            }
            catch (Exception ex)
            {
                // Construction failures are logged and swallowed, so a failure here can leave the
                // commands null.
                LoggingManager.Error(ex);
            }
        }
        #endregion

        #region Override methods
        /// <summary>
        /// Loads soft labels, refreshes the lookup data from the server when a network connection
        /// is present, and rebuilds the filter lists from the local store, online and offline.
        /// </summary>
        public async override Task InitializeData()
        {
            try
            {
                // Soft labels are awaited first because HomeLabelString and ResidentLabelString
                // feed the placeholder names built in LoadFormsFiltersToLocal and later compared
                // in the filter handler.
                LoggingManager.Enter(methodName: $"{nameof(IncidentBoardViewModel)}-{nameof(InitializeData)}", pageName: $"{_currentPage}");

                await LoadConfiguredSoftLabels();

                // Checking connection
                if (NetworkConnectionIdentifier.NetworkConnectionStatus())
                {
                    // Each server fetch runs as a separate fire-and-forget task that is not
                    // awaited, so LoadFormsFiltersToLocal below reads whatever the local store
                    // already holds and may not yet see these refreshed values.
                    _ = Task.Run(async () =>
                    {
                        // Getting all user homes
                        var _homes = await IncidentBoardService.Instance.GetUserHomes();
                        // Homes are written to the local store only when the server returns at
                        // least one, so an empty or null reply keeps the previous local homes.
                        if (_homes != null && _homes.Count > 0)
                        {
                            // Loading homes to local DB
                            await HomeVisitLocalService.Instance.LoadHomesInToLocal(_homes);
                        }
                    });

                    _ = Task.Run(async () =>
                    {
                        // Getting all service users
                        var _serviceUsers = await IncidentBoardService.Instance.GetServiceUsers();
                        if (_serviceUsers != null && _serviceUsers.Count > 0)
                        {
                            // Loading service users to local DB
                            await IncidentManagementLocalService.Instance.LoadServiceUsersToLocal(_serviceUsers);
                        }
                    });

                    // States, reviewers, periods and incident types are passed to the local
                    // service exactly as returned, without the null-or-empty check used for homes
                    // and service users.
                    _ = Task.Run(async () =>
                    {
                        // Getting all incident management states
                        var _states = await IncidentBoardService.Instance.GetStates();
                        await IncidentManagementLocalService.Instance.LoadAllStatesToLocal(_states);
                    });

                    _ = Task.Run(async () =>
                    {
                        // Getting all Reviewers
                        var _reviewers = await IncidentBoardService.Instance.GetAllReviewers();
                        await IncidentManagementLocalService.Instance.LoadAllReviewersToLocal(_reviewers);
                    });

                    _ = Task.Run(async () =>
                    {
                        // Getting all time periods
                        var _periods = await IncidentBoardService.Instance.GetPeriods();
                        await IncidentManagementLocalService.Instance.LoadPeriodsToLocal(_periods);
                    });

                    _ = Task.Run(async () =>
                    {
                        // Getting all incident types 
                        var _incidentTypes = await IncidentBoardService.Instance.GetTypesOfIncident();
                        await IncidentManagementLocalService.Instance.LoadIncidentTypesToLocal(_incidentTypes);
                    });
                }

                // Load All filters to local
                await LoadFormsFiltersToLocal();

                // Set Default filters
                SelectedHome = VillagesList[0];
                // Index 0 is the "All" placeholder that LoadFormsFiltersToLocal always inserts
                // first, so these assignments select "no filter" for every category.
                SelectedServiceUser = ServiceUsersList[0];
                SelectedState = StatesList[0];
                SelectedIncidentType = IncidentTypesList[0];
                SelectedPeriod = PeriodsList[0];
                SelectedAssignedUser = AssignedUsersList[0];

                // Any exception above, including one from indexing a list that was never assigned,
                // is logged and not rethrown to the caller.
                LoggingManager.Exit(methodName: $"{nameof(IncidentBoardViewModel)}-{nameof(InitializeData)}", pageName: $"{_currentPage}");
            }
            catch (Exception ex)
            {
                LoggingManager.Error(ex);
            }
        }
        #endregion

        #region Public methods
        /// <summary>
        /// Refreshes the board after navigating back: server incidents fetched with
        /// AppConstants.ValvodexDefaultFilter are saved locally, then rows are rebuilt from the
        /// local store, patched from the local incident table and finally InitializeData is run
        /// again.
        /// </summary>
        public async Task RefreshPageWhenBackButtonIsClicked()
        {
            try
            {
                LoggingManager.Enter(methodName: $"{nameof(RefreshPageWhenBackButtonIsClicked)}", pageName: $"{nameof(IncidentBoardViewModel)}");

                // The server result is used only to update the local store; the rows shown
                // afterwards always come from the local read below.
                var incidents = await IncidentBoardService.Instance.GetAllIncidentForms(AppConstants.ValvodexDefaultFilter);

                var localIncidents = await IncidentManagementLocalService.Instance.GetAllIncidentDashboardsFromLocal();

                // Local dashboards are overwritten only when the server returns a non-empty
                // IncidentAccidentDetails list; a null result or empty list keeps the existing
                // local rows.
                if (incidents?.IncidentAccidentDetails != null && incidents.IncidentAccidentDetails.Count > 0)
                {
                    await IncidentManagementLocalService.Instance.LoadAllIncidentDashboardsToLocal(incidents.IncidentAccidentDetails);
                }

                // Loading all incidents from local
                var incidentDashboards = await IncidentManagementLocalService.Instance.GetAllIncidentDashboardsFromLocal();

                if (incidentDashboards != null && incidentDashboards.Count > 0)
                {
                    // Every row is converted, so colours, date strings and the "Not Provided"
                    // defaults are computed here before the Id == 0 patching.
                    IncidentDashboardDetailsList = incidentDashboards.Select(ConvertIncidentDashboardDetailsDtoToModel).ToList();

                    // Rows with Id 0 are matched to local incident records by
                    // IncidementManagementGuid and get their person name and incident date from
                    // there.
                    var records = IncidentDashboardDetailsList.Where(x => x.Id == 0).ToList();

                    foreach (var form in records)
                    {
                        // Only a local record with a non-null DateOfIncident is taken; if none
                        // exists the row keeps the values from the dashboard conversion.
                        var incidentFormDetailsInLocal = await LocalDatabaseService.Instance.ValvodexIncidentAccidentTable.Where(x => x.ValvodexIncidentAccidentGuid == form.IncidementManagementGuid && x.DateOfIncident != null).FirstOrDefaultAsync();

                        // Service users are read again on every loop pass; the lookup below
                        // compares their Id with the local record's WorkflowId.
                        var serviceUsersFromLocal = await IncidentManagementLocalService.Instance.GetServiceUsersFromLocal();

                        if (incidentFormDetailsInLocal != null)
                        {
                            if (incidentFormDetailsInLocal.WorkflowId.HasValue)
                            {
                                var serUs = serviceUsersFromLocal.FirstOrDefault(x => x.Id == incidentFormDetailsInLocal.WorkflowId);
                                var fornm = IncidentDashboardDetailsList.FirstOrDefault(x => x == form);

                                // If no service user matches, the existing WorkflowPersonName is
                                // kept because of the null-coalescing fallback.
                                fornm.WorkflowPersonName = serUs?.FirstName ?? fornm.WorkflowPersonName;

                                var formIndex = IncidentDashboardDetailsList.IndexOf(form);
                                IncidentDashboardDetailsList[formIndex] = fornm;
                            }

                            // Copies the date onto the row; DateOfIncidentString was computed
                            // during conversion and is not recalculated here.
                            if (incidentFormDetailsInLocal.DateOfIncident != null)
                            {
                                var fornm = IncidentDashboardDetailsList.FirstOrDefault(x => x == form);
                                fornm.DateOfIncident = incidentFormDetailsInLocal.DateOfIncident;

                                var formIndex = IncidentDashboardDetailsList.IndexOf(form);
                                IncidentDashboardDetailsList[formIndex] = fornm;
                            }
                        }
                    }

                    // At least one local row exists, so the list is shown and the alert hidden.
                    IncidentsListVisibility = true;
                    AlertVisibility = !IncidentsListVisibility;
                }
                else
                {
                    IncidentsListVisibility = false;
                    AlertVisibility = !IncidentsListVisibility;
                }

                // Loading configured soft labels
                await InitializeData();

                LoggingManager.Exit(methodName: $"{nameof(RefreshPageWhenBackButtonIsClicked)}", pageName: $"{nameof(IncidentBoardViewModel)}");
            }
            catch (Exception ex)
            {
                // The busy counter is reset so a failure does not leave the page showing a busy
                // state.
                this.BusyCounter = 0;
                LoggingManager.Error(ex);
            }
        }

        #endregion

        #region Private methods
        #region Load All filters to local
        /// <summary>
        /// Builds each filter list from the local store with an "All ..." placeholder first, then
        /// sentence-cases the display text; the filter handler later relies on those placeholder
        /// texts, compared without case, to recognise "no filter".
        /// </summary>
        private async Task LoadFormsFiltersToLocal()
        {
            try
            {
                LoggingManager.Enter(methodName: $"{nameof(LoadFormsFiltersToLocal)}", pageName: $"{nameof(IncidentBoardViewModel)}");

                // Getting villages list from local
                var _villages = await IncidentManagementLocalService.Instance.GetAllUserHomesFromLocal();
                var villages = new List<HomeListItemModel>();
                // The placeholder text includes the configured home label, so it is only correct
                // after LoadConfiguredSoftLabels has run.
                villages.Add(new HomeListItemModel() { Name = $"All {HomeLabelString}" });

                if (_villages != null && _villages.Count > 0)
                {
                    villages.AddRange(_villages.Select(IncidentManagementLocalService.Instance.ConvertUserHomesDtoToModel).ToList());
                }

                // The list is assigned before the names are sentence-cased, so the change
                // notification fires before the text change; the names are changed on the same
                // objects and no second notification is raised.
                VillagesList = villages;
                VillagesList.ForEach(x => x.Name = x.Name.ConvertStringToSentanceCase());

                // Getting all service users from local
                var _serviceUsers = await IncidentManagementLocalService.Instance.GetServiceUsersFromLocal();
                var serviceUsers = new List<ServiceUserModel>();
                serviceUsers.Add(new ServiceUserModel() { ServiceUserName = $"All {ResidentLabelString}" });

                if (_serviceUsers != null && _serviceUsers.Count > 0)
                {
                    // Service users are ordered by FirstName, but the display and placeholder text
                    // is ServiceUserName.
                    serviceUsers.AddRange(_serviceUsers.Select(IncidentManagementLocalService.Instance.ConvertServiceUserDtoToModel).ToList().OrderBy(x => x.FirstName).ToList());
                }

                ServiceUsersList = serviceUsers;
                ServiceUsersList.ForEach(x => x.ServiceUserName = x.ServiceUserName.ConvertStringToSentanceCase());

                // Getting incident management states from local
                var _states = await IncidentManagementLocalService.Instance.GetStatesFromLocal();
                var states = new List<IncidentManagementStateModel>();
                states.Add(new IncidentManagementStateModel() { Name = "All States" });

                if (_states != null && _states.Count > 0)
                {
                    // States are ordered by Name after conversion; the placeholder "All States"
                    // stays first because it is added before the sorted range.
                    states.AddRange(_states.Select(IncidentManagementLocalService.Instance.ConvertIncidentManagementStateEntityToDto).ToList().OrderBy(x => x.Name).ToList());
                }

                StatesList = states;
                StatesList.ForEach(x => x.Name = x.Name.ConvertStringToSentanceCase());

                // Getting all reviewers from local
                var _incidentManagementReviewers = await IncidentManagementLocalService.Instance.GetAllReviewersFromLocal();
                var assignedUsers = new List<ReviewerModel>();
                assignedUsers.Add(new ReviewerModel() { FullName = "All assigned users" });

                if (_incidentManagementReviewers != null && _incidentManagementReviewers.Count > 0)
                {
                    // Reviewers are ordered by Id, not by name, so the drop-down order follows
                    // their identifiers.
                    assignedUsers.AddRange(_incidentManagementReviewers.Select(IncidentManagementLocalService.Instance.ConvertReviewerDtoToModel).ToList().OrderBy(x => x.Id).ToList());
                }

                AssignedUsersList = assignedUsers;
                AssignedUsersList.ForEach(x => x.FullName = x.FullName.ConvertStringToSentanceCase());

                // Getting all time periods from local
                var _lookUpPeriods = await IncidentManagementLocalService.Instance.GetPeriodsFromLocal();
                var periods = new List<LookUpPeriodModel>();
                periods.Add(new LookUpPeriodModel() { PeriodDescription = "All Periods" });

                if (_lookUpPeriods != null && _lookUpPeriods.Count > 0)
                {
                    // Periods keep the order in which the local store returns them; no sort is
                    // applied.
                    periods.AddRange(_lookUpPeriods.Select(IncidentManagementLocalService.Instance.ConvertLookUpPeriodDtoToModel).ToList());
                }

                PeriodsList = periods;
                PeriodsList.ForEach(x => x.PeriodDescription = x.PeriodDescription.ConvertStringToSentanceCase());

                // Getting all incident types
                var _incidentTypes = await IncidentManagementLocalService.Instance.GetIncidentTypessFromLocal();
                var incidentTypes = new List<IncidentTypesModel>();
                incidentTypes.Add(new IncidentTypesModel() { TypeOfIncident = "All Incident Types" });

                if (_incidentTypes != null && _incidentTypes.Count > 0)
                {
                    incidentTypes.AddRange(_incidentTypes.Select(IncidentManagementLocalService.Instance.ConvertIncidentTypesDtoToModel).ToList().OrderBy(x => x.TypeOfIncident).ToList());
                }

                // Incident types are not sentence-cased, unlike the other lists; the filter
                // handler compares them without case, so matching still works.
                IncidentTypesList = incidentTypes;

                LoggingManager.Exit(methodName: $"{nameof(LoadFormsFiltersToLocal)}", pageName: $"{nameof(IncidentBoardViewModel)}");

            }
            catch (Exception ex)
            {
                // A failure part-way leaves the earlier lists assigned and the later ones at their
                // previous values, which may be null on first load.
                LoggingManager.Error(ex);
            }
        }
        #endregion

        #region Other private methods
        /// <summary>
        /// Maps a stored dashboard DTO to the bound row model, adds the display date string and the
        /// configured labels, and picks WorkFlowColor from the workflow name.
        /// </summary>
        private IncidentDashboardDetailsModel ConvertIncidentDashboardDetailsDtoToModel(IncidentDashboardDetails incidentDashboardDetails)
        {
            // ServiceUserName falls back to "Not Provided" when null; the label properties take
            // the current soft labels, so they reflect labels as they were when the row was
            // converted.
            var _model = new IncidentDashboardDetailsModel
            {
                IncidementManagementGuid = incidentDashboardDetails.IncidementManagementGuid,
                Id = incidentDashboardDetails.Id,
                DateOfIncident = incidentDashboardDetails.DateOfIncident,
                IsRegulatoryNotificationRequireToSent = incidentDashboardDetails.IsRegulatoryNotificationRequireToSent,

                WorkflowId = incidentDashboardDetails.WorkflowId,
                WorkflowPersonId = incidentDashboardDetails.WorkflowPersonId,
                WorkflowStateId = incidentDashboardDetails.WorkflowStateId,
                WorkflowColor = incidentDashboardDetails.WorkflowColor,
                WorkflowName = incidentDashboardDetails.WorkflowName,
                WorkflowPersonName = incidentDashboardDetails.WorkflowPersonName,

                PreviousWorkflowId = incidentDashboardDetails.PreviousWorkflowId,
                PreviousWorkflowPersonId = incidentDashboardDetails.PreviousWorkflowPersonId,
                PreviousWorkflowStateId = incidentDashboardDetails.PreviousWorkflowStateId,
                PreviousWorkflowColor = incidentDashboardDetails.PreviousWorkflowColor,
                PreviousWorkflowName = incidentDashboardDetails.PreviousWorkflowName,
                PreviousWorkflowPersonName = incidentDashboardDetails.PreviousWorkflowPersonName,

                LevelOfIncident = incidentDashboardDetails.LevelOfIncident,
                TypeOfIncident = incidentDashboardDetails.TypeOfIncident,

                ServiceUserId = incidentDashboardDetails.ServiceUserId,
                IsServiceUserArchived = incidentDashboardDetails.IsServiceUserArchived,
                ServiceUserName = incidentDashboardDetails.ServiceUserName ?? "Not Provided",
                HomeName = incidentDashboardDetails.HomeName,
                ServiceUserHouseHoldName = incidentDashboardDetails.ServiceUserHouseHoldName,

                ActionTitle = incidentDashboardDetails.ActionTitle,
                ActionDueDate = incidentDashboardDetails.ActionDueDate,

                IsRiddorReview = incidentDashboardDetails.IsRiddorReview,
                NumberRelatedNotifications = incidentDashboardDetails.NumberRelatedNotifications,
                TotalRows = incidentDashboardDetails.TotalRows,

                NotificationStatusColor = incidentDashboardDetails.NotificationStatusColor,

                HomeNameLabel = HomeLabelString,

                ServiceuserLabel = ResidentLabelString
            };

            try
            {
                // The nullable date is formatted through a string round-trip; if parsing fails,
                // _formDate keeps the default DateTime value and that value is formatted.
                if (_model.DateOfIncident.HasValue)
                {
                    DateTime _formDate = new DateTime();
                    DateTime.TryParse(_model.DateOfIncident.ToString(), out _formDate);
                    // Produces day, month and four-digit year separated by dots, for example 05.11
                    // followed by the year.
                    _model.DateOfIncidentString = _formDate.ToString("dd.MM.yyyy");
                }
                else
                {
                    // Rows without a date show the same "Not Provided" text as a missing service
                    // user name.
                    _model.DateOfIncidentString = "Not Provided";
                }
            }
            catch (Exception ex)
            {
                LoggingManager.Error(ex);
            }

            // Workflow names are matched without regard to case, so "PENDING REVIEW" and "Pending
            // review" both pick PendingReviewColor.
            if (!String.IsNullOrWhiteSpace(_model.WorkflowName) && _model.WorkflowName.ToLower() == "In progress".ToLower())
            {
                _model.WorkFlowColor = AppConstants.InProgressColor;
            }
            else if (string.Equals(_model.WorkflowName, "Incident outcomes need completing", StringComparison.CurrentCultureIgnoreCase))
            {
                _model.WorkFlowColor = AppConstants.IncidentOutcomesNotCompletingColor;
            }
            else if (string.Equals(_model.WorkflowName, "Investigation stage", StringComparison.CurrentCultureIgnoreCase))
            {
                _model.WorkFlowColor = AppConstants.InvestigationStage;
            }
            else if (string.Equals(_model.WorkflowName, "Pending review", StringComparison.CurrentCultureIgnoreCase))
            {
                _model.WorkFlowColor = AppConstants.PendingReviewColor;
            }
            else if (string.Equals(_model.WorkflowName, "Regulatory Notification", StringComparison.CurrentCultureIgnoreCase))
            {
                _model.WorkFlowColor = AppConstants.RegulatoryNotification;
            }
            else if (_model.Id == 0)
            {
                _model.WorkFlowColor = AppConstants.InProgressColor;
                _model.WorkflowName = "In progress";
            }
            else
            {
                // Any other unmatched name, including null with a non-zero Id, gets OtherColor and
                // keeps its original WorkflowName.
                _model.WorkFlowColor = AppConstants.OtherColor;
            }

            return _model;
        }
        #endregion
        #endregion

        #region Command handling methods
        /// <summary>
        /// Clears every filter back to its "All" entry and shows all incidents from the local store
        /// without contacting the server.
        /// </summary>
        private async void ShowAllIncidentsCommandHandler()
        {
            try
            {
                LoggingManager.Enter(methodName: $"{nameof(ShowAllIncidentsCommandHandler)}", pageName: $"{nameof(IncidentBoardViewModel)}");

                FiltersVisibility = false;
                // Set to 1 while loading and back to 0 on both the success and exception paths.
                BusyCounter = 1;

                // Set Default filters
                SelectedHome = VillagesList[0];
                SelectedServiceUser = ServiceUsersList[0];
                SelectedState = StatesList[0];
                SelectedIncidentType = IncidentTypesList[0];
                SelectedPeriod = PeriodsList[0];
                SelectedAssignedUser = AssignedUsersList[0];

                // Loading all incidents
                var incidents = await IncidentManagementLocalService.Instance.GetAllIncidentDashboardsFromLocal();

                // The list is only replaced when rows exist; with none the previous rows stay in
                // the property but are hidden by the visibility flags.
                if (incidents != null && incidents.Count > 0)
                {
                    IncidentDashboardDetailsList = incidents.Select(ConvertIncidentDashboardDetailsDtoToModel).ToList();
                    IncidentsListVisibility = true;
                    AlertVisibility = !IncidentsListVisibility;
                }
                else
                {
                    IncidentsListVisibility = false;
                    AlertVisibility = !IncidentsListVisibility;
                }

                BusyCounter = 0;

                LoggingManager.Exit(methodName: $"{nameof(ShowAllIncidentsCommandHandler)}", pageName: $"{nameof(IncidentBoardViewModel)}");

            }
            catch (Exception ex)
            {
                BusyCounter = 0;
                LoggingManager.Error(ex);
            }
        }

        /// <summary>
        /// Only hides the filter panel; the current selections are left as they are and nothing is
        /// reloaded.
        /// </summary>
        private async void CloseFiltersCommandHandler()
        {
            try
            {
                LoggingManager.Enter(methodName: $"{nameof(CloseFiltersCommandHandler)}", pageName: $"{nameof(IncidentBoardViewModel)}");
                FiltersVisibility = false;
                LoggingManager.Exit(methodName: $"{nameof(CloseFiltersCommandHandler)}", pageName: $"{nameof(IncidentBoardViewModel)}");

            }
            catch (Exception ex)
            {
                LoggingManager.Error(ex);
            }
        }

        /// <summary>
        /// Applies every selected filter to the local incidents in turn, so the criteria combine
        /// with AND: a chosen home and a chosen type keep only incidents matching both.
        /// </summary>
        private async void LoadFiltererdIncidentCommandHandler()
        {
            try
            {
                LoggingManager.Enter(methodName: $"{nameof(LoadFiltererdIncidentCommandHandler)}", pageName: $"{nameof(IncidentBoardViewModel)}");
                FiltersVisibility = false;
                BusyCounter = 1;

                // Loading filtered incidents
                var incidents = await IncidentManagementLocalService.Instance.GetAllIncidentDashboardsFromLocal();

                // With no local incidents there is nothing to filter; the alert is shown and the
                // busy counter cleared before returning early.
                if (incidents == null || incidents.Count == 0)
                {
                    IncidentsListVisibility = false;
                    AlertVisibility = !IncidentsListVisibility;
                    BusyCounter = 0;

                    return;
                }

                // A selection equal to its "All" placeholder, compared without case because the
                // names were sentence-cased, is skipped; home names are then matched
                // case-insensitively and rows with a blank HomeName are dropped.
                if (SelectedHome != null && SelectedHome.Name.ToLower() != $"All {HomeLabelString}".ToLower())
                {
                    incidents = incidents.Where(x => !string.IsNullOrWhiteSpace(x.HomeName) && x.HomeName.ToLower() == SelectedHome.Name.ToLower()).ToList();
                }

                if (SelectedIncidentType != null && SelectedIncidentType.TypeOfIncident.ToLower() != "All Incident Types".ToLower())
                {
                    incidents = incidents.Where(x => !string.IsNullOrWhiteSpace(x.TypeOfIncident) && x.TypeOfIncident.ToLower() == SelectedIncidentType.TypeOfIncident.ToLower()).ToList();
                }

                // States, service users and assigned users are matched by Id, not by display text,
                // against WorkflowStateId, ServiceUserId and WorkflowPersonId.
                if (SelectedState != null && SelectedState.Name.ToLower() != "All States".ToLower())
                {
                    incidents = incidents.Where(x => x.WorkflowStateId == SelectedState.Id).ToList();
                }

                if (SelectedServiceUser != null && SelectedServiceUser.ServiceUserName.ToLower() != $"All {ResidentLabelString}".ToLower())
                {
                    incidents = incidents.Where(x => x.ServiceUserId == SelectedServiceUser.Id).ToList();
                }

                if (SelectedAssignedUser != null && SelectedAssignedUser.FullName.ToLower() != "All assigned users".ToLower())
                {
                    incidents = incidents.Where(x => x.WorkflowPersonId == SelectedAssignedUser.Id).ToList();
                }

                // Both bounds are exclusive, so an incident dated exactly at LowerLimit or
                // UpperLimit is not included in the period.
                if (SelectedPeriod != null && SelectedPeriod.PeriodDescription.ToLower() != "All Periods".ToLower())
                {
                    incidents = incidents.Where(x => x.DateOfIncident < SelectedPeriod.UpperLimit && x.DateOfIncident > SelectedPeriod.LowerLimit).ToList();
                }

                // Only the filtered rows are converted; when none remain the old rows stay in the
                // property but the alert is shown instead.
                if (incidents.Count > 0)
                {
                    IncidentDashboardDetailsList = incidents.Select(ConvertIncidentDashboardDetailsDtoToModel).ToList();
                    IncidentsListVisibility = true;
                    AlertVisibility = !IncidentsListVisibility;
                }
                else
                {
                    IncidentsListVisibility = false;
                    AlertVisibility = !IncidentsListVisibility;
                }

                BusyCounter = 0;

                LoggingManager.Exit(methodName: $"{nameof(LoadFiltererdIncidentCommandHandler)}", pageName: $"{nameof(IncidentBoardViewModel)}");

            }
            catch (Exception ex)
            {
                // Resets the busy state so the page does not stay blocked after an error while
                // filtering.
                BusyCounter = 0;
                LoggingManager.Error(ex);
            }
        }
        #endregion
    }
}
