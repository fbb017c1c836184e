/*
 * Ticks the picked household in the incident board's household list and puts its name into the
 * board's SearchText.
 */
using Evsavik.Helpers;
using Evsavik.Models;
using System;
using Xamarin.Forms;

namespace Evsavik.Controls
{
    /// <summary>
    /// Household filter of the accident book's board, as VillagePopOverControl and
    /// UsersPopOverControl are for villages and service users.
    /// </summary>
    public partial class HouseholdPopOverControl : ContentView
    {
        /// <summary>
        /// Must be set before a selection; otherwise the handler's exception is only logged.
        /// </summary>
        public ViewModel.Accident.IncidentBoardViewModel IncidentBoardViewModel;

        public HouseholdPopOverControl()
        {
            InitializeComponent();
            // Dims what lies behind with black at 0.4 alpha, on a layer 10 units taller than the
            // screen.
            BackgroundColor = new Color(0, 0, 0, 0.4);
            HeightRequest = ApplicationContext.ScreenHeight + 10;
        }

        void SelectedIndexChanged(object sender, SelectedItemChangedEventArgs e)
        {
            try
            {
                PopOverModel item = e.SelectedItem as PopOverModel;
                foreach (PopOverModel household in IncidentBoardViewModel.HouseholdFilterDataList)
                {
                    // Only the selected item keeps its tick; when SelectedItem is null or not a
                    // PopOverModel, every tick is cleared and SearchText becomes null.
                    household.TickMarkVisibility = household == item ? true : false;
                }
                IncidentBoardViewModel.SearchText = item?.Name;
            }
            catch (Exception ex)
            {
                LoggingManager.Error(ex);
            }
        }
    }
}
