// Stands in for Xamarin.Forms.Platform.Android.PickerRenderer: shows a Picker in a EditText whose text follows the element.
using System.ComponentModel;
using Android.Content;
using AEditText = Android.Widget.EditText;

namespace Xamarin.Forms.Platform.Android
{
    /// <summary>
    /// A tap on the control opens no dialog in this stub, unlike Xamarin.Forms, whose picker
    /// renderer opens a dialog with a number wheel of the items.
    /// </summary>
    public class PickerRenderer : ViewRenderer<Picker, AEditText>
    {
        public PickerRenderer(Context context) : base(context)
        {
        }

        public PickerRenderer()
        {
        }

        protected override AEditText CreateNativeControl()
        {
            return new AEditText(Context);
        }

        protected override void OnElementChanged(ElementChangedEventArgs<Picker> e)
        {
            base.OnElementChanged(e);
            if (e.NewElement != null && Control != null)
            {
                Control.Text = Element.SelectedIndex >= 0 && Element.SelectedIndex < Element.Items.Count ? Element.Items[Element.SelectedIndex] : null;
            }
        }

        protected override void OnElementPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            base.OnElementPropertyChanged(sender, e);
            if (Control != null && Element != null)
            {
                Control.Text = Element.SelectedIndex >= 0 && Element.SelectedIndex < Element.Items.Count ? Element.Items[Element.SelectedIndex] : null;
            }
        }
    }
}
