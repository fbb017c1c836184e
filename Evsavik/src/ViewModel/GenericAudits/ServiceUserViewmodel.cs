/*
 * Keeps every service user of the user's homes in _allServiceUsers and rebuilds the visible list
 * from it each time SelectedHome is set, so switching homes never calls the service again.
 * InitializeData runs from the constructor without being awaited, and again each time the create
 * page disappears; on a reload it keeps the home already selected when that home is still listed.
 * The add command copies the selected home into ApplicationContext before opening the create page.
 * BusyCounter is set to 1 and back to 0 rather than counted, so the first of two overlapping calls
 * to finish sets it back to 0 while the other still runs.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Evsavik.Dtos;
using Evsavik.Helpers;
using Evsavik.Services;
using Evsavik.ViewModel.Base;
using Evsavik.Views.IncidentBoard;
using Xamarin.Forms;

namespace Evsavik.ViewModel.GenericAudits
{
    /// <summary>
    /// Backs the service users page of the dashboard menu: the user's homes, the service users of
    /// the selected home, and the add button that opens the create page for that home.
    /// </summary>
    public class ServiceUserViewmodel : ViewModelBase
    {
        #region Fields

        private string _title;
        private string _addServiceUserText;
        private bool _serviceUsersListVisibility;
        private bool _alertVisibility;
        private HomeListItem _selectedHome;
        private List<HomeListItem> _homesList;
        private List<ServiceUserDto> _serviceUsersList;
        /// <summary>
        /// Starts empty, so a filter run before the first load gives an empty list; each load
        /// replaces it whole.
        /// </summary>
        private List<ServiceUserDto> _allServiceUsers = new List<ServiceUserDto>();

        #endregion

        #region Constructor

        public ServiceUserViewmodel()
        {
            try
            {
                LoggingManager.Enter("ServiceUserViewmodel-Constructor", "ServiceUserViewmodel");
                AddServiceUserCommand = new AsyncRelayCommand(AddServiceUserCommandHandler);
                // The returned task is not awaited, so the constructor returns before any data
                // arrives; failures after its first await are caught inside InitializeData, not by
                // the catch below.
                InitializeData();
                LoggingManager.Exit("ServiceUserViewmodel-Constructor", "ServiceUserViewmodel");
            }
            catch (Exception ex)
            {
                LoggingManager.Error(ex);
            }
        }

        #endregion

        #region Properties

        public AsyncRelayCommand AddServiceUserCommand { get; set; }

        public string Title
        {
            get { return _title; }
            set
            {
                _title = value;
                OnPropertyChanged(nameof(Title));
            }
        }

        public string AddServiceUserText
        {
            get { return _addServiceUserText; }
            set
            {
                _addServiceUserText = value;
                OnPropertyChanged(nameof(AddServiceUserText));
            }
        }

        public bool ServiceUsersListVisibility
        {
            get { return _serviceUsersListVisibility; }
            set
            {
                _serviceUsersListVisibility = value;
                OnPropertyChanged(nameof(ServiceUsersListVisibility));
            }
        }

        public bool AlertVisibility
        {
            get { return _alertVisibility; }
            set
            {
                _alertVisibility = value;
                OnPropertyChanged(nameof(AlertVisibility));
            }
        }

        public List<HomeListItem> HomesList
        {
            get { return _homesList; }
            set
            {
                _homesList = value;
                OnPropertyChanged(nameof(HomesList));
            }
        }

        public HomeListItem SelectedHome
        {
            get { return _selectedHome; }
            set
            {
                _selectedHome = value;
                OnPropertyChanged(nameof(SelectedHome));
                // Every assignment, including the one in InitializeData, rebuilds ServiceUsersList
                // from _allServiceUsers, so the service users must be loaded before a home is set.
                FilterServiceUsersBySelectedHome();
            }
        }

        public List<ServiceUserDto> ServiceUsersList
        {
            get { return _serviceUsersList; }
            set
            {
                _serviceUsersList = value;
                OnPropertyChanged(nameof(ServiceUsersList));
            }
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Loads the homes and all service users, then shows those of the current home (or of the
        /// first home when the current one is not in the list).
        /// </summary>
        public override async Task InitializeData()
        {
            try
            {
                LoggingManager.Enter(nameof(InitializeData), "ServiceUserViewmodel");
                BusyCounter = 1;
                // When no soft labels are configured the title falls back to ResidentLabelString.
                var softLabels = await LoadConfiguredSoftLabels();
                if (softLabels != null)
                {
                    Title = softLabels.PluralServiceUserLabel;
                }
                else
                {
                    Title = ResidentLabelString;
                }
                AddServiceUserText = "Add " + ResidentLabelString;

                var serviceUsers = await GenericAuditService.Instance.GetServiceUsers();
                // A null reply becomes an empty list, so the filter later shows the alert instead
                // of failing.
                _allServiceUsers = serviceUsers ?? new List<ServiceUserDto>();

                // Homes are fetched after the service users because setting SelectedHome below
                // filters at once.
                var homes = await GenericAuditService.Instance.GetServiceUserHomes();
                if (homes != null && homes.Count > 0)
                {
                    // Names are converted in place before sorting, so the order follows the
                    // sentence-case names that are shown.
                    homes.ForEach(x => x.Name = Helper.ConvertStringToSentanceCase(x.Name));
                    // Read before HomesList is replaced. On the first load SelectedHome is null
                    // and the app's current home is used; on a reload the picked home wins.
                    // Example: picked id 7, homes reload with ids 4 and 7, so 7 is selected again;
                    // if 7 is gone, the first home by name is.
                    var selectedHomeId = SelectedHome != null ? SelectedHome.Id : ApplicationContext.CurrentHomeId;
                    HomesList = homes.OrderBy(x => x.Name).ToList();
                    // HomesList[0] cannot fail here because the list was checked to hold at least
                    // one home.
                    SelectedHome = HomesList.FirstOrDefault(x => x.Id == selectedHomeId) ?? HomesList[0];
                }
                else
                {
                    HomesList = new List<HomeListItem>();
                    // No home is set on this path, so the setter does not filter and the filter is
                    // called directly; with no home ever selected it shows every loaded service
                    // user.
                    FilterServiceUsersBySelectedHome();
                }
                LoggingManager.Exit(nameof(InitializeData), "ServiceUserViewmodel");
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

        #endregion

        #region Private Methods

        /// <summary>
        /// Shows the service users of the selected home, by name; without a selected home all are
        /// shown.
        /// </summary>
        private void FilterServiceUsersBySelectedHome()
        {
            try
            {
                var serviceUsers = _allServiceUsers ?? new List<ServiceUserDto>();
                if (SelectedHome != null)
                {
                    serviceUsers = serviceUsers.Where(x => x.HomeId == SelectedHome.Id).ToList();
                }
                // Fills FullName on the shared objects, so the value stays in _allServiceUsers.
                // Example: FirstName "Ann", LastName "Lee" and a blank FullName give "Ann Lee"; a
                // null LastName gives "Ann ".
                serviceUsers.ForEach(x =>
                {
                    if (string.IsNullOrWhiteSpace(x.FullName))
                    {
                        x.FullName = x.FirstName + " " + x.LastName;
                    }
                });
                ServiceUsersList = serviceUsers.OrderBy(x => x.FullName).ToList();
                // Exactly one of the list and the empty-list alert is visible.
                ServiceUsersListVisibility = ServiceUsersList.Count > 0;
                AlertVisibility = !ServiceUsersListVisibility;
            }
            catch (Exception ex)
            {
                LoggingManager.Error(ex);
            }
        }

        /// <summary>
        /// Opens the create page for the selected home when the user may manage service users; the
        /// list is loaded again when that page closes.
        /// </summary>
        private async Task AddServiceUserCommandHandler()
        {
            try
            {
                LoggingManager.Enter(nameof(AddServiceUserCommandHandler), "ServiceUserViewmodel");
                BusyCounter = 1;
                var accessible = await PermissionsService.Instance.IsUserAccessableToTheFeature("ServiceUserManagement");
                if (accessible)
                {
                    if (SelectedHome != null)
                    {
                        // The selected home becomes the app-wide current home before the create
                        // page opens.
                        ApplicationContext.CurrentHomeId = SelectedHome.Id;
                        ApplicationContext.CurrentHomeName = SelectedHome.Name;
                    }
                    var createServiceUserView = new CreateServiceUserView(null);
                    // A handler is added to each new page instance, and the list reloads whenever
                    // that page disappears, whether or not a service user was saved.
                    createServiceUserView.Disappearing += async (sender, e) => await InitializeData();
                    await Helper.NavigateToAsync(createServiceUserView, GetNavigation());
                }
                else
                {
                    await Helper.InformUser("You do not have permissions to create a new " + ResidentLabelString);
                }
                LoggingManager.Exit(nameof(AddServiceUserCommandHandler), "ServiceUserViewmodel");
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

        /// <summary>
        /// The page is the detail of the dashboard's master-detail page, so pushes go through the
        /// detail's navigation.
        /// </summary>
        private INavigation GetNavigation()
        {
            var mainPage = Application.Current.MainPage;
            // When the main page is a master-detail page with a detail, pushes go to the detail's
            // stack; otherwise they go to the main page's own navigation.
            if (mainPage is MasterDetailPage masterDetailPage && masterDetailPage.Detail != null)
            {
                return masterDetailPage.Detail.Navigation;
            }
            return mainPage.Navigation;
        }

        #endregion
    }
}
