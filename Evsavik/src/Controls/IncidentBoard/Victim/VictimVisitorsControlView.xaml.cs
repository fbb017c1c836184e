/*
 * Full-screen overlay that dims the screen behind it and hosts a list of people entries, where
 * tapping a row toggles that entry's IsSelected flag. Exceptions from setup and taps are logged
 * instead of thrown.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Evsavik.Helpers;
using Evsavik.Models.IncidentBoard;

namespace Evsavik.Controls.IncidentBoard.Victim
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class VictimVisitorsControlView : ContentView
    {
        public VictimVisitorsControlView()
        {
            try
            {
                InitializeComponent();
                this.BackgroundColor = new Color(0, 0, 0, 0.4);
                HeightRequest = ApplicationContext.ScreenHeight;
                WidthRequest = ApplicationContext.ScreenWidth;

                // Keeps the grid 100 units shorter than the screen height.
                gradesGrid.HeightRequest = ApplicationContext.ScreenHeight - 100;


            }
            catch (Exception ex) { LoggingManager.Error(ex); }
        }

        void OnVictimVisitorClicked(object sender, SelectedItemChangedEventArgs e)
        {
            try
            {
                var vicvisit = e.SelectedItem as PeopleInvolvedInModel;
                if (vicvisit != null)
                {
                    // The ListView selection is cleared afterwards so tapping the same row again
                    // raises the event again.
                    vicvisit.IsSelected = !vicvisit.IsSelected;
                }
                ((ListView)sender).SelectedItem = null;
            }
            catch (Exception ex) { LoggingManager.Error(ex); }
        }
    }
}
