/*
 * Full-screen dimmed overlay listing other professionals; tapping a row toggles that item's
 * IsSelected flag, and any exception in setup or tapping is logged instead of thrown.
 */
using Evsavik.Helpers;
using Evsavik.Models.IncidentBoard;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Evsavik.Controls.IncidentBoard.Witness
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class WitnessOtherProfessionalsControlView : ContentView
    {
        public WitnessOtherProfessionalsControlView()
        {
            try
            {
                InitializeComponent();

                // Black at 0.4 alpha dims the content underneath.
                BackgroundColor = new Color(0, 0, 0, 0.4);
                HeightRequest = ApplicationContext.ScreenHeight;
                WidthRequest = ApplicationContext.ScreenWidth;
                gradesGrid.HeightRequest = ApplicationContext.ScreenHeight - 100;
            }
            catch (Exception ex)
            {
                LoggingManager.Error(ex);
            }
        }

        void OnWitnessOtherProfessionalClicked(object sender, SelectedItemChangedEventArgs e)
        {
            try
            {
                // Setting SelectedItem to null below raises this handler again with a null item,
                // which this type check skips.
                if (e.SelectedItem is PeopleInvolvedInModel item)
                {
                    // Clearing the selection afterwards lets tapping the same row again fire the
                    // event and toggle back.
                    item.IsSelected = !item.IsSelected;
                }
                // Unselect Item
                ((ListView)sender).SelectedItem = null;

            }
            catch (Exception ex)
            {
                LoggingManager.Error(ex);
            }
        }
    }
}
