/*
 * A full-screen overlay over dimmed content that lists people-involved models, where tapping a row
 * flips that model's IsSelected flag instead of keeping a ListView selection. Errors in setup and
 * tap handling are logged through LoggingManager, not rethrown.
 */
using Evsavik.Helpers;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Evsavik.Models.IncidentBoard;

namespace Evsavik.Controls.IncidentBoard
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class InstigatorServiceUsersViewControl : ContentView
    {
        public InstigatorServiceUsersViewControl()
        {
            try
            {
                InitializeComponent();
                // Black at 0.4 alpha dims the page behind while leaving it visible.
                this.BackgroundColor = new Color(0, 0, 0, 0.4);
                this.HeightRequest = ApplicationContext.ScreenHeight;
                this.WidthRequest = ApplicationContext.ScreenWidth;
                // Keeps the grid 100 units shorter than the screen.
                this.gradesGrid.HeightRequest = ApplicationContext.ScreenHeight - 100;
            }
            catch (System.Exception ex)
            {
                LoggingManager.Error(ex);
            }
        }

        void OnInstigatorServiceuserSelected(object sender, SelectedItemChangedEventArgs e)
        {
            try
            {
                // Clearing SelectedItem afterwards re-raises this handler with null, which this
                // type check skips; the clear also lets the same row be tapped again to toggle it
                // back.
                if (e.SelectedItem is PeopleInvolvedInModel instigatorServiceUsersModel)
                {
                    instigatorServiceUsersModel.IsSelected = !instigatorServiceUsersModel.IsSelected;
                }
                ((ListView)sender).SelectedItem = null;
            }
            catch (System.Exception ex)
            {
                LoggingManager.Error(ex);
            }
        }
    }
}
