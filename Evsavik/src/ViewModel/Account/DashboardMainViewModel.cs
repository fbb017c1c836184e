using System;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using Evsavik.Controls;
using Evsavik.Helpers;
using Evsavik.Models;
using Evsavik.Services.Local.AuditLocalServices;
using Evsavik.ViewModel.Base;
using Evsavik.Views.Dashboard;

namespace Evsavik.ViewModel.Account
{
    /// <summary>
    /// The dashboard's menu. The service-user item is named by the company's soft label, which
    /// DashBoardMainView.OnMenuSelected compares with the locally stored label.
    /// </summary>
    public class DashboardMainViewModel : ViewModelBase, ICanBeInitialized
    {
        #region Private Variables

        private ObservableCollection<DashboardModel> _menuItems = new ObservableCollection<DashboardModel>();
        private string _currentUserName;

        #endregion Private Variables

        #region Public Properties

        /// <summary>
        /// The page this view model belongs to.
        /// </summary>
        public DashBoardMainView DashBoardMainView { get; set; }

        public ObservableCollection<DashboardModel> MenuItems
        {
            get { return _menuItems; }
            set { _menuItems = value; OnPropertyChanged("MenuItems"); }
        }

        public string CurrentUserName
        {
            get { return _currentUserName; }
            set { _currentUserName = value; OnPropertyChanged("CurrentUserName"); }
        }

        #endregion Public Properties

        #region constructors

        public DashboardMainViewModel()
        {
            CurrentUserName = ApplicationContext.CurrentLoggedUserName;
        }

        #endregion constructors

        #region Methods

        /// <summary>
        /// Loads the soft labels (from the server when online, else the local copy; both end in
        /// the local soft label table) and builds the menu.
        /// </summary>
        public async Task InitializeData()
        {
            try
            {
                LoggingManager.Enter("DashboardMainViewModel-InitializeData");
                await LoadConfiguredSoftLabels();
                // The reference data (mandatory fields, permitted features ...) is fetched in the
                // background; the menu's pages read it from the local copy.
                if (NetworkConnectionIdentifier.NetworkConnectionStatus())
                {
                    await GenericAuditLocalServices.Instance.SyncInitialData();
                }
                CurrentUserName = ApplicationContext.CurrentLoggedUserName;

                var menuItems = new ObservableCollection<DashboardModel>
                {
                    new DashboardModel { ListItemName = "AUDITS", ListItemImage = "audits.png" },
                    new DashboardModel { ListItemName = "Incident Board", ListItemImage = "incidentboard.png" },
                    new DashboardModel { ListItemName = ResidentLabelString, ListItemImage = "serviceusers.png" },
                    new DashboardModel { ListItemName = "Mock Inspection - KLOE Wizard", ListItemImage = "mockinspection.png" },
                    new DashboardModel { ListItemName = "Logout", ListItemImage = "logout.png" }
                };
                MenuItems = menuItems;
                LoggingManager.Exit("DashboardMainViewModel-InitializeData");
            }
            catch (Exception ex)
            {
                LoggingManager.Error(ex);
            }
        }

        #endregion Methods
    }
}
