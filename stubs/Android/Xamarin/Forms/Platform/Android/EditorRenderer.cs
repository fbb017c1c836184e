// Stands in for Xamarin.Forms.Platform.Android.EditorRenderer: shows a Editor in a FormsEditText whose text follows the element.
using System.ComponentModel;
using Android.Content;

namespace Xamarin.Forms.Platform.Android
{
    public class EditorRenderer : ViewRenderer<Editor, FormsEditText>
    {
        public EditorRenderer(Context context) : base(context)
        {
        }

        public EditorRenderer()
        {
        }

        protected override FormsEditText CreateNativeControl()
        {
            return new FormsEditText(Context);
        }

        protected override void OnElementChanged(ElementChangedEventArgs<Editor> e)
        {
            base.OnElementChanged(e);
            if (e.NewElement != null && Control != null)
            {
                Control.Text = Element.Text;
            }
        }

        /// <summary>
        /// Text flows only from the element to the view, whereas Xamarin.Forms also writes typed
        /// text back to Editor.Text.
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
