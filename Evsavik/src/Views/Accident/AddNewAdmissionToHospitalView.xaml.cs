/*
 * Form page for recording a hospital admission, where each picker or date change is saved as soon
 * as it is made. The constructor creates the page's own view model and binds to it. Every saving
 * handler reads its control's current value, maps a picker's selected name to an Id from the
 * matching view model list, and passes a new AdmissionToHospital holding just that one value to
 * SaveCommandHandler. The village, household and user pickers form a cascade: a village loads
 * households and enables the household picker, and a household loads users and enables the user
 * picker. Leaving the page calls back to refresh the AdmissionToHospital section of the incident
 * dashboard.
 */
using System;
using System.ComponentModel;
using System.Linq;
using Evsavik.Common.Enum;
using Evsavik.Dtos;
using Evsavik.Helpers;
using Evsavik.ViewModel.Accident;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Evsavik.Views.Accident
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AddNewAdmissionToHospitalView : ContentPage
    {
        /// <summary>
        /// Assigned once in the constructor, after InitializeComponent, so it stays null if loading
        /// the XAML throws; this is why the saving handlers check it before use.
        /// </summary>
        private readonly AddAdmissionToHospitalViewModel _admissionToHospitalViewModel;
        /// <summary>
        /// Callback supplied by the page that opens this form; it may be null, in which case
        /// nothing is refreshed on leaving.
        /// </summary>
        private readonly Action<IncidentDashboardEnum> _refreshIncidents;
        /// <summary>
        /// The callback is stored first, so OnDisappearing can still refresh the dashboard even if
        /// loading the XAML or creating the view model throws; such a failure is only logged.
        /// </summary>
        public AddNewAdmissionToHospitalView(Action<IncidentDashboardEnum> refreshIncidents)
        {
            try
            {
                LoggingManager.Enter("AddNewAdmissionToHospitalView-Constructor", null);
                _refreshIncidents = refreshIncidents;
                InitializeComponent();
                _admissionToHospitalViewModel = new AddAdmissionToHospitalViewModel();
                BindingContext = _admissionToHospitalViewModel;
                LoggingManager.Exit("AddNewAdmissionToHospitalView-Constructor", null);
            }
            catch (Exception exception)
            {
                LoggingManager.Error(exception);
            }
        }

        /// <summary>
        /// Fires each time the page goes off screen, not only when it is closed, so the dashboard
        /// refresh can run more than once for one form.
        /// </summary>
        protected override void OnDisappearing()
        {
            try
            {
                LoggingManager.Enter("AddNewAdmissionToHospitalView-OnDisappearing", null);
                base.OnDisappearing();
                _refreshIncidents?.Invoke(IncidentDashboardEnum.AdmissionToHospital);
                LoggingManager.Exit("AddNewAdmissionToHospitalView-OnDisappearing", null);
            }
            catch (Exception exception)
            {
                LoggingManager.Error(exception);
            }
        }

        /// <summary>
        /// Property changes are filtered to Date, so the date is saved only when the user picks a
        /// new date, not when the picker merely gains or loses focus.
        /// </summary>
        private void OnDateOfDischargeSelected(object sender, PropertyChangedEventArgs e)
        {
            try
            {
                LoggingManager.Enter("OnDateOfDischargeSelected", null);
                if (e.PropertyName == nameof(DatePicker.Date) && _admissionToHospitalViewModel != null)
                {
                    // The picked date is formatted to a string and parsed back with the current
                    // culture, then implicitly converted to DateTimeOffset, which treats it as
                    // local time; for example, 5 March at midnight on a device at UTC+2 becomes 5
                    // March 00:00 +02:00.
                    DateTimeOffset? dateTime = Convert.ToDateTime(dateOfdischarge.Date.ToString());
                    // Only DateOfDischarge is set on the new AdmissionToHospital; every other
                    // property is left at its default when it reaches SaveCommandHandler.
                    _admissionToHospitalViewModel.SaveCommandHandler(new AdmissionToHospital()
                        {DateOfDischarge = dateTime});
                }
                LoggingManager.Exit("OnDateOfDischargeSelected", null);
            }
            catch (Exception exception)
            {
                LoggingManager.Error(exception);
            }
        }

        /// <summary>
        /// Same flow as the discharge handler, also filtered to Date property changes, but it fills
        /// DateTransferedToHospital instead.
        /// </summary>
        private void OnDateOfTransferSelected(object sender, PropertyChangedEventArgs e)
        {
            try
            {
                LoggingManager.Enter("OnDateOfTransferSelected", null);
                if (e.PropertyName == nameof(DatePicker.Date) && _admissionToHospitalViewModel != null)
                {
                    DateTimeOffset? dateTime = Convert.ToDateTime(dateOftransfered.Date.ToString());
                    _admissionToHospitalViewModel.SaveCommandHandler(new AdmissionToHospital()
                        {DateTransferedToHospital = dateTime});
                }
                LoggingManager.Exit("OnDateOfTransferSelected", null);
            }
            catch (Exception exception)
            {
                LoggingManager.Error(exception);
            }
        }

        /// <summary>
        /// Each catch block logs the error so that a failure stays inside the UI event handler
        /// instead of propagating out of it.
        /// </summary>
        private void OnDecisionSelected(object sender, EventArgs e)
        {
            try
            {
                LoggingManager.Enter("OnDecisionSelected", null);
                var item = decisionPicker.SelectedItem;
                if (_admissionToHospitalViewModel != null)
                {
                    // The picked name is resolved to an Id through the first DecisionsList entry
                    // with an equal Name; if no entry matches, FirstOrDefault gives null and the
                    // save still goes ahead with a null DiscusionSendToHospitalId.
                    var decision = _admissionToHospitalViewModel.DecisionsList
                        .FirstOrDefault(x => x.Name == item.ToString());
                    _admissionToHospitalViewModel.SaveCommandHandler(new AdmissionToHospital()
                        {DiscusionSendToHospitalId = decision?.Id});
                }
                LoggingManager.Exit("OnDecisionSelected", null);
            }
            catch (Exception exception)
            {
                LoggingManager.Error(exception);
            }
        }

        /// <summary>
        /// Second step of the village, household and user cascade: loads the users of the picked
        /// household into the view model, then enables the user picker for the next choice.
        /// </summary>
        private void HouseholdsPickerSelectedIndexChanged(object sender, EventArgs e)
        {
            try
            {
                LoggingManager.Enter("HouseholdsPickerSelectedIndexChanged", null);
                _admissionToHospitalViewModel.LoadUsersBasedOnHousehold(householdsPicker.SelectedItem?.ToString());
                userPicker.IsEnabled = true;
                LoggingManager.Exit("HouseholdsPickerSelectedIndexChanged", null);
            }
            catch (Exception exception)
            {
                LoggingManager.Error(exception);
            }
        }

        private void OnPlacePickerSelected(object sender, EventArgs e)
        {
            try
            {
                LoggingManager.Enter("OnPlacePickerSelected", null);
                var item = placePicker.SelectedItem;
                if (_admissionToHospitalViewModel != null)
                {
                    // Same lookup as for decisions, using PlacesList; a name with no match saves a
                    // null PlaceOfCareId.
                    var place = _admissionToHospitalViewModel.PlacesList
                        .FirstOrDefault(x => x.Name == item.ToString());
                    _admissionToHospitalViewModel.SaveCommandHandler(new AdmissionToHospital()
                        {PlaceOfCareId = place?.Id});
                }
                LoggingManager.Exit("OnPlacePickerSelected", null);
            }
            catch (Exception exception)
            {
                LoggingManager.Error(exception);
            }
        }

        private void OnReasonSelected(object sender, EventArgs e)
        {
            try
            {
                LoggingManager.Enter("OnReasonSelected", null);
                var item = reasonPicker.SelectedItem;
                if (_admissionToHospitalViewModel != null)
                {
                    // Same lookup against ReasonsList; a name with no match saves a null
                    // ReasonForAdmissionId.
                    var reason = _admissionToHospitalViewModel.ReasonsList
                        .FirstOrDefault(x => x.Name == item.ToString());
                    _admissionToHospitalViewModel.SaveCommandHandler(new AdmissionToHospital()
                        {ReasonForAdmissionId = reason?.Id});
                }
                LoggingManager.Exit("OnReasonSelected", null);
            }
            catch (Exception exception)
            {
                LoggingManager.Error(exception);
            }
        }

        private void OnTreatmentSelected(object sender, EventArgs e)
        {
            try
            {
                LoggingManager.Enter("OnTreatmentSelected", null);
                var item = treatmentPicker.SelectedItem;
                if (_admissionToHospitalViewModel != null)
                {
                    // Same lookup against TreatmentsList; a name with no match saves a null
                    // TreatmentReceivedId.
                    var treatment = _admissionToHospitalViewModel.TreatmentsList
                        .FirstOrDefault(x => x.Name == item.ToString());
                    _admissionToHospitalViewModel.SaveCommandHandler(new AdmissionToHospital()
                        {TreatmentReceivedId = treatment?.Id});
                }
                LoggingManager.Exit("OnTreatmentSelected", null);
            }
            catch (Exception exception)
            {
                LoggingManager.Error(exception);
            }
        }

        private void OnUserSelected(object sender, EventArgs e)
        {
            try
            {
                LoggingManager.Enter("OnUserSelected", null);
                // No selection passes index -1 through to the view model.
                _admissionToHospitalViewModel?.ShowUserDetails(householdsPicker.SelectedItem?.ToString(), userPicker.SelectedIndex);
                LoggingManager.Exit("OnUserSelected", null);
            }
            catch (Exception exception)
            {
                LoggingManager.Error(exception);
            }
        }

        /// <summary>
        /// First step of the cascade: loads the households of the picked village, then enables the
        /// household picker so a household can be chosen next.
        /// </summary>
        private void OnVillageSelected(object sender, EventArgs e)
        {
            try
            {
                LoggingManager.Enter("OnVillageSelected", null);
                _admissionToHospitalViewModel.LoadHouseholdsBasedOnVillage(villagePicker.SelectedItem?.ToString());
                householdsPicker.IsEnabled = true;
                LoggingManager.Exit("OnVillageSelected", null);
            }
            catch (Exception exception)
            {
                LoggingManager.Error(exception);
            }
        }
    }
}
