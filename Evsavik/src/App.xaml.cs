/*
 * Chooses and replaces the app's root page. At construction it reads the login session saved in
 * Application.Properties, copies it into ApplicationContext when still valid and opens
 * DashBoardMainView, and otherwise opens CompanyNameSpaceView. The static methods rebuild
 * DashBoardMainView with a chosen detail page: MyTasksView for a single home,
 * GenericAuditsHomesView otherwise, or IncidentBoardView. Each of them uses a gradient-header
 * navigation page on iOS and a plain NavigationPage elsewhere. OnStart enables App Center
 * analytics.
 */
using Evsavik.Controls;
using Evsavik.Dal;
using Evsavik.Dtos;
using Evsavik.Helpers;
using Evsavik.Views.Account;
using Evsavik.Views.Dashboard;
using Microsoft.AppCenter;
using Microsoft.AppCenter.Analytics;
using Microsoft.AppCenter.Crashes;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Evsavik.Services;
using Evsavik.Services.Local.AuditLocalServices;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Evsavik.Views.GenericAudits;
using Evsavik.Views.GenericAuditsDashboard;
using Evsavik.Views.IncidentBoard;

namespace Evsavik
{
    public partial class App : Application
    {

        /// <summary>
        /// InitializeComponent runs first so the XAML is loaded before any page is built. The flag
        /// is cleared on every launch before the start page is chosen.
        /// </summary>
        public App()
        {
            InitializeComponent();
            ApplicationContext.IsFromCompletePage = false;
            SetMainPageBasedOnUserLogin();
        }

        /// <summary>
        /// Replaces the root with a bare DashBoardMainView and restores nothing into
        /// ApplicationContext.
        /// </summary>
        public static void SetMainPage()
        {
            Current.MainPage = new DashBoardMainView();
        }

        /// <summary>
        /// Opens the dashboard only when isLogged and MobileAppAccess are stored as true,
        /// CurrentCompanyUrl is non-blank and ExpireTime is later than now. Every other case opens
        /// CompanyNameSpaceView inside a NavigationPage. An exception, such as a missing key or a
        /// stored value of another type, is logged and leaves MainPage unassigned.
        /// </summary>
        private void SetMainPageBasedOnUserLogin()
        {
            try
            {
                if (Device.RuntimePlatform == "iOS")
                {
                    // On iOS the local database is initialized on a thread-pool task that is not
                    // awaited, so the session check below runs without waiting for it.
                    Task.Run(LocalDatabaseService.Instance.Initialize);
                }
                //If user already logged in successfully navigate to dashboard 
                if (Current.Properties.ContainsKey("isLogged") && Current.Properties.ContainsKey("MobileAppAccess") && Current.Properties.ContainsKey("CurrentCompanyUrl")
                    && (bool)Current.Properties["isLogged"] && (bool)Current.Properties["MobileAppAccess"] && !String.IsNullOrWhiteSpace(Convert.ToString(Current.Properties["CurrentCompanyUrl"])))
                {
                    // For example, an expiry stored one minute in the past fails the comparison
                    // below and sends the user to CompanyNameSpaceView.
                    DateTime expireTime = Convert.ToDateTime(Current.Properties["ExpireTime"]);
                    var companyURL = Convert.ToString(Current.Properties["CurrentCompanyUrl"]);
                    //To check session expired or not
                    if (DateTime.Now < expireTime && !string.IsNullOrWhiteSpace(companyURL))
                    {
                        // The session is copied into ApplicationContext before DashBoardMainView
                        // is constructed.
                        ApplicationContext.RoleId = Convert.ToInt32(Current.Properties["RoleId"]);
                        ApplicationContext.AccessToken = Current.Properties["AccessToken"].ToString();
                        ApplicationContext.CurrentLoggedInUsedId = Convert.ToInt32(Current.Properties["CurrentLoggedInUserId"]);
                        ApplicationContext.CurrentLoggedUserName = Current.Properties["CurrentUserName"].ToString();
                        ApplicationContext.CurrentCompanyUrl = companyURL;
                        ApplicationContext.CurrentLoggedUserName = Current.Properties["CurrentUserName"].ToString();
                        MainPage = new DashBoardMainView();
                    }
                    else
                    {
                        MainPage = new NavigationPage(new CompanyNameSpaceView());
                    }
                }
                else
                {
                    MainPage = new NavigationPage(new CompanyNameSpaceView());
                }
            }
            catch(Exception ex)
            {
                LoggingManager.Error(ex);
            }
        }

        /// <summary>
        /// homesCount becomes 1 only when exactly one home is found, and that home is then stored
        /// as the current home. Online the homes come from the service, and offline they come from
        /// the current user's local VillageTable rows. A null or empty list, or several homes,
        /// leave it at 0. Exceptions are logged and the main page is left as it was.
        /// </summary>
        public static async Task SetTabbedPage()
        {
            try
            {
                int homesCount = 0;
                ApplicationContext.IsFromSetTabbedPage = true;
                if (NetworkConnectionIdentifier.NetworkConnectionStatus())
                {
                    List<HomeListItem> listOfHomes = await GenericAuditService.Instance.GetUserHomes();
                    if (listOfHomes != null && listOfHomes.Count == 1)
                    {
                        homesCount = 1;
                        ApplicationContext.CurrentHomeId = listOfHomes[0].Id;
                        ApplicationContext.CurrentHomeName = listOfHomes[0].Name;
                    }
                }
                else
                {
                    var listOfHomesFromLocal = await LocalDatabaseService.Instance.VillageTable.Where(x => x.UserId == ApplicationContext.CurrentLoggedInUsedId).ToListAsync();
                    // Loops over a snapshot copy so that rows can be removed from the list
                    // meanwhile. For each Id found more than once, the second match is deleted
                    // from the database and from the list. For example, Ids [5,5,7] become [5,7],
                    // which is two homes, so homesCount stays 0.
                    foreach (var home in listOfHomesFromLocal.ToList())
                    {
                        var duplicateHomeInLocal = listOfHomesFromLocal.Where(x => x.Id == home.Id).ToList();
                        if (duplicateHomeInLocal.Count > 1)
                        {
                            await LocalDatabaseService.Instance.DeleteAsync(duplicateHomeInLocal[1]);
                            listOfHomesFromLocal.Remove(duplicateHomeInLocal[1]);
                        }
                    }
                    if (listOfHomesFromLocal.Count == 1)
                    {
                        homesCount = 1;
                        ApplicationContext.CurrentHomeId = listOfHomesFromLocal[0].Id;
                        ApplicationContext.CurrentHomeName = listOfHomesFromLocal[0].Name;
                    }
                }

                if (homesCount == 1)
                {
                    // Connectivity is checked again, and the single home's details are loaded
                    // locally only when online.
                    if (NetworkConnectionIdentifier.NetworkConnectionStatus())
                    {
                        await GenericAuditLocalServices.Instance.LoadAllHomeRelatedDetailsIntoLocal();
                    }
                    // On iOS the header uses the same color on both sides.
                    if (Device.RuntimePlatform == "iOS")
                    {
                        //if there is only one home, MyTasksView is loaded directly
                        var dashboardMain = new DashBoardMainView { Detail = new NavigationPageGradientHeader(new MyTasksView()) { LeftColor = Color.FromHex("#0b1d35"), RightColor = Color.FromHex("#0b1d35") } };
                        Current.MainPage = dashboardMain;
                    }
                    else
                    {
                        var dashboardMain = new DashBoardMainView { Detail = new NavigationPage(new MyTasksView()) };
                        Current.MainPage = dashboardMain;
                    }
                }
                else
                {
                    if (Device.RuntimePlatform == "iOS")
                    {
                        //otherwise GenericAuditsHomesView is loaded and the user has to select a home to proceed
                        var dashboardMain = new DashBoardMainView { Detail = new NavigationPageGradientHeader(new GenericAuditsHomesView()) { LeftColor = Color.FromHex("#0b1d35"), RightColor = Color.FromHex("#0b1d35") } };
                        Current.MainPage = dashboardMain;
                    }
                    else
                    {
                        var dashboardMain = new DashBoardMainView { Detail = new NavigationPage(new GenericAuditsHomesView()) };
                        Current.MainPage = dashboardMain;
                    }
                }

            }
            catch(Exception ex)
            {
                LoggingManager.Error(ex);
            }
        }

        //To remove entire history in navigation page and show the incidents board
        public static void RemoveHistoryAndGoToIncidentsBoard()
        {
            try
            {
                // Assigning a new root DashBoardMainView, instead of pushing a page, is what drops
                // the previous stack.
                if (Device.RuntimePlatform == "iOS")
                {
                    var mainPage = new DashBoardMainView { Detail = new NavigationPageGradientHeader(new IncidentBoardView()) { LeftColor = Color.FromHex("#0b1d35"), RightColor = Color.FromHex("#0b1d35") } };
                    Current.MainPage = mainPage;
                }
                else
                {
                    DashBoardMainView mainPage = new DashBoardMainView
                    {
                        Detail = new NavigationPage(new IncidentBoardView())
                    };

                    Current.MainPage = mainPage;
                }

            }
            catch (Exception ex)
            {
                LoggingManager.Error(ex);
            }
        }
        /// <summary>
        /// Analytics is enabled and App Center is started with an android and an ios entry. Any
        /// exception here is caught and ignored.
        /// </summary>
        protected override void OnStart()
        {
            try
            {
                Analytics.SetEnabledAsync(true);
                AppCenter.Start("android=<android-app-secret>;" + "ios=<ios-app-secret>;",
                          typeof(Analytics));
            }
            catch(Exception)
            {
            }
        }

    }
}
