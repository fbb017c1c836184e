/*
 * The constructor loads the XAML markup, and the class defines no other members.
 */
using Evsavik.ViewModel.Accident;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Evsavik.Controls
{
    public partial class ViewPersonsInformedControl : ContentView
    {
        public ViewPersonsInformedControl()
        {
            InitializeComponent();
        }
    }
}
