/*
 * Xamarin.Forms page whose code-behind only loads its XAML layout.
 */
using Xamarin.Forms;

namespace Evsavik.ViewModel.Audit
{
    public partial class AddNewEmployeeView : ContentPage
    {
        public AddNewEmployeeView()
        {
            // Builds the XAML controls; named elements stay null until this runs.
            InitializeComponent();

        }
    }
}
