/*
 * Backs the screen that starts a new incident form. It loads the user's homes into a picker, fills
 * a service-user picker for the chosen home, shows that person's details, and on the checkbox
 * command checks the create permission and saves a new incident record. Loading starts from the
 * constructor on a background task. That task reads homes from the local store, refreshes service
 * users from the service when online, and keeps the local service-user list in a field. Choosing a
 * home filters that list and records the home in ApplicationContext; the command then fills the
 * inherited incident model, saves it and asks the attached view to navigate.
 */
using Evsavik.Helpers;
using Evsavik.Models.IncidentBoard;
using Evsavik.Services.Local;
using Evsavik.Views.IncidentBoard;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace Evsavik.ViewModel.IncidentBoard
{
    public class CreateNewIncidentFormViewModel : ValvodexIncidentFormViewModelBase
    {
        #region Attributes
        /// <summary>
        /// Page name passed to LoggingManager by the permission check; the other methods pass the
        /// same text as a literal.
        /// </summary>
        private string _currentPage = "CreateNewIncidentFormViewModel";
        /// <summary>
        /// Holds an image file name, "check.png" or "uncheck.png", rather than a bool; the command
        /// handler and CreateNewIncidentForm compare against these exact strings.
        /// </summary>
        private string _isFormRelatedToServiceUser;
        private string _serviceUserNameAndIdentifierAsString;
        private string _homeName;
        private string _roomNumber;
        private string _dateOfBirth;
        private string _serviceUserStartDate;
        private string _serviceUserAge;
        private bool _serviceUserDetailsVisibility;
        /// <summary>
        /// Starts false so the service-user picker stays disabled until a non-empty list is
        /// assigned to ServiceUsersList.
        /// </summary>
        private bool _isServiceUsersPickerEnabled = false;
        private List<HomeListItemModel> _villagesList;
        private List<ServiceUserModel> _serviceUsersList;
        private HomeListItemModel _selectedVillage;
        private ServiceUserModel _selectedServiceUser;
        /// <summary>
        /// Every service user read from the local store by LoadAllVillages, across all homes;
        /// LoadServiceUsersForSelectedHome filters it per home without another store read.
        /// </summary>
        private List<Dtos.IncidentManagement.ServiceUser> _serviceUsersListFromLocal;
        #endregion

        #region Properties
        public string IsFormRelatedToServiceUser
        {
            get
            {
                return _isFormRelatedToServiceUser;

            }
            set
            {
                _isFormRelatedToServiceUser = value;
                OnPropertyChanged("IsFormRelatedToServiceUser");
            }
        }
        public string ServiceUserNameAndIdentifierAsString
        {
            get
            {
                return _serviceUserNameAndIdentifierAsString;
            }
            set
            {
                _serviceUserNameAndIdentifierAsString = value;
                OnPropertyChanged("ServiceUserNameAndIdentifierAsString");
            }
        }
        public string HomeName
        {
            get
            {
                return _homeName;
            }
            set
            {
                _homeName = value;
                OnPropertyChanged("HomeName");
            }
        }
        public string RoomNumber
        {
            get
            {
                return _roomNumber;
            }
            set
            {
                _roomNumber = value;
                OnPropertyChanged("RoomNumber");
            }
        }
        public string DateOfBirth
        {
            get
            {
                return _dateOfBirth;
            }
            set
            {
                _dateOfBirth = value;
                OnPropertyChanged("DateOfBirth");
            }
        }
        public string ServiceUserStartDate
        {
            get
            {
                return _serviceUserStartDate;
            }
            set
            {
                _serviceUserStartDate = value;
                OnPropertyChanged("ServiceUserStartDate");
            }
        }
        public string ServiceUserAge
        {
            get
            {
                return _serviceUserAge;
            }
            set
            {
                _serviceUserAge = value;
                OnPropertyChanged("ServiceUserAge");
            }
        }
        public bool ServiceUserDetailsVisibility
        {
            get
            {
                return _serviceUserDetailsVisibility;
            }
            set
            {
                _serviceUserDetailsVisibility = value;
                OnPropertyChanged("ServiceUserDetailsVisibility");
            }
        }
        public bool IsServiceUserPickerEnabled
        {
            get
            {
                return _isServiceUsersPickerEnabled;
            }
            set
            {
                _isServiceUsersPickerEnabled = value;
                OnPropertyChanged("IsServiceUserPickerEnabled");
            }
        }
        public List<HomeListItemModel> VillagesList
        {
            get
            {
                return _villagesList;
            }
            set
            {
                _villagesList = value;
                OnPropertyChanged("VillagesList");
            }
        }
        public List<ServiceUserModel> ServiceUsersList
        {
            get
            {
                return _serviceUsersList;
            }
            // Assigning the list also switches the picker: it is enabled only for a non-null list
            // with at least one entry, so an empty home leaves nothing to pick.
            set
            {
                _serviceUsersList = value;
                OnPropertyChanged("ServiceUsersList");
                if (ServiceUsersList != null && ServiceUsersList.Count > 0)
                {
                    IsServiceUserPickerEnabled = true;
                }
                else
                {
                    IsServiceUserPickerEnabled = false;
                }
            }
        }
        public HomeListItemModel SelectedVillage
        {
            get
            {
                return _selectedVillage;
            }
            // A non-null home rebuilds the service-user list from the cached field and becomes the
            // current home in ApplicationContext. Clearing the home only hides the detail panel;
            // the other branch's condition is always true there because SelectedVillage is already
            // null.
            set
            {
                _selectedVillage = value;
                OnPropertyChanged("SelectedVillage");
                if (SelectedVillage != null)
                {
                    LoadServiceUsersForSelectedHome(SelectedVillage.Id);
                    ApplicationContext.CurrentHomeId = SelectedVillage.Id;
                }
                else if (SelectedVillage == null || SelectedServiceUser == null)
                {
                    ServiceUserDetailsVisibility = false;
                }
            }
        }
        public ServiceUserModel SelectedServiceUser
        {
            get
            {
                return _selectedServiceUser;
            }
            // Details are loaded only when both a service user and a home are set, because
            // LoadServiceUserDetails reads SelectedVillage.Name; otherwise the detail panel is
            // hidden.
            set
            {
                _selectedServiceUser = value;
                OnPropertyChanged("SelectedServiceUser");
                if (SelectedServiceUser != null && SelectedVillage != null)
                {
                    LoadServiceUserDetails(SelectedServiceUser);
                }
                else
                {
                    ServiceUserDetailsVisibility = false;
                }
            }
        }
        public RelayCommand NonServiceUserFormCommand { get; set; }
        /// <summary>
        /// Set by the view itself; the command handler calls MoveToIncidetDetailsView on it after
        /// saving, so it must be assigned before the command can run.
        /// </summary>
        public CreateNewIncidentFormView CreateNewIncidentFormView { get; set; }
        #endregion

        #region Constructor
        public CreateNewIncidentFormViewModel()
        {

            try
            {
                LoggingManager.Enter("CreateNewIncidentFormViewModel-Constructor", "CreateNewIncidentFormViewModel");
                // Runs InitializeData on the thread pool without awaiting it, so the constructor
                // returns before homes are loaded and the property setters below may run before or
                // alongside that load.
                Task.Run(() => InitializeData()).ConfigureAwait(false);
                // The checkbox starts unticked and the detail panel hidden until a service user is
                // chosen.
                IsFormRelatedToServiceUser = "uncheck.png";
                ServiceUserDetailsVisibility = false;
                NonServiceUserFormCommand = new RelayCommand(NonServiceUserFormCommandHandler);

                LoggingManager.Exit("CreateNewIncidentFormViewModel-Constructor", "CreateNewIncidentFormViewModel");
            }
            catch (Exception ex)
            {
                LoggingManager.Error(ex);
            }
        }

        #endregion

        #region Commands Handlers
        /// <summary>
        /// Loads soft labels first, then homes and service users, keeping BusyCounter at 1 for the
        /// whole load and resetting it to 0 on success or failure.
        /// </summary>
        public override async Task InitializeData()
        {
            try
            {
                LoggingManager.Enter("CreateNewIncidentFormViewModel-InitializeData", "CreateNewIncidentFormViewModel");
                BusyCounter = 1;

                await LoadConfiguredSoftLabels();
                await LoadAllVillages();
                BusyCounter = 0;

                LoggingManager.Exit("CreateNewIncidentFormViewModel-InitializeData", "CreateNewIncidentFormViewModel");
            }
            catch (Exception ex)
            {
                BusyCounter = 0;
                LoggingManager.Error(ex);
            }
        }
        /// <summary>
        /// Toggles the checkbox image. Unticking only resets the image. Ticking sets busy, checks
        /// the create permission, and on refusal restores "uncheck.png" and informs the user.
        /// Otherwise it saves a new incident marked as not related to a service user and navigates.
        /// Nothing happens while no home is selected, since both the permission lookup and the save
        /// use SelectedVillage.Id.
        /// </summary>
        private async void NonServiceUserFormCommandHandler()
        {
            try
            {
                LoggingManager.Enter("NonServiceUserFormCommandHandler", "CreateNewIncidentFormViewModel");
                if (SelectedVillage == null)
                {
                    return;
                }
                if (IsFormRelatedToServiceUser == "check.png")
                {
                    IsFormRelatedToServiceUser = "uncheck.png";
                }
                else
                {
                    BusyCounter = 1;
                    IsFormRelatedToServiceUser = "check.png";
                    // The image is set to ticked before the check so CreateNewIncidentForm reads
                    // "check.png" and sets FormNotRelatedToServiceUsers to true.
                    if(await IsUserPermittedToCreateForm()==false)
                    {
                        BusyCounter = 0;
                        IsFormRelatedToServiceUser = "uncheck.png";
                        await Helpers.Helper.InformUser("Access denied!. you do not have permissions to edit this form");
                        return;
                    }
                
                    // CreateNewIncidentForm logs and swallows its own exceptions, so navigation
                    // below still runs after a failed save.
                    await CreateNewIncidentForm();
                    CreateNewIncidentFormView.MoveToIncidetDetailsView();
                    BusyCounter = 0;
                }
                LoggingManager.Exit("NonServiceUserFormCommandHandler", "CreateNewIncidentFormViewModel");
            }
            catch (Exception ex)
            {
                BusyCounter = 0;
                LoggingManager.Error(ex);
            }
        }

        /// <summary>
        /// Returns true only when the permission list contains an entry whose IncidentPermissionId
        /// equals CreateNewForm. Online, the list is fetched for the selected home and written to
        /// the local store; offline, the last stored list is read instead. A null list, an empty
        /// list or any exception yields false.
        /// </summary>
        public async Task<bool> IsUserPermittedToCreateForm()
        {
            try
            {
                LoggingManager.Enter("IsUserPermittedToCreateForm", _currentPage);
                List<Dtos.IncidentUserPermissionDto> userPermittedFeatures = new List<Dtos.IncidentUserPermissionDto>();
                if (Controls.NetworkConnectionIdentifier.NetworkConnectionStatus())
                {
                    // Requires SelectedVillage to be set; a null home throws here and the catch
                    // returns false.
                    userPermittedFeatures = await Services.IncidentBoardService.Instance.GetUserPermissionsBasedOnHomeId(SelectedVillage.Id);
                    await Services.Local.IncidentManagementLocalService.Instance.LoadIncidentUserPermissionsToLocal(userPermittedFeatures);
                }
                else
                {
                    userPermittedFeatures = await Services.Local.IncidentManagementLocalService.Instance.GetIncidentUserPermissionsFromLocal();
                }
                if (userPermittedFeatures == null)
                {
                    return false;
                }
                if (userPermittedFeatures.Count == 0)
                {
                    return false;
                } else if (userPermittedFeatures.Count > 0)
                {
                    if(userPermittedFeatures.FirstOrDefault(x => x.IncidentPermissionId == (int)Constants.Enums.IncidentPermissions.CreateNewForm) == null)
                    {
                        return false;
                    }
                }
                LoggingManager.Exit("IsUserPermittedToCreateForm", _currentPage);
                return true;
            }
            catch (Exception ex)
            {
                LoggingManager.Error(ex);
                return false;
            }
        }
        #endregion

        #region CustomMethods
        /// <summary>
        /// Reads homes from the local store, converts them to models and rewrites each name with
        /// ConvertStringToSentanceCase. If the store returns null, Select throws; the outer catch
        /// logs it and leaves _serviceUsersListFromLocal unchanged.
        /// </summary>
        private async Task LoadAllVillages()
        {
            try
            {
                LoggingManager.Enter("LoadAllVillages", "CreateNewIncidentFormViewModel");
                List<Dtos.HomeListItem> villagesListDto = await Services.Local.IncidentManagementLocalService.Instance.GetAllUserHomesFromLocal();
                VillagesList = villagesListDto.Select(Services.Local.IncidentManagementLocalService.Instance.ConvertUserHomesDtoToModel).ToList();
                VillagesList.ForEach(x => { x.Name = Helpers.Helper.ConvertStringToSentanceCase(x.Name); });
                // The remote refresh runs only with a network connection and at least one home;
                // offline, the service users already in the local store are used as they are.
                if (Controls.NetworkConnectionIdentifier.NetworkConnectionStatus() && (VillagesList != null && VillagesList.Count > 0))
                {
                    // Builds a comma-separated id list for one service call, for example homes
                    // with ids 3, 7 and 12 give "3,7,12".
                    string homes = string.Empty;
                    foreach (var home in VillagesList)
                    {
                        if (string.IsNullOrWhiteSpace(homes))
                        {
                            homes = home.Id.ToString();
                        }
                        else
                        {
                            homes = homes + "," + home.Id.ToString();
                        }
                    }
                    // A failed remote fetch is logged here so the local read below still runs and
                    // the pickers can work from earlier stored data.
                    try
                    {
                        List<Dtos.IncidentManagement.ServiceUser> serviceUserList = await Services.IncidentBoardService.Instance.GetServiceUsersByHomes(homes);
                        // The local store is written only when the service returns at least one
                        // service user, so an empty or null response never replaces what is
                        // stored.
                        if (serviceUserList != null && serviceUserList.Count > 0)
                        {
                            await Services.Local.IncidentManagementLocalService.Instance.LoadServiceUsersToLocal(serviceUserList);
                        }
                    }
                    catch (Exception ex)
                    {
                        LoggingManager.Error(ex);
                    }
                }
                // Always reads back from the local store, including after a fresh download, so
                // online and offline paths fill the cache field the same way.
                List<Dtos.IncidentManagement.ServiceUser> serviceUsersListFromLocal = await Services.Local.IncidentManagementLocalService.Instance.GetServiceUsersFromLocal();
                _serviceUsersListFromLocal = serviceUsersListFromLocal;

                LoggingManager.Exit("LoadAllVillages", "CreateNewIncidentFormViewModel");
            }
            catch (Exception ex)
            {
                LoggingManager.Error(ex);
            }
        }
        /// <summary>
        /// Keeps only service users of the given home who are not archived, converts them to
        /// models, sorts by first name and sentence-cases the display name. When the cached list is
        /// null or empty, ServiceUsersList is left as it was.
        /// </summary>
        private void LoadServiceUsersForSelectedHome(int homeId)
        {
            try
            {
                LoggingManager.Enter("LoadServiceUsersForSelectedHome", "CreateNewIncidentFormViewModel");
                if ((_serviceUsersListFromLocal != null && _serviceUsersListFromLocal.Count > 0))
                {
                    ServiceUsersList = _serviceUsersListFromLocal.Where(x => x.HomeId == homeId && x.IsArchived == false).ToList()
                        .Select(Services.Local.IncidentManagementLocalService.Instance.ConvertServiceUserDtoToModel)
                        .OrderBy(x => x.FirstName).ToList();
                    ServiceUsersList.ForEach(x => x.ServiceUserName = Helpers.Helper.ConvertStringToSentanceCase(x.ServiceUserName));
                }
                LoggingManager.Exit("LoadServiceUsersForSelectedHome", "CreateNewIncidentFormViewModel");
            }
            catch (Exception ex)
            {
                LoggingManager.Error(ex);
            }
        }
        /// <summary>
        /// Fills the read-only detail fields from the chosen service user and then shows the panel;
        /// it expects SelectedVillage to be non-null, which the SelectedServiceUser setter checks
        /// before calling.
        /// </summary>
        private void LoadServiceUserDetails(ServiceUserModel serviceUser)
        {
            try
            {
                if (serviceUser == null)
                {
                    return;
                }
                LoggingManager.Enter("LoadServiceUserDetails", "CreateNewIncidentFormViewModel");
                // The identifier is appended in parentheses with no space before it, for example
                // "Ann Lee(X12)"; without an identifier only first and last name are shown.
                if (!string.IsNullOrWhiteSpace(serviceUser.UniqueIdentifier))
                {
                    ServiceUserNameAndIdentifierAsString = serviceUser.FirstName + " " + serviceUser.LastName + "(" + serviceUser.UniqueIdentifier + ")";

                }
                else
                {
                    ServiceUserNameAndIdentifierAsString = serviceUser.FirstName + " " + serviceUser.LastName;
                }

                HomeName = SelectedVillage.Name;
                RoomNumber = serviceUser.RoomNumber;
                // Dates are converted to local time and formatted as day.month.year; a missing
                // date of birth leaves DateOfBirth null.
                DateOfBirth = serviceUser.DateOfBirth?.ToLocalTime().DateTime.ToString("dd.MM.yyyy");
                ServiceUserStartDate = serviceUser.DateBeganUsingService.ToLocalTime().DateTime.ToString("dd.MM.yyyy");
                // Age comes from calendar years only. Birth year minus current year is negative,
                // so the minus sign is stripped: a birth year 40 before the current one gives
                // "-40", shown as "40". With no date of birth, the nullable result prints as an
                // empty string.
                var curryear = serviceUser.DateOfBirth?.Year;
                var now = DateTime.Now.Year;
                ServiceUserAge = (curryear - now).ToString();
                if (ServiceUserAge.Contains("-"))
                {
                    ServiceUserAge = ServiceUserAge.Replace("-", string.Empty);
                }
                ServiceUserDetailsVisibility = true;
                LoggingManager.Exit("LoadServiceUserDetails", "CreateNewIncidentFormViewModel");
            }
            catch (Exception ex)
            {
                LoggingManager.Error(ex);
            }
        }
        /// <summary>
        /// Creates the inherited incident model if none exists, stamps it with the selected home
        /// and the checkbox state, and saves it through SaveValvodexIncidentAccident. A service
        /// user id is attached only when the form is not marked as unrelated to service users, and
        /// it is null if no service user is selected.
        /// </summary>
        public async Task CreateNewIncidentForm()
        {
            try
            {
                LoggingManager.Enter("CreateNewIncidentForm", "CreateNewIncidentFormViewModel");
                if (ValvodexIncidentAccidentModel == null)
                {
                    ValvodexIncidentAccidentModel = new ValvodexIncidentAccidentModel();
                }
                ValvodexIncidentAccidentModel.HomeId = SelectedVillage.Id;
                ApplicationContext.CurrentHomeId = SelectedVillage.Id;
                ValvodexIncidentAccidentModel.FormNotRelatedToServiceUsers = new bool?(IsFormRelatedToServiceUser == "check.png");
                // IsActive is cleared to null on every save from this screen, including when an
                // existing model is reused.
                ValvodexIncidentAccidentModel.IsActive = null;
                if (!Convert.ToBoolean(ValvodexIncidentAccidentModel.FormNotRelatedToServiceUsers))
                {
                    ValvodexIncidentAccidentModel.ServiceUserId = SelectedServiceUser?.Id;
                }
                await SaveValvodexIncidentAccident(false);
                LoggingManager.Exit("CreateNewIncidentForm", "CreateNewIncidentFormViewModel");
            }
            catch (Exception ex)
            {
                LoggingManager.Error(ex);
            }
        }
        #endregion
    }
}
