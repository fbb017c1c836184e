/*
 * Shows the incident board as a Xamarin.Forms page. The page owns one IncidentBoardViewModel,
 * created in the constructor and bound as the page's binding context, and every handler works
 * through it. Each time the page appears, it reloads the configured soft labels and then refreshes
 * the board, with BusyCounter raised while that runs. Creating a new form depends on the user's
 * feature permissions stored locally. Selecting an in-progress incident fetches it from the server
 * when online and saves it locally, then reads it back from local storage before navigating, so
 * without a network the locally stored copy is opened.
 */
using System;
using System.Linq;
using Evsavik.Controls;
using Evsavik.Helpers;
using Evsavik.Models.IncidentBoard;
using Evsavik.Services;
using Evsavik.Services.Local;
using Evsavik.Services.Local.AuditLocalServices;
using Evsavik.ViewModel.IncidentBoard;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Evsavik.Views.IncidentBoard
{
    public partial class IncidentBoardView : ContentPage
    {
        /// <summary>
        /// Stays null if anything before its assignment in the constructor throws, which is why
        /// OnAppearing checks it before use.
        /// </summary>
        readonly IncidentBoardViewModel _incidentBoardViewModel;
        public IncidentBoardView()
        {
            try
            {
                LoggingManager.Enter("IncidentBoardView-Constuctor", "IncidentBoardView");

                // Sets the back-button text that pages pushed on top of this one show when
                // pointing back here.
                NavigationPage.SetBackButtonTitle(this, "Back");
                InitializeComponent();

                _incidentBoardViewModel = new IncidentBoardViewModel();
                this.BindingContext = _incidentBoardViewModel;
                LoggingManager.Exit("IncidentBoardView-Constuctor", "IncidentBoardView");
            }
            catch (Exception ex)
            {
                LoggingManager.Error(ex);
            }
        }

        /// <summary>
        /// Runs on every appearance, including returning from the create and details pages, so the
        /// board reloads after edits. The method is async void, so errors are handled here instead
        /// of reaching the caller.
        /// </summary>
        protected async override void OnAppearing()
        {
            try
            {
                base.OnAppearing();
                if (_incidentBoardViewModel != null)
                {
                    // The catch also sets this back to 0, so a failed load does not leave the busy
                    // indicator on.
                    this._incidentBoardViewModel.BusyCounter = 1;

                    await _incidentBoardViewModel.LoadConfiguredSoftLabels();
                    await _incidentBoardViewModel.RefreshPageWhenBackButtonIsClicked();

                    this._incidentBoardViewModel.BusyCounter = 0;

                }
            }
            catch (Exception ex)
            {
                _incidentBoardViewModel.BusyCounter = 0;
                LoggingManager.Error(ex);
            }

        }

        void OnFilterClicked(object sender, EventArgs e)
        {
            try
            {
                LoggingManager.Enter("OnFilterClicked", "IncidentBoardView");
                // Each tap flips the filters panel between shown and hidden.
                _incidentBoardViewModel.FiltersVisibility = !_incidentBoardViewModel.FiltersVisibility;
                LoggingManager.Exit("OnFilterClicked", "IncidentBoardView");
            }
            catch (Exception ex)
            {
                LoggingManager.Error(ex);
            }
        }

        async void OnAddNewIncidentFormClicked(object sender, EventArgs e)
        {
            try
            {
                LoggingManager.Enter("OnAddNewIncidentFormClicked", "IncidentBoardView");
                _incidentBoardViewModel.BusyCounter = 1;
                // Read from local storage, so the check does not need a network connection.
                var pemissionList = await GenericAuidtInstanceLocalService.Instance.GetAllUserPermittedFeaturesFromLocal();
                _incidentBoardViewModel.BusyCounter = 0;
                // Either feature name grants access. A null list is treated as no permission.
                if (pemissionList != null && (pemissionList.Contains("IncidentBoard") || pemissionList.Contains("CanViewOrEditIncidentReports")))
                {
                    await Helper.NavigateToAsync(new CreateNewIncidentFormView(), this.Navigation);
                }
                else
                {
                    await Helper.InformUser("You are not allowed to create new incidnet form.Please contact your administrator");
                }
                LoggingManager.Exit("OnAddNewIncidentFormClicked", "IncidentBoardView");
            }
            catch (Exception ex)
            {
                LoggingManager.Error(ex);
            }
        }
        /// <summary>
        /// Clearing SelectedItem later raises this event again with no selection, and the null
        /// check below returns early in that case.
        /// </summary>
        async void OnIncidnetClicked(object sender, SelectedItemChangedEventArgs e)
        {
            try
            {
                LoggingManager.Enter("OnIncidnetClicked", "IncidentBoardView");
                var selectedIncidnetForm = new Dtos.IncidentManagement.ValvodexIncidentAccident();
                var selectedIncidentFormDetails = new ValvodexIncidentAccidentModel();
                var selectedItem = (sender as ListView).SelectedItem as IncidentDashboardDetailsModel;
                if (selectedItem == null)
                {
                    return;
                }
                // Opens an item only if it has a server id or a local guid. The status test
                // lowercases both sides, so "IN PROGRESS" and "In Progress" both pass.
                if ((selectedItem.Id != 0 || selectedItem.IncidementManagementGuid != null) && (selectedItem.WorkflowName.ToLower() == "In progress".ToLower()))
                {

                    _incidentBoardViewModel.BusyCounter = 1;
                    // When online, the server copy is saved locally first, so the local read below
                    // returns the latest version. When offline, only previously stored data is
                    // found.
                    if (NetworkConnectionIdentifier.NetworkConnectionStatus())
                    {
                        /*get incident form from server based on form Id*/
                        selectedIncidnetForm = await IncidentBoardService.Instance.GetValvodexIncidnetAccidentBasedOnFormId(selectedItem.Id);
                        /*Save Incident form detail in local*/
                        await IncidentManagementLocalService.Instance.SaveValvodexIncidentAccidentInLocal(selectedIncidnetForm);
                    }

                    /*Get incident form details from local based on form id and incident management guid*/
                    var selectedIncidnetLocalData = await IncidentManagementLocalService.Instance.GetSwantIncidnetFormDetailsFromLocalBasedOnFormId(selectedItem.Id, selectedItem.IncidementManagementGuid);

                    // Null means the form was neither fetched now nor stored earlier. In both
                    // branches the list selection is then cleared so the same row can be tapped
                    // again.
                    if (selectedIncidnetLocalData != null)
                    {
                        _incidentBoardViewModel.BusyCounter = 0;
                        await Helper.NavigateToAsync(new IncidentDetailsView(selectedIncidnetLocalData), this.Navigation);
                        // Runs after the details page has been pushed. It sets the current home to
                        // the village whose name matches the selected row's home name.
                        ApplicationContext.CurrentHomeId = _incidentBoardViewModel.VillagesList.FirstOrDefault(X => X.Name == selectedItem.HomeName).Id;

                    }
                    else
                    {
                        _incidentBoardViewModel.BusyCounter = 0;
                        await Helper.InformUser("Error occurred while opening the form");
                    }
                    (sender as ListView).SelectedItem = null;

                }
                else
                {
                    await Helper.InformUser("You cannot open this form");
                }
                LoggingManager.Exit("OnIncidnetClicked", "IncidentBoardView");
            }
            catch (Exception er)
            {
                // Resets the busy indicator, since the failure may have happened after it was
                // raised.
                _incidentBoardViewModel.BusyCounter = 0;
                LoggingManager.Error(er);
            }
        }
    }
}
