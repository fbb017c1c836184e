/*
 * Code-behind for a Xamarin.Forms view whose layout comes from its build-time-compiled XAML.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Evsavik.Controls.IncidentBoard
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class InstigatorOtherProfessionalsControl : ContentView
    {
        public InstigatorOtherProfessionalsControl()
        {
            // Builds the XAML-declared children; they don't exist before this call.
            InitializeComponent();
        }
    }
}
