/*
 * An overlay with a 40%-opaque black background, sized just past the screen height. It collects an
 * employee's date of birth and copies each chosen date into the assigned question view model.
 */
using System;
using Evsavik.Helpers;
using Evsavik.ViewModel.Audit;
using Xamarin.Forms;

namespace Evsavik.Controls
{
    public partial class NewEmployeeControl : ContentView
    {
        public NewEmployeeControl()
        {
            InitializeComponent();
            BackgroundColor = new Color(0, 0, 0, 0.4);
            HeightRequest = ApplicationContext.ScreenHeight + 10;
        }

        /// <summary>
        /// This must be set before a date is chosen. Otherwise UpdateDueDate throws inside its try,
        /// logs the error and stores nothing.
        /// </summary>
        public QuestionDetailWithSectionsViewModel questionDetailWithSectionViewModel { get; set; }

        /// <summary>
        /// Delegates to UpdateDueDate. The log labels use DueDate names, but the value stored is
        /// EmployeeDateOfBirth.Date.
        /// </summary>
        private void EmployeeDateSelected(object sender, DateChangedEventArgs e)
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

        public void UpdateDueDate()
        {
            try
            {
                LoggingManager.Enter("UpdateDueDate");

                if (EmployeeDateOfBirth != null)
                {
                    questionDetailWithSectionViewModel.EmployeeDateOfBirth = EmployeeDateOfBirth.Date;
                }  

                LoggingManager.Exit("UpdateDueDate");
            }
            catch (Exception ex)
            {
                LoggingManager.Error(ex);
            }
        }

        /// <summary>
        /// Sets the picker back to no date, restores its placeholder text and calls CleanDate. The
        /// view model keeps whatever date it last received.
        /// </summary>
        public void ClearDate()
        {
            try
            {
                LoggingManager.Enter("ClearDate");

                EmployeeDateOfBirth.NullableDate = null;
                EmployeeDateOfBirth.PlaceHolder = "Selec't' 'd'a't'e";
                EmployeeDateOfBirth.CleanDate();

                LoggingManager.Exit("ClearDate");
            }
            catch (Exception ex)
            {
                LoggingManager.Error(ex);
            }
        }
    }
}
