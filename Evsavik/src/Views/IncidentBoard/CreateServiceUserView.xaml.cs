/*
 * Code-behind for a page that collects a service user's date of birth and the date something
 * began, for an incident or accident record. The constructor builds a view model from the page's
 * Navigation and the passed-in model, binds it, and then shows one of two sets of date pickers
 * depending on the platform. Selection handlers and the public Save methods copy chosen dates into
 * that view model. Focus-loss handlers recolour the picker text and headers. Every member catches
 * and logs its own exceptions, so a failure leaves the page open instead of propagating to the
 * caller.
 */
using Evsavik.Helpers;
using Evsavik.Models.IncidentBoard;
using Evsavik.ViewModel.IncidentBoard;
using System;
using Xamarin.Forms;

namespace Evsavik.Views.IncidentBoard
{
    public partial class CreateServiceUserView : ContentPage
    {
        /// <summary>
        /// Stays null if the constructor throws before it is assigned, which is why the date
        /// methods check it before use.
        /// </summary>
        private readonly CreateServiceUserViewModel _createServiceUserViewModel;
        private string _currentPage = nameof(CreateServiceUserView);
        public CreateServiceUserView(ValvodexIncidentAccidentModel valvodexIncidentAccidentModel)
        {
            try
            {

                LoggingManager.Enter("CreateServiceUserView-Constructor", _currentPage);
                InitializeComponent();
                // The page's own Navigation is passed in, so the view model works on this page's
                // navigation stack.
                _createServiceUserViewModel = new CreateServiceUserViewModel(Navigation, valvodexIncidentAccidentModel);
                BindingContext = _createServiceUserViewModel;
                // Done before the platform branch, so the date-of-birth picker is handed this page
                // on both platforms, while the began picker gets it only on iOS.
                dateOfBirthDatePicker.CreateServiceUserView = this;
                // iOS uses the custom pickers and hides the Android ones, and the else branch does
                // the reverse, so only one picker per date is ever visible.
                if (Device.RuntimePlatform == Device.iOS)
                {
                    dateBeginDatePciker.TextColor = Color.LightGray;
                    // A maximum of today keeps future dates out, and the picker then starts on
                    // today.
                    dateOfBirthDatePicker.MaximumDate = DateTime.Today;
                    dateOfBirthDatePicker.Date = DateTime.Today;
                    dateBeginDatePciker.CreateServiceUserView = this;
                    dateBeginDatePciker.TextColor = Color.LightGray;
                    dateBeginDatePciker.MaximumDate = DateTime.Today;
                    DateOfBeginForAndroid.IsVisible = false;
                    DateOfBirthForAndroid.IsVisible = false;

                }
                else
                {
                    // Only the began picker is made visible here; the date-of-birth Android picker
                    // keeps whatever visibility the layout gives it.
                    DateOfBeginForAndroid.IsVisible = true;
                    // Both Android pickers are capped at today and start on today, the same as on
                    // iOS.
                    DateOfBeginForAndroid.MaximumDate = DateTime.Today;
                    DateOfBirthForAndroid.MaximumDate = DateTime.Today;
                    DateOfBirthForAndroid.Date = DateTime.Today;
                    DateOfBeginForAndroid.Date = DateTime.Today;
                    dateBeginDatePciker.IsVisible = false;
                    dateOfBirthDatePicker.IsVisible = false;
                }
                LoggingManager.Exit("CreateServiceUserView-Constructor", _currentPage);
            }
            catch (Exception ex)
            {
                LoggingManager.Error(ex);
            }
        }
        /// <summary>
        /// Adds nothing beyond the base call except logging any exception it raises.
        /// </summary>
        protected override void OnAppearing()
        {
            try
            {
                base.OnAppearing();
            }
            catch (Exception ex)
            {
                LoggingManager.Error(ex);
            }
        }

        /// <summary>
        /// Copies the newly picked date into the view model, so the bound data follows the picker.
        /// </summary>
        private void OnDateOfBirthDateSelected(object sender, DateChangedEventArgs e)
        {
            try
            {
                LoggingManager.Enter("OnDateOfBirthDateSelected", _currentPage);

                if (_createServiceUserViewModel != null)
                {
                    _createServiceUserViewModel.DateOfBirth = e.NewDate;
                    _createServiceUserViewModel.DateBeganHeaderColor = Color.Black;
                }
                LoggingManager.Exit("OnDateOfBirthDateSelected", _currentPage);
            }
            catch (Exception ex)
            {
                LoggingManager.Error(ex);
            }
        }
        /// <summary>
        /// Public so that code holding a reference to this page can store a date of birth without
        /// raising a picker event; does nothing when the view model was never created.
        /// </summary>
        public void SaveDateOfBirth(DateTime dateTime)
        {
            try
            {
                LoggingManager.Enter("SaveDateOfBirth", _currentPage);

                if (_createServiceUserViewModel != null)
                {
                    _createServiceUserViewModel.DateOfBirth = dateTime;
                }
                LoggingManager.Exit("SaveDateOfBirth", _currentPage);
            }
            catch (Exception ex)
            {
                LoggingManager.Error(ex);
            }
        }
        /// <summary>
        /// Same as SaveDateOfBirth but writes the began date.
        /// </summary>
        public void SaveDateOfBegin(DateTime dateTime)
        {
            try
            {
                LoggingManager.Enter("SaveDateOfBegin", _currentPage);

                if (_createServiceUserViewModel != null)
                {
                    _createServiceUserViewModel.DateOfBegin = dateTime;
                }
                LoggingManager.Exit("SaveDateOfBegin", _currentPage);
            }
            catch (Exception ex)
            {
                LoggingManager.Error(ex);
            }
        }
        /// <summary>
        /// Picked dates pass straight through, so the maximum set in the constructor is the only
        /// range rule applied here.
        /// </summary>
        private void OnDateBeganSelected(object sender, DateChangedEventArgs e)
        {
            try
            {
                LoggingManager.Enter("OnDateBeganSelected", _currentPage);

                if (_createServiceUserViewModel != null)
                {
                    _createServiceUserViewModel.DateOfBegin = e.NewDate;
                    _createServiceUserViewModel.DateBeganHeaderColor = Color.Black;
                }
                LoggingManager.Exit("OnDateBeganSelected", _currentPage);
            }
            catch (Exception ex)
            {
                LoggingManager.Error(ex);
            }
        }

        /// <summary>
        /// On focus loss the picker text and the date-of-birth header both turn black. The direct
        /// view model access has no null check, so a failed constructor makes this throw, and the
        /// error is logged.
        /// </summary>
        private void dateOfBirthDatePicker_Unfocused(object sender, FocusEventArgs e)
        {
            try
            {
                dateOfBirthDatePicker.TextColor = Color.Black;
                _createServiceUserViewModel.DobHeaderColour = Color.Black;

                if (Device.RuntimePlatform == Device.Android)
                {
                    if (dateOfBirthDatePicker.Date == DateTime.Now && dateOfBirthDatePicker.Placeholder == "Enter Date of birth")
                    {
                        dateOfBirthDatePicker.Date = DateTime.Now;
                    }
                }
            }
            catch (Exception ex)
            {
                LoggingManager.Error(ex);
            }
        }

        /// <summary>
        /// Like the date-of-birth handler, it turns the began picker text and the began header
        /// black when focus leaves the picker.
        /// </summary>
        private void dateBeginDatePciker_Unfocused(object sender, FocusEventArgs e)
        {
            try
            {
                dateBeginDatePciker.TextColor = Color.Black;
                _createServiceUserViewModel.DateBeganHeaderColor = Color.Black;

                if (Device.RuntimePlatform == Device.Android)
                {
                    if (dateBeginDatePciker.Date == DateTime.Now && dateOfBirthDatePicker.Placeholder == "Enter date began")
                    {
                        dateOfBirthDatePicker.Date = DateTime.Now;
                    }
                }
            }
            catch (Exception ex)
            {
                LoggingManager.Error(ex);
            }
        }
    }
}
