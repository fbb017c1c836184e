/*
 * Lists homes through a HomesViewModel that gets this page's Navigation. When a home is tapped, it
 * is recorded as the current home in ApplicationContext and MyTasksView opens. The constructor
 * marks "Homes" as the current view name. The selection handler holds BusyCounter at 1 during
 * navigation and resets it to 0 afterwards or when an exception occurs.
 */
using System;

using Evsavik.Helpers;
using Evsavik.ViewModel.GenericAudits;
using Evsavik.ViewModel;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Evsavik.Dtos;
using Evsavik.Views.GenericAudits;

namespace Evsavik.Views.Audit
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class HomesListView : ContentPage
    {
        private HomesViewModel _homesViewModel;
        public HomesListView()
        {
            try
            {
                InitializeComponent();
                ApplicationContext.CurrentViewName = "Homes";
                _homesViewModel = new HomesViewModel(Navigation);
                this.BindingContext = _homesViewModel;
            }
            catch (Exception ex)
            {

                LoggingManager.Error(ex);
            }

          
        }
        private async void OnHomeSelected(object sender, SelectedItemChangedEventArgs e)
        {
            try
            {
                LoggingManager.Enter("OnHomeSelected",null);
                HomeListItem listItem = (sender as ListView).SelectedItem as HomeListItem;
                // Clearing SelectedItem below raises this handler again with no selection, and
                // that pass only logs.
                if (listItem != null)
                {
                    _homesViewModel.BusyCounter = 1;
                    ApplicationContext.IsFromHomeSelection = true;
                    ApplicationContext.SelectedRoom = listItem.Name;
                    ApplicationContext.CurrentHomeId = listItem.Id;
                    ApplicationContext.CurrentHomeName = listItem.Name;
                    // These two are set to null so audit data from an earlier home choice does not
                    // carry over to the newly selected home.
                    ApplicationContext.AuditsByHouse = null;
                    ApplicationContext.ReceivedAudits = null;

                    await Helper.NavigateToAsync(new MyTasksView(), this.Navigation);
                    (sender as ListView).SelectedItem = null;

                    _homesViewModel.BusyCounter = 0;
                }

                LoggingManager.Exit("OnHomeSelected", null);
            }
            catch (Exception ex)
            {
                LoggingManager.Error(ex);
                // Also resets the busy state so a failed navigation does not leave the list
                // looking busy.
                _homesViewModel.BusyCounter = 0;
            }
           }
        protected async override void OnAppearing()
        {
            try
            {
                base.OnAppearing();
            }
            catch (Exception ex)
            {
                LoggingManager.Error(ex);
             }
           
        }
    }
}
