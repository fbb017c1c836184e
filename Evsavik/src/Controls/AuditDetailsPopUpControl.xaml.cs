/*
 * Code-behind for a compiled-XAML pop-up view that loads its markup, then paints a black
 * background at 40 percent opacity.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Evsavik.Controls
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AuditDetailsPopUpControl : ContentView
    {
        public AuditDetailsPopUpControl()
        {
            InitializeComponent();
            BackgroundColor = new Color(0, 0, 0, 0.4f);
        }
    }
}
