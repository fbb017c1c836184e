/*
 * Semi-transparent full-height overlay for choosing a service user. A selection ticks only the
 * matching entry in ServiceUsersDataList and copies its name into SearchText. The public
 * IncidentBoardViewModel field must be assigned before any selection is made.
 */
using Evsavik.Helpers;
using Evsavik.Models;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
namespace Evsavik.Controls
{
    public partial class UsersPopOverControl : ContentView
    {
        public ViewModel.Accident.IncidentBoardViewModel IncidentBoardViewModel;

        public UsersPopOverControl()
        {
            InitializeComponent();
            BackgroundColor = new Color(0, 0, 0, 0.4);
            HeightRequest = ApplicationContext.ScreenHeight + 10;
        }

        void SelectedIndexChanged(object sender, SelectedItemChangedEventArgs e)
        {
            try
            {
                PopOverModel item = e.SelectedItem as PopOverModel;
                foreach (PopOverModel user in IncidentBoardViewModel.ServiceUsersDataList)
                {
                    // If SelectedItem is null or not a PopOverModel, item is null, every tick is
                    // cleared, and SearchText becomes null.
                    user.TickMarkVisibility = user == item ? true : false;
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
