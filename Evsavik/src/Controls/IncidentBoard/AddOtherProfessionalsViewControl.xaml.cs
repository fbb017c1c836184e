/*
 * Builds a view that loads its compiled XAML layout, then makes itself a translucent dark layer as
 * tall as the screen, logging entry, exit and any failure.
 */
using Evsavik.Helpers;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Evsavik.Controls.IncidentBoard
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AddOtherProfessionalsViewControl : ContentView
    {
        public AddOtherProfessionalsViewControl()
        {
            try
            {
                LoggingManager.Enter("AddOtherProfessionalsViewControl-Constructor");
                InitializeComponent();
                // Black at 40 percent opacity, so whatever lies behind stays partly visible.
                BackgroundColor = new Color(0, 0, 0, 0.4);
                HeightRequest = ApplicationContext.ScreenHeight;
                LoggingManager.Exit("AddOtherProfessionalsViewControl-Constructor");
            }
            catch (System.Exception ex)
            {
                // The exception is logged and swallowed, so the Exit log entry is skipped and
                // callers still receive the control.
                LoggingManager.Error(ex);
            }
        }
    }
}
