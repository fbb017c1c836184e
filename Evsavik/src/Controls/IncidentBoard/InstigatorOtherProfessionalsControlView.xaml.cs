/*
 * Shows a full-screen, half-dark overlay with a list of people, where tapping a row flips that
 * person's IsSelected flag. The constructor sizes the overlay and its grid from the stored screen
 * size. Errors in either method are logged, not rethrown.
 */
using Evsavik.Helpers;
using Evsavik.Models.IncidentBoard;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Evsavik.Controls.IncidentBoard
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class InstigatorOtherProfessionalsControlView : ContentView
    {
        public InstigatorOtherProfessionalsControlView()
        {
            try
            {
                InitializeComponent();
                this.BackgroundColor = new Xamarin.Forms.Color(0, 0, 0, 0.4);
                this.HeightRequest = ApplicationContext.ScreenHeight;
                this.WidthRequest = ApplicationContext.ScreenWidth;
                // Leaves 100 units of the screen height free, so a screen height of 800 gives a
                // grid of 700.
                gradesGrid.HeightRequest = ApplicationContext.ScreenHeight - 100;
            }
            catch (Exception ex)
            {
                LoggingManager.Error(ex);
            }
        }

        private void OnInstigatorOtherProfessioanlsClicked(object sender, SelectedItemChangedEventArgs e)
        {
            try
            {
                var selectedItem = e.SelectedItem as PeopleInvolvedInModel;

                // Clearing the ListView selection below fires this event again with a null item,
                // and this check skips that call.
                if (selectedItem != null)
                {
                    selectedItem.IsSelected = !selectedItem.IsSelected;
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
