/*
 * Backs a dimmed overlay view that collects an employee's date of birth and employee choice,
 * passing them to the QuestionDetailWithSectionsViewModel set on its property. The event handlers
 * forward values to that view model or set a flag on ApplicationContext, and ClearDate resets the
 * date picker. Each method except the constructor catches and logs its own exceptions instead of
 * letting them propagate.
 */
using System;
using Evsavik.Helpers;
using Evsavik.ViewModel.Audit;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Evsavik.Controls
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class RequiresEmployeeControl : ContentView
    {
        public RequiresEmployeeControl()
        {
            InitializeComponent();
            // Black at 40% alpha gives a translucent backdrop over whatever sits behind the
            // control.
            BackgroundColor = new Color(0, 0, 0, 0.4);
            // Ten units above the screen height so the overlay fills at least the full screen
            // vertically.
            HeightRequest = ApplicationContext.ScreenHeight + 10;
        }

        
        /// <summary>
        /// Must be assigned before any date or employee event fires; UpdateDueDate dereferences it
        /// without a null check, so an unset value ends up in the catch and is only logged.
        /// </summary>
        public QuestionDetailWithSectionsViewModel questionDetailWithSectionViewModel { get; set; }

        private void EmployeeDateSelected(object sender, DateChangedEventArgs e)
        {
            try
            {
                LoggingManager.Enter("DueDate_DateSelected", null);
                UpdateDueDate();
                LoggingManager.Exit("DueDate_DateSelected", null);
            }
            catch (Exception ex)
            {
                LoggingManager.Error(ex);
            }
        }

        public void UpdateDueDate()
        {
            try
            {
                LoggingManager.Enter(nameof(UpdateDueDate), null);

                // Skips the write while the date control is absent, e.g. before
                // InitializeComponent has created it.
                if (EmployeeDateOfBirth != null)
                    questionDetailWithSectionViewModel.EmployeeDateOfBirth = EmployeeDateOfBirth.Date;

                LoggingManager.Exit(nameof(UpdateDueDate), null);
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
                LoggingManager.Enter(nameof(ClearDate), null);

                // The nullable date is cleared first, then a placeholder is shown in its place.
                EmployeeDateOfBirth.NullableDate = null;

                EmployeeDateOfBirth.PlaceHolder = "Selec't' 'd'a't'e";
                EmployeeDateOfBirth.CleanDate();

                LoggingManager.Exit(nameof(ClearDate), null);
            }
            catch (Exception ex)
            {
                LoggingManager.Error(ex);
            }
        }

        private void OnEmployeedateOfBirthSelected(object sender, FocusEventArgs e)
        {
            try
            {
                LoggingManager.Enter(nameof(OnEmployeedateOfBirthSelected), null);
                // A process-wide flag on ApplicationContext, set on focus whether or not a date is
                // then picked.
                ApplicationContext.IsResidentDateOfBirthSelected = true;
                LoggingManager.Exit(nameof(OnEmployeedateOfBirthSelected), null);
            }
            catch (Exception ex)
            {
                LoggingManager.Error(ex);
            }
        }

        private void OnEmployeeSelected(object sender, FocusEventArgs e)
        {
            try
            {
                LoggingManager.Enter(nameof(OnEmployeeSelected), null);

                // A sender that is not a Picker yields null here and throws on SelectedItem, which
                // is logged below.
                var employee = (sender as Picker).SelectedItem as string;

                // Only the exact "Add new Employee" entry reaches the view model; any other
                // selection is ignored by this handler.
                if (employee != null && employee == "Add new Employee" && questionDetailWithSectionViewModel != null)
                {
                    questionDetailWithSectionViewModel.SelectedEmployee = "Add new Employee";
                }

                LoggingManager.Exit(nameof(OnEmployeeSelected), null);
            }
            catch (Exception ex)
            {
                LoggingManager.Error(ex);
            }
        }
    }
}
