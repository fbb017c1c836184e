using Evsavik.Helpers;
using Evsavik.ViewModel.Accident;
using System;
using System.Globalization;
using Xamarin.Forms;

namespace Evsavik.Controls
{
    /// <summary>
    /// Persons informed section of the accident book's incident form (new and edit), as
    /// InjuryDetailsControl is for the injury details.
    /// </summary>
    public partial class PersonInformedControl : ContentView
    {
        public AddNewIncidentViewModel AddNewIncidentViewModel;
        public EditIncidentReportViewModel EditIncidentViewModel;

        public PersonInformedControl()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Shows the stored date of the transfer to hospital, the time of the medical action and
        /// the time of the transfer (times as "HH:mm:ss").
        /// </summary>
        public void SetDateAndTimeOfTransferedToHospital(string date, string medicalTime, string timeTransfered)
        {
            try
            {
                if (!string.IsNullOrEmpty(date)) dateOfTransfered.Date = Convert.ToDateTime(date);
                DateTime.TryParseExact(medicalTime, "HH:mm:ss", CultureInfo.InvariantCulture,
                    DateTimeStyles.None, out var medical);
                timeOfMedicalAction.Time = medical.TimeOfDay;
                DateTime.TryParseExact(timeTransfered, "HH:mm:ss", CultureInfo.InvariantCulture,
                    DateTimeStyles.None, out var transfered);
                timeOfTransfered.Time = transfered.TimeOfDay;
            }
            catch (Exception e)
            {
                LoggingManager.Error(e);
            }
        }
    }
}
