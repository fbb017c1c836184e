// Stands in for Android.Widget.EditText (Mono.Android).
using Android.Content;

namespace Android.Widget
{
    public class EditText : TextView
    {
        public EditText(Context context) : base(context)
        {
        }
    }
}
