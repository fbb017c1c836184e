// Stands in for Xamarin.Forms.Platform.Android.EntryRenderer: shows a Entry in a FormsEditText whose text follows the element.
using System.ComponentModel;
using Android.Content;

namespace Xamarin.Forms.Platform.Android
{
    public class EntryRenderer : ViewRenderer<Entry, FormsEditText>
    {
        public EntryRenderer(Context context) : base(context)
        {
        }

        public EntryRenderer()
        {
        }

        protected override FormsEditText CreateNativeControl()
        {
            return new FormsEditText(Context);
        }

        protected override void OnElementChanged(ElementChangedEventArgs<Entry> e)
        {
            base.OnElementChanged(e);
            if (e.NewElement != null && Control != null)
            {
                Control.Text = Element.Text;
            }
        }

        /// <summary>
        /// Text flows only from the element to the view, whereas Xamarin.Forms also writes typed
        /// text back to Entry.Text.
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
