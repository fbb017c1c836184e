// Stands in for Android.Widget.ImageButton (Mono.Android).
using Android.Content;

namespace Android.Widget
{
    public class ImageButton : ImageView
    {
        public ImageButton(Context context) : base(context)
        {
        }
    }
}
