/*
 * Full-screen, semi-transparent overlay whose list toggles the IsSelected flag of each tapped
 * ServiceUserModel, so several users can be marked with repeated taps.
 */
using System;
using Evsavik.Helpers;
using Evsavik.Models;
using Evsavik.Models.IncidentBoard;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Evsavik.Views;
using Xamarin.Essentials;
using Xamarin.Forms.Internals;
using Evsavik.Views.IncidentBoard;

namespace Evsavik.Controls.IncidentBoard
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class InstigatorEmployeesViewControl : ContentView
    {

        public InstigatorEmployeesViewControl()
        {
            try
            {
                InitializeComponent();
                // Black at 0.4 alpha dims the page underneath while keeping it visible.
                BackgroundColor = new Color(0, 0, 0, 0.4);
                HeightRequest = ApplicationContext.ScreenHeight;
                WidthRequest = ApplicationContext.ScreenWidth;
                // The grid is kept 100 units shorter than the overlay, which spans the whole
                // screen.
                gradesGrid.HeightRequest = ApplicationContext.ScreenHeight - 100;
            }
            catch (Exception ex)
            {
                // Setup errors are logged, not rethrown, so the control can still be created but
                // only partly laid out.
                LoggingManager.Error(ex);
            }

        }
        private void InstigatorEmployyesClicked(object sender, SelectedItemChangedEventArgs e)
        {
            try
            {
                var selectedRole = e.SelectedItem as ServiceUserModel;
                if (selectedRole != null)
                {
                    // Toggling means a second tap on the same row deselects it.
                    selectedRole.IsSelected = !selectedRole.IsSelected;
                    if (sender is ListView listView)
                    {
                        // Clearing the selection lets a repeat tap on the same row fire this
                        // handler again. The resulting null-selection event is ignored by the
                        // check above.
                        listView.SelectedItem = null;
                    }
                }
            }
            catch (Exception ex)
            {
                LoggingManager.Error(ex);
            }
        }

    }
}
