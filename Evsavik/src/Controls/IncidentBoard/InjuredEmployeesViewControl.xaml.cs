/*
 * Overlay view covering the screen and dimming what lies beneath with translucent black, whose
 * list rows toggle a ServiceUserModel's IsSelected on each tap. Failures in construction and tap
 * handling are logged instead of thrown.
 */
using Evsavik.Helpers;
using Evsavik.Models.IncidentBoard;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Evsavik.Controls.IncidentBoard
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class InjuredEmployeesViewControl : ContentView
    {
        public InjuredEmployeesViewControl()
        {
            try
            {
                InitializeComponent();
                BackgroundColor = new Color(0, 0, 0, 0.4);
                HeightRequest = Evsavik.Helpers.ApplicationContext.ScreenHeight;
                WidthRequest = Evsavik.Helpers.ApplicationContext.ScreenWidth;

                // The grid is kept 100 units shorter than the screen-sized overlay.
                gradesGrid.HeightRequest = ApplicationContext.ScreenHeight - 100;
            }
            catch (Exception ex)
            {
                LoggingManager.Error(ex);
            }

        }


        void OnEmployeeClicked(object sender, SelectedItemChangedEventArgs e)
        {

            try
            {
                // The selection is cleared afterwards so the same row can be tapped again, and a
                // null item fails this type check, so nothing toggles.
                if (e.SelectedItem is ServiceUserModel item)
                {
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
