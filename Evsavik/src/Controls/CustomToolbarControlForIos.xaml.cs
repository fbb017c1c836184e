/*
 * Builds a translucent black overlay sized to the full screen, and clears a list's selection after
 * each pick so the same row can be tapped again; setup and handler errors are logged, not thrown.
 */
using System;
using Evsavik.Helpers;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Evsavik.Controls
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CustomToolbarControlForIos : ContentView
    {
        public CustomToolbarControlForIos()
        {
            InitializeComponent();
            try
            {
                // Alpha 0.4 over black dims whatever lies beneath while keeping it visible.
                BackgroundColor = new Color(0, 0, 0, 0.4);
                // Size is taken from the app-wide screen values, so the overlay spans the screen
                // instead of fitting its content.
                HeightRequest = ApplicationContext.ScreenHeight;
                WidthRequest = ApplicationContext.ScreenWidth;
            }
            catch (Exception ex)
            {
                LoggingManager.Error(ex);
            }
        }

        
        private void ToolbarItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            try
            {
                // Expects the sender to be a ListView; any other sender makes the cast fail, which
                // is caught and logged.
                LoggingManager.Enter("ToolbarItemSelected", "CustomToolbarControlForIos");
                ((ListView)sender).SelectedItem = null;
                LoggingManager.Exit("ToolbarItemSelected", "CustomToolbarControlForIos");
            }
            catch (Exception ex)
            {
                LoggingManager.Error(ex);
            }
        }
    }

}
