/*
 * Runs the page for editing one incident. The constructor builds an EditIncidentReportViewModel
 * around the incident and hands it two callbacks that copy its date and time values into the
 * injury and person-informed child controls. That one view model is shared with three child
 * controls, both as their binding context and through their view model properties. When the page
 * disappears, the callback passed in by the caller is invoked with the incident-accident category.
 */
using Evsavik.Common.Enum;
using Evsavik.Models;
using Evsavik.ViewModel.Accident;
using System;
using Xamarin.Forms;

namespace Evsavik.Views.Accident
{
    public partial class EditIncidentReportView
    {
	    private readonly EditIncidentReportViewModel _editIncidentViewModel;

	    readonly Action<IncidentDashboardEnum> _refreshIncidents;
		public EditIncidentReportView(IncidentModel incidentModel, Action<IncidentDashboardEnum> refreshIncidents)
		{
			_refreshIncidents = refreshIncidents;
			InitializeComponent();
			// Both callbacks read _editIncidentViewModel, so they only work once this assignment
			// has completed.
			_editIncidentViewModel = new EditIncidentReportViewModel(incidentModel, RefreshIncidentDateAndTime, RefreshTransferedDateAndTime);
			
			BindingContext = _editIncidentViewModel;
            InjuryDetailsControl.BindingContext = _editIncidentViewModel;
            PersonInformedControl.BindingContext = _editIncidentViewModel;
            WorkFlowControl.BindingContext = _editIncidentViewModel;
			InjuryDetailsControl.EditIncidentViewModel = _editIncidentViewModel;
			PersonInformedControl.EditIncidentViewModel = _editIncidentViewModel;
			WorkFlowControl.EditIncidentDashboardViewModel = _editIncidentViewModel;
		}

		protected override void OnDisappearing()
		{
			base.OnDisappearing();
			// The ?. skips the call when the caller passed no callback; passing IncidentAccident
			// lets the board reload that category.
			_refreshIncidents?.Invoke(IncidentDashboardEnum.IncidentAccident);
		}

		void RefreshIncidentDateAndTime()
        {
            // The ?. skips the update if the control has not been created.
            InjuryDetailsControl?.SetIncidentDateAndTime(_editIncidentViewModel.DateOfInjury, _editIncidentViewModel.TimeOfInjury);
        }

	    void RefreshTransferedDateAndTime()
	    {
            PersonInformedControl?.SetDateAndTimeOfTransferedToHospital(_editIncidentViewModel.DateOfTransfered, _editIncidentViewModel.MedicalTime, _editIncidentViewModel.TimeTransferedToHospital);
        }
    }
}
