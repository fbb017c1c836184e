/*
 * Code-behind for a full-screen page with no navigation bar, where completing the client ID entry
 * runs the view model's proceed handler. The constructor builds the view model with the page's
 * Navigation and binds it, and leaving the page detaches the handler.
 */
using System;
using Evsavik.Helpers;
using Evsavik.Models;
using Evsavik.ViewModel.Account;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Evsavik.Views.Account
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CompanyNameSpaceView : Base.ViewBase
    {
        /// <summary>
        /// Created once and also set as the binding context, so the Completed handler drives the
        /// same instance that the XAML binds to.
        /// </summary>
        private readonly CompanyNameSpaceViewModel _companyNameSpaceViewModel;

        #region Init
        public CompanyNameSpaceView()
        {
            try
            {
                // Load
                InitializeComponent();
                NavigationPage.SetHasNavigationBar(this, false);

                // Init view model
                _companyNameSpaceViewModel = new CompanyNameSpaceViewModel(Navigation);
                BindingContext = _companyNameSpaceViewModel;

                // Focus on the ID entry
                ClientIdEntry.Focus();
            }
            catch (Exception e)
            {
                // Construction failures are logged, not rethrown; if InitializeComponent throws,
                // the view model stays unset.
                LoggingManager.Error(e);
            }
        }
        #endregion
        #region Lifecycle
        protected override void OnAppearing()
        {
            base.OnAppearing();
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            ClientIdEntry.Completed -= OnNextClicked;
        }
        #endregion

        #region Next button
        /// <summary>
        /// Event handler for the on next button clicked on keyboard
        /// </summary>
        private async void OnNextClicked(object sender, EventArgs e)
        {
            // Because the handler is async void, its exceptions cannot reach the event raiser, so
            // they are caught and logged here. Exit is logged only on success.
            try
            {
                LoggingManager.Enter("OnNextClicked");
                await _companyNameSpaceViewModel.ProceedCommandHandler();
                LoggingManager.Exit("OnNextClicked");
            }
            catch (Exception exception)
            {
                LoggingManager.Error(exception);
            }
        }
        #endregion
    }
}
