using System;
using Android.App;
using Android.Content.PM;
using Android.OS;

namespace Evsavik.Droid.Identity
{
    [Activity(Label = "OidcCallbackActivity", NoHistory = true, LaunchMode = LaunchMode.SingleTop, Exported = true, ClearTaskOnLaunch = true)]
    [IntentFilter(new[] {Android.Content.Intent.ActionView}, DataScheme = "carecompliance", DataHost = "io.identitymodel.native", Categories = new[] { Android.Content.Intent.CategoryDefault, Android.Content.Intent.CategoryBrowsable })]
    public class OidcCallbackActivity : Activity
    {
        public static event Action<string> Callbacks;
        public static void ClearCallbacks()
        {
            // Setting the event to null removes every subscriber at once.
            Callbacks = null;
        }
        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            Callbacks?.Invoke(Intent.DataString);
            Finish();
            StartActivity(typeof(MainActivity));
        }
        protected override void OnDestroy()
        {
            base.OnDestroy();
        }
    }
}
