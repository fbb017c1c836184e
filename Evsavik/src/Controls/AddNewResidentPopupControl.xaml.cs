/*
 * Drives a dimmed popup for entering a new resident, mostly through its date-of-birth picker. When
 * a date is picked, the date is copied into the bound audit residents view model. Focusing the
 * picker sets a shared flag on ApplicationContext and darkens the text. Cancelling hides the popup
 * through the view model held on ApplicationContext, clears its fields, and resets the picker.
 * Every handler catches its own exceptions and logs them instead of rethrowing.
 */
using Evsavik.Helpers;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Evsavik.Controls
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AddNewResidentPopupControl : ContentView
    {
        public AddNewResidentPopupControl()
        {
            InitializeComponent();
            // Black at 0.4 alpha gives a half-transparent backdrop, and the extra 10 units make it
            // a little taller than the screen.
            BackgroundColor = new Color(0, 0, 0, 0.4);
            HeightRequest = ApplicationContext.ScreenHeight + 10;
            // The date stays gray until the picker gains focus, when OnDateOfBirthSelected turns
            // it black.
            DateofBirth.TextColor = Color.Gray;
        }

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
        /// Writes the date only when BindingContext is an AuditResidentsViewModel. With any other
        /// context, or no picker, nothing changes.
        /// </summary>
        public void UpdateDueDate()
        {
            try
            {
                LoggingManager.Enter("UpdateDueDate");
                if (DateofBirth != null)
                {
                    if (BindingContext is ViewModel.GenericAudits.AuditResidentsViewModel viewModel)
                    {
                        viewModel.DateOfBirthOfResident = DateofBirth.Date;
                    }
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
                // Clearing the nullable date and then calling CleanDate puts the picker back to
                // showing its placeholder.
                DateofBirth.NullableDate = null;
                DateofBirth.PlaceHolder = "Selec't' Da't'e";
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
                // Sets a shared flag on ApplicationContext that records that the date field has
                // been focused.
                ApplicationContext.IsResidentDateOfBirthSelected = true;
                DateofBirth.TextColor = Color.Black;
                LoggingManager.Exit("OnDateOfBirthSelected");
            }
            catch (Exception ex)
            {
                LoggingManager.Error(ex);
            }
        }
  
        private void newResidentCancelClicked(object sender, EventArgs e)
        {
            try
            {
                // Works on the view model stored in ApplicationContext, not on BindingContext. The
                // popup is hidden before the type, name and date are cleared.
                ApplicationContext.AuditResidentsViewModel.AddNewResidentPopUpVisibility = false;
                ApplicationContext.AuditResidentsViewModel.SelectedResidentType = null;
                ApplicationContext.AuditResidentsViewModel.ResidentName = null;
                ClearDate();
            }
            catch (Exception ex)
            {
                LoggingManager.Error(ex);
            }
        }
    }
}
