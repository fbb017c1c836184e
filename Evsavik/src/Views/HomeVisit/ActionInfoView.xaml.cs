/*
 * Code-behind for a page that shows one action's details through the shared ActionsTabbedViewModel
 * held on ApplicationContext. The constructor points two popup controls at that view model,
 * OnAppearing reloads its data, and due date picks are written back into it. The view model is
 * read from ApplicationContext during construction, so it must be assigned before this page is
 * built; ActionsView assigns it before navigating.
 */
namespace Evsavik.Views.HomeVisit
{
    using Evsavik.Controls;
    using Evsavik.Helpers;
    using System;
    using Xamarin.Forms;
    using Xamarin.Forms.Xaml;

    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ActionInfoView : ContentPage
    {
        public ActionInfoView()
        {
            // Any exception from InitializeComponent or the popup wiring is logged and swallowed,
            // so the page can still be shown with the popups not bound.
            try
            {
                LoggingManager.Enter("ActionInfoView-Constructor", "ActionInfoView");
                InitializeComponent();
                // Each popup gets the same view model both as a property and as its binding
                // context.
                KloePopOverControl.ActionTabbedViewModel = ApplicationContext.ActionTabbedViewModel;
                KloePopOverControl.BindingContext = (ApplicationContext.ActionTabbedViewModel);
                CommentPopup.ActionTabbedViewModel = ApplicationContext.ActionTabbedViewModel;
                CommentPopup.BindingContext = (ApplicationContext.ActionTabbedViewModel);
                LoggingManager.Exit("ActionInfoView-Constructor", "ActionInfoView");
            }
            catch (Exception ex)
            {
                LoggingManager.Error(ex);
            }
        }

        protected override async void OnAppearing()
        {
            LoggingManager.Enter("OnAppearing", "ActionInfoView");
            base.OnAppearing();
            // InitializeData is awaited every time the page appears, so returning to it reloads
            // the data.
            await ApplicationContext.ActionTabbedViewModel.InitializeData();
            LoggingManager.Exit("OnAppearing", "ActionInfoView");
        }

        private void OnCommentTapped(object sender, ItemTappedEventArgs e)
        {
            // Clearing the selection keeps no row highlighted.
            LoggingManager.Enter("OnCommentTapped", "ActionInfoView");
            ((ListView)sender).SelectedItem = null;
            LoggingManager.Exit("OnCommentTapped", "ActionInfoView");
        }

        private void OnDueDateSelected(object sender, DateChangedEventArgs e)
        {
            LoggingManager.Enter("OnDueDateSelected", "ActionInfoView");
            // The picker's date becomes the view model's DueDate as soon as it is chosen.
            ApplicationContext.ActionTabbedViewModel.DueDate = ((DatePicker)sender).Date;
            LoggingManager.Exit("OnDueDateSelected", "ActionInfoView");
        }
    }
}
