/*
 * Backs a page listing homes with their audit status counts. The constructor starts a background
 * sync of answer types, generic answers, mandatory fields and permitted features. InitializeData
 * refreshes homes and audit folders from the server when online, then reads homes with counts from
 * the local services for a default period. The full list is kept in ApplicationContext.HomesList
 * as the source for text search, while HomesList holds the sorted or filtered view that the page
 * shows. Picking a home stores its id and name in ApplicationContext.
 */
using Evsavik.Controls;
using Evsavik.Dtos;
using Evsavik.Dtos.Audits;
using Evsavik.Helpers;
using Evsavik.Services;
using Evsavik.Services.Local;
using Evsavik.Services.Local.AuditLocalServices;
using Evsavik.ViewModel.Base;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace Evsavik.ViewModel
{
    public class HomesViewModel : ViewModelBase
    {
        #region Properties

        private string _title;
        private string _searchHomesPlaceHolder;
        private string _selectHomeLabel;
        private string _homeSearchText;
        /// <summary>
        /// The names do not line up with the properties: _alertVisibility backs
        /// AuditsAlertVisibility and _homesListVisibility backs HomesListAlertVisibility.
        /// </summary>
        private bool _alertVisibility;
        private bool _homesListVisibility;

        private HomeListItem _selectedHome;
        private List<HomeListItem> _homesList;

        private INavigation _navigation;
        #endregion

        #region Constructor
        /// <summary>
        /// Construction does not wait for the background load to finish, and any exception is
        /// logged rather than passed to the caller.
        /// </summary>
        public HomesViewModel(INavigation navigation)
        {
            try
            {
                LoggingManager.Enter("HomesViewModel-Constructor", "HomesViewModel");

                _navigation = navigation;
                LoadAllBaseDetailsInLocal();

                LoggingManager.Exit("HomesViewModel-Constructor", "HomesViewModel");
            }
            catch (Exception ex)
            {
                LoggingManager.Error(ex);
            }
        }


        #endregion

        #region Public Property


        public string Title
        {
            get { return _title; }
            set
            {
                _title = value;
                OnPropertyChanged(nameof(Title));
            }
        }
        public string SearchHomesPlaceHolder
        {
            get { return _searchHomesPlaceHolder; }
            set
            {
                _searchHomesPlaceHolder = value;
                OnPropertyChanged(nameof(SearchHomesPlaceHolder));
            }
        }

        public string SelectHomeLabel
        {
            get { return _selectHomeLabel; }
            set
            {
                _selectHomeLabel = value;
                OnPropertyChanged(nameof(SelectHomeLabel));
            }
        }

        public string HomeSearchText
        {
            get
            {
                return _homeSearchText;
            }
            set
            {
                _homeSearchText = value;
                OnPropertyChanged(nameof(HomeSearchText));
                // Every assignment, including each keystroke from a bound entry, filters HomesList
                // again at once.
                SearchHomes();
            }
        }

        public bool AuditsAlertVisibility
        {
            get { return _alertVisibility; }
            set
            {
                _alertVisibility = value;
                OnPropertyChanged(nameof(AuditsAlertVisibility));
            }
        }

        public bool HomesListAlertVisibility
        {
            get { return _homesListVisibility; }
            set
            {
                _homesListVisibility = value;
                OnPropertyChanged(nameof(HomesListAlertVisibility));
            }
        }

        public HomeListItem SelectedHome
        {
            get
            {
                return _selectedHome;
            }
            set
            {
                _selectedHome = value;
                OnPropertyChanged(nameof(SelectedHome));

                // Only a non-null selection records the home; clearing the selection just raises
                // the notification.
                if (SelectedHome != null)
                {
                    GoToSelectedAuditsPageBasedOnSelectedHome();
                }
            }
        }

        public List<HomeListItem> HomesList
        {
            get
            {
                return _homesList;
            }
            set
            {
                _homesList = value;
                OnPropertyChanged(nameof(HomesList));
            }
        }
        #endregion

        #region Public Methods
        /// <summary>
        /// The server data is written to local storage before the local query further down, so one
        /// query serves both cases; when offline it uses whatever was stored last.
        /// </summary>
        public async override Task InitializeData()
        {
            try
            {
                BusyCounter = 1;
                // The period strings stay unset unless a filter configuration with FilterType 4
                // and a DefaultFilter of "1" to "4" is found.
                MyAuditFilterDto request = new MyAuditFilterDto();

                var listOfFilterConfiguration = await GenericAuditLocalServices.Instance.GetAuditFilterConfigurationDetails();
                if (listOfFilterConfiguration != null && listOfFilterConfiguration.Count > 0)
                {
                    var defaultFilter = listOfFilterConfiguration.FirstOrDefault(x => x.FilterType == 4);

                    if (defaultFilter != null)
                    {
                        // Each branch pairs a start date with its matching end date. The end is
                        // cut to midnight and moved to 23:59, so an end of any day at 08:15
                        // becomes that day at 23:59:00 in the string.
                        if (defaultFilter.DefaultFilter == "1")
                        {
                            request.PeriodFromStr = GenericAuditHelper.Instance.GetStartDateOfWeek().ToString("yyyy-MM-dd HH:mm:ss");
                            request.PeriodToStr = GenericAuditHelper.Instance.GetEndDateOfWeek().Date.AddHours(23).AddMinutes(59).ToString("yyyy-MM-dd HH:mm:ss");
                        }
                        else if (defaultFilter.DefaultFilter == "2")
                        {
                            request.PeriodFromStr = GenericAuditHelper.Instance.GetStartDateOfMonth().ToString("yyyy-MM-dd HH:mm:ss");
                            request.PeriodToStr = GenericAuditHelper.Instance.GetEndDateOfMonth().Date.AddHours(23).AddMinutes(59).ToString("yyyy-MM-dd HH:mm:ss");
                        }
                        else if (defaultFilter.DefaultFilter == "3")
                        {
                            request.PeriodFromStr = GenericAuditHelper.Instance.GetStartDateOfThisQuarter().ToString("yyyy-MM-dd HH:mm:ss");
                            request.PeriodToStr = GenericAuditHelper.Instance.GetEndDateOfThisQuarter().Date.AddHours(23).AddMinutes(59).ToString("yyyy-MM-dd HH:mm:ss");
                        }
                        else if (defaultFilter.DefaultFilter == "4")
                        {
                            request.PeriodFromStr = GenericAuditHelper.Instance.GetStartDateOfYear().ToString("yyyy-MM-dd HH:mm:ss");
                            request.PeriodToStr = GenericAuditHelper.Instance.GetEndDateOfYear().Date.AddHours(23).AddMinutes(59).ToString("yyyy-MM-dd HH:mm:ss");
                        }
                    }
                }

                // Homes and folders are both fetched before either is stored; a null or empty
                // result leaves the existing local data as it is.
                if (NetworkConnectionIdentifier.NetworkConnectionStatus())
                {
                    var homeDetails = await GenericAuditService.Instance.GetUserHomes();
                    var auditFoldersFromServer = await GenericAuditService.Instance.GetAuditFoldersFromServer();
                    if (homeDetails != null && homeDetails.Count > 0)
                    {
                        await HomeVisitLocalService.Instance.LoadHomesInToLocal(homeDetails);
                    }

                    if (auditFoldersFromServer != null && auditFoldersFromServer.Count > 0)
                    {
                        await GenericAuditLocalServices.Instance.LoadAuditFoldersInToLocal(auditFoldersFromServer);
                    }
                }

                // The count query runs whether or not the device is online, using the period built
                // above or an unset period.
                var auditHomesWithCountStatus = await GenericAuditLocalServices.Instance.GetAuditHomesAlongWithCount(request);
                if (auditHomesWithCountStatus != null && auditHomesWithCountStatus.Count > 0)
                {
                    // Names are changed to sentence case in place before mapping, so the displayed
                    // list and the search source both hold the converted names.
                    auditHomesWithCountStatus.ForEach(x => x.Name = Helper.ConvertStringToSentanceCase(x.Name));
                    var homesList = auditHomesWithCountStatus.Select(ConvertHomesListEntityToModel).ToList();
                    // ApplicationContext keeps the full list in unsorted form for SearchHomes to
                    // filter, and HomesList gets a copy sorted by name. If no homes come back,
                    // neither is replaced.
                    ApplicationContext.HomesList = homesList;
                    HomesList = homesList.OrderBy(x => x.Name).ToList();
                }

                var softLabels = await LoadConfiguredSoftLabels();
                if (softLabels != null)
                {
                    Title = softLabels.PluralHomeLabel;
                    // With a PluralHomeLabel of "Homes" and a HomeLabel of "Home", this gives the
                    // title "Homes", the placeholder "Search Homes" and the label "Select Home".
                    SearchHomesPlaceHolder = "Search " + softLabels.PluralHomeLabel;
                    SelectHomeLabel = "Select " + softLabels.HomeLabel;
                }

                // Exactly one of the two alert flags ends up true: the homes list shows when it
                // has items, and the audits alert shows otherwise.
                HomesListAlertVisibility = HomesList != null && HomesList.Count > 0;
                AuditsAlertVisibility = !HomesListAlertVisibility;
            }
            catch (Exception ex)
            {
                LoggingManager.Error(ex);
                BusyCounter = 0;
            }
            finally
            {
                // BusyCounter is reset here on both success and failure.
                BusyCounter = 0;
            }
        }

        /// <summary>
        /// The sync runs on a thread-pool task that is not awaited, so InitializeData can run while
        /// it is still in progress. Nothing starts when the device is offline. Failures inside the
        /// task are logged by the inner catch; the outer catch covers only the connectivity check
        /// and starting the task.
        /// </summary>
        private void LoadAllBaseDetailsInLocal()
        {
            try
            {
                if (NetworkConnectionIdentifier.NetworkConnectionStatus())
                {
                    Task.Run(async () =>
                    {
                        try
                        {
                            var homesDetailsFromServer = await GenericAuditService.Instance.GetHomeRelatedDetailsFromServer();
                            var manditoryFieldDetailsFromServer = await GenericAuditService.Instance.GetManditaryFielddetails();
                            var userPermittedFeatures = await GenericAuditService.Instance.GetUserPermittedFeatures();
                            // The stores run one after another only once all three fetches have
                            // finished; an exception in any step skips the stores that follow.
                            await GenericAuidtInstanceLocalService.Instance.LoadAnswersTypesInLocal(homesDetailsFromServer.AnswerTypes);
                            await GenericAuditLocalServices.Instance.LoadGenericAnswersListInLocal(homesDetailsFromServer.GenericAnswers);
                            await GenericAuidtInstanceLocalService.Instance.LoadManditoryFieldDetailsInLocal(manditoryFieldDetailsFromServer);
                            await GenericAuidtInstanceLocalService.Instance.LoadUserPermittedFeaturesToLocal(userPermittedFeatures);
                        }
                        catch (Exception ex)
                        {
                            LoggingManager.Error(ex);
                        }
                    });
                }
            }
            catch (Exception ex)
            {
                LoggingManager.Error(ex);
            }
        }

        #endregion

        #region Search Feilds
        /// <summary>
        /// Searches the data
        /// </summary>
        private void SearchHomes()
        {
            try
            {
                LoggingManager.Enter("SearchCommandHandler", null);
                // Text that is empty or whitespace counts as no search and brings back the whole
                // cached list, sorted by name.
                if (!string.IsNullOrWhiteSpace(HomeSearchText))
                {
                    if (ApplicationContext.HomesList != null && ApplicationContext.HomesList.Count > 0)
                    {
                        // The match is a case-insensitive substring test through ToLower, so "oak"
                        // matches "Oak house". If the cached list is null or empty, HomesList
                        // keeps its current contents.
                        var homesList = ApplicationContext.HomesList.Where(x => x.Name.ToLower().Contains(HomeSearchText.ToLower())).ToList();
                        HomesList = homesList;
                        HomesList = homesList.OrderBy(x => x.Name).ToList();

                    }
                }
                else if (ApplicationContext.HomesList != null && ApplicationContext.HomesList.Count > 0)
                {
                    HomesList = ApplicationContext.HomesList.OrderBy(x => x.Name).ToList();
                }

                LoggingManager.Exit("SearchCommandHandler", null);
            }
            catch (Exception ex)
            {
                LoggingManager.Error(ex);
            }
        }

        #endregion

        #region Selected
        /// <summary>
        /// Sets the selected home as the current home
        /// </summary>
        private void GoToSelectedAuditsPageBasedOnSelectedHome()
        {
            // Only ApplicationContext.CurrentHomeId and CurrentHomeName change here; BusyCounter
            // is raised and then set back to 0 in finally.
            try
            {
                BusyCounter = 1;
                if (SelectedHome != null)
                {
                    ApplicationContext.CurrentHomeId = SelectedHome.Id;
                    ApplicationContext.CurrentHomeName = SelectedHome.Name;
                }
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


        #region Helper Methods

        /// <summary>
        /// Converts the unit list entity to model.
        /// </summary>
        /// <param name="house">The house.</param>
        /// <returns></returns>
        private HomeListItem ConvertHomesListEntityToModel(AuditHomesAndStatusDto house)
        {
            // InitializeData applies this through Select. Each count becomes a string, so a
            // CompletedCount of 3 gives "3".
            return new HomeListItem()
            {
                Id = house.Id,
                IsActive = house.IsActive,
                Name = house.Name,
                CompltedAuditsTotalCount = house.CompletedCount.ToString(),
                InProgressAuditsTotalCount = house.InProgressCount.ToString(),
                NotStartedAuditsTotalCount = house.NotStartedCount.ToString(),
                OverDueAuditsTotalCount = house.OverdueCount.ToString()
            };
        }

        /// <summary>
        /// Converts the unit list entity to old model.
        /// </summary>
        /// <param name="house">The house.</param>
        /// <returns></returns>
        private HomeListItem ConvertHomesListEntityToOldModel(HomeListItem house)
        {
            // Copies only Id, IsActive and Name into a new item; the count fields are not set.
            return new HomeListItem()
            {
                Id = house.Id,
                IsActive = house.IsActive,
                Name = house.Name,

            };
        }
        #endregion
    }
}
