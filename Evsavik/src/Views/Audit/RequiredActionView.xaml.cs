/*
 * Hosts a form for setting a due date on a required action. The constructor builds a
 * RequiredActionsViewModel from the caller's arguments and shares it with the page and the
 * pop-over control, so both work on one state. The date picker gets a reference back to this page.
 * Selecting a date or leaving the picker copies its date into the view model through
 * UpdateDueDate. ClearDate resets the picker. Every method logs its own exceptions instead of
 * passing them to the caller.
 */
using Evsavik.Controls.DatePickers;
using Evsavik.Helpers;
using Evsavik.Models.Audit;
using Evsavik.ViewModel.Audit;
using Plugin.Media.Abstractions;
using System;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Evsavik.Views.Audit
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class RequiredActionView : ContentPage
    {
        /// <summary>
        /// Created once in the constructor and shared with KloePopOverControl, so edits from either
        /// side land in the same view model.
        /// </summary>
        readonly RequiredActionsViewModel _actionViewModel;
        public RequiredActionView(GenericQuestionModel genericQuestionModel, Func<System.Threading.Tasks.Task> refreshLists, bool isNonAuditAction = false, bool isFromValvodexInsidentForm = false, SuggestedActionRequiredModel suggestedActionRequiredModel = null)
        {
            try
            {
                LoggingManager.Enter("RequiredActionView-Constructor", nameof(RequiredActionView));
                InitializeComponent();
                NavigationPage.SetBackButtonTitle(this, "Back");
                _actionViewModel = new RequiredActionsViewModel(genericQuestionModel, Navigation, refreshLists, isNonAuditAction, isFromValvodexInsidentForm, suggestedActionRequiredModel);
                BindingContext = _actionViewModel;
                // Gives the picker a back-reference to this page, which exposes the public
                // UpdateDueDate and ClearDate.
                DueDate.RequiredActionView = this;
                // Sets the minimum to midnight today, so a page opened at 15:00 still allows today
                // but no earlier day.
                DueDate.MinimumDate = DateTime.Now.Date;
                KloePopOverControl.RequiredActionsViewModel = _actionViewModel;
                KloePopOverControl.BindingContext = _actionViewModel;
                LoggingManager.Exit("RequiredActionView-Constructor", nameof(RequiredActionView));
            }
            catch (Exception ex)
            {
                // A failure here is only logged, so _actionViewModel can stay null; a later
                // UpdateDueDate would then throw and be logged too.
                LoggingManager.Error(ex);
            }
        }
        public void UpdateDueDate()
        {
            try
            {
                LoggingManager.Enter(nameof(UpdateDueDate), nameof(RequiredActionView));
                if (DueDate != null)
                {
                    // Copies the chosen date into the view model and turns the text black to show
                    // a date is set.
                    _actionViewModel.DueDate = DueDate.Date;
                    DueDate.TextColor = Color.Black;
                }
                LoggingManager.Exit(nameof(UpdateDueDate), nameof(RequiredActionView));
            }
            catch (Exception e)
            {
                LoggingManager.Error(e);
            }
        }
        private void DueDate_DateSelected(object sender, DateChangedEventArgs e)
        {
            try
            {
                LoggingManager.Enter(nameof(DueDate_DateSelected), nameof(RequiredActionView));
                UpdateDueDate();
                LoggingManager.Exit(nameof(DueDate_DateSelected), nameof(RequiredActionView));
            }
            catch (Exception ex)
            {
                LoggingManager.Error(ex);
            }
        }
        protected override async void OnAppearing()
        {
            LoggingManager.Enter("MyTasksQuestionsView-OnAppearing", null);
            base.OnAppearing();
        }
        public void ClearDate()
        {
            try
            {
                LoggingManager.Enter(nameof(ClearDate), nameof(RequiredActionView));
                // Clears the picker's own date and placeholder only; the view model's DueDate
                // keeps its last value.
                DueDate.NullableDate = null;
                DueDate.PlaceHolder = "Selec't' 'd'a't'e";
                DueDate.CleanDate();
                LoggingManager.Exit(nameof(ClearDate), nameof(RequiredActionView));
            }
            catch (Exception i)
            {
                LoggingManager.Error(i);
            }
        }

        private void DueDate_Unfocused(object sender, FocusEventArgs e)
        {
            try 
            {

                // DateSelected fires only when the date changes, so syncing on unfocus also pushes
                // an unchanged date to the view model.
                UpdateDueDate();
            } 
            catch (Exception ex)
            {
                LoggingManager.Error(ex);
            }
        }
    }
}
