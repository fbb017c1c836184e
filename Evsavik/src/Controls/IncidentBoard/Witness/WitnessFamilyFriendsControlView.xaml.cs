/*
 * Shows a full-screen overlay with a 40%-opaque black background that holds a list of people, and
 * toggles the selection flag of each tapped person. Any exception in setup or in handling a tap is
 * logged, not thrown.
 */
using System;
using Evsavik.Helpers;
using Evsavik.Models.IncidentBoard;
using Xamarin.Forms.Xaml;

namespace Evsavik.Controls.IncidentBoard.Witness
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class WitnessFamilyFriendsControlView
    {
        /// <summary>
        /// This is the constructor of the class.
        /// </summary>
        public WitnessFamilyFriendsControlView()
        {
            try
            {
                // Initialize Component
                InitializeComponent();
                // Setting background color
                BackgroundColor = new Xamarin.Forms.Color(0, 0, 0, 0.4);
                // Sizing the view to the screen makes the overlay cover it fully.
                HeightRequest = ApplicationContext.ScreenHeight;
                WidthRequest = ApplicationContext.ScreenWidth;
                gradesGrid.HeightRequest = ApplicationContext.ScreenHeight-100;
            }
            catch (Exception ex)
            {
                LoggingManager.Error(ex);
            }
        }


        private void OnWitnessFamilyFriendClicked(object sender, Xamarin.Forms.SelectedItemChangedEventArgs e)
        {
            try
            {
                var selectedOption = e.SelectedItem as PeopleInvolvedInModel;
                // Clearing the selection below raises this event again with no selected item,
                // which this check skips.
                if (selectedOption != null)
                {
                    // Each tap flips the flag, so a second tap on the same person deselects them.
                    selectedOption.IsSelected = !selectedOption.IsSelected;
                }
                ((Xamarin.Forms.ListView)sender).SelectedItem = null;
            }
            catch (Exception ex)
            {
                LoggingManager.Error(ex);
            }
        }
    }
}
