/*
 * Full-screen overlay with a 40% opaque black backdrop that lets the user toggle people in a list.
 * Tapping a row flips that person's IsSelected flag, then clears the list's selection so the same
 * row can be tapped again. Exceptions are logged, not rethrown.
 */
using System;
using Evsavik.Helpers;
using Evsavik.Models.IncidentBoard;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Evsavik.Controls.IncidentBoard.Victim
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class VictimOtherProfessionalsControlView : ContentView
    {
        public VictimOtherProfessionalsControlView()
        {
            try
            {
                InitializeComponent();
                BackgroundColor = new Color(0, 0, 0, 0.4);
                HeightRequest = ApplicationContext.ScreenHeight;
                WidthRequest = ApplicationContext.ScreenWidth;
                // The grid stays 100 units shorter than the screen-sized overlay.
                gradesGrid.HeightRequest = ApplicationContext.ScreenHeight - 100f;
            }
            catch (Exception ex)
            {
                LoggingManager.Error(ex);
            }
        }

        private void OnInstigatorServiceuserSelected(object sender, SelectedItemChangedEventArgs e)
        {
            try
            {
                // A null selection, as when the selection is cleared, or a non-person item is
                // skipped.
                var person = e.SelectedItem as PeopleInvolvedInModel;
                if (person != null)
                {
                    person.IsSelected = !person.IsSelected;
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
