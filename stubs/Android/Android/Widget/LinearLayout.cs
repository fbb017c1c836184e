// Stands in for Android.Widget.LinearLayout (Mono.Android).
using Android.Content;
using Android.Views;

namespace Android.Widget
{
    /// <summary>
    /// Stores the orientation only; children are not arranged as Android does.
    /// </summary>
    public class LinearLayout : ViewGroup
    {
        public LinearLayout(Context context) : base(context)
        {
        }

        public Orientation Orientation { get; set; }
    }
}
