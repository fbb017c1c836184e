/*
 * Shows a translucent overlay where a resident and a date of birth are chosen, and passes the
 * choices to the assigned question-detail view model. Handlers wired from the XAML route the
 * input: a date change copies the picker's date into the view model, focusing the date picker sets
 * a shared ApplicationContext flag, and choosing the add-resident item sets SelectedResident.
 * Callers must assign the view model property first. Every method logs exceptions and does not
 * rethrow them.
 */
using System;
using Evsavik.Helpers;
using Evsavik.ViewModel.Audit;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Evsavik.Controls
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class RequiresResidentControl : ContentView
    {
        public RequiresResidentControl()
        {
            InitializeComponent();
            // Black at 0.4 alpha dims whatever lies underneath, and the height exceeds the screen
            // by 10 units so the overlay covers the full height.
            this.BackgroundColor = new Color(0, 0, 0, .4);
            this.HeightRequest = ApplicationContext.ScreenHeight + 10f;
        }

        /// <summary>
        /// If this is still null when a date is picked, UpdateDueDate throws inside its try block,
        /// and the date is logged as an error and lost.
        /// </summary>
        public QuestionDetailWithSectionsViewModel questionDetailWithSectionViewModel { get; set; }

        private void DateOfBirthSelected(object sender, DateChangedEventArgs e)
        {
            try
            {
                LoggingManager.Enter("DueDate_DateSelected");
                UpdateDueDate();
                LoggingManager.Exit("DueDate_DateSelected");
            }
            catch (Exception ex)
            {
                LoggingManager.Error(ex);
            }
        }

        /// <summary>
        /// Public, so callers can also push the picker's current date without a date-change event.
        /// </summary>
        public void UpdateDueDate()
        {
            try
            {
                LoggingManager.Enter("UpdateDueDate");
                if (DateofBirth != null)
                {
                    this.questionDetailWithSectionViewModel.DateOfBirth = DateofBirth.Date;
                }
                LoggingManager.Exit("UpdateDueDate");
            }
            catch (Exception ex)
            {
                LoggingManager.Error(ex);
            }
        }
        public void ClearDate()
        {
            try
            {
                LoggingManager.Enter("ClearDate");
                // Resets the nullable value, the placeholder and the picker's shown text so it
                // reads as empty.
                DateofBirth.NullableDate = null;
                DateofBirth.PlaceHolder = "Selec't' 'd'a't'e";
                DateofBirth.CleanDate();
                LoggingManager.Exit("ClearDate");
            }
            catch (Exception ex)
            {
                LoggingManager.Error(ex);
            }
        }

        private void OnDateOfBirthSelected(object sender, FocusEventArgs e)
        {
            try
            {
                LoggingManager.Enter("OnDateOfBirthSelected");
                // Global state, raised on focus rather than on an actual pick.
                ApplicationContext.IsResidentDateOfBirthSelected = true;
                LoggingManager.Exit("OnDateOfBirthSelected");
            }
            catch (Exception ex)
            {
                LoggingManager.Error(ex);
            }
        }

        public void OnResidentSelected(object sender, FocusEventArgs e)
        {
            try
            {
                LoggingManager.Enter("OnResidentSelected");
                // A sender that is not a Picker throws and is caught below; a non-string item
                // yields null and is skipped.
                var OnPickerItemSelected = ((Picker)sender).SelectedItem as string;

                if (OnPickerItemSelected != null)
                {
                    // Only this exact item text is forwarded; picking any other resident changes
                    // nothing here.
                    if (OnPickerItemSelected == "Add new Resident")
                    {
                        if (this.questionDetailWithSectionViewModel != null)
                        {
                            this.questionDetailWithSectionViewModel.SelectedResident = "Add new Resident";
                        }
                    }
                }
                LoggingManager.Exit("OnResidentSelected");
            }
            catch (Exception ex)
            {
                LoggingManager.Error(ex);
            }
        }
    }
}
