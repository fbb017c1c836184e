/*
 * Builds a dimmed full-screen overlay whose list toggles the IsSelected flag of a
 * PeopleInvolvedInModel item on each tap, then clears the list's selection so the same row can be
 * tapped again; errors are logged, not thrown.
 */
using Evsavik.Helpers;
using Evsavik.Models.IncidentBoard;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Evsavik.Controls.IncidentBoard.Witness
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class WitnessServiceUserViewControl : ContentView
    {
        public WitnessServiceUserViewControl()
        {
            try
            {
                InitializeComponent();
                BackgroundColor = new Color(0, 0, 0, .4);
                HeightRequest = ApplicationContext.ScreenHeight;
                WidthRequest = ApplicationContext.ScreenWidth;
                // The grid is kept 100 units shorter than the overlay.
                gradesGrid.HeightRequest = ApplicationContext.ScreenHeight - 100;
            }
            catch (System.Exception exc)
            {
                LoggingManager.Error(exc);
            }
        }

        void OnWitnessServiceUsersClicked(object sender, SelectedItemChangedEventArgs e)
        {
            try
            {
                var model = e.SelectedItem as PeopleInvolvedInModel;
                // Clearing SelectedItem below raises this handler again with a null item, which
                // this check skips.
                if (model != null)
                {
                    model.IsSelected = !model.IsSelected;
                }
                ((ListView)sender).SelectedItem = null;
            }
            catch (System.Exception exc)
            {
                LoggingManager.Error(exc);
            }
        }
    }
}
