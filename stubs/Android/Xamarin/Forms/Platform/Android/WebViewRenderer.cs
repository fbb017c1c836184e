// Stands in for Xamarin.Forms.Platform.Android.WebViewRenderer: shows a WebView in an Android.Webkit.WebView.
using Android.Content;
using AWebView = Android.Webkit.WebView;

namespace Xamarin.Forms.Platform.Android
{
    /// <summary>
    /// Loads no Source into the control, unlike Xamarin.Forms.
    /// </summary>
    public class WebViewRenderer : ViewRenderer<WebView, AWebView>
    {
        public WebViewRenderer(Context context) : base(context)
        {
        }

        public WebViewRenderer()
        {
        }

        protected override AWebView CreateNativeControl()
        {
            return new AWebView(Context);
        }
    }
}
