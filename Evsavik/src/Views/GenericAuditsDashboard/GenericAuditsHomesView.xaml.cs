/*
 * Homes list page that opens a chosen home's tasks. The constructor builds a HomesViewModel around
 * the page's Navigation and binds it. OnAppearing asks it to initialize data every time the page
 * shows. Selecting a home records it in the shared ApplicationContext and clears both cached audit
 * collections before MyTasksView is built. BusyCounter is held at 1 for the navigation and set
 * back to 0 afterwards or on failure.
 */
namespace Evsavik.Views.GenericAuditsDashboard
{
    using System;
    using Evsavik.Dtos;
    using Evsavik.Helpers;
    using Evsavik.Models;
    using Evsavik.ViewModel;
    using Evsavik.ViewModel.GenericAudits;
    using Evsavik.Views.GenericAudits;
    using Xamarin.Essentials;
    using Xamarin.Forms;
    using Xamarin.Forms.Xaml;

    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class GenericAuditsHomesView : ContentPage
    {
        /// <summary>
        /// Stays null if the constructor throws, in which case the InitializeData call in
        /// OnAppearing throws and is logged.
        /// </summary>
        private HomesViewModel _homesViewModel;

        public GenericAuditsHomesView()
        {
            try
            {
                this.InitializeComponent();
                ApplicationContext.CurrentViewName = "Homes";
                this._homesViewModel = new HomesViewModel(this.Navigation);
                this.BindingContext = this._homesViewModel;
            }
            catch (Exception ex)
            {
                LoggingManager.Error(ex);
            }
        }

        protected override async void OnAppearing()
        {
            try
            {
                base.OnAppearing();
                // Runs on every appearance, including each return from MyTasksView.
                this._homesViewModel.InitializeData();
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
                LoggingManager.Enter("OnHomeSelected", null);
                var selectedItem = ((ListView)sender).SelectedItem as HomeListItem;
                if (selectedItem != null)
                {
                    // Set to 1 before navigating; reset at the end of this block or in the catch,
                    // so an exception does not leave it at 1.
                    this._homesViewModel.BusyCounter = 1;
                    ApplicationContext.IsFromHomeSelection = true;
                    ApplicationContext.SelectedRoom = selectedItem.Name;
                    ApplicationContext.CurrentHomeId = selectedItem.Id;
                    ApplicationContext.CurrentHomeName = selectedItem.Name;
                    // All shared context values, including these two nulls, are in place before
                    // MyTasksView is constructed below.
                    ApplicationContext.AuditsByHouse = null;
                    ApplicationContext.ReceivedAudits = null;

                 // Awaited, so the selection reset and BusyCounter reset run only once navigation
                 // completes.
                 await Helper.NavigateToAsync(new MyTasksView(), this.Navigation);
                 
                    // Reset the 'selected home' so the same selection can be selected would be selected again
                    ((ListView)sender).SelectedItem = null;
                    this._homesViewModel.BusyCounter = 0;
                }

                LoggingManager.Exit("OnHomeSelected", null);
            }
            catch (Exception ex)
            {
                LoggingManager.Error(ex);
                // On failure BusyCounter is reset, but the list selection stays set.
                this._homesViewModel.BusyCounter = 0;
            }
        }
    }
}
