/*
 * Code-behind for a form that edits one serious incident report. The constructor binds the page to
 * a view model built from the incident and hands it RefreshDateAndTime, which the view model calls
 * to fill the date and time pickers from the stored report. Each text entry saves when it loses
 * focus, and each picker saves when its IsFocused property changes. Every save builds a new
 * SeriousIncident holding only one value, or the hour and minute pair, and passes it to
 * SaveCommandHandler. Every handler catches its exceptions and logs them with
 * LoggingManager.Error, so a failed save never reaches the user.
 */
using System;
using System.Globalization;
using Evsavik.Dtos;
using Evsavik.Helpers;
using Evsavik.Models;
using Evsavik.ViewModel.Accident;
using Xamarin.Forms;

namespace Evsavik.Views.Accident
{
    public partial class SeriousIncidentFormsView : ContentPage   
    {
	    /// <summary>
	    /// This is the only state the handlers share. It is assigned after InitializeComponent, so
	    /// a handler raised while the XAML loads finds it null and does nothing.
	    /// </summary>
	    private readonly SeriousIncidentFormsViewModel _seriousIncidentFormsViewModel;
		public SeriousIncidentFormsView(IncidentModel incidentModel)
		{
			// This creates the named controls such as dateOfincident and TimeOftransfered.
			// RefreshDateAndTime writes to them, so it must not run before this call.
			InitializeComponent();
			// The callback lets the view model push stored dates into the pickers, which are set
			// from code rather than through bindings.
			_seriousIncidentFormsViewModel = new SeriousIncidentFormsViewModel(incidentModel,RefreshDateAndTime);
			// Bindings such as Actions and Email resolve against this view model. The unfocused
			// handlers read the same properties back.
			BindingContext = _seriousIncidentFormsViewModel;
		}
    
		/// <summary>
		/// Every field below saves on its own when left: a SeriousIncident is sent with only that
		/// one field set.
		/// </summary>
		private void ActionsUnfocused(object sender, FocusEventArgs e)
		{
			try
			{
				if (_seriousIncidentFormsViewModel != null)
				{
					// The second test accepts every string the first one does, so together they
					// pass any non-empty value, including whitespace only.
					if (!string.IsNullOrEmpty(_seriousIncidentFormsViewModel.Actions) ||
					    !string.IsNullOrWhiteSpace(_seriousIncidentFormsViewModel.Actions))
					{

						// An empty value is never saved, so clearing a field does not clear it in
						// storage.
						_seriousIncidentFormsViewModel.SaveCommandHandler(new SeriousIncident()
						{
							Actions = _seriousIncidentFormsViewModel.Actions
						});
					}
				}
			}
			catch (Exception exception)
			{
				// A failed save is only logged. The page stays open and gives no sign that the
				// field was not stored.
				LoggingManager.Error(exception);
			}
		}

		private void ChangesUnfocused(object sender, FocusEventArgs e)
		{
			try
			{
				if (_seriousIncidentFormsViewModel != null)
				{
					if (!string.IsNullOrEmpty(_seriousIncidentFormsViewModel.Changes) ||
					    !string.IsNullOrWhiteSpace(_seriousIncidentFormsViewModel.Changes))
					{

						// The Changes property saves to the record's Changes field, with every
						// other field left at its default.
						_seriousIncidentFormsViewModel.SaveCommandHandler(new SeriousIncident()
						{
							Changes = _seriousIncidentFormsViewModel.Changes
						});
					}
				}
			}
			catch (Exception exception)
			{
				LoggingManager.Error(exception);
			}
		}

		private void ContactNumberUnfocused(object sender, FocusEventArgs e)
		{
			try
			{
				if (_seriousIncidentFormsViewModel != null)
				{
					if (!string.IsNullOrEmpty(_seriousIncidentFormsViewModel.ContactNumber) ||
					    !string.IsNullOrWhiteSpace(_seriousIncidentFormsViewModel.ContactNumber))
					{

							// ContactNumber in the view model becomes PersonReportingPhone in the
							// record, so the names on the two sides do not match.
							_seriousIncidentFormsViewModel.SaveCommandHandler(new SeriousIncident()
						{
							PersonReportingPhone = _seriousIncidentFormsViewModel.ContactNumber
						});
					}
				}
			}
			catch (Exception exception)
			{
				LoggingManager.Error(exception);
			}
		}

		/// <summary>
		/// Date pickers have no Unfocused hook here, so the save is done on the IsFocused property
		/// change, which fires both when the picker gains and when it loses focus, so one edit can
		/// save twice.
		/// </summary>
		private void DateOfcompletion_OnPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
		{
			try
			{
				// Every other property change is ignored, including the picker's own Date. A newly
				// picked date is therefore saved only when focus changes.
				if (e.PropertyName == "IsFocused")
				{
					if (_seriousIncidentFormsViewModel != null)
					{
						// The date goes to a string and back with the current culture before
						// becoming an offset in the device's local zone.
						var compDate = Convert.ToDateTime(dateOfcompletion.Date.ToString());
						// A DateTime parsed from a string without an offset has Unspecified kind,
						// so it takes the local offset for that date. In a UTC+2 zone, a picked
						// midnight becomes midnight at +02:00.
						var compDateOff = new DateTimeOffset(compDate);

						_seriousIncidentFormsViewModel.SaveCommandHandler(new SeriousIncident()
						{
							DateOfCompletion = compDateOff
						});
					}
				}
			}
			catch (Exception exception)
			{
				LoggingManager.Error(exception);
			}
		}

		private void DateOfdiscussed_OnPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
		{
			try
			{
				if (e.PropertyName == "IsFocused")
				{
					if (_seriousIncidentFormsViewModel != null)
					{
						// This uses the same culture round trip and local offset as the completion
						// date.
						var discussedDate = Convert.ToDateTime(dateOfdiscussed.Date.ToString());
						var discDateOff = new DateTimeOffset(discussedDate);
						// The discussed date is stored as PersonReportingDate.
						_seriousIncidentFormsViewModel.SaveCommandHandler(new SeriousIncident()
						{
							PersonReportingDate = discDateOff
						});
					}
				}
			}
			catch (Exception exception)
			{
				LoggingManager.Error(exception);
			}
		}

		private void DateOfincident_OnPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
		{
			try
			{
				if (e.PropertyName == "IsFocused")
				{
					if (_seriousIncidentFormsViewModel != null)
					{
						var incDate = Convert.ToDateTime(dateOfincident.Date.ToString());
						var incDateOff = new DateTimeOffset(incDate);

						// The incident date goes to DateOfSeriousIncident, which is the date that
						// RefreshDateAndTime later reads back as DateOfIncident.
						_seriousIncidentFormsViewModel.SaveCommandHandler(new SeriousIncident()
						{
							DateOfSeriousIncident = incDateOff
						});
					}
				}
			}
			catch (Exception exception)
			{
				LoggingManager.Error(exception);
			}
		}

		private void DescriptionUnfocused(object sender, FocusEventArgs e)
		{
			try
			{
				if (_seriousIncidentFormsViewModel != null)
				{
					if (!string.IsNullOrEmpty(_seriousIncidentFormsViewModel.IncidentDescription) ||
					    !string.IsNullOrWhiteSpace(_seriousIncidentFormsViewModel.IncidentDescription))
					{

						// IncidentDescription saves to Description.
						_seriousIncidentFormsViewModel.SaveCommandHandler(new SeriousIncident()
						{
							Description = _seriousIncidentFormsViewModel.IncidentDescription
						});
					}
				}
			}
			catch (Exception exception)
			{
				LoggingManager.Error(exception);
			}
		}

		private void DetailsUnfocused(object sender, FocusEventArgs e)
		{
			try
			{
				if (_seriousIncidentFormsViewModel != null)
				{
					if (!string.IsNullOrEmpty(_seriousIncidentFormsViewModel.UnderlyingCauses) ||
					    !string.IsNullOrWhiteSpace(_seriousIncidentFormsViewModel.UnderlyingCauses))
					{

						// UnderlyingCauses saves to the record's Details field.
						_seriousIncidentFormsViewModel.SaveCommandHandler(new SeriousIncident()
						{
							Details = _seriousIncidentFormsViewModel.UnderlyingCauses
						});
					}
				}
			}
			catch (Exception exception)
			{
				LoggingManager.Error(exception);
			}
		}

		private void EmailUnfocused(object sender, FocusEventArgs e)
		{
			try
			{
				if (_seriousIncidentFormsViewModel != null)
				{
					if (!string.IsNullOrEmpty(_seriousIncidentFormsViewModel.Email) ||
					    !string.IsNullOrWhiteSpace(_seriousIncidentFormsViewModel.Email))
					{

						// Email becomes PersonReportingEmail.
						_seriousIncidentFormsViewModel.SaveCommandHandler(new SeriousIncident()
						{
							PersonReportingEmail = _seriousIncidentFormsViewModel.Email
						});

					}


				}
			}
			catch (Exception exception)
			{
				LoggingManager.Error(exception);
			}
		}

		private void JobTitleUnfocused(object sender, FocusEventArgs e)
		{
			try
			{
				if (_seriousIncidentFormsViewModel != null)
				{
					if (!string.IsNullOrEmpty(_seriousIncidentFormsViewModel.PersonJob) ||
					    !string.IsNullOrWhiteSpace(_seriousIncidentFormsViewModel.PersonJob))
					{

						// PersonJob becomes PersonReportingJob.
						_seriousIncidentFormsViewModel.SaveCommandHandler(new SeriousIncident()
						{
							PersonReportingJob = _seriousIncidentFormsViewModel.PersonJob
						});
					}
				}
			}
			catch (Exception exception)
			{
				LoggingManager.Error(exception);
			}
		}

		private void LocationOfIncidentUnfocused(object sender, FocusEventArgs e)
		{
			try
			{
				if (_seriousIncidentFormsViewModel != null)
				{
					if (!string.IsNullOrEmpty(_seriousIncidentFormsViewModel.Location) ||
					    !string.IsNullOrWhiteSpace(_seriousIncidentFormsViewModel.Location))
					{

						// This handler writes the incident's Location. LocationUnfocused, despite
						// its name, writes PersonReportingLocation instead.
						_seriousIncidentFormsViewModel.SaveCommandHandler(new SeriousIncident()
						{
							Location = _seriousIncidentFormsViewModel.Location
						});
					}
				}
			}
			catch (Exception exception)
			{
				LoggingManager.Error(exception);
			}
		}

		private void LocationUnfocused(object sender, FocusEventArgs e)
		{
			try
			{
				if (_seriousIncidentFormsViewModel != null)
				{
					if (!string.IsNullOrEmpty(_seriousIncidentFormsViewModel.NameOfPremises) ||
					    !string.IsNullOrWhiteSpace(_seriousIncidentFormsViewModel.NameOfPremises))
					{

						// NameOfPremises saves to PersonReportingLocation, not to Location.
						_seriousIncidentFormsViewModel.SaveCommandHandler(new SeriousIncident()
						{
							PersonReportingLocation = _seriousIncidentFormsViewModel.NameOfPremises
						});
					}
				}
			}
			catch (Exception exception)
			{
				LoggingManager.Error(exception);
			}
		}

		private void PersonNameUnfocused(object sender, FocusEventArgs e)
		{
			try
			{
				if (_seriousIncidentFormsViewModel != null)
				{
					if (!string.IsNullOrEmpty(_seriousIncidentFormsViewModel.PersonName) ||
					    !string.IsNullOrWhiteSpace(_seriousIncidentFormsViewModel.PersonName))
					{

						// PersonName becomes PersonReportingName.
						_seriousIncidentFormsViewModel.SaveCommandHandler(new SeriousIncident()
						{
							PersonReportingName = _seriousIncidentFormsViewModel.PersonName
						});
					}
				}
			}
			catch (Exception exception)
			{
				LoggingManager.Error(exception);
			}
		}

		/// <summary>
		/// Called by the view model once the report is loaded, to copy the stored dates and time
		/// into the pickers.
		/// </summary>
		private void RefreshDateAndTime()
		{
			try
			{
				// A date left empty keeps the picker's current value; a string the current culture
				// cannot parse throws and stops the remaining dates from being set.
				if (!string.IsNullOrEmpty(_seriousIncidentFormsViewModel.DateOfIncident))
				{

					// Convert.ToDateTime reads the string with the device's current culture. A
					// value such as 03/05 is therefore read day-first or month-first depending on
					// that setting.
					dateOfincident.Date = Convert.ToDateTime(_seriousIncidentFormsViewModel.DateOfIncident);
					}
				if (!string.IsNullOrEmpty(_seriousIncidentFormsViewModel.DateOfCompletion))
				{
					// This only runs if the incident date above parsed without throwing.
					dateOfcompletion.Date =
						Convert.ToDateTime(_seriousIncidentFormsViewModel.DateOfCompletion);
				}

				if (!string.IsNullOrEmpty(_seriousIncidentFormsViewModel.DateDiscussed))
				{
					// DateDiscussed fills the picker whose changes save as PersonReportingDate.
					dateOfdiscussed.Date = Convert.ToDateTime(_seriousIncidentFormsViewModel.DateDiscussed);
				}

				// The time must be exactly "HH:mm:ss", such as "14:05:00", giving 14:05; if
				// parsing fails, the time is midnight, 00:00.
				DateTime.TryParseExact(_seriousIncidentFormsViewModel.Time, "HH:mm:ss", CultureInfo.InvariantCulture,DateTimeStyles.None, out var time);
				// The time is assigned even when parsing failed, unlike the dates. A missing or
				// malformed Time therefore replaces the picker's value with 00:00.
				TimeOftransfered.Time = time.TimeOfDay;
			}
			catch (Exception ex)
			{
				LoggingManager.Error(ex);
			}
		}

		private void TimeOftransfered_OnPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
		{
			try
			{
				// Only hours and minutes are saved, so seconds are dropped: 14:05:30 is stored as
				// 14 and 5.
				if (e.PropertyName == "IsFocused")
				{
					// TimeSpan.Hours yields 0 to 23 and Minutes yields 0 to 59 for a time of day,
					// so the saved pair stays in those ranges.
					var hour = TimeOftransfered.Time.Hours;
					var minute = TimeOftransfered.Time.Minutes;
					// Unlike the other handlers, this one uses a null-conditional call. The time
					// is read from the picker first and is simply discarded when there is no view
					// model.
					_seriousIncidentFormsViewModel?.SaveCommandHandler(new SeriousIncident()
					{
						HourOfSeriousIncident = hour,
						MinuteOfSeriousIncident = minute
					});
				}
			}
			catch (Exception exception)
			{
				// The exception is logged and swallowed, so the picker keeps the new time even if
				// the save failed.
				LoggingManager.Error(exception);
			}
		}
	}
}
