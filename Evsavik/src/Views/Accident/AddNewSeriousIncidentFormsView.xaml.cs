/*
 * Code-behind for a serious-incident entry page that saves each field as soon as the user leaves
 * it. The constructor creates the view model and makes it the binding context, and every handler
 * then reads from that same instance. Text handlers and date/time handlers each pass the view
 * model's SaveCommandHandler a new SeriousIncident with only the edited field set. The village,
 * household and user pickers form a cascade: choosing a village loads households, choosing a
 * household loads users, and choosing a user shows that user's details. Every handler logs entry
 * and exit and catches and logs any exception instead of letting it reach the UI.
 */
using Evsavik.Dtos;
using Evsavik.Helpers;
using Evsavik.ViewModel.Accident;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Evsavik.Views.Accident
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AddNewSeriousIncidentFormsView : ContentPage
    {
        #region Private

        /// <summary>
        /// Shared by every handler and also used as the binding context, so bound properties such
        /// as Actions or Email hold what the user typed. It stays null if the constructor throws
        /// before the assignment, which is why the handlers check for null.
        /// </summary>
        private readonly AddNewSeriousIncidentFormsViewModel _addNewSeriousIncidentFormsViewModel;

        #endregion

        #region Constructor

        public AddNewSeriousIncidentFormsView()
        {
            // The exception is logged and swallowed, so the page is still created even if XAML
            // loading or view-model creation fails. In that case the field below may be null.
            try
            {
                LoggingManager.Enter(nameof(AddNewSeriousIncidentFormsView) + "-Constructor");
                InitializeComponent();
                // The view model must exist before it becomes the BindingContext, and it must be
                // the same instance the handlers read, or saved values would not match what is
                // shown.
                _addNewSeriousIncidentFormsViewModel = new AddNewSeriousIncidentFormsViewModel();
                BindingContext = _addNewSeriousIncidentFormsViewModel;
                LoggingManager.Exit(nameof(AddNewSeriousIncidentFormsView) + "-Constructor");
            }
            catch (Exception ex)
            {
                LoggingManager.Error(ex);
            }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Runs when the actions editor loses focus. The bound text has already been pushed into
        /// the view model, so the handler reads it from there rather than from the control.
        /// </summary>
        private void ActionsUnfocused(object sender, FocusEventArgs e)
        {
            try
            {
                LoggingManager.Enter(nameof(ActionsUnfocused));
                // Null and empty text are skipped. Whitespace-only text still passes, because the
                // first test alone is already true for it.
                if (_addNewSeriousIncidentFormsViewModel != null && (!string.IsNullOrEmpty(_addNewSeriousIncidentFormsViewModel.Actions) || !string.IsNullOrWhiteSpace(_addNewSeriousIncidentFormsViewModel.Actions)))
                {
                    // The SeriousIncident carries only Actions; every other property keeps its
                    // default, so each save describes a single field.
                    _addNewSeriousIncidentFormsViewModel.SaveCommandHandler(new SeriousIncident { Actions = _addNewSeriousIncidentFormsViewModel.Actions });
                }
                LoggingManager.Exit(nameof(ActionsUnfocused));
            }
            catch (Exception ex)
            {
                LoggingManager.Error(ex);
            }
        }

        private void ChangesUnfocused(object sender, FocusEventArgs e)
        {
            try
            {
                LoggingManager.Enter(nameof(ChangesUnfocused));
                // Same guard as the other text handlers: skip when the view model is missing or
                // the text is null or empty.
                if (_addNewSeriousIncidentFormsViewModel != null && (!string.IsNullOrEmpty(_addNewSeriousIncidentFormsViewModel.Changes) || !string.IsNullOrWhiteSpace(_addNewSeriousIncidentFormsViewModel.Changes)))
                {
                    _addNewSeriousIncidentFormsViewModel.SaveCommandHandler(new SeriousIncident { Changes = _addNewSeriousIncidentFormsViewModel.Changes });
                }
                LoggingManager.Exit(nameof(ChangesUnfocused));
            }
            catch (Exception ex)
            {
                LoggingManager.Error(ex);
            }
        }

        private void ContactNumberUnfocused(object sender, FocusEventArgs e)
        {
            try
            {
                LoggingManager.Enter(nameof(ContactNumberUnfocused));
                // The bound property is ContactNumber, but below it is saved into
                // PersonReportingPhone on the DTO.
                if (_addNewSeriousIncidentFormsViewModel != null && (!string.IsNullOrEmpty(_addNewSeriousIncidentFormsViewModel.ContactNumber) || !string.IsNullOrWhiteSpace(_addNewSeriousIncidentFormsViewModel.ContactNumber)))
                {
                    _addNewSeriousIncidentFormsViewModel.SaveCommandHandler(new SeriousIncident { PersonReportingPhone = _addNewSeriousIncidentFormsViewModel.ContactNumber });
                }
                LoggingManager.Exit(nameof(ContactNumberUnfocused));
            }
            catch (Exception ex)
            {
                LoggingManager.Error(ex);
            }
        }

        /// <summary>
        /// Listens to every property change on the date picker but acts only when the name is
        /// "IsFocused". That change fires both when the picker gains focus and when it loses focus,
        /// so the current date can be saved more than once per edit.
        /// </summary>
        private void DateOfcompletion_OnPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            try
            {
                LoggingManager.Enter(nameof(DateOfcompletion_OnPropertyChanged));
                if (e.PropertyName == "IsFocused")
                {
                    if (_addNewSeriousIncidentFormsViewModel != null)
                    {
                        // The picker date is formatted to a string and parsed back with the
                        // current culture. The resulting DateTime has Unspecified kind, so the
                        // DateTimeOffset below takes the device's local UTC offset.
                        var date = Convert.ToDateTime(dateOfcompletion.Date.ToString());
                        var dateOffset = new DateTimeOffset(date);
                        _addNewSeriousIncidentFormsViewModel.SaveCommandHandler(new SeriousIncident { DateOfCompletion = dateOffset });
                    }
                }
                LoggingManager.Exit(nameof(DateOfcompletion_OnPropertyChanged));
            }
            catch (Exception ex)
            {
                LoggingManager.Error(ex);
            }
        }

        /// <summary>
        /// Same focus-driven save as the completion date, but the value goes into
        /// PersonReportingDate.
        /// </summary>
        private void DateOfdiscussed_OnPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            try
            {
                LoggingManager.Enter(nameof(DateOfdiscussed_OnPropertyChanged));
                if (e.PropertyName == "IsFocused")
                {
                    if (_addNewSeriousIncidentFormsViewModel != null)
                    {
                        var date = Convert.ToDateTime(dateOfdiscussed.Date.ToString());
                        var dateOffset = new DateTimeOffset(date);
                        _addNewSeriousIncidentFormsViewModel?.SaveCommandHandler(new SeriousIncident { PersonReportingDate = dateOffset });
                    }
                }
                LoggingManager.Exit(nameof(DateOfdiscussed_OnPropertyChanged));
            }
            catch (Exception ex)
            {
                LoggingManager.Error(ex);
            }
        }

        /// <summary>
        /// Saves the incident date into DateOfSeriousIncident, using the same string round trip and
        /// local offset as the other date handlers.
        /// </summary>
        private void DateOfincident_OnPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            try
            {
                LoggingManager.Enter(nameof(DateOfincident_OnPropertyChanged));
                if (e.PropertyName == "IsFocused")
                {
                    if (_addNewSeriousIncidentFormsViewModel != null)
                    {
                        var date = Convert.ToDateTime(dateOfincident.Date.ToString());
                        var dateOffset = new DateTimeOffset(date);
                        _addNewSeriousIncidentFormsViewModel.SaveCommandHandler(new SeriousIncident { DateOfSeriousIncident = dateOffset });
                    }
                }
                LoggingManager.Exit(nameof(DateOfincident_OnPropertyChanged));
            }
            catch (Exception ex)
            {
                LoggingManager.Error(ex);
            }
        }

        /// <summary>
        /// Saves the bound IncidentDescription into the DTO's Description property.
        /// </summary>
        private void DescriptionUnfocused(object sender, FocusEventArgs e)
        {
            try
            {
                LoggingManager.Enter(nameof(DescriptionUnfocused));
                if (_addNewSeriousIncidentFormsViewModel != null && (!string.IsNullOrEmpty(_addNewSeriousIncidentFormsViewModel.IncidentDescription) || !string.IsNullOrWhiteSpace(_addNewSeriousIncidentFormsViewModel.IncidentDescription)))
                {
                    _addNewSeriousIncidentFormsViewModel.SaveCommandHandler(new SeriousIncident { Description = _addNewSeriousIncidentFormsViewModel.IncidentDescription });
                }
                LoggingManager.Exit(nameof(DescriptionUnfocused));
            }
            catch (Exception ex)
            {
                LoggingManager.Error(ex);
            }
        }

        private void DetailsUnfocused(object sender, FocusEventArgs e)
        {
            try
            {
                LoggingManager.Enter(nameof(DetailsUnfocused));
                // The bound property is UnderlyingCauses, and the DTO property it is written to is
                // Details.
                if (_addNewSeriousIncidentFormsViewModel != null && (!string.IsNullOrEmpty(_addNewSeriousIncidentFormsViewModel.UnderlyingCauses) || !string.IsNullOrWhiteSpace(_addNewSeriousIncidentFormsViewModel.UnderlyingCauses)))
                {
                    _addNewSeriousIncidentFormsViewModel.SaveCommandHandler(new SeriousIncident { Details = _addNewSeriousIncidentFormsViewModel.UnderlyingCauses });
                }
                LoggingManager.Exit(nameof(DetailsUnfocused));
            }
            catch (Exception ex)
            {
                LoggingManager.Error(ex);
            }
        }

        private void EmailUnfocused(object sender, FocusEventArgs e)
        {
            try
            {
                LoggingManager.Enter(nameof(EmailUnfocused));
                if (_addNewSeriousIncidentFormsViewModel != null && (!string.IsNullOrEmpty(_addNewSeriousIncidentFormsViewModel.Email) || !string.IsNullOrWhiteSpace(_addNewSeriousIncidentFormsViewModel.Email)))
                {
                    // The email is saved as PersonReportingEmail; this handler performs no format
                    // check.
                    _addNewSeriousIncidentFormsViewModel.SaveCommandHandler(new SeriousIncident { PersonReportingEmail = _addNewSeriousIncidentFormsViewModel.Email });
                }
                LoggingManager.Exit(nameof(EmailUnfocused));
            }
            catch (Exception ex)
            {
                LoggingManager.Error(ex);
            }
        }

        /// <summary>
        /// First step of the cascade: a village selection loads its households (see
        /// VillagePickerSelectedIndexChanged), and this household selection then loads the users in
        /// it.
        /// </summary>
        private void HouseholdsPickerSelectedIndexChanged(object sender, EventArgs e)
        {
            try
            {
                LoggingManager.Enter(nameof(HouseholdsPickerSelectedIndexChanged));
                // If nothing is selected, the null-conditional passes null as the household name
                // to LoadUsersBasedOnHousehold.
                _addNewSeriousIncidentFormsViewModel?.LoadUsersBasedOnHousehold(householdsPicker.SelectedItem?.ToString());
                // The user picker is enabled even when the household name passed above was null.
                userPicker.IsEnabled = true;
                LoggingManager.Exit(nameof(HouseholdsPickerSelectedIndexChanged));
            }
            catch (Exception ex)
            {
                LoggingManager.Error(ex);
            }
        }

        private void JobTitleUnfocused(object sender, FocusEventArgs e)
        {
            try
            {
                LoggingManager.Enter(nameof(JobTitleUnfocused));
                if (_addNewSeriousIncidentFormsViewModel != null && (!string.IsNullOrEmpty(_addNewSeriousIncidentFormsViewModel.PersonJob) || !string.IsNullOrWhiteSpace(_addNewSeriousIncidentFormsViewModel.PersonJob)))
                {
                    _addNewSeriousIncidentFormsViewModel.SaveCommandHandler(new SeriousIncident { PersonReportingJob = _addNewSeriousIncidentFormsViewModel.PersonJob });
                }
                LoggingManager.Exit(nameof(JobTitleUnfocused));
            }
            catch (Exception ex)
            {
                LoggingManager.Error(ex);
            }
        }

        /// <summary>
        /// Saves the bound Location into the DTO's Location property; compare LocationUnfocused
        /// below, which fills a different field.
        /// </summary>
        private void LocationOfIncidentUnfocused(object sender, FocusEventArgs e)
        {
            try
            {
                LoggingManager.Enter(nameof(LocationOfIncidentUnfocused));
                if (_addNewSeriousIncidentFormsViewModel != null && (!string.IsNullOrEmpty(_addNewSeriousIncidentFormsViewModel.Location) || !string.IsNullOrWhiteSpace(_addNewSeriousIncidentFormsViewModel.Location)))
                {
                    _addNewSeriousIncidentFormsViewModel.SaveCommandHandler(new SeriousIncident { Location = _addNewSeriousIncidentFormsViewModel.Location });
                }
                LoggingManager.Exit(nameof(LocationOfIncidentUnfocused));
            }
            catch (Exception ex)
            {
                LoggingManager.Error(ex);
            }
        }

        /// <summary>
        /// Despite the name, this handler saves NameOfPremises into PersonReportingLocation, not
        /// into Location.
        /// </summary>
        private void LocationUnfocused(object sender, FocusEventArgs e)
        {
            try
            {
                LoggingManager.Enter(nameof(LocationUnfocused));
                if (_addNewSeriousIncidentFormsViewModel != null && (!string.IsNullOrEmpty(_addNewSeriousIncidentFormsViewModel.NameOfPremises) || !string.IsNullOrWhiteSpace(_addNewSeriousIncidentFormsViewModel.NameOfPremises)))
                {
                    _addNewSeriousIncidentFormsViewModel.SaveCommandHandler(new SeriousIncident { PersonReportingLocation = _addNewSeriousIncidentFormsViewModel.NameOfPremises });
                }
                LoggingManager.Exit(nameof(LocationUnfocused));
            }
            catch (Exception ex)
            {
                LoggingManager.Error(ex);
            }
        }

        /// <summary>
        /// Saves the bound PersonName into PersonReportingName when it is non-empty.
        /// </summary>
        private void PersonNameUnfocused(object sender, FocusEventArgs e)
        {
            try
            {
                LoggingManager.Enter(nameof(PersonNameUnfocused));
                if (_addNewSeriousIncidentFormsViewModel != null && (!string.IsNullOrEmpty(_addNewSeriousIncidentFormsViewModel.PersonName) || !string.IsNullOrWhiteSpace(_addNewSeriousIncidentFormsViewModel.PersonName)))
                {
                    _addNewSeriousIncidentFormsViewModel.SaveCommandHandler(new SeriousIncident { PersonReportingName = _addNewSeriousIncidentFormsViewModel.PersonName });
                }
                LoggingManager.Exit(nameof(PersonNameUnfocused));
            }
            catch (Exception ex)
            {
                LoggingManager.Error(ex);
            }
        }

        /// <summary>
        /// Unlike the date handlers, this one has no explicit null check, only the null-conditional
        /// call below. It splits the picked time into parts; for example, 14:05 gives hour 14 and
        /// minute 5.
        /// </summary>
        private void TimeOftransfered_OnPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            try
            {
                LoggingManager.Enter(nameof(TimeOftransfered_OnPropertyChanged));
                if (e.PropertyName == "IsFocused")
                {
                    // Time is a TimeSpan, so Hours and Minutes are its components and not totals:
                    // 14:05 gives Hours 14, not a count of minutes.
                    var time = TimeOftransfered.Time;
                    var hour = time.Hours;
                    var minutes = time.Minutes;
                    _addNewSeriousIncidentFormsViewModel?.SaveCommandHandler(new SeriousIncident { HourOfSeriousIncident = hour, MinuteOfSeriousIncident = minutes });
                }
                LoggingManager.Exit(nameof(TimeOftransfered_OnPropertyChanged));
            }
            catch (Exception ex)
            {
                LoggingManager.Error(ex);
            }
        }

        /// <summary>
        /// Last step of the cascade. The view model gets both the household name and the user's
        /// position in the picker list, so the index only makes sense for the household that was
        /// used to load that list.
        /// </summary>
        private void UserPickerSelectedIndexChanged(object sender, EventArgs e)
        {
            try
            {
                LoggingManager.Enter(nameof(UserPickerSelectedIndexChanged));
                _addNewSeriousIncidentFormsViewModel?.ShowUserDetails(householdsPicker.SelectedItem?.ToString(), userPicker.SelectedIndex);
                LoggingManager.Exit(nameof(UserPickerSelectedIndexChanged));
            }
            catch (Exception ex)
            {
                LoggingManager.Error(ex);
            }
        }

        /// <summary>
        /// Entry point of the cascade: a village selection loads its households, then enables the
        /// household picker.
        /// </summary>
        private void VillagePickerSelectedIndexChanged(object sender, EventArgs e)
        {
            try
            {
                LoggingManager.Enter(nameof(VillagePickerSelectedIndexChanged));
                // A missing selection passes null as the village name.
                _addNewSeriousIncidentFormsViewModel?.LoadHouseholdsBasedOnVillage(villagePicker.SelectedItem?.ToString());
                householdsPicker.IsEnabled = true;
                LoggingManager.Exit(nameof(VillagePickerSelectedIndexChanged));
            }
            catch (Exception ex)
            {
                LoggingManager.Error(ex);
            }
        }

        #endregion
    }
}
