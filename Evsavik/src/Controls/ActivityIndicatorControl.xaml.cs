/*
 * Builds a view slightly taller than the screen with a translucent black background.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Evsavik.Helpers;

namespace Evsavik.Controls
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class ActivityIndicatorControl : ContentView
	{
		public ActivityIndicatorControl()
		{
			try
			{
				InitializeComponent();
				HeightRequest = ApplicationContext.ScreenHeight + 10;
				BackgroundColor = new Color(0, 0, 0, 0.4);
			}
			catch (Exception ex)
			{
				// The exception is logged and swallowed, so construction never throws and the
				// control may be left partly set up.
				LoggingManager.Error(ex);
			}
		}
	}
}
