// Stands in for Xamarin.Forms.Platform.Android.AppCompat.MasterDetailPageRenderer: the drawer layout that
// shows a MasterDetailPage.
using Android.Content;

namespace Xamarin.Forms.Platform.Android.AppCompat
{
    public class MasterDetailPageRenderer : VisualElementRenderer<MasterDetailPage>
    {
        public MasterDetailPageRenderer(Context context) : base(context)
        {
        }

        public MasterDetailPageRenderer()
        {
        }
    }
}
