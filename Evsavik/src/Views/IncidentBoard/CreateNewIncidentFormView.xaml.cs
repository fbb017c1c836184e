/*
 * Page for starting a new incident or accident report: the constructor creates the view model,
 * gives it a reference back to this page and binds it. The create handler raises BusyCounter, asks
 * the view model for permission, creates the form, then opens IncidentDetailsView with the view
 * model's ValvodexIncidentAccidentModel and removes this page from the stack. Pressing back
 * instead sets the shared refresh flag for the incident boards page.
 */
using Evsavik.Helpers;
using Evsavik.ViewModel.IncidentBoard;
using System;
using Xamarin.Forms;

namespace Evsavik.Views.IncidentBoard
{
    public partial class CreateNewIncidentFormView : ContentPage
    {
        /// <summary>
        /// Built once in the constructor and read by both the create handler and the navigation to
        /// the details view.
        /// </summary>
        private readonly CreateNewIncidentFormViewModel _createNewIncidentFormViewModel;

        public CreateNewIncidentFormView()
        {
            try
            {
                LoggingManager.Enter("CreateNewIncidentFormView-Constructor", nameof(CreateNewIncidentFormView));
                NavigationPage.SetBackButtonTitle(this, "Back");
                InitializeComponent();
                _createNewIncidentFormViewModel = new CreateNewIncidentFormViewModel();
                _createNewIncidentFormViewModel.CreateNewIncidentFormView = this;
                BindingContext = _createNewIncidentFormViewModel;
                LoggingManager.Exit("CreateNewIncidentFormView-Constructor", nameof(CreateNewIncidentFormView));
            }
            catch (Exception ex)
            {
                LoggingManager.Error(ex);
            }
        }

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

        protected override bool OnBackButtonPressed()
        {
            // Set before the base call, so the refresh request is recorded whatever the base
            // handling returns; going forward to the details view does not set it.
            ApplicationContext.IsRefreshIncidentBoardsPage = true;
            return base.OnBackButtonPressed();
        }

        private async void CreateNewIncidentOrAccidentReport(object sender, EventArgs e)
        {
            try
            {
                LoggingManager.Enter("CreateNewIncidentOrAccidentReport", nameof(CreateNewIncidentFormView));
                _createNewIncidentFormViewModel.BusyCounter = 1;
                // On denial, BusyCounter is cleared before the message is awaited, and no form is
                // created.
                if(!(await _createNewIncidentFormViewModel.IsUserPermittedToCreateForm()))
                {
                    _createNewIncidentFormViewModel.BusyCounter = 0;
                    await Helper.InformUser("Access denied!. you do not have permissions to edit this form");
                    return;
                }
                await _createNewIncidentFormViewModel.CreateNewIncidentForm();
                // Not awaited because it is async void, so BusyCounter drops to 0 as soon as the
                // navigation first yields, not after it finishes.
                MoveToIncidetDetailsView();
                _createNewIncidentFormViewModel.BusyCounter = 0;
                LoggingManager.Exit("CreateNewIncidentOrAccidentReport", nameof(CreateNewIncidentFormView));
            }
            catch (Exception ex)
            {
                LoggingManager.Error(ex);
            }
        }

        public async void MoveToIncidetDetailsView()
        {
            try
            {
                LoggingManager.Enter("MoveToIncidetDetailsView", nameof(CreateNewIncidentFormView));
                await Helper.NavigateToAsync(new IncidentDetailsView(_createNewIncidentFormViewModel.ValvodexIncidentAccidentModel), Navigation);
                // Removing the form after pushing the details page means going back from the
                // details page skips past it.
                Navigation.RemovePage(this);
                LoggingManager.Exit("MoveToIncidetDetailsView", nameof(CreateNewIncidentFormView));
            }
            catch (Exception ex)
            {
                LoggingManager.Error(ex);
            }
        }
    }
}
