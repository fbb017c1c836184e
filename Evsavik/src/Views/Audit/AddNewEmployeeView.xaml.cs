/*
 * Hosts the form for adding an employee; the AddNewEmployeeViewModel it creates holds the field
 * values and the page's Navigation. Two date pickers write their dates into the view model as
 * "dd/MM/yyyy" strings and set the matching header colour to black. Each picker does this on both
 * DateSelected and Unfocused. OnAppearing reloads the view model only when the global
 * ApplicationContext.IsFromAddEmployeePage flag is set. Cancel pops the page without calling the
 * view model.
 */
using System;
using Evsavik.Helpers;
using Evsavik.ViewModel.Audit;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Evsavik.Services.Local;
using Evsavik.Models;
using Evsavik.Services;
using Evsavik.Services.Local.AuditLocalServices;
using Evsavik.Dal;
using Evsavik.Controls;
using Plugin.Media;
using Plugin.Media.Abstractions;
using Xamarin.Essentials;
using Evsavik.Dtos.Audits;
using Evsavik.Interfaces;

namespace Evsavik.Views.Audit
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AddNewEmployeeView : ContentPage
    {
        private AddNewEmployeeViewModel _addNewEmployeeViewModel;
        /// <summary>
        /// Navigation is handed to the view model so it can push or pop pages itself;
        /// residentButtonVisibilty is passed through unchanged.
        /// </summary>
        public AddNewEmployeeView(AuditInstanceModel auditInstance, GenericAuditsModel genericAuditsModel, int homeId, bool residentButtonVisibilty = false)
        {
            try
            {
                LoggingManager.Enter("AddNewEmployeeView-Constructor");
                InitializeComponent();
                NavigationPage.SetBackButtonTitle(this, "Back");
                _addNewEmployeeViewModel = new AddNewEmployeeViewModel(auditInstance, genericAuditsModel, homeId, residentButtonVisibilty, Navigation);
                BindingContext = _addNewEmployeeViewModel;
                // Rules out future birth dates in the picker; no such limit is set on the joining
                // date here.
                DateOfBirth.MaximumDate = DateTime.Today;
                LoggingManager.Exit("AddNewEmployeeView-Constructor");
            }
            catch (Exception exception)
            {
                LoggingManager.Error(exception);
            }
        }

        /// <summary>
        /// The null check covers a constructor that failed before the view model was assigned. The
        /// flag is read but not cleared here, so it stays set for later appearances until other
        /// code resets it.
        /// </summary>
        protected override async void OnAppearing()
        {
            try
            {
                base.OnAppearing();
                if (ApplicationContext.IsFromAddEmployeePage && _addNewEmployeeViewModel != null)
                {
                    await _addNewEmployeeViewModel.InitializeData();
                }
            }
            catch(Exception exception)
            {
                LoggingManager.Error(exception);
            }
        }

        /// <summary>
        /// For example, 7 March 1990 becomes "07/03/1990"; the view model receives a formatted
        /// string, not a DateTime.
        /// </summary>
        public void UpdateDateOfBirth()
        {
            try
            {
                LoggingManager.Enter("UpdateDateOfBirth");
                if (DateOfBirth != null)
                {
                    _addNewEmployeeViewModel.EmployeeDOB = DateOfBirth.Date.ToString("dd/MM/yyyy");
                    _addNewEmployeeViewModel.DateAppliedHeaderColour = Color.Black;
                }
                LoggingManager.Exit("UpdateDateOfBirth");
            }
            catch (Exception exception)
            {
                LoggingManager.Error(exception);
            }
        }

        /// <summary>
        /// DateSelected is raised only when the date changes, so the Unfocused handler below also
        /// runs the update, which records a date the user confirms without changing it.
        /// </summary>
        void OnDateOfBirthSelected(object sender, DateChangedEventArgs e)
        {
            try
            {
                LoggingManager.Enter("OnDateOfBirthSelected");
                UpdateDateOfBirth();
                LoggingManager.Exit("OnDateOfBirthSelected");
            }
            catch (Exception exception)
            {
                LoggingManager.Error(exception);
            }
        }

        void OnJoiningDateSelected(object sender, DateChangedEventArgs e)
        {
            try
            {
                LoggingManager.Enter("OnDateOfBirthSelected");
                UpdateJoiningDate();
                LoggingManager.Exit("OnDateOfBirthSelected");
            }
            catch (Exception exception)
            {
                LoggingManager.Error(exception);
            }
        }

        /// <summary>
        /// Same format and colour handling as the birth date, writing to the joining-date
        /// properties instead.
        /// </summary>
        public void UpdateJoiningDate()
        {
            try
            {
                LoggingManager.Enter("UpdateJoiningDate");
                if (JoiningDate != null)
                {
                    _addNewEmployeeViewModel.EmployeeJoiningDate = JoiningDate.Date.ToString("dd/MM/yyyy");
                    _addNewEmployeeViewModel.StartingDateHeaderColour = Color.Black;
                }

                LoggingManager.Exit("UpdateJoiningDate");
            }
            catch (Exception exception)
            {
                LoggingManager.Error(exception);
            }
        }

        /// <summary>
        /// Pops with animation; nothing here saves what was entered on the form.
        /// </summary>
        private async void OnCancelClicked(object sender, EventArgs e)
        {
            try
            {
                await Navigation.PopAsync(true);
            }
            catch (Exception exception)
            {
                LoggingManager.Error(exception);
            }
        }

        private void DateOfBirth_OnUnfocused(object sender, FocusEventArgs e)
        {
            try
            {
                LoggingManager.Enter("DateOfBirth_OnUnfocused");
                UpdateDateOfBirth();
                LoggingManager.Exit("DateOfBirth_OnUnfocused");
            }
            catch (Exception exception)
            {
                LoggingManager.Error(exception);
            }
        }

        private void JoiningDate_OnUnfocused(object sender, FocusEventArgs e)
        {
            try
            {
                LoggingManager.Enter("DateOfBirth_OnUnfocused");
                UpdateJoiningDate();
                LoggingManager.Exit("DateOfBirth_OnUnfocused");
            }
            catch (Exception exception)
            {
                LoggingManager.Error(exception);
            }
        }
    }
}
