/*
 * Launcher activity that shows the splash theme and starts MainActivity at once.
 */
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using AndroidX.AppCompat.App;

namespace Evsavik.Droid
{
    /// <summary>
    /// NoHistory takes the splash off the back stack, so Back from MainActivity does not return
    /// here.
    /// </summary>
    [Activity(Label = "Contoso Care Compliance", Icon = "@drawable/icon", Exported = true, Theme = "@style/Theme.Splash", MainLauncher = true, NoHistory = true, ScreenOrientation =ScreenOrientation.Portrait)]
    public class SplashAcitivity : Activity
    {
        protected async override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);            
            StartActivity(typeof(MainActivity));
        }
    }
}
