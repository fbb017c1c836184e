/*
 * Login page that runs a two-step sign-in, with the login id entered first and the password after
 * it. Each handler treats the view model's PasswordFieldVisibility as the switch between the id
 * step and the password step. The Go action and the id entry's completion run NextCommandHandler
 * on the id step and LoginCommandHandler on the password step. Back from the password step returns
 * to the id step, and back from the id step leaves for CompanyNameSpaceView.
 */
using System;
using Evsavik.Helpers;
using Evsavik.Interfaces;
using Evsavik.ViewModel.Account;
using Xamarin.Forms;

namespace Evsavik.Views.Account
{
    public partial class LoginView
    {
        LoginViewModel _loginViewModel;
        public LoginView()
        {
            try
            {

                InitializeComponent();

                //To Hide the Navigation Bar for this View Only
                NavigationPage.SetHasNavigationBar(this, false);

                // The authentication service comes from the SimpleInjector container, so its
                // registration must exist before this page is created; otherwise the exception is
                // logged and the page is left without a view model.
                var authenticationService = Helpers.SimpleInjector.Container.GetInstance<IAuthenticationService>();

                _loginViewModel = new LoginViewModel(authenticationService, Navigation);
                BindingContext = _loginViewModel;

                NavigationPage.SetHasNavigationBar(this, false);

                LoginIdentry.ReturnKeyType = Controls.CustomEntry.ReturnKeyTypes.Go;
                Passwordentry.ReturnKeyType = Controls.CustomEntry.ReturnKeyTypes.Go;
                LoginIdentry.Focus();
            }
            catch (Exception ex)
            {
                LoggingManager.Error(ex);
            }
        }

        /// <summary>
        /// Focus moves to the password entry first; if the password step is not yet shown,
        /// NextCommandHandler is awaited to move on to it.
        /// </summary>
        async void OnUserNameFinished(object sender, EventArgs e)
        {
            try
            {
                Passwordentry.Focus();
                if (!_loginViewModel.PasswordFieldVisibility)
                {
                    await _loginViewModel.NextCommandHandler();
                }
            }
            catch (Exception ex)
            {
                LoggingManager.Error(ex);
            }
        }

        /// <summary>
        /// These handlers are async void, so their own try/catch is the only place where errors
        /// from the awaited view model calls are logged.
        /// </summary>
        async void OnGoClicked(object sender, EventArgs e)
        {
            try
            {
                if (!_loginViewModel.PasswordFieldVisibility)
                {
                    await _loginViewModel.NextCommandHandler();
                    return;
                }

                await _loginViewModel.LoginCommandHandler();
            }
            catch (Exception ex)
            {
                LoggingManager.Error(ex);
            }
        }

        private async void OnGoBackClicked(object sender, EventArgs e)
        {
            try
            {
                if (_loginViewModel.PasswordFieldVisibility)
                {
                    _loginViewModel.BackCommandHandler();
                    LoginIdentry.Focus();
                }
                else
                {
                    // After navigating on, this page is removed from the navigation stack so that
                    // the login page does not remain behind CompanyNameSpaceView.
                    await Helper.NavigateToAsync(new CompanyNameSpaceView(), Navigation);
                    Navigation.RemovePage(this);
                }
            }
            catch (Exception ex)
            {
                LoggingManager.Error(ex);
            }
        }
    }
}
