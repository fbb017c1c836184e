/*
 * Shows an external report page whose layout comes entirely from its XAML; construction is wrapped
 * in enter and exit logging.
 */
using Evsavik.Helpers;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Evsavik.Views.HomeVisit
{
	[XamlCompilation(XamlCompilationOptions.Skip)]
	public partial class ExternalReportView : ContentPage
	{
		public ExternalReportView()
		{
            LoggingManager.Enter(nameof(ExternalReportView) + "-Constructor", nameof(ExternalReportView));

            // Loads the XAML markup at runtime, since XAML compilation is skipped for this page.
            InitializeComponent();

            LoggingManager.Exit(nameof(ExternalReportView) + "-Constructor", nameof(ExternalReportView));
        }
	}
}
