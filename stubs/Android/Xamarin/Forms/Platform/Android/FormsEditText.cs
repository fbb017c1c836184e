// Stands in for Xamarin.Forms.Platform.Android.FormsEditText: the EditText of entries, editors and pickers.
using Android.Content;
using Android.Widget;

namespace Xamarin.Forms.Platform.Android
{
    public class FormsEditText : EditText
    {
        public FormsEditText(Context context) : base(context)
        {
        }
    }
}
