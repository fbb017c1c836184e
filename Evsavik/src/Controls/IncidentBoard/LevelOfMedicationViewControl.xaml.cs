/*
 * Shows a darkened full-screen overlay sized from the ApplicationContext screen dimensions, with a
 * list whose tapped rows flip their IsSelected flag instead of staying highlighted. Errors in
 * setup or tap handling are logged rather than thrown.
 */
using Evsavik.Helpers;
using Evsavik.Models.IncidentBoard;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Evsavik.Controls.IncidentBoard
{
    [XamlCompilation(XamlCompilationOptions.Skip)]
    public partial class LevelOfMedicationViewControl : ContentView
    {
        public LevelOfMedicationViewControl()
        {
            try
            {
                InitializeComponent();
                // An alpha of 0.40 dims the content underneath.
                this.BackgroundColor = new Color(0, 0, 0, .40);
                this.HeightRequest = ApplicationContext.ScreenHeight;
                this.WidthRequest = ApplicationContext.ScreenWidth;
                // Keeps the grid 100 units shorter than the overlay.
                this.gradesGrid.HeightRequest = ApplicationContext.ScreenHeight - 100;
            }
            catch (Exception ex)
            {
                LoggingManager.Error(ex);
            }
        }
        private void OnMdeicationSelected(object sender, SelectedItemChangedEventArgs e)
        {
            try
            {
                var item = ((ListView)sender).SelectedItem as PeopleInvolvedInModel;
                // Null covers rows of another type and the extra event raised when the selection
                // below is cleared.
                if(item != null)
                {
                    // Clearing the selection afterwards lets the same row be tapped again to
                    // toggle it back.
                    item.IsSelected = !item.IsSelected;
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
