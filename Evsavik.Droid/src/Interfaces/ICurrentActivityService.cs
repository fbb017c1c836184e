/*
 * Gives access to the foreground Android activity and the app context, and sets the activity being
 * tracked.
 */
using Android.App;
using Android.Content;
using Android.OS;

namespace Evsavik.Droid.Interfaces
{
    public interface ICurrentActivityService
    {
        Activity GetCurrentActivity();
        Context GetCurrentContext();
        void SetCurrentActivity(Activity activity, Bundle bundle);
    }
}
