/*
 * Drives an incident dashboard screen: it loads lookup lists and incident forms, turns the forms
 * into display rows, and filters those rows by household, village or service user. The constructor
 * starts InitializeData without awaiting it. That method fills the three filter lists and the
 * shared ApplicationContext lookups, either from the server (also writing them to local storage)
 * when a network is present or from local storage otherwise, and then calls LoadIncidents for the
 * incident/accident tab. LoadIncidents keeps the full row list in _totalIncidents and the shown
 * list in Incidents, and every DoFilter method starts again from _totalIncidents. The commands
 * open and close the filter popovers, sync data, and open the add-form views, which receive
 * RefreshIncidents so they can reload a tab afterwards.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Evsavik.Common.Enum;
using Evsavik.Controls;
using Evsavik.Dtos;
using Evsavik.Helpers;
using Evsavik.Models;
using Evsavik.Services;
using Evsavik.Services.Local;
using Evsavik.ViewModel.Base;
using Evsavik.Views.Accident;
using Xamarin.Forms;

namespace Evsavik.ViewModel.Accident
{
    public class IncidentBoardViewModel : ViewModelBase
    {
        /// <summary>
        /// Rows shown in the list. After a filter this holds a subset of _totalIncidents or an
        /// empty list.
        /// </summary>
        private List<IncidentModel> _incidents;
        private string _villageImage;
        private string _householdImage;
        private string _userImage;
        /// <summary>
        /// Backs Message, the text shown while data is loading or syncing. AlertMessage is backed
        /// by _message instead.
        /// </summary>
        private string _info;

        private List<PopOverModel> _householdFilter;
        private List<PopOverModel> _villageFilter;

        /// <summary>
        /// Every row built by the last LoadIncidents call. Filters read from it and never change
        /// it, so clearing a filter can restore the full list without a reload.
        /// </summary>
        private List<IncidentModel> _totalIncidents;
        private bool _houseHoldVisibility;
        private string _search;
        private bool _incidentsListVisibility;
        private bool _alertVisibility;
        private string _message;
        private bool _vilageVisibility;
        private List<PopOverModel> _users;
        private bool _userVisibility;
        /// <summary>
        /// Set from outside this class. SyncCommandHandler and AddNewIncidentCommandHandler read it
        /// to choose what to reload or which form to open, and LoadIncidents never changes it.
        /// </summary>
        private IncidentDashboardEnum _currentTab;
        /// <summary>
        /// Source lists for the filter popovers. Each starts with an "All ..." entry followed by
        /// one name per lookup item, and the same list object is also assigned to the matching
        /// bound property.
        /// </summary>
        public List<PopOverModel> HouseholdFilterDataList;
        public List<PopOverModel> VillageFilterDataList;

        /// <summary>
        /// Raw DTOs from the last load of each tab. Each IncidentModel built from them also holds
        /// its own DTO.
        /// </summary>
        public List<IncidentAccidentDto> ListOfIncidents;
        public List<AdmissionToHospital> ListOfAdmissionToHospitalIncidents;
        public List<SeriousIncident> ListOfSeriousIncidents;
        public List<PopOverModel> ServiceUsersDataList;
        private INavigation _navigation;

        /// <summary>
        /// Sets the unselected filter icons and the loading message before any data arrives.
        /// InitializeData runs through Task.Run and is not awaited, so the constructor returns
        /// while lookups and incidents are still loading, and their property changes arrive later
        /// from that task.
        /// </summary>
        public IncidentBoardViewModel(INavigation navigation)
        {
            _navigation = navigation;
            VillagesImageSource = "unselectedvillage.png";
            HouseholdImageSource = "unselectedhouse.png";
            UsersImageSource = "unselecteduser.png";
            Message = "Fetching data";
            IncidentsListVisibility = true;
            AlertVisibility = false;
            HouseholdFilterCommand = new RelayCommand(HouseholdFilterCommandHandler);
            HouseholdPopOverCancelCommand = new RelayCommand(HouseholdPopOverCancelCommandHandler);
            HouseholdPopOverDoneCommand = new RelayCommand(HouseholdPopOverDoneCommandHandler);
            VillageFiltterCommand = new RelayCommand(VillageFiltterCommandHandler);
            VillagedPopOverCancelCommand = new RelayCommand(VillagedPopOverCancelCommandHandler);
            VillagedPopOverDoneCommand = new RelayCommand(VillagedPopOverDoneCommandHandler);
            UsersFilterCommand = new RelayCommand(UsersFilterCommandHandler);
            UsersPopOverCancelCommand = new RelayCommand(UsersPopOverCancelCommandHandler);
            UsersPopOverDoneCommand = new RelayCommand(UsersPopOverDoneCommandHandler);
            AddNewIncidentCommand = new RelayCommand(AddNewIncidentCommandHandler);
            SyncCommand = new RelayCommand(SyncCommandHandler);
            Task.Run(InitializeData);
        }

        public IncidentDashboardEnum CurrentTab
        {
            get
            {
                return _currentTab;
            }

            set
            {
                _currentTab = value;
                OnPropertyChanged("CurrentTab");
            }
        }

        public List<PopOverModel> HouseholdFilter
        {
            get
            {
                return _householdFilter;
            }
            set
            {
                _householdFilter = value;
                OnPropertyChanged("HouseholdFilter");
            }
        }

        public List<PopOverModel> ServiceUsers
        {
            get
            {
                return _users;
            }
            set
            {
                _users = value;
                OnPropertyChanged("ServiceUsers");
            }
        }

        public List<PopOverModel> VillageFilter
        {
            get
            {
                return _villageFilter;
            }
            set
            {
                _villageFilter = value;
                OnPropertyChanged("VillageFilter");
            }
        }

        public List<IncidentModel> Incidents
        {
            get
            {
                return _incidents;
            }

            set
            {
                _incidents = value;
                OnPropertyChanged("Incidents");
            }
        }

        public string Message
        {
            get
            {
                return _info;
            }
            set
            {
                _info = value;
                OnPropertyChanged("Message");
            }
        }

        public string VillagesImageSource
        {
            get
            {
                return _villageImage;
            }
            set
            {
                _villageImage = value;
                OnPropertyChanged("VillagesImageSource");
            }
        }

        public string HouseholdImageSource
        {
            get
            {
                return _householdImage;
            }
            set
            {
                _householdImage = value;
                OnPropertyChanged("HouseholdImageSource");
            }
        }

        public string UsersImageSource
        {
            get
            {
                return _userImage;
            }
            set
            {
                _userImage = value;
                OnPropertyChanged("UsersImageSource");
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
                OnPropertyChanged("SearchText");
            }
        }

        public string AlertMessage
        {
            get
            {
                return _message;
            }
            set
            {
                _message = value;
                OnPropertyChanged("AlertMessage");
            }
        }

        public bool HouseholdVisibility
        {
            get
            {
                return _houseHoldVisibility;
            }
            set
            {
                _houseHoldVisibility = value;
                OnPropertyChanged("HouseholdVisibility");
            }
        }

        public bool UserVisibility
        {
            get
            {
                return _userVisibility;
            }
            set
            {
                _userVisibility = value;
                OnPropertyChanged("UserVisibility");
            }
        }

        public bool VillageVisibility
        {
            get
            {
                return _vilageVisibility;
            }
            set
            {
                _vilageVisibility = value;
                OnPropertyChanged("VillageVisibility");
            }
        }

        public bool IncidentsListVisibility
        {
            get
            {
                return _incidentsListVisibility;
            }
            set
            {
                _incidentsListVisibility = value;
                OnPropertyChanged("IncidentsListVisibility");
            }
        }

        public bool AlertVisibility
        {
            get
            {
                return _alertVisibility;
            }
            set
            {
                _alertVisibility = value;
                OnPropertyChanged("AlertVisibility");
            }
        }

        /// <summary>
        /// Each filter command opens its popover. The matching Cancel command closes it unchanged,
        /// and the Done command applies the filter before closing.
        /// </summary>
        public RelayCommand HouseholdFilterCommand { get; set; }
        public RelayCommand UsersFilterCommand { get; set; }
        public RelayCommand VillageFiltterCommand { get; set; }

        public RelayCommand HouseholdPopOverCancelCommand { get; set; }
        public RelayCommand HouseholdPopOverDoneCommand { get; set; }

        public RelayCommand VillagedPopOverCancelCommand { get; set; }
        public RelayCommand VillagedPopOverDoneCommand { get; set; }

        public RelayCommand UsersPopOverCancelCommand { get; set; }
        public RelayCommand UsersPopOverDoneCommand { get; set; }

        /// <summary>
        /// AddNewIncidentCommand opens the form for the current tab. SyncCommand pushes local data
        /// and then reloads the tab.
        /// </summary>
        public RelayCommand AddNewIncidentCommand { get; set; }
        public RelayCommand SyncCommand { get; set; }

        /// <summary>
        /// Both branches build the same three filter lists and ApplicationContext lookups, so
        /// screens reading ApplicationContext see the same shape online or offline. The network is
        /// checked once at the start, and the branch chosen then is kept for the whole load.
        /// </summary>
        public override async Task InitializeData()
        {
            try
            {
                // BusyCounter is raised once here and lowered once on either the success path or
                // the error path, so it ends where it started.
                BusyCounter++;
                if (NetworkConnectionIdentifier.NetworkConnectionStatus())
                {
                    //load lookup data from server and store it in local storage
                    var householdsDto = await HomeService.Instance.GetHouseholds();
                    // The first entry is the "All households" choice, which DoFilterForHouseHold
                    // treats as no filter. With three households from the server, the list holds
                    // four entries.
                    HouseholdFilterDataList = new List<PopOverModel>() { new PopOverModel() { Name = "All households" } };
                    foreach (var item in householdsDto)
                    {
                        HouseholdFilterDataList.Add(new PopOverModel() { Name = item.Name });
                    }
                    HouseholdFilter = HouseholdFilterDataList;

                    var serviceUsers = await HomeService.Instance.GetServiceUsers();
                    ServiceUsersDataList = new List<PopOverModel>() { new PopOverModel() { Name = "All service users" } };
                    foreach (var item in serviceUsers)
                    {
                        // Service users are listed by first name only, and DoFilterForUser matches
                        // on FirstName. Two users with the same first name therefore appear twice
                        // here, and either entry matches both.
                        ServiceUsersDataList.Add(new PopOverModel() { Name = item.FirstName });
                    }
                    ServiceUsers = ServiceUsersDataList;
                    var homeListItems = await HomeService.Instance.GetUserHomes();
                    VillageFilterDataList = new List<PopOverModel>() { new PopOverModel() { Name = "All villages" } };
                    foreach (var item in homeListItems)
                    {
                        VillageFilterDataList.Add(new PopOverModel() { Name = item.Name });
                    }
                    VillageFilter = VillageFilterDataList;

                    // Lookups are published to ApplicationContext for other screens.
                    // ApplicationContext.IncidentWays receives the hurt-types list, and
                    // IncidentResultOf receives the incident-ways list.
                    ApplicationContext.Villages = homeListItems;
                    ApplicationContext.Users = serviceUsers;
                    var locations = await HomeService.Instance.GetLocations();
                    ApplicationContext.AccidentLocations = locations;

                    var actions = await HomeService.Instance.GetActionsTaken();
                    ApplicationContext.Actions = actions;

                    var hurtTypes = await HomeService.Instance.GetPersonHurts();
                    ApplicationContext.IncidentWays = hurtTypes;

                    var incidentWays = await HomeService.Instance.GetIncidentWays();
                    ApplicationContext.IncidentResultOf = incidentWays;

                    var medicalInterventions = await HomeService.Instance.GetMedicalInterventions();
                    ApplicationContext.MedicalInterventionsList = medicalInterventions;


                    ApplicationContext.Households = householdsDto;

                    // Each lookup fetched from the server is then written through
                    // IncidentAccidentService, which the offline branch reads from. These writes
                    // come after ApplicationContext is filled, so a failure here still leaves the
                    // in-memory lookups set.
                    await IncidentAccidentService.Instance.LoadAbuseActions(actions);
                    await IncidentAccidentService.Instance.LoadHouseholds(householdsDto);
                    await IncidentAccidentService.Instance.LoadHurtTypes(hurtTypes);
                    await IncidentAccidentService.Instance.LoadIncidentWays(incidentWays);
                    await IncidentAccidentService.Instance.LoadUsers(serviceUsers);
                    await IncidentAccidentService.Instance.LoadMedicalInterventions(medicalInterventions);
                    await IncidentAccidentService.Instance.LoadVillages(homeListItems);
                    await IncidentAccidentService.Instance.LoadLocations(locations);
                }
                else
                {
                    //loading lookup data from the local storage
                    var householdsDto = await IncidentAccidentService.Instance.GetHouseholds();
                    // Same steps as the online branch, but read from local storage through
                    // IncidentAccidentService. Nothing is written back here.
                    HouseholdFilterDataList = new List<PopOverModel>() { new PopOverModel() { Name = "All households" } };
                    foreach (var item in householdsDto)
                    {
                        HouseholdFilterDataList.Add(new PopOverModel() { Name = item.Name });
                    }
                    HouseholdFilter = HouseholdFilterDataList;
                    var serviceUsers = await IncidentAccidentService.Instance.GetUsers();
                    ServiceUsersDataList = new List<PopOverModel>() { new PopOverModel() { Name = "All service users" } };
                    foreach (var item in serviceUsers)
                    {
                        ServiceUsersDataList.Add(new PopOverModel() { Name = item.FirstName });
                    }
                    ServiceUsers = ServiceUsersDataList;
                    var homeListItems = await IncidentAccidentService.Instance.GetVillages();
                    VillageFilterDataList = new List<PopOverModel>() { new PopOverModel() { Name = "All villages" } };
                    foreach (var item in homeListItems)
                    {
                        VillageFilterDataList.Add(new PopOverModel() { Name = item.Name });
                    }
                    VillageFilter = VillageFilterDataList;
                    ApplicationContext.Villages = homeListItems;
                    ApplicationContext.Users = serviceUsers;
                    var locations = await IncidentAccidentService.Instance.GetLocations();
                    ApplicationContext.AccidentLocations = locations;

                    var actions = await IncidentAccidentService.Instance.GetActions();
                    ApplicationContext.Actions = actions;

                    var hurtTypes = await IncidentAccidentService.Instance.GetHurtTypes();
                    ApplicationContext.IncidentWays = hurtTypes;

                    var incidentWays = await IncidentAccidentService.Instance.GetIncidentWays();
                    ApplicationContext.IncidentResultOf = incidentWays;

                    var medicalInterventions = await IncidentAccidentService.Instance.GetMedicalInterventions();
                    ApplicationContext.MedicalInterventionsList = medicalInterventions;
                    ApplicationContext.Households = householdsDto;
                }

                // Runs only after the lookups are set, and always loads the incident/accident tab
                // whatever CurrentTab holds.
                await LoadIncidents(IncidentDashboardEnum.IncidentAccident);
                BusyCounter--;
            }
            catch (Exception e)
            {
                // A failure in any step stops the rest of the load. Lookups and incidents that are
                // not yet assigned stay as they were, and the alert says the load failed.
                LoggingManager.Error(e);
                IncidentsListVisibility = false;
                AlertVisibility = true;
                AlertMessage = "Error occurred while loading the forms";
                BusyCounter--;
            }
        }

        /// <summary>
        /// Rebuilds the rows for one tab. Incidents and _totalIncidents are emptied first, so the
        /// list is empty during the awaits below and any active filter is dropped. A null or empty
        /// result returns early through UpdateVisibilities, leaving both lists empty and showing
        /// the "No Forms..." alert.
        /// </summary>
        private async Task LoadIncidents(IncidentDashboardEnum incidentDashboardenum)
        {
            Incidents = new List<IncidentModel>();
            _totalIncidents = Incidents;
            ListOfIncidents = new List<IncidentAccidentDto>();
            List<IncidentModel> incidents = new List<IncidentModel>();
            // Clears any alert left by an earlier load or filter. UpdateVisibilities sets it again
            // on every exit path.
            AlertVisibility = false;
            Message = "Fetching data";
            switch (incidentDashboardenum)
            {
                case IncidentDashboardEnum.IncidentAccident:
                    {
                        // Forms are read from local storage first. The server is asked only when
                        // nothing is stored locally and a network is present, and its result is
                        // then stored locally, so later loads of this tab read the stored copy
                        // instead of the server.
                        ListOfIncidents = await IncidentAccidentService.Instance.GetIncidentForms();
                        if (ListOfIncidents == null || ListOfIncidents.Count <= 0)
                        {
                            if (NetworkConnectionIdentifier.NetworkConnectionStatus())
                            {
                                ListOfIncidents = await IncidentManagementService.Instance.GetAllIncidents();
                                await IncidentAccidentService.Instance.LoadIncidentForms(ListOfIncidents);
                            }
                        }
                        if (ListOfIncidents == null || ListOfIncidents.Count <= 0)
                        {
                            UpdateVisibilities();
                            return;
                        }

                        // Each DTO becomes one row. The null-conditional chains let a missing
                        // service user, home or household yield null text and zero ids instead of
                        // throwing.
                        foreach (var item in ListOfIncidents)
                        {
                            // Here HomeId comes from the form itself, while the other two tabs
                            // take it from the service user. Only this tab fills CauseId, Cause
                            // and IdGuid. A row is tinted pale yellow when the workflow's PersonId
                            // equals the logged-in user's id, and white otherwise.
                            // CreatedByWithDate drops the date when GetFormattedDate returns "Not
                            // provided", giving "Created by " plus the first name and a trailing
                            // space.
                            var incident = new IncidentModel()
                            {
                                Id = item?.ServiceUser?.Id ?? 0,
                                FirstName = item?.ServiceUser?.FirstName,
                                LastName = item?.ServiceUser?.LastName,
                                UniqueIdentifier = item?.ServiceUser?.UniqueIdentifier,
                                HomeId = item?.HomeId ?? 0,
                                HouseholdId = item?.ServiceUser?.HouseholdId,
                                RoomNumber = item?.ServiceUser?.RoomNumber,
                                IsArchived = item?.ServiceUser?.IsArchived ?? false,
                                Email = item?.ServiceUser?.Home?.Email,
                                HomeName = item?.ServiceUser?.Home?.Name,
                                Phone = item?.ServiceUser?.Home?.Phone,
                                HouseholdName = item?.ServiceUser?.Household?.Name,
                                Description = item?.ServiceUser?.Household?.Description,
                                CauseId = item?.CauseOfInjury?.Id ?? 0,
                                Cause = item?.CauseOfInjury?.Cause,
                                DateOfIncident = GetFormattedDate(item?.DateOfIncident),
                                StatusColor = GetColor(item?.Workflow?.State?.Color),
                                Years = GetAge(item?.ServiceUser?.DateOfBirth),
                                DateOfBirth = GetFormattedDate(item?.ServiceUser?.DateOfBirth),
                                BeganDate = GetFormattedDate(item?.ServiceUser?.DateBeganUsingService),
                                CreatedBy = item?.CreatedBy?.FirstName,
                                IncidentDashboardEnum = IncidentDashboardEnum.IncidentAccident,
                                IncidentAccidentDto = item,
                                IdGuid = item?.IdGuid,
                                BackgroundColor = item?.Workflow?.PersonId == ApplicationContext.CurrentLoggedInUsedId ? Color.FromHex("#FFFFD4") : Color.White,
                                CreatedByWithDate = GetFormattedDate(item?.DateOfIncident) == "Not provided" ? "Created by " + item?.CreatedBy?.FirstName + " " : "Created by " + item?.CreatedBy?.FirstName + " " + GetFormattedDate(item?.DateOfIncident)
                            };
                            incidents.Add(incident);
                        }
                        break;
                    }
                case IncidentDashboardEnum.AdmissionToHospital:
                    {
                        // The four hospital lookups are fetched and kept in ApplicationContext,
                        // and a later load fetches one again only if it is still null or empty.
                        // These calls and the one below go to the server with no network check and
                        // no local fallback.
                        if (ApplicationContext.PlacesList == null || ApplicationContext.PlacesList.Count <= 0)
                        {
                            ApplicationContext.PlacesList = await HomeService.Instance.GetPlaces();
                        }
                        if (ApplicationContext.ReasonsList == null || ApplicationContext.ReasonsList.Count <= 0)
                        {
                            ApplicationContext.ReasonsList = await HomeService.Instance.GetReasons();
                        }
                        if (ApplicationContext.DecisionsList == null || ApplicationContext.DecisionsList.Count <= 0)
                        {
                            ApplicationContext.DecisionsList = await HomeService.Instance.GetDecisions();
                        }
                        if (ApplicationContext.TreatmentsList == null || ApplicationContext.TreatmentsList.Count <= 0)
                        {
                            ApplicationContext.TreatmentsList = await HomeService.Instance.GetTreatments();
                        }

                        ListOfAdmissionToHospitalIncidents = await IncidentManagementService.Instance.GetAdmissionToHospitalIncidents();
                        if (ListOfAdmissionToHospitalIncidents == null || ListOfAdmissionToHospitalIncidents.Count <= 0)
                        {
                            UpdateVisibilities();
                            return;
                        }

                        foreach (var item in ListOfAdmissionToHospitalIncidents)
                        {
                            // Same mapping as the incident tab, but the shown date is
                            // DateTransferedToHospital and HomeId comes from the service user.
                            var incident = new IncidentModel()
                            {
                                Id = item?.ServiceUser?.Id ?? 0,
                                FirstName = item?.ServiceUser?.FirstName,
                                LastName = item?.ServiceUser?.LastName,
                                UniqueIdentifier = item?.ServiceUser?.UniqueIdentifier,
                                HomeId = item?.ServiceUser?.HomeId ?? 0,
                                HouseholdId = item?.ServiceUser?.HouseholdId,
                                RoomNumber = item?.ServiceUser?.RoomNumber,
                                IsArchived = item?.ServiceUser?.IsArchived ?? false,
                                Email = item?.ServiceUser?.Home?.Email,
                                HomeName = item?.ServiceUser?.Home?.Name,
                                Phone = item?.ServiceUser?.Home?.Phone,
                                HouseholdName = item?.ServiceUser?.Household?.Name,
                                Description = item?.ServiceUser?.Household?.Description,
                                DateOfIncident = GetFormattedDate(item?.DateTransferedToHospital),
                                StatusColor = GetColor(item?.Workflow?.State?.Color),
                                Years = GetAge(item?.ServiceUser?.DateOfBirth),
                                DateOfBirth = GetFormattedDate(item?.ServiceUser?.DateOfBirth),
                                BeganDate = GetFormattedDate(item?.ServiceUser?.DateBeganUsingService),
                                CreatedBy = item?.CreatedBy?.FirstName,
                                IncidentDashboardEnum = IncidentDashboardEnum.AdmissionToHospital,
                                AdmissionToHospitalDto = item,
                                BackgroundColor = item?.Workflow?.PersonId == ApplicationContext.CurrentLoggedInUsedId ? Color.FromHex("#FFFFD4") : Color.White,
                                CreatedByWithDate = GetFormattedDate(item?.DateTransferedToHospital) == "Not provided" ? "Created by " + item?.CreatedBy?.FirstName + " " : "Created by " + item?.CreatedBy?.FirstName + " " + GetFormattedDate(item?.DateTransferedToHospital)
                            };
                            incidents.Add(incident);
                        }
                        break;
                    }
                case IncidentDashboardEnum.SeriousIncidents:
                    {
                        // Serious incidents are always read from the server, with no local copy.
                        ListOfSeriousIncidents = await IncidentManagementService.Instance.GetSeriousIncidents();
                        if (ListOfSeriousIncidents == null || ListOfSeriousIncidents.Count <= 0)
                        {
                            UpdateVisibilities();
                            return;
                        }

                        foreach (var dto in ListOfSeriousIncidents)
                        {
                            // Dated by DateOfSeriousIncident. As on the hospital tab, no cause or
                            // IdGuid is set.
                            var incident = new IncidentModel()
                            {
                                Id = dto?.ServiceUser?.Id ?? 0,
                                FirstName = dto?.ServiceUser?.FirstName,
                                LastName = dto?.ServiceUser?.LastName,
                                UniqueIdentifier = dto?.ServiceUser?.UniqueIdentifier,
                                HomeId = dto?.ServiceUser?.HomeId ?? 0,
                                HouseholdId = dto?.ServiceUser?.HouseholdId,
                                RoomNumber = dto?.ServiceUser?.RoomNumber,
                                IsArchived = dto?.ServiceUser?.IsArchived ?? false,
                                Email = dto?.ServiceUser?.Home?.Email,
                                HomeName = dto?.ServiceUser?.Home?.Name,
                                Phone = dto?.ServiceUser?.Home?.Phone,
                                HouseholdName = dto?.ServiceUser?.Household?.Name,
                                Description = dto?.ServiceUser?.Household?.Description,
                                DateOfIncident = GetFormattedDate(dto?.DateOfSeriousIncident),
                                StatusColor = GetColor(dto?.Workflow?.State?.Color),
                                Years = GetAge(dto?.ServiceUser?.DateOfBirth),
                                DateOfBirth = GetFormattedDate(dto?.ServiceUser?.DateOfBirth),
                                BeganDate = GetFormattedDate(dto?.ServiceUser?.DateBeganUsingService),
                                CreatedBy = dto?.CreatedBy?.FirstName,
                                IncidentDashboardEnum = IncidentDashboardEnum.SeriousIncidents,
                                SeriousIncidentAccidentDto = dto,
                                BackgroundColor = dto?.Workflow?.PersonId == ApplicationContext.CurrentLoggedInUsedId ? Color.FromHex("#FFFFD4") : Color.White,
                                CreatedByWithDate = GetFormattedDate(dto?.DateOfSeriousIncident) == "Not provided" ? "Created by " + dto?.CreatedBy?.FirstName + " " : "Created by " + dto?.CreatedBy?.FirstName + " " + GetFormattedDate(dto?.DateOfSeriousIncident)
                            };
                            incidents.Add(incident);
                        }
                        break;
                    }
            }
            // After this, both references point to the same list object, so the first filter
            // starts from the whole set.
            Incidents = incidents;
            _totalIncidents = Incidents;
            UpdateVisibilities();
        }

        /// <summary>
        /// Public reload entry, used by the sync command and handed to the add-form views as a
        /// callback. Because it is async void, callers cannot await it: it returns at its first
        /// await and the load finishes later.
        /// </summary>
        public async void RefreshIncidents(IncidentDashboardEnum incidentDashboardenum)
        {
            BusyCounter++;
            Incidents = new List<IncidentModel>();
            await LoadIncidents(incidentDashboardenum);
            BusyCounter--;
        }

        /// <summary>
        /// Returns, as text, the whole years between the birth date and today, or null when there
        /// is no date. The year difference is reduced by one if this year's birthday has not come
        /// yet. For someone born ten years before this year whose birthday falls later this year,
        /// the difference is 10; today minus 10 years is still before the birth date, so the result
        /// is 9.
        /// </summary>
        private string GetAge(DateTimeOffset? date)
        {
            if (date == null)
            {
                return null;
            }

            var today = DateTime.Today;
            // The time of day is dropped so that the comparison below is between whole dates.
            var dateOfBirth = date.Value.Date;
            var calculatedAge = today.Year - dateOfBirth.Year;
            if (dateOfBirth > today.AddYears(-calculatedAge))
            {
                calculatedAge--;
            }
            return calculatedAge.ToString();
        }

        /// <summary>
        /// Formats as the day without a leading zero, the abbreviated month name in the current
        /// culture, and a four-digit year. A null date gives "Not provided", the exact text the
        /// CreatedByWithDate expressions compare against. A formatting error is logged and gives
        /// null.
        /// </summary>
        private string GetFormattedDate(DateTimeOffset? date)
        {
            try
            {
                string dateFormat = "d MMM yyyy";
                return date.HasValue ? date.Value.ToString(dateFormat) : "Not provided";
            }
            catch (Exception ex)
            {
                LoggingManager.Error(ex);
                return null;
            }
        }

        /// <summary>
        /// Maps a workflow state colour name to a Xamarin.Forms colour. Matching is exact and
        /// case-sensitive, so only the five lower-case names are recognised; "Blue", an unknown
        /// name, null or blank text all give DimGray.
        /// </summary>
        private Color GetColor(string color)
        {
            if (string.IsNullOrEmpty(color) || string.IsNullOrWhiteSpace(color))
            {
                return Color.DimGray;
            }
            else
            {
                if (color == "blue")
                {
                    return Color.Blue;
                }
                else if (color == "red")
                {
                    return Color.Red;
                }
                else if (color == "green")
                {
                    return Color.Green;
                }
                else if (color == "orange")
                {
                    return Color.Orange;
                }
                else if (color == "purple")
                {
                    return Color.Purple;
                }
                else
                {
                    return Color.DimGray;
                }
            }
        }

        /// <summary>
        /// Filters against _totalIncidents rather than the current Incidents, so choosing a
        /// household replaces any village or user filter instead of narrowing it. Matching ignores
        /// case through ToLower, and rows with no household name never match.
        /// </summary>
        private void DoFilterForHouseHold()
        {
            // An empty SearchText, the "All households" entry, or an already empty Incidents list
            // all take the else branch, which restores every row. So after a village or user
            // filter has emptied the list, a household choice shows the full list rather than
            // filtering it.
            if (!string.IsNullOrEmpty(SearchText) &&
                      Incidents != null &&
                      Incidents.Any() && SearchText != "All households")
            {
                if (_totalIncidents != null && _totalIncidents.Count > 0)
                {
                    var filteredRecords = _totalIncidents.Where(x => x.HouseholdName?.ToLower() == SearchText.ToLower()).ToList();
                    if (filteredRecords.Count > 0)
                    {
                        Incidents = filteredRecords;
                        UpdateVisibilities();
                    }
                    else
                    {
                        // Unlike the village and user filters, a miss here leaves Incidents as it
                        // was and only swaps the list for the alert.
                        AlertVisibility = true;
                        IncidentsListVisibility = false;
                        AlertMessage = "No matches found";
                    }
                }
                else
                {
                    // Reached when the shown list has rows but the full list is null or empty. The
                    // shown rows are kept and only the alert is displayed.
                    AlertVisibility = true;
                    IncidentsListVisibility = false;
                    AlertMessage = "No matches found";
                }
            }
            else
            {
                Incidents = _totalIncidents;
                UpdateVisibilities();
            }
        }

        /// <summary>
        /// Same flow as DoFilterForHouseHold, matched on HomeName, with "All villages" as the
        /// no-filter entry.
        /// </summary>
        private void DoFilterForVillage()
        {
            if (!string.IsNullOrEmpty(SearchText) &&
                      Incidents != null &&
                      Incidents.Any() && SearchText != "All villages")
            {
                if (_totalIncidents != null && _totalIncidents.Count > 0)
                {
                    var filteredRecords = _totalIncidents.Where(x => x.HomeName?.ToLower() == SearchText.ToLower()).ToList();
                    if (filteredRecords.Count > 0)
                    {
                        Incidents = filteredRecords;
                        UpdateVisibilities();
                    }
                    else
                    {
                        // A miss empties Incidents, so the next filter of any kind takes its else
                        // branch and restores the full list.
                        Incidents = new List<IncidentModel>();
                        AlertVisibility = true;
                        IncidentsListVisibility = false;
                        AlertMessage = "No matches found";
                    }
                }
                else
                {
                    AlertVisibility = true;
                    IncidentsListVisibility = false;
                    AlertMessage = "No matches found";
                }
            }
            else
            {
                Incidents = _totalIncidents;
                UpdateVisibilities();
            }
        }

        /// <summary>
        /// Same flow again, matched on the service user's FirstName, which is also what the user
        /// popover lists.
        /// </summary>
        private void DoFilterForUser()
        {
            if (!string.IsNullOrEmpty(SearchText) &&
                      Incidents != null &&
                      Incidents.Any() && SearchText != "All service users")
            {
                if (_totalIncidents != null && _totalIncidents.Count > 0)
                {
                    var filteredRecords = _totalIncidents.Where(x => x.FirstName?.ToLower() == SearchText.ToLower()).ToList();
                    if (filteredRecords.Count > 0)
                    {
                        Incidents = filteredRecords;
                        UpdateVisibilities();
                    }
                    else
                    {
                        Incidents = new List<IncidentModel>();
                        AlertVisibility = true;
                        IncidentsListVisibility = false;
                        AlertMessage = "No matches found";
                    }
                }
                else
                {
                    AlertVisibility = true;
                    IncidentsListVisibility = false;
                    AlertMessage = "No matches found";
                }
            }
            else
            {
                Incidents = _totalIncidents;
                UpdateVisibilities();
            }
        }

        /// <summary>
        /// Pushes local data to the server, then reloads the current tab. RefreshIncidents is not
        /// awaited, so the list is set visible and BusyCounter lowered while the reload may still
        /// be running. The reload raises and lowers BusyCounter itself, and LoadIncidents sets the
        /// list visibility again when it ends.
        /// </summary>
        private async void SyncCommandHandler()
        {
            if (NetworkConnectionIdentifier.NetworkConnectionStatus())
            {
                IncidentsListVisibility = false;
                Message = "Syncing data";
                BusyCounter++;
                await IncidentAccidentService.Instance.SyncData();
                RefreshIncidents(CurrentTab);
                IncidentsListVisibility = true;
                BusyCounter--;
            }
            else
            {
                // When offline, the user is told and no state is changed.
                await Helper.InformUser("Sorry! Unable to sync data due to no internet connection.");
            }
        }

        /// <summary>
        /// Opens the add form matching CurrentTab. The incident and hospital forms receive
        /// RefreshIncidents so they can reload the dashboard, while the serious-incident form gets
        /// no callback. Any other CurrentTab value does nothing.
        /// </summary>
        private async void AddNewIncidentCommandHandler()
        {
            if (CurrentTab == IncidentDashboardEnum.IncidentAccident)
            {
                await Helper.NavigateToAsync(new AddNewIncidentView(RefreshIncidents), _navigation);
            }
            else if (CurrentTab == IncidentDashboardEnum.AdmissionToHospital)
            {
                await Helper.NavigateToAsync(new AddNewAdmissionToHospitalView(RefreshIncidents), _navigation);
            }
            else if (CurrentTab == IncidentDashboardEnum.SeriousIncidents)
            {
                await Helper.NavigateToAsync(new AddNewSeriousIncidentFormsView(), _navigation);
            }
        }

        /// <summary>
        /// Shows the alert when Incidents is null or empty. When Incidents is set, the list is
        /// shown only if it has rows; with a null Incidents, the list visibility is left as it was.
        /// AlertMessage is set to "No Forms..." on every call, even when the alert stays hidden,
        /// which also replaces any earlier "No matches found" text.
        /// </summary>
        private void UpdateVisibilities()
        {
            AlertVisibility = Incidents == null || Incidents?.Count <= 0;
            AlertMessage = "No Forms...";
            if (Incidents != null)
            {
                IncidentsListVisibility = Incidents.Any();
            }
        }

        /// <summary>
        /// Marks the household icon as selected and opens its popover. Done or Cancel restores the
        /// unselected icon.
        /// </summary>
        private void HouseholdFilterCommandHandler()
        {
            HouseholdImageSource = "selcetdhouse.png";
            HouseholdVisibility = true;
        }

        private void HouseholdPopOverCancelCommandHandler()
        {
            HouseholdImageSource = "unselectedhouse.png";
            HouseholdVisibility = false;
        }

        /// <summary>
        /// Applies the chosen household, then resets the icon and closes the popover. Cancel closes
        /// it without filtering.
        /// </summary>
        private void HouseholdPopOverDoneCommandHandler()
        {
            DoFilterForHouseHold();
            HouseholdImageSource = "unselectedhouse.png";
            HouseholdVisibility = false;
        }

        /// <summary>
        /// Applies the village choice before resetting the icon and closing the popover.
        /// </summary>
        private void VillagedPopOverDoneCommandHandler()
        {
            DoFilterForVillage();
            VillagesImageSource = "unselectedvillage.png";
            VillageVisibility = false;
        }

        private void VillagedPopOverCancelCommandHandler()
        {
            VillagesImageSource = "unselectedvillage.png";
            VillageVisibility = false;
        }

        /// <summary>
        /// Marks the village icon as selected and opens its popover.
        /// </summary>
        private void VillageFiltterCommandHandler()
        {
            VillagesImageSource = "selectedvillage.png";
            VillageVisibility = true;
        }

        /// <summary>
        /// Applies the service-user choice, then resets the icon and closes the popover.
        /// </summary>
        private void UsersPopOverDoneCommandHandler()
        {
            DoFilterForUser();
            UsersImageSource = "unselecteduser.png";
            UserVisibility = false;
        }

        private void UsersPopOverCancelCommandHandler()
        {
            UsersImageSource = "unselecteduser.png";
            UserVisibility = false;
        }

        /// <summary>
        /// Marks the service-user icon as selected and opens its popover.
        /// </summary>
        private void UsersFilterCommandHandler()
        {
            UsersImageSource = "selecteduser.png";
            UserVisibility = true;
        }
    }
}
