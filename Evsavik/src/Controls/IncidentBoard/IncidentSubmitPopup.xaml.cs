/*
 * Loads the popup's XAML layout, then gives it a translucent black background.
 */
using Xamarin.Forms;

namespace Evsavik.Controls.IncidentBoard
{
    public partial class IncidentSubmitPopup : ContentView
    {
        public IncidentSubmitPopup()
        {
            InitializeComponent();

            // Set after InitializeComponent, so it replaces any background the XAML sets.
            this.BackgroundColor = new Color(0, 0, 0, 0.4);
        }
    }
}
