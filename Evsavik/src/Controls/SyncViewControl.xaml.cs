/*
 * Gives this view a black background at 40% opacity and a height taken from the shared screen
 * height.
 */
using Evsavik.Helpers;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Evsavik.Controls
{
    public partial class SyncViewControl : ContentView
    {
        public SyncViewControl()
        {
            InitializeComponent();

            BackgroundColor = Color.FromRgba(0, 0, 0, 0.4);
            // Adds 10 to ApplicationContext.ScreenHeight, so a screen height of 640 requests 650.
            HeightRequest = ApplicationContext.ScreenHeight +10;
        }
    }
}
