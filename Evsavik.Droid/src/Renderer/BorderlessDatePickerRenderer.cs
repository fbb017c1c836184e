/*
 * Renders every Xamarin.Forms DatePicker with no native background and with zero margins and
 * padding, so it sits flush in its layout.
 */
using Android.Content;
using Android.Views;
using Evsavik.Droid.Renderer;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;           
using AView = Android.Views.View;

[assembly: ExportRenderer(typeof(DatePicker), typeof(BorderlessDatePickerRenderer))]
namespace Evsavik.Droid.Renderer
{
    public class BorderlessDatePickerRenderer : DatePickerRenderer
    {
        protected override void OnElementChanged(ElementChangedEventArgs<DatePicker> e)
        {
            base.OnElementChanged(e);

            // Runs only on first attach (OldElement null).
            if (e.OldElement == null)
            {
                Control.Background = null;
                // Copies the current params, zeroes the margins, and applies the same object to
                // both the renderer and the native control.
                var layoutParams = new ViewGroup.MarginLayoutParams(Control.LayoutParameters);
                layoutParams.SetMargins(0, 0, 0, 0);                                
                LayoutParameters = layoutParams;

                Control.LayoutParameters = layoutParams;
                Control.SetPadding(0, 0, 0, 0);
                SetPadding(0, 0, 0, 0);
            }
        }
    }
}
