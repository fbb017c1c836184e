/*
 * Shows a full-screen, dimmed overlay with a list of people involved; tapping a row flips that
 * person's selection flag and then clears the list's selection, so the same row can be tapped
 * again to flip it back.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Evsavik.Helpers;
using Evsavik.Models.IncidentBoard;

namespace Evsavik.Controls.IncidentBoard.Victim
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class VictimFamilyFriendsControlView : ContentView
    {
        #region ->Constructor
        public VictimFamilyFriendsControlView()
        {
            try
            {
                InitializeComponent();
                // Black at 0.4 alpha lets the content behind show through dimmed.
                BackgroundColor = new Color(0, 0, 0, 0.4);
                HeightRequest = ApplicationContext.ScreenHeight;
                WidthRequest = ApplicationContext.ScreenWidth;
                // Keeps the grid 100 units shorter than the screen-sized view.
                gradesGrid.HeightRequest = ApplicationContext.ScreenHeight - 100;
            }
            catch (Exception ex)
            {
                LoggingManager.Error(ex);
            }
        }
        private void OnVictimFamilyFriendsClicked(object sender, SelectedItemChangedEventArgs e)
        {
            try
            {
                // Items of any other type, or a null selection, come through as null and are not
                // toggled.
                var selectedItem = e.SelectedItem as PeopleInvolvedInModel;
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
        #endregion
    }
}
