using System;
using System.Threading.Tasks;
using System.Windows.Input;
using Evsavik.Controls;
using Evsavik.Helpers;
using Evsavik.Services.Account;
using Evsavik.ViewModel.Base;
using Evsavik.Views.Account;
using Xamarin.Forms;

namespace Evsavik.ViewModel.Account
{
    /// <summary>
    /// First page: the user types the company's client id; the client lookup gives the company
    /// address, which is kept in ApplicationContext and in the application properties, and the
    /// sign-in page follows.
    /// </summary>
    public class CompanyNameSpaceViewModel : ViewModelBase
    {
        #region Private Variables

        private readonly INavigation _navigation;
        private string _clientId;

        #endregion Private Variables

        #region Public Properties

        public string ClientId
        {
            get { return _clientId; }
            set { _clientId = value; OnPropertyChanged("ClientId"); }
        }

        public ICommand ProceedCommand { get; private set; }

        #endregion Public Properties

        #region constructors

        public CompanyNameSpaceViewModel(INavigation navigation)
        {
            _navigation = navigation;
            ProceedCommand = new AsyncRelayCommand(ProceedCommandHandler);
        }

        #endregion constructors

        #region Methods

        /// <summary>
        /// Checks the client id with the client lookup. A known id keeps the company address and
        /// opens the sign-in page; otherwise the user is told and stays on this page.
        /// </summary>
        public async Task ProceedCommandHandler()
        {
            try
            {
                LoggingManager.Enter("ProceedCommandHandler");
                if (string.IsNullOrWhiteSpace(ClientId))
                {
                    await Helper.InformUser("Please enter Client Id");
                    return;
                }
                long clientId;
                if (!long.TryParse(ClientId.Trim(), out clientId))
                {
                    await Helper.InformUser("Please enter a valid Client Id");
                    return;
                }
                if (!NetworkConnectionIdentifier.NetworkConnectionStatus())
                {
                    await Helper.InformUser("Please check your internet connection");
                    return;
                }

                BusyCounter = 1;
                string companyUrl = await ClientService.Instance.ValidateClientDetails(clientId);
                BusyCounter = 0;

                if (string.IsNullOrWhiteSpace(companyUrl))
                {
                    await Helper.InformUser("Invalid Client Id");
                    return;
                }

                ApplicationContext.ClientId = clientId;
                ApplicationContext.CurrentCompanyUrl = companyUrl;
                Application.Current.Properties["CurrentCompanyUrl"] = companyUrl;
                await Application.Current.SavePropertiesAsync();

                await Helper.NavigateToAsync(new LoginView(), _navigation);
                LoggingManager.Exit("ProceedCommandHandler");
            }
            catch (Exception ex)
            {
                BusyCounter = 0;
                LoggingManager.Error(ex);
            }
        }

        #endregion Methods
    }
}
