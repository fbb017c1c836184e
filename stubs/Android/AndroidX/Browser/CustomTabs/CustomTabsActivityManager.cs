// Stands in for AndroidX.Browser.CustomTabs.CustomTabsActivityManager (the custom-tabs binding): the
// connection to the browser that shows custom tabs.
using Android.App;

namespace AndroidX.Browser.CustomTabs
{
    public class CustomTabsActivityManager : Java.Lang.Object
    {
        public CustomTabsActivityManager(Activity parentActivity)
        {
            ParentActivity = parentActivity;
        }

        public Activity ParentActivity { get; }

        public CustomTabsSession Session { get; } = new CustomTabsSession();
    }
}
