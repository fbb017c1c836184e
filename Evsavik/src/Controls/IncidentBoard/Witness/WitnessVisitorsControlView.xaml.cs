/*
 * Full-screen overlay with a translucent black background; tapping a PeopleInvolvedInModel row in
 * its list flips that item's IsSelected flag, and any exception is logged instead of thrown.
 */
using System;
using Evsavik.Helpers;
using Evsavik.Models.IncidentBoard;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Evsavik.Controls.IncidentBoard.Witness
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class WitnessVisitorsControlView : ContentView
    {
        public WitnessVisitorsControlView()
        {
            try
            {
                InitializeComponent();

                BackgroundColor = new Color(0, 0, 0, 0.4);
                HeightRequest = ApplicationContext.ScreenHeight;
                WidthRequest = ApplicationContext.ScreenWidth;

                // Keeps the grid 100 units shorter than the screen; a height of 800 gives 700.
                gradesGrid.HeightRequest = ApplicationContext.ScreenHeight - 100;
            }
            catch (Exception ex)
            {
                LoggingManager.Error(ex);
            }
        }

        private void OnWitnessVisitorsClicked(object sender, SelectedItemChangedEventArgs e)
        {
            try
            {
                // Clearing SelectedItem below raises this handler again with null, which this
                // check skips; clearing it also lets the same row be tapped again to toggle it
                // back.
                if (e.SelectedItem is PeopleInvolvedInModel itemAction)
                {
                    itemAction.IsSelected = !itemAction.IsSelected;
                }

                ((ListView)sender).SelectedItem = null;
            }
            catch (Exception ex)
            {
                LoggingManager.Error(ex);
            }
        }
    }
}
