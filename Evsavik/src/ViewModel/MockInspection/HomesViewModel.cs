/*
 * Loads the homes a user can pick for mock inspections, caches them locally, and exposes a
 * name-sorted, searchable list for binding. The constructor schedules InitializeData on the main
 * thread. When the network is up, InitializeData fetches homes from the remote service and stores
 * them through the local service. It then reads homes with audit counts back from local storage,
 * so the displayed list always comes from the local copy. Typing into HomeSearchText filters
 * _copyHomesList by name prefix. Choosing a home records its id and name in ApplicationContext.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using Evsavik.Controls;
using Evsavik.Dtos;
using Evsavik.Dtos.Audits;
using Evsavik.Helpers;
using Evsavik.Services;
using Evsavik.Services.Local.AuditLocalServices;
using Xamarin.Forms;

namespace Evsavik.ViewModel.MockInspection
{
    public class HomesViewModel : Base.ViewModelBase
    {

        #region Private Variables

        private string _title;
        private string _searchHomesPlaceHolder;
        private string _selectHomeLabel;
        private string _homeSearchText;
        private bool _alertVisibility;
        private bool _homesListVisibility;

        private HomeListItem _selectedHome;
        private List<HomeListItem> _homesList;
        private List<HomeListItem> _homesListCopy = new List<HomeListItem>();
        /// <summary>
        /// Holds the unfiltered list that SearchHomes filters from. HomesList itself is repeatedly
        /// replaced with filtered, sorted copies.
        /// </summary>
        private List<HomeListItem> _copyHomesList;
        private INavigation _navigation;

        #endregion

        #region Getter and Setter

        public string Title
        {
            get => _title;
            set
            {
                _title = value;
                OnPropertyChanged(nameof(Title));
            }
        }

        public string SearchHomesPlaceHolder
        {
            get => _searchHomesPlaceHolder;
            set
            {
                _searchHomesPlaceHolder = value;
                OnPropertyChanged(nameof(SearchHomesPlaceHolder));
            }
        }

        public string SelectHomeLabel
        {
            get => _selectHomeLabel;
            set
            {
                _selectHomeLabel = value;
                OnPropertyChanged(nameof(SelectHomeLabel));
            }
        }
        public string HomeSearchText
        {
            get => _homeSearchText;
            set
            {
                _homeSearchText = value;
                OnPropertyChanged(nameof(HomeSearchText));
                // Because the search runs inside the setter, every change to the text replaces
                // HomesList straight away.
                SearchHomes();
            }
        }
        public bool AuditsAlertVisibility
        {
            get => _alertVisibility;
            set
            {
                _alertVisibility = value;
                OnPropertyChanged(nameof(AuditsAlertVisibility));
            }
        }
        public bool HomesListAlertVisibility
        {
            get => _homesListVisibility;
            set
            {
                _homesListVisibility = value;
                OnPropertyChanged(nameof(HomesListAlertVisibility));
            }
        }
        public HomeListItem SelectedHome
        {
            get => _selectedHome;
            set
            {
                _selectedHome = value;
                OnPropertyChanged(nameof(SelectedHome));
                // Only a non-null selection records the home. Clearing the selection just raises
                // the change notification.
                if (SelectedHome != null)
                    GoToSelectedAuditsPageBasedOnSelectedHome();
            }
        }
        public List<HomeListItem> HomesList
        {
            get => _homesList;
            set
            {
                _homesList = value;
                OnPropertyChanged(nameof(HomesList));
            }
        }

        #endregion

        #region Constructor
        public HomesViewModel(INavigation navigation)
        {
            try
            {
                LoggingManager.Enter("HomesViewModel-Constructor", "HomesViewModel");
                _navigation = navigation;
                // The constructor returns before any data is loaded. Exceptions thrown during the
                // queued load are handled inside InitializeData, not by this try.
                Device.BeginInvokeOnMainThread(async () => await InitializeData());
                LoggingManager.Exit("HomesViewModel-Constructor", "HomesViewModel");
            }
            catch (Exception e)
            {
                LoggingManager.Error(e);
            }
        }
        #endregion
        public override async Task InitializeData()
        {
            try
            {
                // Marks the view busy while loading. The finally block resets it to 0 whether the
                // load succeeds or fails.
                BusyCounter = 1;
                MyAuditFilterDto myAuditFilterDto = new MyAuditFilterDto();
                // The soft-labels task starts here and is only awaited after the network fetch, so
                // the two can overlap.
                Task<SoftLabelsDto> configuredSoftLabelsTask = LoadConfiguredSoftLabels();           
                // When offline, the fetch is skipped and the local read below returns whatever
                // homes were stored earlier.
                if (NetworkConnectionIdentifier.NetworkConnectionStatus())
                {
                    List<HomeListItem> homesList=   await GenericAuditService.Instance.GetUserHomesForMockInspection(false);
                    // A null or empty result leaves the local store as it was.
                    if (homesList != null && homesList.Count > 0)
                    {
                        await GenericAuditLocalServices.Instance.LoadMockInspectionHomesToToLocal(homesList);
                    }
                }
                var configuredSoftLabels = await configuredSoftLabelsTask;
                if (configuredSoftLabels != null)
                {
                    Title = configuredSoftLabels.PluralHomeLabel;
                    // For example, a PluralHomeLabel of "Homes" gives the title "Homes" and the
                    // placeholder "Search Homes".
                    SearchHomesPlaceHolder = "Search " + configuredSoftLabels.PluralHomeLabel;
                    SelectHomeLabel = "Select " + configuredSoftLabels.HomeLabel;
                }
                // An empty filter DTO is passed, so no filter values are set on it.
                List<AuditHomesAndStatusDto> auditsHomes =
                    await GenericAuditLocalServices.Instance.GetMockInspectionHomesAlongWithCount(myAuditFilterDto);
                if (auditsHomes != null && auditsHomes.Count > 0)
                {
                    auditsHomes.ForEach(x =>
                    {
                        // Names are converted to sentence case before mapping, so both sorting and
                        // prefix search work on the converted names.
                        x.Name = Helper.ConvertStringToSentanceCase(x.Name);
                    });

                    var homesList = new List<HomeListItem>();
                    homesList = auditsHomes.Select(ConvertHomesListEntityToModel).ToList();

                    HomesList = homesList;
                    _homesListCopy = homesList;
                    
                    // _copyHomesList keeps the unsorted mapped list for later searches, while
                    // HomesList becomes a separate name-sorted list.
                    _copyHomesList = HomesList;
                    HomesList = _copyHomesList.OrderBy(x => x.Name).ToList();
                }
                // If no homes come back, HomesList keeps its previous value and only the alerts
                // switch: HomesListAlertVisibility becomes false and AuditsAlertVisibility becomes
                // true.
                HomesListAlertVisibility = auditsHomes != null && auditsHomes.Count > 0;
                AuditsAlertVisibility = !HomesListAlertVisibility;
            }
            catch (Exception exception)
            {
                LoggingManager.Error(exception);
                BusyCounter = 0;
            }
            finally
            {
                BusyCounter = 0;
            }
        }

        #region Private Methods

        private void SearchHomes()
        {
            try
            {
                LoggingManager.Enter("SearchCommandHandler");
                // Null, empty or whitespace-only text counts as no search and restores the full
                // sorted list.
                if (!string.IsNullOrWhiteSpace(HomeSearchText))
                {
                    if (_copyHomesList != null && _copyHomesList.Count > 0)
                    {
                        var homesList = new List<string>();
                        foreach (var house in _copyHomesList)
                        {
                            homesList.Add(house.Name);
                        }
                        // Matching is a case-insensitive prefix test. For example, "ma" matches
                        // "Maple house" but not "Elm manor".
                        var buildingIndices = _copyHomesList.Where(x => x.Name.StartsWith(HomeSearchText.ToLower(), System.StringComparison.OrdinalIgnoreCase))
                            .ToList();
                        
                        HomesList = buildingIndices;
                        // The filtered matches are re-sorted by name, so the result keeps the same
                        // order as the full list.
                        HomesList = buildingIndices.OrderBy(x => x.Name).ToList();
                    }
                }
                else
                {
                    // If no homes have been loaded yet, HomesList is left unchanged.
                    if (_copyHomesList != null && _copyHomesList.Count > 0)
                        HomesList = _copyHomesList.OrderBy(x => x.Name).ToList();
                }
                LoggingManager.Exit("SearchCommandHandler");

            }
            catch (Exception e)
            {
                LoggingManager.Error(e);
            }
        }
        private void GoToSelectedAuditsPageBasedOnSelectedHome()
        {
            try
            {
                BusyCounter = 1;
                if (SelectedHome != null)
                {
                    // Stores the chosen home in shared application state so later pages can read
                    // the current home id and name.
                    ApplicationContext.CurrentHomeId = SelectedHome.Id;
                    ApplicationContext.CurrentHomeName = SelectedHome.Name;
                }
            }
            catch (Exception e)
            {
                LoggingManager.Error(e);
            }
            finally
            {
                BusyCounter = 0;
            }
        }

        /// <summary>
        /// Maps a home with its audit counts onto a list item, turning each count into text. For
        /// example, a CompletedCount of 3 becomes "3".
        /// </summary>
        private HomeListItem ConvertHomesListEntityToModel(AuditHomesAndStatusDto house)
        {
            return new HomeListItem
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
        /// Copies only Id, IsActive and Name, leaving the count texts unset.
        /// </summary>
        private HomeListItem ConvertHomesListEntityToOldModel(HomeListItem house)
        {
            return new HomeListItem
            {
                Id = house.Id,
                IsActive = house.IsActive,
                Name = house.Name
            };
        }

        #endregion
    }
}
