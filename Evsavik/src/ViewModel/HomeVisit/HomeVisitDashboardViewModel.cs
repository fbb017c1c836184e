/*
 * Shows a home's home visit reports and saves check-in or check-out times. The constructor picks
 * the check-in or check-out control from isFromCheckIn, stamps the current time and date,
 * registers itself as ApplicationContext.HomeVisitDashboardViewModel (replacing any earlier
 * instance) and starts InitializeData on a thread-pool task. Data moves from server to local store
 * to view: when online, homes and reports are fetched and written locally, and the lists shown are
 * always read back from the local store. The chosen home is tracked by name in
 * ApplicationContext.SelectedHome and SelectedHomeName, and _homesList maps that name back to the
 * id that reports, new reports and visit times need. BusyCounter is raised and lowered in pairs,
 * so nested calls such as creating a report and then reloading the list stay balanced.
 */
using Evsavik.Controls;
using Evsavik.Dtos;
using Evsavik.Dtos.HomeVisit;
using Evsavik.Helpers;
using Evsavik.Models.HomeVisit;
using Evsavik.Services;
using Evsavik.Services.Local;
using Evsavik.ViewModel.Base;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace Evsavik.ViewModel.HomeVisit
{
    /// <summary>
    /// View model of the home visit dashboard (homes, the chosen home's reports, create a report)
    /// and of the check-in and check-out controls. Homes and reports come from the server when
    /// online and are always read back from the local store.
    /// </summary>
    public class HomeVisitDashboardViewModel : ViewModelBase
    {
        #region Declarations

        /// <summary>
        /// Used only to pop the page after a visit time has been saved.
        /// </summary>
        private readonly INavigation _navigation;
        private readonly bool _isFromCheckIn;
        /// <summary>
        /// The only source of home ids. Names are matched against it, so two homes with the same
        /// name both resolve to the first.
        /// </summary>
        private List<HomeListItem> _homesList = new List<HomeListItem>();
        private List<string> _homes;
        private List<ReportInfoModel> _reports;
        private string _selectedHomeName;
        private string _checkTime;
        private string _checkDate;
        private bool _checkInControlVisibility;
        private bool _checKOutControlVisibility;
        private bool _reportsListVisibility;
        private bool _alertVisibility;

        #endregion

        #region Constructor

        public HomeVisitDashboardViewModel(INavigation navigation, bool isFromCheckIn)
        {
            try
            {
                LoggingManager.Enter("HomeVisitDashboardViewModel-Constructor", "HomeVisitDashboardViewModel");
                _navigation = navigation;
                _isFromCheckIn = isFromCheckIn;
                // The most recently built dashboard replaces any earlier one in the app context.
                ApplicationContext.HomeVisitDashboardViewModel = this;
                CreateReportCommand = new RelayCommand(CreateReportCommandHandler);
                CheckInCommand = new RelayCommand(CheckInCommandHandler);
                CheckOutCommand = new RelayCommand(CheckOutCommandHandler);
                // Exactly one of the check-in and check-out controls is visible.
                CheckInControlVisibility = isFromCheckIn;
                ChecKOutControlVisibility = !isFromCheckIn;
                // Display only: the saved visit time is read from the clock again at save, so it
                // can be later than these strings. The formats give a 24-hour time and a
                // day-month-year date in digits.
                CheckTime = DateTime.Now.ToString("HH:mm");
                CheckDate = DateTime.Now.ToString("dd-MM-yyyy");
                // Not awaited; the constructor returns at once and the lists fill when the task
                // ends. Failures are caught inside InitializeData.
                Task.Run(InitializeData);
                LoggingManager.Exit("HomeVisitDashboardViewModel-Constructor", "HomeVisitDashboardViewModel");
            }
            catch (Exception ex)
            {
                LoggingManager.Error(ex);
            }
        }

        #endregion

        #region Properties

        public RelayCommand CreateReportCommand { get; set; }

        public RelayCommand CheckInCommand { get; set; }

        public RelayCommand CheckOutCommand { get; set; }

        /// <summary>
        /// Names of the user's homes, as the home pickers show them.
        /// </summary>
        public List<string> Homes
        {
            get => _homes;
            set
            {
                _homes = value;
                OnPropertyChanged("Homes");
            }
        }

        /// <summary>
        /// Reports of the chosen home.
        /// </summary>
        public List<ReportInfoModel> Reports
        {
            get => _reports;
            set
            {
                _reports = value;
                OnPropertyChanged("Reports");
            }
        }

        public string SelectedHomeName
        {
            get => _selectedHomeName;
            set
            {
                _selectedHomeName = value;
                OnPropertyChanged("SelectedHomeName");
            }
        }

        public string CheckTime
        {
            get => _checkTime;
            set
            {
                _checkTime = value;
                OnPropertyChanged("CheckTime");
            }
        }

        public string CheckDate
        {
            get => _checkDate;
            set
            {
                _checkDate = value;
                OnPropertyChanged("CheckDate");
            }
        }

        public bool CheckInControlVisibility
        {
            get => _checkInControlVisibility;
            set
            {
                _checkInControlVisibility = value;
                OnPropertyChanged("CheckInControlVisibility");
            }
        }

        public bool ChecKOutControlVisibility
        {
            get => _checKOutControlVisibility;
            set
            {
                _checKOutControlVisibility = value;
                OnPropertyChanged("ChecKOutControlVisibility");
            }
        }

        public bool ReportsListVisibility
        {
            get => _reportsListVisibility;
            set
            {
                _reportsListVisibility = value;
                OnPropertyChanged("ReportsListVisibility");
            }
        }

        public bool AlertVisibility
        {
            get => _alertVisibility;
            set
            {
                _alertVisibility = value;
                OnPropertyChanged("AlertVisibility");
            }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Loads the user's homes (server when online, cached locally) and, when a home was chosen
        /// before, its reports.
        /// </summary>
        public override async Task InitializeData()
        {
            try
            {
                LoggingManager.Enter("InitializeData", "HomeVisitDashboardViewModel");
                BusyCounter++;
                // When offline the server is skipped and the last cached homes are shown.
                if (NetworkConnectionIdentifier.NetworkConnectionStatus())
                {
                    var homes = await HomeVisitService.Instance.GetUserHomes();
                    if (homes != null && homes.Count > 0)
                    {
                        // An empty or null server reply leaves the cached homes unchanged instead
                        // of clearing them.
                        await HomeVisitLocalService.Instance.LoadHomesInToLocal(homes);
                    }
                }
                // Always read back from the local store, so online and offline paths show the same
                // data; a null result becomes an empty list.
                _homesList = await HomeVisitLocalService.Instance.GetUserHomes() ?? new List<HomeListItem>();
                Homes = _homesList.Select(x => x.Name).OrderBy(x => x).ToList();
                // Restores the home chosen earlier, even in a new dashboard instance; when that
                // name is no longer listed, Reports keeps its previous value, null on the first
                // load.
                if (!string.IsNullOrWhiteSpace(ApplicationContext.SelectedHome) && Homes.Contains(ApplicationContext.SelectedHome))
                {
                    await GetReportsByHome(ApplicationContext.SelectedHome);
                }
                LoggingManager.Exit("InitializeData", "HomeVisitDashboardViewModel");
            }
            catch (Exception ex)
            {
                LoggingManager.Error(ex);
            }
            finally
            {
                BusyCounter--;
            }
        }

        /// <summary>
        /// Loads the reports of the home with this name: from the server when online (kept
        /// locally), then from the local store, which also holds the reports made offline.
        /// </summary>
        public async Task GetReportsByHome(string homeName)
        {
            try
            {
                LoggingManager.Enter("GetReportsByHome", "HomeVisitDashboardViewModel");
                BusyCounter++;
                // Exact name match; an unknown name changes nothing apart from the busy count.
                var home = _homesList.FirstOrDefault(x => x.Name == homeName);
                if (home != null)
                {
                    SelectedHomeName = homeName;
                    // Stored app-wide, so a later InitializeData reselects this home and
                    // SaveVisitTime uses it.
                    ApplicationContext.SelectedHome = homeName;
                    if (NetworkConnectionIdentifier.NetworkConnectionStatus())
                    {
                        var serverReports = await HomeVisitService.Instance.GetReportsByHomeId(home.Id);
                        if (serverReports != null && serverReports.Count > 0)
                        {
                            // As with homes, an empty server reply does not overwrite the locally
                            // stored reports.
                            await HomeVisitLocalService.Instance.LoadHomeVisitReports(serverReports, home.Id);
                        }
                    }
                    // The local store also holds reports created offline, so they appear beside
                    // the server's reports.
                    var reports = await HomeVisitLocalService.Instance.GetReportsByHomeId(home.Id) ?? new List<ManagerHomeVisitReportInfoDto>();
                    Reports = reports.Select(ConvertToModel).ToList();
                    ReportsListVisibility = Reports.Count > 0;
                    AlertVisibility = !ReportsListVisibility;
                }
                LoggingManager.Exit("GetReportsByHome", "HomeVisitDashboardViewModel");
            }
            catch (Exception ex)
            {
                LoggingManager.Error(ex);
            }
            finally
            {
                BusyCounter--;
            }
        }

        /// <summary>
        /// Reloads the reports after a report page changed one; a null name keeps the chosen home.
        /// </summary>
        public async Task RefreshReports(string homeName)
        {
            try
            {
                // A blank name falls back to the current home; if no home was ever chosen,
                // GetReportsByHome finds nothing and leaves the list as it was.
                await GetReportsByHome(string.IsNullOrWhiteSpace(homeName) ? SelectedHomeName : homeName);
            }
            catch (Exception ex)
            {
                LoggingManager.Error(ex);
            }
        }

        /// <summary>
        /// Creates a report for the chosen home: on the server when online, else locally (synced
        /// later), then reloads the list.
        /// </summary>
        private async void CreateReportCommandHandler()
        {
            try
            {
                LoggingManager.Enter("CreateReportCommandHandler", "HomeVisitDashboardViewModel");
                // SelectedHomeName is set only by GetReportsByHome, so a home's reports must have
                // been loaded before a report can be created for it.
                var home = _homesList.FirstOrDefault(x => x.Name == SelectedHomeName);
                if (home == null)
                {
                    await Helper.InformUser("Select a home");
                    return;
                }
                BusyCounter++;
                // The GUID is made on the device, so a report created offline has an identity
                // before the server sees it.
                var newReport = new ManagerHomeVisitReport
                {
                    NewReportGuid = Guid.NewGuid().ToString(),
                    HomeId = home.Id,
                    CreatorUserId = ApplicationContext.CurrentLoggedInUsedId,
                    TimeCreated = DateTime.Now
                };
                if (NetworkConnectionIdentifier.NetworkConnectionStatus())
                {
                    await HomeVisitService.Instance.CreateNewReport(newReport);
                }
                else
                {
                    await HomeVisitLocalService.Instance.CreateNewReportInLocal(newReport);
                }
                // Lowered before the reload, which raises and lowers the count itself.
                BusyCounter--;
                await GetReportsByHome(home.Name);
                LoggingManager.Exit("CreateReportCommandHandler", "HomeVisitDashboardViewModel");
            }
            catch (Exception ex)
            {
                // Set to 0 rather than lowered, since the failure may come before or after the
                // earlier decrement.
                BusyCounter = 0;
                LoggingManager.Error(ex);
            }
        }

        /// <summary>
        /// The handler is async void; SaveVisitTime catches its own failures, so none escape here.
        /// </summary>
        private async void CheckInCommandHandler()
        {
            await SaveVisitTime(true);
        }

        private async void CheckOutCommandHandler()
        {
            await SaveVisitTime(false);
        }

        /// <summary>
        /// Sends the check-in or check-out time of the chosen home and closes the page.
        /// </summary>
        private async Task SaveVisitTime(bool isCheckIn)
        {
            try
            {
                LoggingManager.Enter("SaveVisitTime", "HomeVisitDashboardViewModel");
                // Matches on ApplicationContext.SelectedHome, not SelectedHomeName.
                var home = _homesList.FirstOrDefault(x => x.Name == ApplicationContext.SelectedHome);
                // Only check-in requires a home; a check-out without one is sent with HomeId 0 and
                // a null HomeName.
                if (isCheckIn && home == null)
                {
                    await Helper.InformUser("Select a home");
                    return;
                }
                // Visit times have no offline path; the user is told and nothing is saved.
                if (!NetworkConnectionIdentifier.NetworkConnectionStatus())
                {
                    await Helper.InformUser("You cannot save the visit time without internet");
                    return;
                }
                BusyCounter++;
                // Exactly one of the two times is set: CheckInTime for a check-in, CheckOutTime
                // for a check-out.
                var visitTime = new UserVisitTimeDetailsDto
                {
                    UserId = ApplicationContext.CurrentLoggedInUsedId,
                    HomeId = home?.Id ?? 0,
                    HomeName = home?.Name,
                    CheckInTime = isCheckIn ? DateTime.Now : (DateTime?)null,
                    CheckOutTime = isCheckIn ? (DateTime?)null : DateTime.Now
                };
                var result = await HomeVisitService.Instance.SaveUserVisitLogs(visitTime);
                // Lowered before any message is shown, so the busy state clears before the user is
                // informed.
                BusyCounter--;
                // A null result counts as failure, and the page stays open so the user can try
                // again.
                if (result != null)
                {
                    await Helper.ShowToasterNotification("Success", isCheckIn ? "Checked in" : "Checked out");
                    await _navigation.PopAsync();
                }
                else
                {
                    await Helper.InformUser("The visit time could not be saved");
                }
                LoggingManager.Exit("SaveVisitTime", "HomeVisitDashboardViewModel");
            }
            catch (Exception ex)
            {
                BusyCounter = 0;
                LoggingManager.Error(ex);
            }
        }

        /// <summary>
        /// Wraps a report for the list; a report with no departure date shows "Not set".
        /// </summary>
        private ReportInfoModel ConvertToModel(ManagerHomeVisitReportInfoDto reportInfo)
        {
            return new ReportInfoModel
            {
                ReportInfo = reportInfo,
                AreaManager = reportInfo.AreaManagerName,
                HomeManager = reportInfo.HomeManagerName,
                HomeName = reportInfo.HomeName,
                EmailSentDate = reportInfo.EmailSentDate,
                VisitRating = reportInfo.VisitRating,
                ReportDate = reportInfo.DateDeparted?.Date.ToString("dd-MMM-yyyy") ?? "Not set",
                Status = reportInfo.Status,
                RightArrow = ">"
            };
        }

        #endregion
    }
}
