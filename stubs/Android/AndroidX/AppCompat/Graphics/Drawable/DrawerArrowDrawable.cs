// Stands in for AndroidX.AppCompat.Graphics.Drawable.DrawerArrowDrawable (AndroidX.AppCompat): the
// toolbar's hamburger/arrow icon.
namespace AndroidX.AppCompat.Graphics.Drawable
{
    public class DrawerArrowDrawable : global::Android.Graphics.Drawables.Drawable
    {
        public float Progress { get; set; }
    }
}
