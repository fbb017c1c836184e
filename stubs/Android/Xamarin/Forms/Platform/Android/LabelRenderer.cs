// Stands in for Xamarin.Forms.Platform.Android.LabelRenderer: shows a Label in a TextView whose text follows the element.
using System.ComponentModel;
using Android.Content;
using ATextView = Android.Widget.TextView;

namespace Xamarin.Forms.Platform.Android
{
    public class LabelRenderer : ViewRenderer<Label, ATextView>
    {
        public LabelRenderer(Context context) : base(context)
        {
        }

        public LabelRenderer()
        {
        }

        protected override ATextView CreateNativeControl()
        {
            return new ATextView(Context);
        }

        protected override void OnElementChanged(ElementChangedEventArgs<Label> e)
        {
            base.OnElementChanged(e);
            if (e.NewElement != null && Control != null)
            {
                Control.Text = Element.Text;
            }
        }

        /// <summary>
        /// Only Text is shown, whereas Xamarin.Forms also renders FormattedText and applies font,
        /// color and alignment.
        /// </summary>
        protected override void OnElementPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            base.OnElementPropertyChanged(sender, e);
            if (Control != null && Element != null)
            {
                Control.Text = Element.Text;
            }
        }
    }
}
