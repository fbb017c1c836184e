/*
 * Shows the home page and puts the logged-in user's name from ApplicationContext into a label when
 * the page is built. Exceptions in the constructor and in OnAppearing are logged and not rethrown.
 */
using System;
using Evsavik.Helpers;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Evsavik.Views.Audit
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class HomeView : ContentPage
    {
        public HomeView()
        {
            try
            {
                // The Exit entry is only logged if construction finishes without an exception.
                LoggingManager.Enter("HomeView-Constructor", null);
                InitializeComponent();
                userNameLabel.Text = ApplicationContext.CurrentLoggedUserName;
                LoggingManager.Exit("HomeView-Constructor", null);
            }
            catch (Exception ex)
            {
                LoggingManager.Error(ex);
            }
        }

        protected async override void OnAppearing()
        {
            try
            {
                base.OnAppearing();
            }
            catch (Exception ex)
            {
                LoggingManager.Error(ex);
            }
        }
    }
}
