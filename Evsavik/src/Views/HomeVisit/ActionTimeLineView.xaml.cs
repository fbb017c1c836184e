/*
 * Code-behind for a page showing an action's timeline, bound through the shared
 * ActionTabbedViewModel that ActionsView stores on ApplicationContext before navigating. The
 * constructor binds the comment popup to that view model, and tapping a timeline row only clears
 * the selection.
 */
namespace Evsavik.Views.HomeVisit
{
    using Evsavik.Helpers;
    using System;
    using Xamarin.Forms;
    using Xamarin.Forms.Xaml;

    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ActionTimeLineView : ContentPage
    {
        #region Constructor

        public ActionTimeLineView()
        {
            // Errors during setup are logged and swallowed, so the page may appear with the popup
            // left unbound.
            try
            {
                LoggingManager.Enter("ActionTimeLineView-Constructor", "CreateNewActionView");
                InitializeComponent();
                var item = ApplicationContext.SelectedAction;
                // The popup receives the view model both as a property and as its binding context.
                CommentPopup.ActionTabbedViewModel = ApplicationContext.ActionTabbedViewModel;
                CommentPopup.BindingContext = ApplicationContext.ActionTabbedViewModel;
                LoggingManager.Exit("ActionTimeLineView-Constructor", "CreateNewActionView");
            }
            catch (Exception ex)
            {
                LoggingManager.Error(ex);
            }
        }

        #endregion Constructor

        #region Helper Methods

        /// <summary>
        /// Handles the tap on ListView.
        /// </summary>
        private void OnActionsTimeLineItemTapped(object sender, ItemTappedEventArgs e)
        {
            // Clearing the selection stops tapped rows from staying highlighted.
            LoggingManager.Enter("OnActionsTimeLineItemTapped", "CreateNewActionView");
            ((ListView)sender).SelectedItem = null;
            LoggingManager.Exit("OnActionsTimeLineItemTapped", "CreateNewActionView");
        }

        #endregion Helper Methods
    }
}
