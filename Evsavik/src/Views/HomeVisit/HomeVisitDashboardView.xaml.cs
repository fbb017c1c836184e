/*
 * Code-behind for the home visit dashboard: choose a home, load its reports, then open one.
 * HomeSelected loads the chosen home's reports through the view model and enables the create
 * button only once loading finishes. OnJobSelected sends submitted reports to a read-only
 * submitted view and every other status to the editable report view. It sets ApplicationContext
 * page flags first and clears the grid selection afterward.
 */
namespace Evsavik.Views.HomeVisit
{
    using Evsavik.Helpers;
    using Evsavik.Models.HomeVisit;
    using Evsavik.ViewModel.HomeVisit;
    using System;
    using Xamarin.Forms;
    using Xamarin.Forms.Xaml;

    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class HomeVisitDashboardView : ContentPage
    {
        #region Variables

        private readonly HomeVisitDashboardViewModel _homeVisitDashboardViewModel;

        #endregion Variables

        #region Constructor

        public HomeVisitDashboardView()
        {
            this.InitializeComponent();

            LoggingManager.Enter("HomeVisitDashboardView-Constructor", "HomeVisitDashboardView");

            this._homeVisitDashboardViewModel = new HomeVisitDashboardViewModel(this.Navigation, false);
            BindingContext = _homeVisitDashboardViewModel;

            LoggingManager.Exit("HomeVisitDashboardView-Constructor", "HomeVisitDashboardView");
        }

        #endregion Constructor

        #region Helper Methods

        private async void HomeSelected(object sender, EventArgs e)
        {
            try
            {
                LoggingManager.Enter(nameof(HomeSelected), "HomeVisitDashboardView");
                // SelectedItem is null when no home is chosen, which takes the branch that
                // disables the create button.
                var selectedItem = (string)this.HomePicker.SelectedItem;
                if (selectedItem != null)
                {
                    // The button is enabled only after this await finishes. If loading throws, the
                    // catch logs the error and the button keeps its previous state.
                    await this._homeVisitDashboardViewModel.GetReportsByHome(selectedItem);

                    this.CreateBtn.IsEnabled = true;
                }
                else
                {
                    this.CreateBtn.IsEnabled = false;
                }
                LoggingManager.Exit(nameof(HomeSelected), "HomeVisitDashboardView");
            }
            catch (Exception ex)
            {
                // error
                LoggingManager.Error(ex);
            }
        }

        private async void OnJobSelected(object sender, SelectedItemChangedEventArgs e)
        {
            try
            {
                LoggingManager.Enter(nameof(OnJobSelected), "HomeVisitDashboardView");

                // A null or non-ReportInfoModel selection, including the null set when the
                // selection is cleared below, is ignored.
                var item = e.SelectedItem as ReportInfoModel;

                if (item != null)
                {
                    // The comparison is exact and case-sensitive. A status of "Submitted" opens
                    // the read-only view and clears both flags. Any other value, including null,
                    // opens HomeVisitReportView with RefreshReports so the dashboard can reload,
                    // and sets only IsFromInprogressPage.
                    if (item.Status == "Submitted")
                    {
                        ApplicationContext.IsFromCompletePage = false;
                        ApplicationContext.IsFromInprogressPage = false;
                        await Helper.NavigateToAsync(new HomeVisitSubmittedReportView(item), Navigation);
                    }
                    else
                    {
                        ApplicationContext.IsFromInprogressPage = true;
                        // After either navigation the grid's selection is reset, so picking the
                        // same report again raises the event again.
                        await Helper.NavigateToAsync(new HomeVisitReportView(item, this._homeVisitDashboardViewModel.RefreshReports), Navigation);
                    }

                    ((Xamarin.Forms.DataGrid.DataGrid)sender).SelectedItem = null;
                }

                LoggingManager.Exit(nameof(OnJobSelected), "HomeVisitDashboardView");
            }
            catch (Exception ex)
            {
                // Error
                LoggingManager.Error(ex);
            }
        }
        #endregion Helper Methods
    }
}
