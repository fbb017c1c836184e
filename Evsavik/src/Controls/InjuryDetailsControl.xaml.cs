/*
 * Code-behind for an injury section that works with either an add or an edit incident view model.
 * Each picker, date, time and text field writes its value into whichever model the host has
 * assigned, then hands a one-field IncidentAccidentDto to that model's SaveCommandHandler. Picker
 * handlers turn the displayed name back into an Id by searching one of the model's lookup lists.
 * When editing, SetIncidentDateAndTime loads the stored values and caches the picker texts, and
 * the change handlers compare against that cache so an unchanged selection is not saved. Every
 * handler logs its errors; the picker, date and time handlers swallow them, while the text-field
 * unfocus handlers rethrow.
 */
using Evsavik.Dtos;
using Evsavik.Helpers;
using Evsavik.ViewModel.Accident;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Evsavik.Controls

{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class InjuryDetailsControl : ContentView

    {
        /// <summary>
        /// The host assigns one of these. Each handler checks EditIncidentViewModel first, so if
        /// both are set the add model receives nothing. If neither is set, the handlers only read
        /// their controls.
        /// </summary>
        public AddNewIncidentViewModel AddNewIncidentViewModel;
        public EditIncidentReportViewModel EditIncidentViewModel;
        /// <summary>
        /// These hold the values loaded by SetIncidentDateAndTime, and the picker handlers skip
        /// saving when the selection text equals them. They stay null until that method runs, so in
        /// add mode any non-null selection differs and is saved.
        /// </summary>
        private string _actionTaken;
        private string _injuryResult;
        private string _location;
        private string _personHurt;

        public InjuryDetailsControl()

        {
            InitializeComponent();
        }

        /// <summary>
        /// Fills the date, time and four pickers from EditIncidentViewModel. It reads that model
        /// without a null check, so the model must be assigned first. Otherwise the exception is
        /// logged and every control after the failing step keeps its previous value.
        /// </summary>
        public void SetIncidentDateAndTime(string date, string time)

        {
            try
            {
                // A null or empty date leaves the picker's current date. Convert.ToDateTime parses
                // with the current culture, and text it cannot read throws, which skips every
                // later step.
                if (!string.IsNullOrEmpty(date)) dateOfInjury.Date = Convert.ToDateTime(date);
                // The time must be exact 24-hour "HH:mm:ss" text; for example, "14:05:00" gives
                // 14:05. A failed or null parse leaves ts as default(DateTime), so the picker
                // shows 00:00 instead of throwing.
                DateTime.TryParseExact(time, "HH:mm:ss", CultureInfo.InvariantCulture,
                    DateTimeStyles.None, out var ts);
                timeOfInjury.Time = ts.TimeOfDay;
                // The cache is filled before the pickers are set. If setting SelectedItem raises
                // the change handlers, they find the selection equal to the cached text and do not
                // send it back.
                _personHurt = EditIncidentViewModel.PersonHurt;
                _location = EditIncidentViewModel.Location;
                _actionTaken = EditIncidentViewModel.ActionTaken;
                _injuryResult = EditIncidentViewModel.InjuryResult;
                PersonHurtPicker.SelectedItem = EditIncidentViewModel.PersonHurt;
                ResultOfPicker.SelectedItem = EditIncidentViewModel.InjuryResult;
                LocationPicker.SelectedItem = EditIncidentViewModel.Location;
                ActionTakenPicker.SelectedItem = EditIncidentViewModel.ActionTaken;
            }
            catch (Exception e)
            {
                LoggingManager.Error(e);
            }
        }

        /// <summary>
        /// A null SelectedItem makes ToString throw, and the exception is caught and logged, so
        /// clearing the picker saves nothing.
        /// </summary>
        private void ActionTakenChanged(object sender, EventArgs e)

        {
            try
            {
                var selectedItem = ActionTakenPicker.SelectedItem;
                if (selectedItem.ToString() != _actionTaken)
                    if (EditIncidentViewModel != null)
                    {
                        // The displayed text is mapped back to its record by an exact,
                        // case-sensitive Name match. Among duplicates the first match wins, and no
                        // match stores and sends a null ActionTakenId.
                        var action = EditIncidentViewModel.Actions.FirstOrDefault(x =>
                            x.Name == selectedItem.ToString());
                        EditIncidentViewModel.ActionTakenId = action?.Id;
                        // Only ActionTakenId is set in the DTO; every other property keeps its
                        // default value.
                        EditIncidentViewModel.SaveCommandHandler(new IncidentAccidentDto
                        {
                            ActionTakenId = EditIncidentViewModel.ActionTakenId
                        });
                    }
                    else if (AddNewIncidentViewModel != null)
                    {
                        var action = AddNewIncidentViewModel.Actions.FirstOrDefault(x =>
                            x.Name == selectedItem.ToString());
                        AddNewIncidentViewModel.ActionTakenId = action?.Id;
                        AddNewIncidentViewModel.SaveCommandHandler(new IncidentAccidentDto
                        {
                            ActionTakenId = AddNewIncidentViewModel.ActionTakenId
                        });
                    }
            }
            catch (Exception ex)
            {
                LoggingManager.Error(ex);
            }
        }

        /// <summary>
        /// Reacts only when IsFocused changes, which happens on both gaining and losing focus, so
        /// each focus change sends the picker's current date.
        /// </summary>
        private void DateOfInjury_OnDateSelected(object sender, System.ComponentModel.PropertyChangedEventArgs e)

        {
            try
            {
                if (e.PropertyName == "IsFocused")
                {
                    DateTimeOffset? incidentDate;
                    if (EditIncidentViewModel != null)
                    {
                        // The date is turned into text with the current culture and parsed
                        // straight back by Convert.ToDateTime, so both steps rely on the same
                        // culture. The view model keeps the text form.
                        EditIncidentViewModel.DateOfIncident = dateOfInjury.Date.ToString();
                        if (!string.IsNullOrEmpty(EditIncidentViewModel.DateOfIncident) ||
                            !string.IsNullOrWhiteSpace(EditIncidentViewModel.DateOfIncident))
                        {
                            // The parsed value carries no kind, so the DateTimeOffset constructor
                            // treats it as local time and applies the device's UTC offset.
                            var date = Convert.ToDateTime(EditIncidentViewModel.DateOfIncident);
                            incidentDate = new DateTimeOffset(date);
                        }
                        else
                        {
                            incidentDate = null;
                        }

                        EditIncidentViewModel.SaveCommandHandler(new IncidentAccidentDto
                        {
                            DateOfIncident = incidentDate
                        });
                    }
                    else if (AddNewIncidentViewModel != null)
                    {
                        AddNewIncidentViewModel.DateOfIncident = dateOfInjury.Date.ToString();
                        if (!string.IsNullOrEmpty(AddNewIncidentViewModel.DateOfIncident) ||
                            !string.IsNullOrWhiteSpace(AddNewIncidentViewModel.DateOfIncident))
                        {
                            var date = Convert.ToDateTime(AddNewIncidentViewModel.DateOfIncident);
                            incidentDate = new DateTimeOffset(date);
                        }
                        else
                        {
                            incidentDate = null;
                        }

                        AddNewIncidentViewModel.SaveCommandHandler(new IncidentAccidentDto
                        {
                            DateOfIncident = incidentDate
                        });
                    }
                }
            }
            catch (Exception ex)
            {
                LoggingManager.Error(ex);
            }
        }

        /// <summary>
        /// Saves the injury details when the entry loses focus. The test passes for any non-empty
        /// string, including whitespace only, while null or empty text sends nothing.
        /// </summary>
        private void Handle_Unfocused(object sender, FocusEventArgs e)

        {
            try
            {
                if (EditIncidentViewModel != null)
                {
                    if (!string.IsNullOrEmpty(EditIncidentViewModel.DetailsOfInjury) ||
                        !string.IsNullOrWhiteSpace(EditIncidentViewModel.DetailsOfInjury))
                        EditIncidentViewModel.SaveCommandHandler(new IncidentAccidentDto
                        {
                            Details = EditIncidentViewModel.DetailsOfInjury
                        });
                }
                else if (AddNewIncidentViewModel != null)
                {
                    if (!string.IsNullOrEmpty(AddNewIncidentViewModel.DetailsOfInjury) ||
                        !string.IsNullOrWhiteSpace(AddNewIncidentViewModel.DetailsOfInjury))
                        AddNewIncidentViewModel.SaveCommandHandler(new IncidentAccidentDto
                        {
                            Details = AddNewIncidentViewModel.DetailsOfInjury
                        });
                }
            }
            catch (Exception exception)
            {
                LoggingManager.Error(exception);
                // Unlike the picker, date and time handlers, the unfocus handlers rethrow after
                // logging, so a failure inside SaveCommandHandler propagates out of the event.
                throw;
            }
        }

        /// <summary>
        /// Follows the same pattern as ActionTakenChanged: the selected text is compared with
        /// _injuryResult, looked up in IncidentResultOf, and its Id is stored and sent as
        /// IncidentWayId.
        /// </summary>
        private void InjuryResultChanged(object sender, EventArgs e)

        {
            try
            {
                var selectedItem = ResultOfPicker.SelectedItem;
                if (selectedItem.ToString() != _injuryResult)
                    if (EditIncidentViewModel != null)
                    {
                        var result = EditIncidentViewModel.IncidentResultOf.FirstOrDefault(x =>
                            x.Name == selectedItem.ToString());
                        EditIncidentViewModel.IncidentWayId = result?.Id;
                        EditIncidentViewModel.SaveCommandHandler(new IncidentAccidentDto
                        {
                            IncidentWayId = EditIncidentViewModel.IncidentWayId
                        });
                    }
                    else if (AddNewIncidentViewModel != null)
                    {
                        var result = AddNewIncidentViewModel.IncidentResultOf.FirstOrDefault(x =>
                            x.Name == selectedItem.ToString());
                        AddNewIncidentViewModel.IncidentWayId = result?.Id;
                        AddNewIncidentViewModel.SaveCommandHandler(new IncidentAccidentDto
                        {
                            IncidentWayId = AddNewIncidentViewModel.IncidentWayId
                        });
                    }
            }
            catch (Exception ex)
            {
                LoggingManager.Error(ex);
            }
        }

        /// <summary>
        /// Location records are matched on LocationName rather than Name, and the found Id is sent
        /// as IncidentLocationId.
        /// </summary>
        private void LocationChanged(object sender, EventArgs e)

        {
            try
            {
                var selectedItem = LocationPicker.SelectedItem;
                if (selectedItem.ToString() != _location)
                    if (EditIncidentViewModel != null)
                    {
                        var location =
                            EditIncidentViewModel.AccidentLocations.FirstOrDefault(x =>
                                x.LocationName == selectedItem.ToString());
                        EditIncidentViewModel.LocationId = location?.Id;
                        EditIncidentViewModel.SaveCommandHandler(new IncidentAccidentDto
                        {
                            IncidentLocationId = EditIncidentViewModel.LocationId
                        });
                    }
                    else if (AddNewIncidentViewModel != null)
                    {
                        var result = AddNewIncidentViewModel.AccidentLocations.FirstOrDefault(x =>
                            x.LocationName == selectedItem.ToString());
                        AddNewIncidentViewModel.LocationId = result?.Id;
                        AddNewIncidentViewModel.SaveCommandHandler(new IncidentAccidentDto
                        {
                            IncidentLocationId = AddNewIncidentViewModel.LocationId
                        });
                    }
            }
            catch (Exception ex)
            {
                LoggingManager.Error(ex);
            }
        }

        /// <summary>
        /// Saves the outcome text on unfocus under the same non-empty rule as Handle_Unfocused,
        /// sending it as IncidentOutcome.
        /// </summary>
        private void OutcomeUnfocused(object sender, FocusEventArgs e)

        {
            try
            {
                if (EditIncidentViewModel != null)
                {
                    if (!string.IsNullOrEmpty(EditIncidentViewModel.OutCome) ||
                        !string.IsNullOrWhiteSpace(EditIncidentViewModel.OutCome))
                        EditIncidentViewModel.SaveCommandHandler(new IncidentAccidentDto
                        {
                            IncidentOutcome = EditIncidentViewModel.OutCome
                        });
                }
                else if (AddNewIncidentViewModel != null)
                {
                    if (!string.IsNullOrEmpty(AddNewIncidentViewModel.OutCome) ||
                        !string.IsNullOrWhiteSpace(AddNewIncidentViewModel.OutCome))
                        AddNewIncidentViewModel.SaveCommandHandler(new IncidentAccidentDto
                        {
                            IncidentOutcome = AddNewIncidentViewModel.OutCome
                        });
                }
            }
            catch (Exception exception)
            {
                LoggingManager.Error(exception);
                throw;
            }
        }

        /// <summary>
        /// Handles the PersonHurtPicker: its selection is compared with _personHurt, looked up in
        /// IncidentWays, and the Id is stored and sent as CauseOfInjuryId.
        /// </summary>
        private void Picker_OnSelectedIndexChanged(object sender, EventArgs e)

        {
            try
            {
                var selectedItem = PersonHurtPicker.SelectedItem;
                if (selectedItem.ToString() != _personHurt)
                    if (EditIncidentViewModel != null)
                    {
                        var items = EditIncidentViewModel.IncidentWays.FirstOrDefault(x =>
                            x.Name == selectedItem.ToString());
                        EditIncidentViewModel.CauseOfInjuryId = items?.Id;
                        EditIncidentViewModel.SaveCommandHandler(new IncidentAccidentDto
                        {
                            CauseOfInjuryId = EditIncidentViewModel.CauseOfInjuryId
                        });
                    }
                    else if (AddNewIncidentViewModel != null)
                    {
                        var items = AddNewIncidentViewModel.IncidentWays.FirstOrDefault(x =>
                            x.Name == selectedItem.ToString());
                        AddNewIncidentViewModel.CauseOfInjuryId = items?.Id;
                        AddNewIncidentViewModel.SaveCommandHandler(new IncidentAccidentDto
                        {
                            CauseOfInjuryId = AddNewIncidentViewModel.CauseOfInjuryId
                        });
                    }
            }
            catch (Exception ex)
            {
                LoggingManager.Error(ex);
            }
        }

        /// <summary>
        /// Runs on every property change of the time picker but acts only when IsFocused changes,
        /// sending hour and minute as two integers.
        /// </summary>
        private void TimeOfInjury_OnPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)

        {
            try
            {
                if (e.PropertyName == "IsFocused")
                {
                    var time = timeOfInjury.Time;
                    // On a TimeSpan the custom "hh" and "mm" specifiers give the hours (00–23) and
                    // minutes components, so 14:05 yields hour 14 and minute 5.
                    var hour = Convert.ToInt32(time.ToString("hh"));
                    var minute = Convert.ToInt32(time.ToString("mm"));
                    if (EditIncidentViewModel != null)
                    {
                        EditIncidentViewModel.HoursOfIncident = hour;
                        EditIncidentViewModel.MinutesOfIncident = minute;
                        EditIncidentViewModel.SaveCommandHandler(new IncidentAccidentDto
                        {
                            HourOfIncident = hour,
                            MinuteOfIncident = minute
                        });
                    }
                    else if (AddNewIncidentViewModel != null)
                    {
                        AddNewIncidentViewModel.HoursOfIncident = hour;
                        AddNewIncidentViewModel.MinutesOfIncident = minute;
                        AddNewIncidentViewModel.SaveCommandHandler(new IncidentAccidentDto
                        {
                            HourOfIncident = hour,
                            MinuteOfIncident = minute
                        });
                    }
                }
            }
            catch (Exception ex)
            {
                LoggingManager.Error(ex);
            }
        }

        /// <summary>
        /// Saves the witness name on unfocus under the same non-empty rule and, like the other
        /// unfocus handlers, rethrows after logging.
        /// </summary>
        private void WitnessNameUnfocused(object sender, FocusEventArgs e)

        {
            try
            {
                if (EditIncidentViewModel != null)
                {
                    if (!string.IsNullOrEmpty(EditIncidentViewModel.WitnessName) ||
                        !string.IsNullOrWhiteSpace(EditIncidentViewModel.WitnessName))
                        EditIncidentViewModel.SaveCommandHandler(new IncidentAccidentDto
                        {
                            WitnessName = EditIncidentViewModel.WitnessName
                        });
                }
                else if (AddNewIncidentViewModel != null)
                {
                    if (!string.IsNullOrEmpty(AddNewIncidentViewModel.WitnessName) ||
                        !string.IsNullOrWhiteSpace(AddNewIncidentViewModel.WitnessName))
                        AddNewIncidentViewModel.SaveCommandHandler(new IncidentAccidentDto
                        {
                            WitnessName = AddNewIncidentViewModel.WitnessName
                        });
                }
            }
            catch (Exception exception)
            {
                LoggingManager.Error(exception);
                throw;
            }
        }
    }

    /// <summary>
    /// Adds no members to List&lt;string&gt;; being non-generic, it can be named directly in XAML
    /// markup.
    /// </summary>
    public class ListOfDoubles : List<string>
    {
    }
}
