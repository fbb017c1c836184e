// Stands in for Plugin.CurrentActivity.CrossCurrentActivity (Plugin.CurrentActivity, Android part): the
// activity on top of the back stack.
using Android.App;
using Android.Content;
using Android.OS;

namespace Plugin.CurrentActivity
{
    public static class CrossCurrentActivity
    {
        public static ICurrentActivity Current { get; } = new CurrentActivityImplementation();
    }

    public interface ICurrentActivity
    {
        Activity Activity { get; set; }

        Context AppContext { get; }

        void Init(Activity activity, Bundle bundle);
    }

    public class CurrentActivityImplementation : ICurrentActivity
    {
        Activity _activity;

        public Activity Activity
        {
            get { return ActivityStack.Top ?? _activity; }
            set { _activity = value; }
        }

        public Context AppContext => Application.Context;

        /// <summary>
        /// Only stores the activity; the plug-in also registers lifecycle callbacks to track later
        /// activities.
        /// </summary>
        public void Init(Activity activity, Bundle bundle)
        {
            _activity = activity;
        }
    }
}
