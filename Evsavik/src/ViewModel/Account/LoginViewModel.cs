using System;
using System.Threading.Tasks;
using Evsavik.Common.ApiUrls;
using Evsavik.Common.ApiWrappers;
using Evsavik.Controls;
using Evsavik.Dtos;
using Evsavik.Helpers;
using Evsavik.Helpers.Enums;
using Evsavik.Interfaces;
using Evsavik.Services.Account;
using Evsavik.ViewModel.Base;
using Newtonsoft.Json;
using Xamarin.Forms;

namespace Evsavik.ViewModel.Account
{
    /// <summary>
    /// Sign-in page. The user name comes first: the company's and the user's identity settings
    /// and the user's mobile access role are asked, and then either the password field is shown
    /// (password sign-in to the company's token endpoint) or the user signs in through the
    /// identity service, whose access token is exchanged at the same endpoint. The session is
    /// kept in the application properties and the dashboard opens.
    /// </summary>
    public class LoginViewModel : ViewModelBase
    {
        #region Private Variables

        private readonly IAuthenticationService _authenticationService;
        private readonly INavigation _navigation;
        private string _userName;
        private string _password;
        private bool _passwordFieldVisibility;

        #endregion Private Variables

        #region Public Properties

        public string UserName
        {
            get { return _userName; }
            set { _userName = value; OnPropertyChanged("UserName"); }
        }

        public string Password
        {
            get { return _password; }
            set { _password = value; OnPropertyChanged("Password"); }
        }

        public bool PasswordFieldVisibility
        {
            get { return _passwordFieldVisibility; }
            set { _passwordFieldVisibility = value; OnPropertyChanged("PasswordFieldVisibility"); }
        }

        #endregion Public Properties

        #region constructors

        public LoginViewModel(IAuthenticationService authenticationService, INavigation navigation)
        {
            _authenticationService = authenticationService;
            _navigation = navigation;
        }

        #endregion constructors

        #region Methods

        /// <summary>
        /// The user-name step: a user migrated to the identity service of a company that uses it
        /// signs in through the identity service; any other user gets the password field.
        /// </summary>
        public async Task NextCommandHandler()
        {
            try
            {
                LoggingManager.Enter("NextCommandHandler");
                if (string.IsNullOrWhiteSpace(UserName))
                {
                    await Helper.InformUser("Please enter user name");
                    return;
                }
                if (!NetworkConnectionIdentifier.NetworkConnectionStatus())
                {
                    await Helper.InformUser("Please check your internet connection");
                    return;
                }

                string userName = UserName.Trim();
                BusyCounter = 1;
                var clientIdentity = await ClientService.Instance.GetIdentityClientData();
                var userIdentity = await ClientService.Instance.GetIdentityUserData(userName);
                // Null means the role could not be checked; only a false answer stops here.
                bool? hasMobileAccessRole = await ClientService.Instance.GetAccessRole(ApplicationContext.ClientId, userName);
                BusyCounter = 0;

                if (userIdentity != null && !userIdentity.IsAccUser)
                {
                    await Helper.InformUser("Invalid user name");
                    return;
                }
                if (hasMobileAccessRole == false)
                {
                    await Helper.InformUser("You do not have access to the mobile app");
                    return;
                }

                if (clientIdentity != null && clientIdentity.UseIdentity && userIdentity != null && userIdentity.IsUserMigrated)
                {
                    await IdentityLogin();
                }
                else
                {
                    PasswordFieldVisibility = true;
                }
                LoggingManager.Exit("NextCommandHandler");
            }
            catch (Exception ex)
            {
                BusyCounter = 0;
                LoggingManager.Error(ex);
            }
        }

        /// <summary>
        /// The password step: signs in with the user name and password.
        /// </summary>
        public async Task LoginCommandHandler()
        {
            try
            {
                LoggingManager.Enter("LoginCommandHandler");
                if (string.IsNullOrWhiteSpace(UserName))
                {
                    await Helper.InformUser("Please enter user name");
                    return;
                }
                if (string.IsNullOrEmpty(Password))
                {
                    await Helper.InformUser("Please enter password");
                    return;
                }
                if (!NetworkConnectionIdentifier.NetworkConnectionStatus())
                {
                    await Helper.InformUser("Please check your internet connection");
                    return;
                }

                BusyCounter = 1;
                LoginDto loginDto = await ApiWrapper.PostLogin<LoginDto>(ApiUrlsForAuditApp.GetTokenUrl, UserName.Trim(), Password);
                BusyCounter = 0;
                await CompleteLogin(loginDto, false, null);
                LoggingManager.Exit("LoginCommandHandler");
            }
            catch (Exception ex)
            {
                BusyCounter = 0;
                LoggingManager.Error(ex);
            }
        }

        /// <summary>
        /// Back from the password step: hides the password field and forgets the typed password.
        /// </summary>
        public void BackCommandHandler()
        {
            try
            {
                Password = string.Empty;
                PasswordFieldVisibility = false;
            }
            catch (Exception ex)
            {
                LoggingManager.Error(ex);
            }
        }

        /// <summary>
        /// Signs in through the identity service (the sign-in browser) and exchanges its access
        /// token for the company's token.
        /// </summary>
        private async Task IdentityLogin()
        {
            LoginResult loginResult = await _authenticationService.AuthenticateAsync();
            if (loginResult == LoginResult.Success)
            {
                BusyCounter = 1;
                string identityAccessToken = await _authenticationService.GetAccessTokenAsync();
                LoginDto loginDto = await ApiWrapper.PostIdentityTokenLogin<LoginDto>(ApiUrlsForAuditApp.GetTokenUrl, identityAccessToken);
                BusyCounter = 0;
                await CompleteLogin(loginDto, true, _authenticationService.GetIdentityLogoutToken());
            }
            else if (loginResult == LoginResult.NoConnectivity)
            {
                await Helper.InformUser("Please check your internet connection");
            }
            else if (loginResult != LoginResult.UserCancel)
            {
                await Helper.InformUser("Login failed. Please try again");
            }
        }

        /// <summary>
        /// Keeps the session of a successful sign-in and opens the dashboard.
        /// </summary>
        private async Task CompleteLogin(LoginDto loginDto, bool isIdentityLoginMode, string identityLogoutToken)
        {
            if (loginDto == null || string.IsNullOrWhiteSpace(loginDto.access_token) || string.IsNullOrWhiteSpace(loginDto.user))
            {
                await Helper.InformUser("Invalid user name or password");
                return;
            }
            if (!loginDto.MobileAppAccess)
            {
                await Helper.InformUser("You do not have access to the mobile app");
                return;
            }

            // The user comes as JSON text inside the token reply.
            UserDto userDetails = JsonConvert.DeserializeObject<UserDto>(loginDto.user);
            userDetails.MobileAppAccess = loginDto.MobileAppAccess;

            ApplicationContext.AccessToken = loginDto.access_token;
            ApplicationContext.RoleId = userDetails.roleId;
            ApplicationContext.CurrentLoggedInUsedId = userDetails.UserId;
            ApplicationContext.CurrentLoggedUserName = userDetails.FirstName + " " + userDetails.LastName;

            ApplicationPropertiesHelper.SaveDataInCache(userDetails, loginDto.access_token, isIdentityLoginMode, identityLogoutToken);

            Password = string.Empty;
            App.SetMainPage();
        }

        #endregion Methods
    }
}
