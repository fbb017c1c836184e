/*
 * Form page for recording an incident or accident, whose fields are split across three child
 * controls that all share the page's view model. The constructor creates one
 * AddNewIncidentViewModel holding a reference back to this page. It hands that model to the page
 * and to each child control, both as BindingContext and through their AddNewIncidentViewModel
 * property. Choosing a village loads its users and enables the user picker, and choosing a user
 * shows that user's details. Leaving the page asks the dashboard to refresh its IncidentAccident
 * section.
 */
using System;
using Evsavik.Common.Enum;
using Evsavik.Helpers;
using Evsavik.ViewModel.Accident;
using Xamarin.Forms;

namespace Evsavik.Views.Accident
{
    public partial class AddNewIncidentView
    {
        private readonly AddNewIncidentViewModel _addNewIncidentViewModel;
        private readonly Action<IncidentDashboardEnum> _refreshIncidents;
        /// <summary>
        /// The callback is stored before InitializeComponent, so it survives a failure later in the
        /// constructor; such a failure is only logged and can leave some child controls without the
        /// view model.
        /// </summary>
        public AddNewIncidentView(Action<IncidentDashboardEnum> refreshIncidents)
        {
            try
            {
                LoggingManager.Enter("AddNewIncidentView-Constructor", null);
                _refreshIncidents = refreshIncidents;
                InitializeComponent();
                _addNewIncidentViewModel = new AddNewIncidentViewModel {AddNewIncidentView = this};
                BindingContext = _addNewIncidentViewModel;
                InjuryDetailsControl.BindingContext = _addNewIncidentViewModel;
                PersonInformedControl.BindingContext = _addNewIncidentViewModel;
                WorkFlowControl.BindingContext = _addNewIncidentViewModel;
                InjuryDetailsControl.AddNewIncidentViewModel = _addNewIncidentViewModel;
                PersonInformedControl.AddNewIncidentViewModel = _addNewIncidentViewModel;
                WorkFlowControl.AddNewIncidentViewModel = _addNewIncidentViewModel;
                LoggingManager.Exit("AddNewIncidentView-Constructor", null);
            }
            catch (Exception exception)
            {
                LoggingManager.Error(exception);
            }
        }

        protected override void OnDisappearing()
        {
            try
            {
                LoggingManager.Enter("AddNewIncidentView-OnDisappearing", null);
                base.OnDisappearing();
                _refreshIncidents?.Invoke(IncidentDashboardEnum.IncidentAccident);
                LoggingManager.Exit("AddNewIncidentView-OnDisappearing", null);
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
                // Users here are listed per village, with no household step, so the village name
                // and the user picker's index are what the view model receives to pick the user.
                _addNewIncidentViewModel?.ShowUserDetails(villagePicker.SelectedItem?.ToString(), userPicker.SelectedIndex);
                LoggingManager.Exit("OnUserSelected", null);
            }
            catch (Exception exception)
            {
                LoggingManager.Error(exception);
            }
        }

        private void OnVillageSelected(object sender, EventArgs e)
        {
            try
            {
                LoggingManager.Enter("OnVillageSelected", null);
                _addNewIncidentViewModel.LoadUsersBasedOnVillage(villagePicker.SelectedItem?.ToString());
                userPicker.IsEnabled = true;
                LoggingManager.Exit("OnVillageSelected", null);
            }
            catch (Exception exception)
            {
                LoggingManager.Error(exception);
            }
        }
    }
}
