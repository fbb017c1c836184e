/*
 * Full-screen overlay listing witness employees, where tapping a row flips that item's IsSelected
 * flag rather than relying on the list's own selection.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Evsavik.Helpers;
using Evsavik.Models.IncidentBoard;

namespace Evsavik.Controls.IncidentBoard.Witness
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class WitnessEmployeesControlView : ContentView
    {
        public WitnessEmployeesControlView()
        {
            try
            {
                InitializeComponent();
                // Black at 40% opacity, so what lies underneath stays visible.
                BackgroundColor = new Xamarin.Forms.Color(0, 0, 0, 0.4);
                HeightRequest = ApplicationContext.ScreenHeight;
                WidthRequest = ApplicationContext.ScreenWidth;
                // For example, a 700-high screen gives a 600-high grid.
                gradesGrid.HeightRequest = ApplicationContext.ScreenHeight - 100;
            }
            catch (Exception ex)
            {
                LoggingManager.Error(ex);
            }
        }

        private void OnWitnessEmployeeClicked(object sender, SelectedItemChangedEventArgs e)
        {
            try
            {
                var selectedValue = e.SelectedItem as PeopleInvolvedInModel;
                // Clearing the list's selection after each tap lets a second tap on the same row
                // fire again and toggle it back.
                if (selectedValue != null)
                {
                    selectedValue.IsSelected = !selectedValue.IsSelected;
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
