/*
 * Runs the incident-details page. The constructor builds an IncidentDetailsViewModel from this
 * page's Navigation and the incident model it is given, gives the view model a reference back to
 * this page, and makes it the binding context. The incident date reaches the view model's
 * DateOfIncident from two places: the picker's date-change handler, or UpdateDueDate when other
 * code calls it. The near-miss toggle flips an image-name string and shows or hides a message.
 * Every handler wraps its work in Enter/Exit logging and passes any exception to
 * LoggingManager.Error instead of letting it escape.
 */
using Evsavik.Helpers;
using Evsavik.ViewModel.IncidentBoard;
using System;

using Evsavik.Models.IncidentBoard;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Evsavik.Views.IncidentBoard
{
    public partial class IncidentDetailsView : ContentPage
    {
        private readonly IncidentDetailsViewModel _incidentDetailsViewModel;
       
        public IncidentDetailsView(ValvodexIncidentAccidentModel valvodexIncidentAccidentModel)
        {

            try
            {
                LoggingManager.Enter($"IncidentDetailsView-Constructor",
                    nameof(IncidentDetailsView));
                // Sets the text shown on the back button of a page pushed on top of this one.
                NavigationPage.SetBackButtonTitle(this, "Back");
                // Must run before dateOfIncident and MessContinue are used, because it creates the
                // named XAML elements.
                InitializeComponent();

                // The IncidentDetailsView back-reference lets the view model call this page's
                // public methods.
                _incidentDetailsViewModel = new IncidentDetailsViewModel(Navigation,valvodexIncidentAccidentModel)
                {
                    IncidentDetailsView = this
                };

                // Today is the latest date the picker offers, so no future incident date can be
                // picked.
                dateOfIncident.MaximumDate = DateTime.Today;
                BindingContext = _incidentDetailsViewModel;

                LoggingManager.Exit($"IncidentDetailsView-Constructor",
                    nameof(IncidentDetailsView));

            }
            catch (Exception ex)
            {
                LoggingManager.Error(ex);
            }

        }
        protected override void OnAppearing()
        {
            base.OnAppearing();
        }

        protected override bool OnBackButtonPressed()
        {
            // Sets the shared flag first, then returns the base result, which keeps the default
            // back navigation.
            ApplicationContext.IsRefreshIncidentBoardsPage = true;
            return base.OnBackButtonPressed();
        }

        public void UpdateDueDate(DateTime dateTime)
        {
            try
            {
                LoggingManager.Enter($"UpdateDueDate",
                    nameof(IncidentDetailsView));
                // Writes the date straight to the view model, for callers outside the page that
                // bypass the picker.
                _incidentDetailsViewModel.DateOfIncident = dateTime;
                LoggingManager.Exit($"UpdateDueDate",
                    nameof(IncidentDetailsView));
            }
            catch (Exception ex)
            {
                LoggingManager.Error(ex);
            }
        }

        void OnDateOfIncidentSelected(object sender, DateChangedEventArgs e)
        {
            try
            {
                LoggingManager.Enter("DueDate_DateSelected",
                    nameof(IncidentDetailsView));
                // NewDate has already been limited to today or earlier by the MaximumDate set in
                // the constructor.
                _incidentDetailsViewModel.DateOfIncident = e.NewDate;
                LoggingManager.Exit("DueDate_DateSelected",
                    nameof(IncidentDetailsView));

            }
            catch (Exception ex)
            {
                LoggingManager.Error(ex);
            }
        }

        public void ClearDate()
        {
            try
            {
                LoggingManager.Enter($"ClearDate",
                nameof(IncidentDetailsView));
                LoggingManager.Exit($"ClearDate",
                    nameof(IncidentDetailsView));
            }
            catch (Exception ex)
            {
                LoggingManager.Error(ex);
            }
        }

        void IsANearMissClicked(System.Object sender, EventArgs e)
        {
            try
            {
                LoggingManager.Enter("IsANearMissClicked",
                                          nameof(IncidentDetailsView));
                // The near-miss state is stored as an image file name. "uncheck.png" becomes
                // "check.png", and any other value, including "check.png" or null, becomes
                // "uncheck.png".
                _incidentDetailsViewModel.IsANearMiss = _incidentDetailsViewModel.IsANearMiss == "uncheck.png" ? "check.png" : "uncheck.png";


                // The message is shown only while the state is "check.png": the first tap from
                // "uncheck.png" shows it, and the next tap hides it.
                MessContinue.IsVisible = _incidentDetailsViewModel.IsANearMiss == "check.png";

                LoggingManager.Exit("IsANearMissClicked",
                                          nameof(IncidentDetailsView));
            }
            catch (Exception ex)
            {
                LoggingManager.Error(ex);
            }

        }

        public void LoadFormIncidentDate(DateTime dateTime)
        {
            try
            {
                LoggingManager.Enter($"LoadFormIncidentDate", nameof(IncidentDetailsView));

                
                Device.BeginInvokeOnMainThread(() =>
                {
                });
              LoggingManager.Exit($"LoadFormIncidentDate", nameof(IncidentDetailsView));
            }
            catch (Exception ex)
            {
                LoggingManager.Error(ex);
            }
        }

    }

    

}
