// Stands in for Xamarin.Forms.Platform.Android.DatePickerRenderer: shows a DatePicker in a EditText whose text follows the element.
using System.ComponentModel;
using Android.Content;
using AEditText = Android.Widget.EditText;

namespace Xamarin.Forms.Platform.Android
{
    public class DatePickerRenderer : ViewRenderer<DatePicker, AEditText>
    {
        public DatePickerRenderer(Context context) : base(context)
        {
        }

        public DatePickerRenderer()
        {
        }

        /// <summary>
        /// No date dialog opens when this field is tapped, unlike in Xamarin.Forms, so the date
        /// changes only from code.
        /// </summary>
        protected override AEditText CreateNativeControl()
        {
            return new AEditText(Context);
        }

        protected override void OnElementChanged(ElementChangedEventArgs<DatePicker> e)
        {
            base.OnElementChanged(e);
            if (e.NewElement != null && Control != null)
            {
                Control.Text = Element.Date.ToString(Element.Format);
            }
        }

        protected override void OnElementPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            base.OnElementPropertyChanged(sender, e);
            if (Control != null && Element != null)
            {
                Control.Text = Element.Date.ToString(Element.Format);
            }
        }
    }
}
