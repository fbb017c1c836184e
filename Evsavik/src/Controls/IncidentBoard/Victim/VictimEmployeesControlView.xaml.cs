/*
 * Builds a dimmed overlay sized to the screen, with a list in which each tap flips a person's
 * selected flag. Both the constructor and the tap handler log any exception rather than let it
 * escape.
 */
using System;
using Evsavik.Helpers;
using Evsavik.Models.IncidentBoard;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Evsavik.Controls.IncidentBoard.Victim
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class VictimEmployeesControlView : ContentView
    {
        public VictimEmployeesControlView()
        {
            try
            {
                InitializeComponent();
                // Black at 40% opacity darkens the content behind the overlay.
                BackgroundColor = Color.FromRgba(0, 0, 0, 0.4);
                HeightRequest = ApplicationContext.ScreenHeight;
                WidthRequest = ApplicationContext.ScreenWidth;
                // Leaves 100 units of the screen height outside the grid.
                gradesGrid.HeightRequest = ApplicationContext.ScreenHeight - 100f;
            }
            catch (Exception ex)
            {
                LoggingManager.Error(ex);
            }
        }

        private void OnVictimEmployeesClicked(object sender, SelectedItemChangedEventArgs e)
        {
            try
            {
                PeopleInvolvedInModel employee = e.SelectedItem as PeopleInvolvedInModel;
                if (employee != null)
                {
                    // The list's selection is cleared afterwards, so tapping the same row again
                    // fires the handler again and flips the flag back.
                    employee.IsSelected = !employee.IsSelected;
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
