/*
 * A content view that adds no logic beyond loading its compiled XAML layout.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Evsavik.Controls
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MedicalInterventionControl : ContentView
    {
        public MedicalInterventionControl()
        {
            InitializeComponent();
        }
    }
}
