/*
 * Renders every Xamarin.Forms Entry with a transparent background, no keyboard suggestions and a
 * fixed hint color.
 */
using Android.Content.Res;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Text;
using Android.Widget;
using Evsavik.Droid.Renderer;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

[assembly: ExportRenderer(typeof(Entry), typeof(CustomEntryRenderer))]
namespace Evsavik.Droid.Renderer
{
    public class CustomEntryRenderer : EntryRenderer
    {
        protected override void OnElementChanged(ElementChangedEventArgs<Entry> e)
        {
            base.OnElementChanged(e);

            if (Control != null)
            {
                var gradient = new GradientDrawable();
                // A transparent fill replaces the native underline background.
                gradient.SetColor(Android.Graphics.Color.Transparent.ToArgb());

                Control.SetBackgroundDrawable(gradient);
                // The flag is ORed in, so an existing input type such as numeric or password is
                // kept.
                Control.SetRawInputType(Control.InputType | InputTypes.TextFlagNoSuggestions);

                Control.SetHintTextColor(ColorStateList.ValueOf(Android.Graphics.Color.ParseColor("#6b7785")));
            }
        }
    }
}
