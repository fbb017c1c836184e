/*
 * Same overlay as UsersPopOverControl, but applied to VillageFilterDataList. Picking a village
 * leaves only that entry ticked and puts its name in SearchText. The public IncidentBoardViewModel
 * field must be set before any selection.
 */
using Evsavik.Helpers;
using Evsavik.Models;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Evsavik.Controls
{
    public partial class VillagePopOverControl : ContentView
    {
        public ViewModel.Accident.IncidentBoardViewModel IncidentBoardViewModel;
        public VillagePopOverControl()
        {
            InitializeComponent();
            // Black at 40% alpha dims the page behind the overlay, and the height adds 10 to
            // ApplicationContext.ScreenHeight.
            BackgroundColor = new Color(0, 0, 0, 0.4);
            HeightRequest = ApplicationContext.ScreenHeight + 10;
        }
        void SelectedIndexChanged(object sender, SelectedItemChangedEventArgs e)
        {
            try
            {
                PopOverModel item = e.SelectedItem as PopOverModel;
                foreach (PopOverModel village in IncidentBoardViewModel.VillageFilterDataList)
                {
                    // A null or non-PopOverModel selection matches nothing, so all ticks are
                    // cleared and SearchText becomes null.
                    village.TickMarkVisibility = village == item ? true : false;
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
