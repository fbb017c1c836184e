// Stands in for Android.Views.MotionEvent (Mono.Android).
namespace Android.Views
{
    public class MotionEvent : Java.Lang.Object
    {
        /// <summary>
        /// Android has no public constructor; events are made with MotionEvent.Obtain.
        /// </summary>
        public MotionEvent(MotionEventActions action)
        {
            Action = action;
        }

        public MotionEventActions Action { get; }

        public MotionEventActions ActionMasked => Action & MotionEventActions.Mask;
    }
}
