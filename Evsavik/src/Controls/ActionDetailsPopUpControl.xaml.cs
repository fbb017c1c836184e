/*
 * Content view that loads its compiled XAML layout, then sets a translucent black background.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Evsavik.Controls
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ActionDetailsPopUpControl : ContentView
    {
        public ActionDetailsPopUpControl()
        {
            InitializeComponent();
            // Setting this after InitializeComponent overrides any XAML background; alpha 0.4
            // leaves content behind partly visible.
            BackgroundColor = new Color(0, 0, 0, 0.4);
        }
    }
}
