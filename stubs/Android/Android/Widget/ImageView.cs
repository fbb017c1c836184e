// Stands in for Android.Widget.ImageView (Mono.Android).
using Android.Content;
using Android.Graphics.Drawables;
using Android.Views;

namespace Android.Widget
{
    public class ImageView : View
    {
        public ImageView(Context context) : base(context)
        {
        }

        public Drawable Drawable { get; private set; }

        public void SetImageDrawable(Drawable drawable)
        {
            Drawable = drawable;
        }

        public void SetImageResource(int resId)
        {
            // Records only the resource id; Android loads the drawable itself.
            Drawable = new Drawable { ResourceId = resId };
        }
    }
}
