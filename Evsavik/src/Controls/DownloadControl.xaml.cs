/*
 * Xamarin.Forms content view whose code-behind only loads its XAML layout.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Evsavik.Controls
{
    public partial class DownloadControl : ContentView
    {
        /// <summary>
        /// Stays null unless other code assigns it.
        /// </summary>
        public ViewModel.Accident.EditIncidentReportViewModel EditIncidentDashboardViewModel;

        public DownloadControl()
        {
            InitializeComponent();
        }
    }
}
