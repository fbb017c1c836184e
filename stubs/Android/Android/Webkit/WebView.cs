// Stands in for Android.Webkit.WebView (Mono.Android): keeps the settings and the last URL loaded.
using Android.Content;
using Android.Views;

namespace Android.Webkit
{
    public class WebView : ViewGroup
    {
        public WebView(Context context) : base(context)
        {
        }

        public WebSettings Settings { get; } = new WebSettings();

        public string Url { get; private set; }

        public void LoadUrl(string url)
        {
            Url = url;
        }
    }
}
