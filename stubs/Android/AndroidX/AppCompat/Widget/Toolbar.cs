// Stands in for AndroidX.AppCompat.Widget.Toolbar (AndroidX.AppCompat).
using Android.Content;
using Android.Views;

namespace AndroidX.AppCompat.Widget
{
    /// <summary>
    /// Only keeps the title; nothing is drawn or measured.
    /// </summary>
    public class Toolbar : ViewGroup
    {
        public Toolbar(Context context) : base(context)
        {
        }

        public string Title { get; set; }
    }
}
