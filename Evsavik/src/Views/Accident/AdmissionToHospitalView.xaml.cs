/*
 * Code-behind for a hospital-admission page that saves each date and picker choice to its view
 * model as soon as it changes. The view model receives RefreshDateAndTime as a callback and uses
 * it to push loaded values back into the pickers. That method records each loaded value in a field
 * before setting the picker. The picker handlers skip saving when the selection equals the
 * recorded value, so loading data does not write it straight back. When the page disappears, the
 * caller-supplied callback is invoked so the incident dashboard can reload.
 */
using Evsavik.Dtos;
using Evsavik.Helpers;
using Evsavik.ViewModel.Accident;
using System;
using System.Linq;
using Evsavik.Common.Enum;
using Evsavik.Models;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Evsavik.Views.Accident
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AdmissionToHospitalView : ContentPage
    {
        /// <summary>
        /// Created once in the constructor and used as the binding context; it stays null if the
        /// constructor throws before the assignment.
        /// </summary>
        private readonly AdmissionToHospitalViewModel _admissionToHospitalViewModel;
        /// <summary>
        /// Supplied by the caller and invoked with IncidentAccident when the page disappears; it
        /// may be null, and the call is guarded.
        /// </summary>
        private readonly Action<IncidentDashboardEnum> _refreshIncidents;
        /// <summary>
        /// These four fields hold the selections last written into the pickers by
        /// RefreshDateAndTime. The picker handlers compare against them to tell a load from a user
        /// change.
        /// </summary>
        private string _care;
        private string _decision;
        private string _resaon;
        private string _treatment;

        public AdmissionToHospitalView(IncidentModel incidentModel, Action<IncidentDashboardEnum> refreshIncidents)
        {
            try
            {
                LoggingManager.Enter(nameof(AdmissionToHospitalView));
                _refreshIncidents = refreshIncidents;
                InitializeComponent();
                // RefreshDateAndTime touches controls, so InitializeComponent must run first; the
                // view model may invoke that callback at any later time.
                _admissionToHospitalViewModel = new AdmissionToHospitalViewModel(incidentModel,
                    RefreshDateAndTime);
                BindingContext = _admissionToHospitalViewModel;
                LoggingManager.Exit(nameof(AdmissionToHospitalView));
            }
            catch (Exception ex)
            {
                LoggingManager.Error(ex);
            }
        }

        protected override void OnDisappearing()
        {
            try
            {
                LoggingManager.Enter(nameof(OnDisappearing));
                // The base call runs first; the refresh callback then lets the page that opened
                // this one reload its accident incidents.
                base.OnDisappearing();
                _refreshIncidents?.Invoke(IncidentDashboardEnum.IncidentAccident);
                LoggingManager.Exit(nameof(OnDisappearing));
            }
            catch (Exception ex)
            {
                LoggingManager.Error(ex);
            }
        }

        private void DateOfdischarge_OnPropertyChanged(object sender,
            System.ComponentModel.PropertyChangedEventArgs e)
        {
            try
            {
                LoggingManager.Enter(nameof(DateOfdischarge_OnPropertyChanged));
                // Acts only on changes to the Date property. It saves when the view model has no
                // discharge date yet or its stored day differs from the picker's. When
                // RefreshDateAndTime sets the picker from the view model, the two days match and
                // nothing is saved.
                if (e.PropertyName == DatePicker.DateProperty.PropertyName &&
                    (string.IsNullOrEmpty(_admissionToHospitalViewModel?.DateOfDischarge) ||
                     Convert.ToDateTime(_admissionToHospitalViewModel.DateOfDischarge).Date != dateOfdischarge.Date))
                {
                    if (_admissionToHospitalViewModel != null)
                    {
                        // The new date is stored back as a string so the next comparison above
                        // sees it. DateTime.ToString is not empty, so the null branch below is
                        // reached only if that property setter changes the value.
                        _admissionToHospitalViewModel.DateOfDischarge = dateOfdischarge.Date.ToString();

                        DateTimeOffset? dateOffset;
                        if (!string.IsNullOrEmpty(_admissionToHospitalViewModel.DateOfDischarge) ||
                            !string.IsNullOrWhiteSpace(_admissionToHospitalViewModel.DateOfDischarge))
                        {
                            var date = Convert.ToDateTime(_admissionToHospitalViewModel.DateOfDischarge);
                            dateOffset = new DateTimeOffset(date);
                        }
                        else
                        {
                            dateOffset = null;
                        }

                        // Only DateOfDischarge is set on the DTO; the other admission fields keep
                        // their defaults.
                        _admissionToHospitalViewModel.SaveCommandHandler(new AdmissionToHospital
                        { DateOfDischarge = dateOffset });
                    }
                }

                LoggingManager.Exit(nameof(DateOfdischarge_OnPropertyChanged));
            }
            catch (Exception ex)
            {
                LoggingManager.Error(ex);
            }
        }

        private void DateOftransfered_OnPropertyChanged(object sender,
            System.ComponentModel.PropertyChangedEventArgs e)
        {
            try
            {
                LoggingManager.Enter(nameof(DateOftransfered_OnPropertyChanged));
                // Same guard as the discharge date: skip when the picker already shows the date
                // held by the view model.
                if (e.PropertyName == DatePicker.DateProperty.PropertyName &&
                    (string.IsNullOrEmpty(_admissionToHospitalViewModel?.DateTransfered) ||
                     Convert.ToDateTime(_admissionToHospitalViewModel.DateTransfered).Date != dateOftransfered.Date))
                {
                    if (_admissionToHospitalViewModel != null)
                    {
                        _admissionToHospitalViewModel.DateTransfered = dateOftransfered.Date.ToString();

                        DateTimeOffset? dateOffset;
                        if (!string.IsNullOrEmpty(_admissionToHospitalViewModel.DateTransfered) ||
                            !string.IsNullOrWhiteSpace(_admissionToHospitalViewModel.DateTransfered))
                        {
                            var date = Convert.ToDateTime(_admissionToHospitalViewModel.DateTransfered);
                            dateOffset = new DateTimeOffset(date);
                        }
                        else
                        {
                            dateOffset = null;
                        }

                        // The transfer date is saved into DateTransferedToHospital as a
                        // DateTimeOffset with the device's local offset.
                        _admissionToHospitalViewModel.SaveCommandHandler(new AdmissionToHospital
                        { DateTransferedToHospital = dateOffset });
                    }
                }

                LoggingManager.Exit(nameof(DateOftransfered_OnPropertyChanged));
            }
            catch (Exception ex)
            {
                LoggingManager.Error(ex);
            }
        }

        private void DecisionPicker_OnSelectedIndexChanged(object sender, EventArgs e)
        {
            try
            {
                LoggingManager.Enter(nameof(DecisionPicker_OnSelectedIndexChanged));
                var data = decisionPicker.SelectedItem;
                // When SelectedItem is null, ToString throws here; the exception is caught and
                // logged, and nothing is saved.
                if (data.ToString() != _decision)
                {
                    if (_admissionToHospitalViewModel != null)
                    {
                        // The picker holds display names, so the Id is found by matching Name. If
                        // there is no match, decision is null and a null Id is sent.
                        var decision = _admissionToHospitalViewModel.DecisionsList.FirstOrDefault(x => x.Name == data.ToString());
                        _admissionToHospitalViewModel.SaveCommandHandler(new AdmissionToHospital
                        { DiscusionSendToHospitalId = decision?.Id });
                    }
                }

                LoggingManager.Exit(nameof(DecisionPicker_OnSelectedIndexChanged));
            }
            catch (Exception ex)
            {
                LoggingManager.Error(ex);
            }
        }

        private void PlacePicker_OnSelectedIndexChanged(object sender, EventArgs e)
        {
            try
            {
                LoggingManager.Enter(nameof(PlacePicker_OnSelectedIndexChanged));
                var data = placePicker.SelectedItem;
                // Matches the value recorded by RefreshDateAndTime when the change came from
                // loading, so the save is skipped.
                if (data.ToString() != _care)
                {
                    if (_admissionToHospitalViewModel != null)
                    {
                        // Looks up the place of care by display name; if no entry matches,
                        // PlaceOfCareId is sent as null.
                        var place = _admissionToHospitalViewModel.PlacesList.FirstOrDefault(x => x.Name == data.ToString());
                        _admissionToHospitalViewModel.SaveCommandHandler(new AdmissionToHospital
                        { PlaceOfCareId = place?.Id });
                    }
                }

                LoggingManager.Exit(nameof(PlacePicker_OnSelectedIndexChanged));
            }
            catch (Exception ex)
            {
                LoggingManager.Error(ex);
            }
        }

        private void ReasonPicker_OnSelectedIndexChanged(object sender, EventArgs e)
        {
            try
            {
                LoggingManager.Enter(nameof(ReasonPicker_OnSelectedIndexChanged));
                var data = reasonPicker.SelectedItem;
                if (data.ToString() != _resaon)
                {
                    if (_admissionToHospitalViewModel != null)
                    {
                        // A reason name missing from ReasonsList results in ReasonForAdmissionId
                        // being null.
                        var reason = _admissionToHospitalViewModel.ReasonsList.FirstOrDefault(x => x.Name == data.ToString());
                        _admissionToHospitalViewModel.SaveCommandHandler(new AdmissionToHospital
                        { ReasonForAdmissionId = reason?.Id });
                    }
                }

                LoggingManager.Exit(nameof(ReasonPicker_OnSelectedIndexChanged));
            }
            catch (Exception ex)
            {
                LoggingManager.Error(ex);
            }
        }

        /// <summary>
        /// Called by the view model after it has loaded data. Dates are copied only when a string
        /// is present, otherwise the picker keeps its current date. Each cached field is set before
        /// its picker, so the selection-changed handler compares equal and skips saving.
        /// </summary>
        private void RefreshDateAndTime()
        {
            try
            {
                LoggingManager.Enter(nameof(RefreshDateAndTime));
                // Convert.ToDateTime parses with the current culture, the same culture
                // DateOfDischarge/DateTransfered were formatted with in the date handlers.
                if (!string.IsNullOrEmpty(_admissionToHospitalViewModel.DateTransfered))
                    dateOftransfered.Date = Convert.ToDateTime(_admissionToHospitalViewModel.DateTransfered);
                if (!string.IsNullOrEmpty(_admissionToHospitalViewModel.DateOfDischarge))
                    dateOfdischarge.Date = Convert.ToDateTime(_admissionToHospitalViewModel.DateOfDischarge);
                _resaon = _admissionToHospitalViewModel.Reason;
                _decision = _admissionToHospitalViewModel.Decision;
                _care = _admissionToHospitalViewModel.Place;
                _treatment = _admissionToHospitalViewModel.Treatment;
                // Setting SelectedItem raises ReasonPicker_OnSelectedIndexChanged synchronously.
                // _resaon already equals the value at that point, so the handler saves nothing.
                reasonPicker.SelectedItem = _resaon;
                decisionPicker.SelectedItem = _decision;
                placePicker.SelectedItem = _care;
                treatmentPicker.SelectedItem = _treatment;
                LoggingManager.Exit(nameof(RefreshDateAndTime));
            }
            catch (Exception ex)
            {
                LoggingManager.Error(ex);
            }
        }

        private void TreatmentPicker_OnSelectedIndexChanged(object sender, EventArgs e)
        {
            try
            {
                LoggingManager.Enter(nameof(TreatmentPicker_OnSelectedIndexChanged));
                var data = treatmentPicker.SelectedItem;
                // Skips values just loaded by RefreshDateAndTime; otherwise the treatment Id is
                // looked up by name and saved, with null when there is no match.
                if (data.ToString() != _treatment)
                {
                    if (_admissionToHospitalViewModel != null)
                    {
                        var treatment = _admissionToHospitalViewModel.TreatmentsList.FirstOrDefault(x => x.Name == data.ToString());
                        _admissionToHospitalViewModel.SaveCommandHandler(new AdmissionToHospital
                        { TreatmentReceivedId = treatment?.Id });
                    }
                }

                LoggingManager.Exit(nameof(TreatmentPicker_OnSelectedIndexChanged));
            }
            catch (Exception ex)
            {
                LoggingManager.Error(ex);
            }
        }
    }
}
