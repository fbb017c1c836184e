/*
 * Dimmed overlay for choosing a home: the picked name goes into the shared ApplicationContext and
 * the saved app properties, and then that home's reports load through the dashboard view model.
 */
using Evsavik.Helpers;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Evsavik.Controls
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CheckInControl : ContentView
    {

        public CheckInControl()
        {
            InitializeComponent();
            this.BackgroundColor = new Color(0, 0, 0, 0.4);
            this.HeightRequest = ApplicationContext.ScreenHeight + 10;
        }
        private async void HomeSelected(object sender, EventArgs e)
        {
            var selectedHome = (string)HomePicker.SelectedItem;
            ApplicationContext.SelectedHome = selectedHome;
            // The name is also written and saved when it is null, so a cleared pick is remembered
            // too.
            Application.Current.Properties["SelectedHomeName"] = selectedHome;
            await Application.Current.SavePropertiesAsync();
            // Reports load only for a real pick.
            if (selectedHome != null)
            {
                await ApplicationContext.HomeVisitDashboardViewModel.GetReportsByHome(selectedHome);
            }
        }
    }
}
