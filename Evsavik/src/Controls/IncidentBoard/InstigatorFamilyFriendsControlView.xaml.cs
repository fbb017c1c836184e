/*
 * Shows a translucent overlay sized to the whole screen, holding a list in which each tap flips a
 * people-involved item's IsSelected flag instead of keeping a single selection. Exceptions in
 * setup and in the tap handler are logged rather than thrown.
 */
using System;
using Evsavik.Helpers;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Evsavik.Controls.IncidentBoard
{
    /// <summary>
    /// Instigator family friends control view.
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class InstigatorFamilyFriendsControlView : ContentView
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="T:Evsavik.Controls.IncidentBoard.InstigatorFamilyFriendsControlView"/> class.
        /// </summary>
        public InstigatorFamilyFriendsControlView()
        {
            try
            {
                InitializeComponent();
                // An alpha of 0.4 makes the backdrop 40% opaque black, so the screen behind stays
                // visible.
                BackgroundColor = new Color(0, 0, 0, 0.4);
                HeightRequest = ApplicationContext.ScreenHeight;
                WidthRequest = ApplicationContext.ScreenWidth;
                // The grid is kept 100 units shorter than the screen; for example, an 800-unit
                // screen gives a 700-unit grid.
                gradesGrid.HeightRequest = ApplicationContext.ScreenHeight - 100;
            }
            catch (Exception ex)
            {
                // The constructor still returns, possibly with a partly initialised view.
                LoggingManager.Error(ex);
            }
        }


        /// <summary>
        /// Called when an instigator family friend is clicked.
        /// </summary>
        /// <param name="sender">Sender.</param>
        /// <param name="e">Event data.</param>
        private void OnInstigatorFamilyFriendsClicked(object sender, SelectedItemChangedEventArgs e)
        {
            try
            {
                // Rows of any other type are not toggled; only the reset below applies to them.
                if (e.SelectedItem is Models.IncidentBoard.PeopleInvolvedInModel selectedInstigatorFamilyFriend)
                {
                    selectedInstigatorFamilyFriend.IsSelected = !selectedInstigatorFamilyFriend.IsSelected;
                }
                (sender as ListView).SelectedItem = null;
            }
            catch (Exception ex)
            {
                LoggingManager.Error(ex);
            }
        }
    }
}
