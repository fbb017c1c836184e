/*
 * Shows a semi-transparent full-screen overlay with a list of people, where each tap flips that
 * person's IsSelected flag. Errors in setup or tap handling are logged, not thrown.
 */
using Evsavik.Helpers;
using Evsavik.Models.IncidentBoard;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Evsavik.Controls.IncidentBoard
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class InstigatorEmployeesControlView : ContentView
    {
        public InstigatorEmployeesControlView()
        {
            try
            {
                InitializeComponent();

                // Black at 0.4 alpha dims the content behind the overlay.
                BackgroundColor = new Color(0, 0, 0, .4);
                HeightRequest = ApplicationContext.ScreenHeight;
                WidthRequest = ApplicationContext.ScreenWidth;
                // The grid is 100 units shorter than the screen.
                gradesGrid.HeightRequest = ApplicationContext.ScreenHeight - 100;
            }
            catch (System.Exception exception)
            {
                LoggingManager.Error(exception);
            }
        }

        private void OnInstigatorEmployeeClicked(object sender, SelectedItemChangedEventArgs e)
        {
            try
            {
                PeopleInvolvedInModel model = e.SelectedItem as PeopleInvolvedInModel;
                // Setting SelectedItem to null below raises this handler again with a null item,
                // which this check skips.
                if (model != null)
                {
                    // Flipping the flag and then clearing the selection lets the same row be
                    // tapped again to undo it.
                    model.IsSelected = !model.IsSelected;
                }
                (sender as ListView).SelectedItem = null;
            }
            catch (System.Exception exception)
            {
                LoggingManager.Error(exception);
            }
        }
    }
}
