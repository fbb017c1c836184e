/*
 * Builds a view that covers the screen with a translucent black layer, a little taller than the
 * screen height.
 */
using Evsavik.Helpers;
using Evsavik.Services;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Evsavik.Controls
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AddCommentControl : ContentView
    {
        public AddCommentControl()
        {
            InitializeComponent();
            // An alpha of 0.4 leaves the content behind this view faintly visible.
            BackgroundColor = Color.FromRgba(0, 0, 0, 0.4);
            HeightRequest = ApplicationContext.ScreenHeight + 10;

        }
    }
}
