// Stands in for Xamarin.Forms.Platform.Android.AppCompat.TabbedPageRenderer: the view group that shows a
// TabbedPage (its tab strip is a TabLayout added to it).
using Android.Content;

namespace Xamarin.Forms.Platform.Android.AppCompat
{
    public class TabbedPageRenderer : VisualElementRenderer<TabbedPage>
    {
        public TabbedPageRenderer(Context context) : base(context)
        {
        }

        public TabbedPageRenderer()
        {
        }
    }
}
