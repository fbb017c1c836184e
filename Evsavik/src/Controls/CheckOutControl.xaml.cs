/*
 * Loads the view's XAML and makes it a dark, translucent layer at least as tall as the screen.
 */
using Evsavik.Helpers;
using Evsavik.ViewModel.HomeVisit;
using Xamarin.Forms;

namespace Evsavik.Controls
{
    public partial class CheckOutControl : ContentView
    {
        HomeVisitDashboardViewModel _homeVisitDashboardViewModel;
        public CheckOutControl()
        {
            InitializeComponent();
            // Black at 40% opacity, so whatever lies behind stays faintly visible.
            BackgroundColor = new Color(0, 0, 0, 0.4);
            // Requests ten units more than the screen height.
            HeightRequest = ApplicationContext.ScreenHeight + 10;
        }
    }
}
