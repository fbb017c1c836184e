/*
 * Dimmed full-screen overlay whose list toggles each tapped person's selection; errors in setup or
 * tapping are logged, not thrown.
 */
using System;
using Evsavik.Helpers;
using Evsavik.Models.IncidentBoard;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Evsavik.Controls.IncidentBoard
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class InstigatorVisitorsControlView : ContentView
    {
        public InstigatorVisitorsControlView()
        {
            try
            {
                InitializeComponent();
                // Black at 0.4 alpha darkens, without hiding, whatever lies beneath.
                BackgroundColor = new Color(0, 0, 0, 0.4);
                HeightRequest = ApplicationContext.ScreenHeight;
                WidthRequest = ApplicationContext.ScreenWidth;
                // Keeps the grades grid 100 units shorter than the screen.
                gradesGrid.HeightRequest = ApplicationContext.ScreenHeight - 100;
            }
            catch (Exception ex)
            {
                LoggingManager.Error(ex);
            }
        }

        private void OnInstigatorVisitorsClicked(object sender, SelectedItemChangedEventArgs e)
        {
            try
            {
                var selectedInstigatorVisitor = e.SelectedItem as PeopleInvolvedInModel;

                // Clearing SelectedItem below re-raises this handler with a null item, which this
                // check ignores.
                if (selectedInstigatorVisitor != null)
                {
                    // Toggling, plus the cleared list selection, lets a second tap on the same row
                    // deselect it.
                    selectedInstigatorVisitor.IsSelected = !selectedInstigatorVisitor.IsSelected;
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
