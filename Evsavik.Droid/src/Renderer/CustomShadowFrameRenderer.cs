/*
 * Replaces the background of each CustomShadowFrame on Android with a shadow drawable, through a
 * registered frame renderer.
 */
using Android.Content;
using Android.Graphics;
using Evsavik.Controls;
using Evsavik.Droid.Renderer;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

[assembly: ExportRenderer(typeof(CustomShadowFrame), typeof(CustomShadowFrameRenderer))]
namespace Evsavik.Droid.Renderer
{
    public class CustomShadowFrameRenderer : FrameRenderer
    {
        protected override void OnElementChanged(ElementChangedEventArgs<Frame> e)
        {
            base.OnElementChanged(e);
            // NewElement is null when the renderer detaches, so the background changes only on
            // attach.
            if (e.NewElement != null)
            {
                // Shadow frames get a shadow drawable as their background.
                ViewGroup.SetBackgroundResource(Resource.Drawable.shadow);
            }
        }
    }
}
