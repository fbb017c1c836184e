/*
 * A full-screen loading overlay whose height is the screen height plus 10. Its activity indicator
 * is scaled to half size on phones and to 1.5 on every other idiom.
 */
using Evsavik.Helpers;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Evsavik.Controls
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class LoadingPopUpControl : ContentView
    {
        public LoadingPopUpControl()
        {
            InitializeComponent();
            HeightRequest = ApplicationContext.ScreenHeight + 10;
            if (Device.Idiom == TargetIdiom.Phone)
            {
                activityIndicator.Scale = 0.5;
            }
            else
            {
                activityIndicator.Scale = 1.5;
            }
       }
    }
}
