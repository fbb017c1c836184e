/*
 * This code-behind only loads the XAML-defined layout and adds no logic of its own.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Evsavik.Controls
{
    public partial class ViewHospitalAdmissionControl : ContentView
    {
        public ViewHospitalAdmissionControl()
        {
            InitializeComponent();
        }
    }
}
