/*
 * Wraps the CurrentActivity plugin so callers can read the foreground activity and application
 * context. The getters return what the plugin tracks once SetCurrentActivity has initialised it.
 */
using Android.App;
using Android.Content;
using Android.OS;
using Evsavik.Droid.Interfaces;
using Plugin.CurrentActivity;

namespace Evsavik.Droid.Implementations
{
    public class CurrentActivityService : ICurrentActivityService
    {
        public Activity GetCurrentActivity()
        {
            return CrossCurrentActivity.Current.Activity;
        }
        public Context GetCurrentContext()
        {
            return CrossCurrentActivity.Current.AppContext;
        }
        public void SetCurrentActivity(Activity activity, Bundle bundle)
        {
            CrossCurrentActivity.Current.Init(activity, bundle);
        }
    }
}
