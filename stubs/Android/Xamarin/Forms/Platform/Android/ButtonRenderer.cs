// Stands in for Xamarin.Forms.Platform.Android.ButtonRenderer: shows a Button in a Button whose text follows the element.
using System.ComponentModel;
using Android.Content;
using AButton = Android.Widget.Button;

namespace Xamarin.Forms.Platform.Android
{
    public class ButtonRenderer : ViewRenderer<Button, AButton>
    {
        public ButtonRenderer(Context context) : base(context)
        {
        }

        public ButtonRenderer()
        {
        }

        protected override AButton CreateNativeControl()
        {
            return new AButton(Context);
        }

        protected override void OnElementChanged(ElementChangedEventArgs<Button> e)
        {
            base.OnElementChanged(e);
            if (e.NewElement != null && Control != null)
            {
                Control.Text = Element.Text;
            }
        }

        protected override void OnElementPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            base.OnElementPropertyChanged(sender, e);
            // Only Text is copied to the view and taps never reach Clicked, whereas Xamarin.Forms
            // also applies font, colors and image and sends clicks to the element.
            if (Control != null && Element != null)
            {
                Control.Text = Element.Text;
            }
        }
    }
}
