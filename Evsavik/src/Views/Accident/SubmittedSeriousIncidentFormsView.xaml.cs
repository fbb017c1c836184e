/*
 * Code-behind for a Xamarin.Forms page whose layout comes from XAML compiled at build time.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Evsavik.Views.Accident
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SubmittedSeriousIncidentFormsView : ContentPage
    {
        public SubmittedSeriousIncidentFormsView()
        {
            // Builds the XAML-declared controls; named elements are null until this runs.
            InitializeComponent();
        }
    }
}
