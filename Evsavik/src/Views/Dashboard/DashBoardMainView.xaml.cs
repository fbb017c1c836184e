/*
 * Hosts the app's main menu-and-content page and swaps its Detail page according to the menu entry
 * the user picks. The constructor builds a view model that holds a reference back to this page and
 * shows the home view. OnAppearing then prepares the local database and loads the menu data.
 * OnMenuSelected maps the tapped entry's name to one of the GoTo methods. Each GoTo method picks a
 * target page, sometimes after checking connectivity and the user's homes, and wraps it in a
 * navigation page. It then closes the menu pane.
 */
using Evsavik.Controls;
using Evsavik.Dal;
using Evsavik.Dal.Entities;
using Evsavik.Dal.Entities.Audits;
using Evsavik.Helpers;
using static Evsavik.Helpers.SimpleInjector;
using Evsavik.Interfaces;
using Evsavik.Models;
using Evsavik.Services;
using Evsavik.Services.Local;
using Evsavik.Services.Local.AuditLocalServices;
using Evsavik.ViewModel.Account;
using Evsavik.Views.Account;
using Evsavik.Views.Audit;
using Evsavik.Views.GenericAudits;
using Evsavik.Views.GenericAuditsDashboard;
using Evsavik.Views.IncidentBoard;
using System;
using System.Linq;
using Environment = System.Environment;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Evsavik.Views.Dashboard
{
    public partial class DashBoardMainView : MasterDetailPage
    {
        /// <summary>
        /// View model used as the binding context; it also receives this page, so it can reach the
        /// page and its Detail.
        /// </summary>
        DashboardMainViewModel _dashboardMainViewModel;
        /// <summary>
        /// Resolved from the static container in the constructor and used only by GoToLogout for
        /// identity logout.
        /// </summary>
        private readonly IAuthenticationService _authenticationService;
        /// <summary>
        /// Sets the binding context before the view model's back-reference to this page and starts
        /// on the home view with the menu pane closed.
        /// </summary>
        public DashBoardMainView()
        {
            InitializeComponent();
            _dashboardMainViewModel = new DashboardMainViewModel();
            _authenticationService = Container.GetInstance<IAuthenticationService>();
            BindingContext = _dashboardMainViewModel;
            _dashboardMainViewModel.DashBoardMainView = this;
            NavigationPage.SetHasBackButton(this, false);
            // Throughout this page, iOS gets a gradient-header navigation page with identical left
            // and right colours, while other platforms get a plain NavigationPage.
            if (Device.RuntimePlatform=="iOS")
            {
                Detail = new NavigationPageGradientHeader(new HomeView()) { LeftColor = Color.FromHex("#0b1d35"), RightColor = Color.FromHex("#0b1d35") };
            }
            else { 
                Detail = new NavigationPage(new HomeView());
            }
            // IsPresented false keeps the menu pane of the MasterDetailPage hidden, so the detail
            // page is what the user sees.
            IsPresented = false;
        }
        /// <summary>
        /// Being async void, nothing awaits this method, so every exception has to be caught here.
        /// The catch resets the busy counter so the busy state does not stay on after a failure.
        /// </summary>
        protected override async void OnAppearing()
        {
            try
            {
                base.OnAppearing();
                if (_dashboardMainViewModel != null)
                {
                    // The busy counter is raised for the whole start-up sequence and lowered only
                    // after the view model has loaded its data.
                    _dashboardMainViewModel.BusyCounter = 1;
                    // Creates the company logo table only when it is still null, so repeated
                    // appearances reuse the existing table reference.
                    if (LocalDatabaseService.Instance.CompanyLogosTable == null)
                    {
                        LocalDatabaseService.Instance.CompanyLogosTable = await LocalDatabaseService.Instance.EnsureTableExist<CompanyLogoEntity>();
                    }
                    this.Logo.Source = "c360logo.png";
                    // Database initialisation is awaited before InitializeData, so the view
                    // model's loading starts only after Initialize has completed.
                    await LocalDatabaseService.Instance.Initialize();
                    await _dashboardMainViewModel.InitializeData();
                    _dashboardMainViewModel.BusyCounter = 0;
                }
            }
            catch (Exception ex)
            {
                if (_dashboardMainViewModel != null)
                {
                    _dashboardMainViewModel.BusyCounter = 0;
                }
                LoggingManager.Error(ex);
            }
        }
        /// <summary>
        /// Public handler that swaps the detail to the logs view and closes the menu; any exception
        /// is logged instead of thrown.
        /// </summary>
        public void ShowLogsView(object sender, EventArgs e)
        {
            try
            {
                if (Device.RuntimePlatform == "iOS")
                {
                    Detail = new NavigationPageGradientHeader(new LogsView()) { LeftColor = Color.FromHex("#0b1d35"), RightColor = Color.FromHex("#0b1d35") };
                }
                else
                {
                    Detail = new NavigationPage(new LogsView());
                }
                IsPresented = false;
            }
            catch (Exception ex)
            {
                LoggingManager.Error(ex);
            }
        }
        /// <summary>
        /// Routes a tapped menu entry by comparing its display name with fixed labels and, for the
        /// residents entry, with a configurable label stored in the local soft-label table.
        /// </summary>
        private async void OnMenuSelected(object sender, SelectedItemChangedEventArgs e)
        {
            try
            {
                var listView = (ListView)sender;
                var item = listView.SelectedItem as DashboardModel;
                // Soft labels are read before the null check so the configurable residents label
                // is available for the comparison below.
                var localSoftLabels = await LocalDatabaseService.Instance.SoftLabelTable.ToListAsync();
                if (item != null)
                {
                    if (item.ListItemName == "Audits".ToUpper())
                    {
                        await GoToAudits();
                    }
                    else if (item.ListItemName.ToUpper() == "Incident Board".ToUpper())
                    {
                        this.GotoIncidentBoard();
                    }

                    else if (item.ListItemName.ToUpper() == "Logout".ToUpper())
                    {
                        GoToLogout();
                    }
                    else if (localSoftLabels != null && localSoftLabels.Count > 0 && localSoftLabels[0].ServiceUserLabel.ToUpper() == item.ListItemName.ToUpper())
                    {
                        GoToResidentsView();
                    }
                    else if (item.ListItemName == "Mock Inspection - KLOE Wizard")
                    {
                        // Asks the server which version of the mock inspection feature is active;
                        // for "v2" the user is only told to use the web app, and the method
                        // returns before any navigation.
                        string mockinspectionVersion = await GenericAuditLocalServices.Instance.GetSelectedKeyDetailsFromServer("Mock Inspection");
                        if (mockinspectionVersion != null && mockinspectionVersion == "v2")
                        {
                            await Helper.InformUser("Mock Inspections is not currently available on the mobile app as we are working on updating the feature." + Environment.NewLine + "Please conduct your Mock Inspections via the main Web app");
                            return;
                        }
                        await this.GoToMockInspectionHomes();
                    }
                    ((ListView)sender).SelectedItem = null;
                }
            }
            catch (Exception ex)
            {
                LoggingManager.Error(ex);
            }
        }
        /// <summary>
        /// Chooses between a single home's mock inspection list and the homes picker. It uses
        /// server data when a connection exists and the locally cached homes otherwise.
        /// </summary>
        private async Task GoToMockInspectionHomes()
        {
            try
            {
                int homesCount = 0;
                int homeId = 0;
                if (NetworkConnectionIdentifier.NetworkConnectionStatus())
                {
                    // Online, the fetched homes are written to local storage whenever any are
                    // returned, so the offline branch can use them later.
                    var homesListTask = await GenericAuditService.Instance.GetUserHomesForMockInspection(false);
                    if (homesListTask != null && homesListTask.Count > 0)
                    {
                       await GenericAuditLocalServices.Instance.LoadMockInspectionHomesToToLocal(homesListTask);
                    }
                    // Only exactly one home skips the picker. For example, a single home with Id
                    // 12 opens MockInspectionsListView(12), while zero homes or several homes fall
                    // through to MockInspectionHomesView.
                    if (homesListTask != null && homesListTask.Count == 1)
                    {
                        homeId = homesListTask[0].Id;
                        homesCount = 1;
                    }
                }
                else
                {
                    // Offline, the table is created when its reference is still null, and only
                    // rows belonging to the current logged-in user are read.
                    if (LocalDatabaseService.Instance.MockInspectionHomesTable == null)
                    {
                        LocalDatabaseService.Instance.MockInspectionHomesTable = await LocalDatabaseService.Instance.EnsureTableExist<MockInspectionHomesEntity>();
                    }
                    var homesList = await LocalDatabaseService.Instance.MockInspectionHomesTable.Where(x => x.UserId == ApplicationContext.CurrentLoggedInUsedId).ToListAsync();
                    if (homesList.Count == 1)
                    {
                        homeId = homesList[0].Id;
                        homesCount = 1;
                    }
                }
                if (homesCount == 1)
                {
                    if (Device.RuntimePlatform == "iOS")
                    {
                        Detail = new NavigationPageGradientHeader(new Views.MockInspection.MockInspectionsListView(homeId)) { LeftColor = Color.FromHex("#0b1d35"), RightColor = Color.FromHex("#0b1d35") };
                    }
                    else
                    {
                        Detail = new NavigationPage(new Views.MockInspection.MockInspectionsListView(homeId));
                    }
                }
                else
                {
                    if (Device.RuntimePlatform == "iOS")
                    {
                        Detail = new NavigationPageGradientHeader(new Views.MockInspection.MockInspectionHomesView()) { LeftColor = Color.FromHex("#0b1d35"), RightColor = Color.FromHex("#0b1d35") };
                    }
                    else
                    {
                        Detail = new NavigationPage(new Views.MockInspection.MockInspectionHomesView());
                    }

                }
                IsPresented = false;
                _dashboardMainViewModel.BusyCounter = 0;
            }
            catch (Exception ex)
            {
                LoggingManager.Error(ex);
            }
        }
        /// <summary>
        /// Opens the audit area. With exactly one home it records that home as current and opens
        /// the task list directly; otherwise it opens the homes list so the user can choose.
        /// </summary>
        public async Task GoToAudits()
        {
            try
            {
                // Clears any previously selected room so the audit screens start without one.
                ApplicationContext.SelectedRoom = null;
                _dashboardMainViewModel.BusyCounter = 1;
                int homesCount = 0;
                if (NetworkConnectionIdentifier.NetworkConnectionStatus())
                {
                    // Online path: refreshes the local home cache from the server whenever the
                    // server returns at least one home.
                    var homesListTask = await GenericAuditService.Instance.GetUserHomes();
                    if (homesListTask != null && homesListTask.Count > 0)
                    {
                        await HomeVisitLocalService.Instance.LoadHomesInToLocal(homesListTask);
                    }
                    // The current home id and name are only set when there is exactly one home;
                    // with zero or several homes they keep their previous values.
                    if (homesListTask != null && homesListTask.Count == 1)
                    {
                        homesCount = 1;
                        ApplicationContext.CurrentHomeId = homesListTask[0].Id;
                        ApplicationContext.CurrentHomeName = homesListTask[0].Name;
                    }
                }
                else
                {
                    if (LocalDatabaseService.Instance.VillageTable == null)
                    {
                        LocalDatabaseService.Instance.VillageTable = await LocalDatabaseService.Instance.EnsureTableExist<HomeListItemEntity>();
                    }
                    // Offline path: reads the current user's cached homes before removing
                    // duplicate ids from the cache.
                    var homesList = await LocalDatabaseService.Instance.VillageTable.Where(x => x.UserId == ApplicationContext.CurrentLoggedInUsedId ).ToListAsync();
                    // The foreach keeps walking the list it started with even after homesList is
                    // reassigned. For example, ids [5,5,5] give: first pass deletes one copy and
                    // re-reads [5,5]; second pass deletes another and re-reads [5]; third pass
                    // finds a single match and leaves the list alone.
                    foreach (var home in homesList)
                    {
                        if (homesList.Where(x => x.Id == home.Id).ToList().Count > 1)
                        {
                          // Deletes the second row carrying this id, then re-reads the table so
                          // later counts reflect the deletion.
                          await LocalDatabaseService.Instance.DeleteAsync<HomeListItemEntity>(homesList.Where(x => x.Id == home.Id).ToList()[1]);
                            homesList = await LocalDatabaseService.Instance.VillageTable.Where(x => x.UserId == ApplicationContext.CurrentLoggedInUsedId).ToListAsync();
                        }
                    }

                    // The count is taken after duplicates are removed, so several cached copies of
                    // one home still count as a single home.
                    if (homesList.Count==1)
                    {
                        homesCount = 1;
                        ApplicationContext.CurrentHomeId = homesList[0].Id;
                        ApplicationContext.CurrentHomeName = homesList[0].Name;

                    }
                }
                if (homesCount == 1)
                {
                    // Home-related details are downloaded only when online. A failure there is
                    // logged and swallowed, so the task list still opens with whatever data is
                    // already stored locally.
                    if (NetworkConnectionIdentifier.NetworkConnectionStatus())
                    {
                        try
                        {
                            await GenericAuditLocalServices.Instance.LoadAllHomeRelatedDetailsIntoLocal();
                        }
                        catch (Exception ex)
                        {
                            LoggingManager.Error(ex);
                        }
                    }
                    if (Device.RuntimePlatform == "iOS")
                    {
                        Detail = new NavigationPageGradientHeader(new MyTasksView()) { LeftColor = Color.FromHex("#0b1d35"), RightColor = Color.FromHex("#0b1d35") };
                    }
                    else
                    {
                        Detail = new NavigationPage(new MyTasksView());
                    }
                }
                else
                {
                    if (Device.RuntimePlatform == "iOS")
                    { 
                    Detail = new NavigationPageGradientHeader(new GenericAuditsHomesView()) { LeftColor = Color.FromHex("#0b1d35"), RightColor = Color.FromHex("#0b1d35") };
                    }
                    else
                    {
                        Detail = new NavigationPage(new GenericAuditsHomesView());
                    }
                }
                IsPresented = false;
                // The busy counter raised at the start is lowered on the success path here and
                // also in the catch below.
                _dashboardMainViewModel.BusyCounter = 0;
            }
            catch (Exception ex)
            {
                _dashboardMainViewModel.BusyCounter = 0;
                LoggingManager.Error(ex);
            }
        }

        /// <summary>
        /// Clears the selected room before showing the incident board, the same way GoToAudits
        /// does.
        /// </summary>
        private void GotoIncidentBoard()
        {
            try
            {
                ApplicationContext.SelectedRoom = null;
                if (Device.RuntimePlatform == "iOS")
                {
                    Detail = new NavigationPageGradientHeader(new IncidentBoardView()) { LeftColor = Color.FromHex("#0b1d35"), RightColor = Color.FromHex("#0b1d35") };
                }
                else
                {
                    Detail = new NavigationPage(new IncidentBoardView());
                }
                IsPresented = false;
            }
            catch (Exception ex)
            {
                LoggingManager.Error(ex);
            }
        }

        /// <summary>
        /// Logout needs a connection and a yes/no confirmation; offline, the user is only informed
        /// and nothing is cleared.
        /// </summary>
        private async void GoToLogout()
        {
            try
            {
                if (NetworkConnectionIdentifier.NetworkConnectionStatus())
                {
                    bool result = await Helpers.Helper.AskUserYesOrNo("Logout", "Are you sure to logout?");
                    if (result)
                    {
                        _dashboardMainViewModel.BusyCounter = 1;
                        // A missing IdentityLoginMode property counts as false, so the identity
                        // logout call is skipped.
                        bool identityLoginMode = Application.Current.Properties.ContainsKey("IdentityLoginMode") ? (bool)Application.Current.Properties["IdentityLoginMode"] : false;
                        // The token stays null unless the property exists and holds a non-empty
                        // string.
                        string identityLogoutToken = null;
                        if (Application.Current.Properties.ContainsKey("IdentityLogoutToken") && !string.IsNullOrEmpty((string)Application.Current.Properties["IdentityLogoutToken"]))
                        {
                            identityLogoutToken = (string)Application.Current.Properties["IdentityLogoutToken"]; 
                        }
                        // Both values were read into locals before these clearing steps, so the
                        // logout call uses the values that were present before clearing.
                        await LocalDatabaseService.Instance.ClearAllContentInLocalDatabase();
                        await ApplicationPropertiesHelper.ClearLocalCache();
                        if (identityLoginMode)
                        {
                            try
                            {
                                // A failed identity logout is logged and ignored, so the local
                                // data stays cleared and the user still reaches the company page.
                                await _authenticationService.LogoutAsync(identityLogoutToken);
                            }
                            catch (Exception ex)
                            {
                                LoggingManager.Error(ex);
                            }
                        }
                        _dashboardMainViewModel.BusyCounter = 0;

                        // Navigates to the company name page through
                        // Helper.NavigateAndRemoveHistory, passing this page's Navigation object.
                        Helper.NavigateAndRemoveHistory(new CompanyNameSpaceView(),Navigation);
                        IsPresented = false;
                    }
                }
                else
                {
                    await Helpers.Helper.InformUser("You cannot logout without internet");
                }
            }
            catch (Exception ex)
            {
                LoggingManager.Error(ex);
            }
        }
        /// <summary>
        /// Opens the residents (service users) view chosen through the configurable soft label and
        /// closes the menu pane.
        /// </summary>
        private void GoToResidentsView()
        {
            try
            {
                if (Device.RuntimePlatform == "iOS")
                {
                    Detail = new NavigationPageGradientHeader(new ServiceUsersView()) { LeftColor = Color.FromHex("#0b1d35"), RightColor = Color.FromHex("#0b1d35") };
                }
                else
                { 
                    Detail = new NavigationPage(new ServiceUsersView());
                }
                IsPresented = false;
            }
            catch (Exception ex)
            {
                LoggingManager.Error(ex);
            }
        }
    }
}
