/*
 * Shows the details of one ActionOverviewModel: the constructor wraps it in an
 * ActionDetailViewModel that gets this page's Navigation, publishes the page through
 * ApplicationContext.ActionDetailsView, and colours the tab strip. The two tap handlers only clear
 * the list selection. Every method logs its own exceptions instead of throwing them.
 */
using Evsavik.Helpers;
using Evsavik.Models;
using Evsavik.ViewModel.Audit;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Evsavik.Views.Audit
{
    public partial class ActionDetailsView : ContentPage
    {
        public ActionDetailsView(ActionOverviewModel tasksEntity)
        {
            // If any step throws, the error is only logged and the page is left partly set up, for
            // example with no binding context when the view model constructor fails.
            try
            {
                LoggingManager.Enter("ActionDetailsView-Constructor");

                InitializeComponent();
                NavigationPage.SetBackButtonTitle(this, "Back");
                BindingContext = new ActionDetailViewModel(tasksEntity, Navigation);
                // Stores this instance in a shared static place so other code can reach the open
                // page; each new construction replaces the reference.
                ApplicationContext.ActionDetailsView = this;
                actionDetailsTab.BackgroundColor = Color.FromHex("#36445d");
                LoggingManager.Exit("ActionDetailsView-Constructor");
            }
            catch (Exception e)
            {
                LoggingManager.Error(e);
            }
        }

        protected async override void OnAppearing()
        {
            try
            {
                base.OnAppearing();
            }
            catch (Exception e)
            {
                LoggingManager.Error(e);
            }
        }

        private void OnActionsTimeLineItemTapped(object sender, ItemTappedEventArgs e)
        {
            try
            {
                LoggingManager.Enter("OnActionsTimeLineItemTapped");
                ((ListView)sender).SelectedItem = null;
                LoggingManager.Exit("OnActionsTimeLineItemTapped");
            }
            catch (Exception ex)
            {
                LoggingManager.Error(ex);
            }
        }

        private void UpdatesListItemTapped(object sender, ItemTappedEventArgs e)
        {
            try
            {
                LoggingManager.Enter("UpdatesListItemTapped");
                ((ListView)sender).SelectedItem = null;
                LoggingManager.Exit("UpdatesListItemTapped");

            }
            catch (Exception ex)
            {
                LoggingManager.Error(ex);
            }
        }
    }
}
