// Stands in for Android.Views.IViewParent (Mono.Android).
namespace Android.Views
{
    public interface IViewParent
    {
        void RequestDisallowInterceptTouchEvent(bool disallowIntercept);
    }
}
