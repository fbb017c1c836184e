/*
 * Replaces the Android renderer for every Xamarin.Forms TabbedPage so that, on phones, tabs scroll
 * sideways.
 */
using Android.Content;
using Google.Android.Material.Tabs;
using Evsavik.Droid.Renderer;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android.AppCompat;
using TabbedPage = Xamarin.Forms.TabbedPage;

[assembly: ExportRenderer(typeof(TabbedPage), typeof(AndroidTabbedPageRenderer))]
namespace Evsavik.Droid.Renderer
{
    public class AndroidTabbedPageRenderer : TabbedPageRenderer
    {
        public override void OnViewAdded(Android.Views.View child)
        {
            base.OnViewAdded(child);

            // Base runs first so the child is attached; tablets and non-TabLayout children keep
            // defaults.
            if (child is TabLayout layout && Device.Idiom == TargetIdiom.Phone)
            {
                layout.TabMode = TabLayout.ModeScrollable;
            }
        }
    }
}
