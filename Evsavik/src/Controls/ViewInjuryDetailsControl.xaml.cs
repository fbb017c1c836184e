/*
 * Loads its XAML layout in the constructor and defines no other behaviour.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Evsavik.Controls
{
    public partial class ViewInjuryDetailsControl : ContentView
    {
        public ViewInjuryDetailsControl()
        {
            InitializeComponent();
        }
    }
}
