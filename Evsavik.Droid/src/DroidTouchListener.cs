using Android.Views;

namespace Evsavik.Droid
{
    /// <summary>
    /// Lets a view scroll its own content inside a scrolling parent: while the finger is down the
    /// parent may not take the touch, and once it is lifted the parent may again. The touch is not
    /// consumed, so the view still handles it.
    /// </summary>
    public class DroidTouchListener : Java.Lang.Object, View.IOnTouchListener
    {
        public bool OnTouch(View v, MotionEvent e)
        {
            var action = e.Action & MotionEventActions.Mask;
            var disallowIntercept = action != MotionEventActions.Up && action != MotionEventActions.Cancel;
            v.Parent?.RequestDisallowInterceptTouchEvent(disallowIntercept);
            return false;
        }
    }
}
