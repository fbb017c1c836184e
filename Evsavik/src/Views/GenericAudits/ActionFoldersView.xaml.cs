/*
 * Page whose list handler opens the details of a tapped audit. The handler reads the tapped row as
 * a GenericAuditsModel and, with the mode string set to "View Actions", awaits navigation to a
 * TaskDetailsView for that audit. It then clears the list selection so the same row can be tapped
 * again. Errors in the constructor or the handler are logged and not rethrown.
 */
namespace Evsavik.Views.GenericAudits
{
    using System;
    using Evsavik.Helpers;
    using Evsavik.Models;
    using Evsavik.ViewModel.GenericAudits;
    using Xamarin.Forms;
    using Xamarin.Forms.Xaml;
    using Evsavik.Views.Audit;

    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ActionFoldersView : ContentPage
    {
        /// <summary>
        /// Refreshed from BindingContext on each non-null selection; null when the binding context
        /// is not an AuditsAndActionsViewModel.
        /// </summary>
        private AuditsAndActionsViewModel _auditsAndActionsViewModel;
        public ActionFoldersView()
        {
            try
            {
                // Any exception, including a XAML load failure in InitializeComponent, is logged
                // here, so construction still completes and the exit entry is not written.
                LoggingManager.Enter("ActionFoldersView-Constructor", "ActionFoldersView");
                InitializeComponent();
                LoggingManager.Exit("ActionFoldersView-Constructor", "ActionFoldersView");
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
                // The "as" cast gives null for a cleared selection or a row of another type, which
                // skips straight to resetting SelectedItem.
                var selectedItem = ((ListView)sender).SelectedItem as GenericAuditsModel;
                if (selectedItem != null)
                {
                    this._auditsAndActionsViewModel = this.BindingContext as AuditsAndActionsViewModel;
                    var mode = "View Actions";
                    if (mode == "Overview")
                    {
                        if (this._auditsAndActionsViewModel != null)
                        {
                            this._auditsAndActionsViewModel.AuditName = selectedItem.AuditName;
                            this._auditsAndActionsViewModel.OverDueActionsCount = selectedItem.OverDueActionsCount.ToString();
                            this._auditsAndActionsViewModel.DueNowActionsCount = selectedItem.IsDueNowActionsCount.ToString();
                            this._auditsAndActionsViewModel.NotDueActionsCount = selectedItem.IsNotDueActionsCount.ToString();
                            this._auditsAndActionsViewModel.ActionDetailsVisibility = true;
                        }

                    }
                    else if (mode == "View Actions")
                    {
                        // Both the model and its AuditName go to the details page; because this is
                        // awaited, the selection is reset only after navigation finishes.
                        await Helper.NavigateToAsync(new TaskDetailsView(selectedItem, selectedItem.AuditName), Navigation);
                    }

                }
                // Reset the 'selected home' so the same selection can be selected would be selected again
                ((ListView)sender).SelectedItem = null;
                // Written only on the success path; if navigation throws, the selection stays set
                // and only the error is logged.
                LoggingManager.Exit("OnHomeSelected", null);

            }
            catch (Exception ex)
            {
                LoggingManager.Error(ex);
            }
        }
    }
}
