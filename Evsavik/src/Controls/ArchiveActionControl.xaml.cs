/*
 * Code-behind for a compiled-XAML view that loads its markup, then covers what lies beneath with a
 * black backdrop at 40 percent opacity.
 */
using Evsavik.Helpers;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Evsavik.Controls
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ArchiveActionControl : ContentView
    {
        public ViewModel.HomeVisit.ActionsTabbedViewModel ActionTabbedViewModel { get; set; }
        public ArchiveActionControl()
        {
            InitializeComponent();
            
            this.BackgroundColor = new Color(0, 0, 0, 0.4);
            // Requests a height ten units taller than the stored screen height.
            this.HeightRequest = ApplicationContext.ScreenHeight + 10f;
        }
    }
}
