/*
 * Hosts the home-visit dashboard view model for either a check-in or a check-out, chosen by the
 * flag given to the constructor, and hides this page's navigation bar.
 */
using Evsavik.Controls;
using Evsavik.Helpers;
using Evsavik.ViewModel.HomeVisit;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Evsavik.Views.Dashboard
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class UserCheckTimeDetailsVIew : ContentPage
    {
        /// <summary>
        /// Kept in a field as well as in BindingContext so Visibilities can set its properties
        /// directly.
        /// </summary>
        HomeVisitDashboardViewModel _homeVisitDashboardViewModel;
        bool _isFromCheckIn;
        public UserCheckTimeDetailsVIew(bool isFromCheckIn)
        {
            _isFromCheckIn = isFromCheckIn;
            InitializeComponent();
            _homeVisitDashboardViewModel = new HomeVisitDashboardViewModel(Navigation, isFromCheckIn);
            BindingContext = _homeVisitDashboardViewModel;
            NavigationPage.SetHasNavigationBar(this, false);
        }

        /// <summary>
        /// Shows exactly one of the two controls: a true _isFromCheckIn shows check-in and hides
        /// check-out, false does the reverse. Errors are only logged.
        /// </summary>
        private void Visibilities()
        {
            try
            {
                if (_isFromCheckIn)
                {
                    _homeVisitDashboardViewModel.ChecKOutControlVisibility = false; _homeVisitDashboardViewModel.CheckInControlVisibility = true;
                }
                else
                {
                    _homeVisitDashboardViewModel.CheckInControlVisibility = false; _homeVisitDashboardViewModel.ChecKOutControlVisibility = true;
                }
            }
            catch (Exception ex)
            {
                LoggingManager.Error(ex);
            }
        }
    }
}
