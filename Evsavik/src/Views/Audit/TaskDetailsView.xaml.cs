/*
 * Shows the details of one audit task and its actions, backed by a TaskDetailsViewModel built from
 * the selected audit and title. Data is loaded in OnAppearing rather than in the constructor, so
 * it is reloaded each time the page comes back into view. Tapping an action row opens
 * ActionDetailsView for that action.
 */
using Evsavik.Helpers;
using Evsavik.ViewModel.Audit;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Evsavik.Views.Audit
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class TaskDetailsView : ContentPage
    {
        public TaskDetailsViewModel _taskDetailsViewmodel;
        public TaskDetailsView(Models.GenericAuditsModel selectedAudit, string title)
        {
            try
            {
                LoggingManager.Enter("TaskDetailsView-Constructor");
                InitializeComponent();
                NavigationPage.SetBackButtonTitle(this, "Back");
                _taskDetailsViewmodel = new TaskDetailsViewModel(selectedAudit, title);
                BindingContext = _taskDetailsViewmodel;
                LoggingManager.Exit("TaskDetailsView-Constructor");
            }
            catch (Exception ex)
            {
                LoggingManager.Error(ex);
            }
        }

        protected override void OnAppearing()
        {
            try
            {
                LoggingManager.Enter("TaskDetailsView-OnAppearing");
                base.OnAppearing();
                // Null-conditional because a constructor failure is caught and can leave the view
                // model unset.
                _taskDetailsViewmodel?.InitializeData();
                LoggingManager.Exit("TaskDetailsView-OnAppearing");
            }
            catch (Exception ex)
            {
                LoggingManager.Error(ex);
            }
        }
        private async void ActionClicked(object sender, EventArgs e)
        {
            try
            {
                LoggingManager.Enter("ActionClicked");
                // The tapped StackLayout's BindingContext is the row's item; the as cast yields
                // null if it is not an ActionOverviewModel, and that null is passed on to
                // ActionDetailsView.
                Models.ActionOverviewModel selectedAction = (((StackLayout)sender).BindingContext as Models.ActionOverviewModel);
                // The shared GenericAuditViewModelViewModel is cleared before the action page is
                // opened.
                ApplicationContext.GenericAuditViewModelViewModel = null;
                await Helper.NavigateToAsync(new ActionDetailsView(selectedAction), Navigation);
                LoggingManager.Exit("ActionClicked");
            }
            catch (Exception ex)
            {
                LoggingManager.Error(ex);
            }
        }

        private void ActionItemTapped(object sender, ItemTappedEventArgs e)
        {
            try
            {
                // Only clears the list selection after a tap, so no row stays highlighted; opening
                // an action is left to ActionClicked.
                LoggingManager.Enter("ActionItemTapped");
                ((ListView)sender).SelectedItem = null;
                LoggingManager.Exit("ActionItemTapped");
            }
            catch (Exception ex)
            {
                LoggingManager.Error(ex);
            }
        }
    }
}
