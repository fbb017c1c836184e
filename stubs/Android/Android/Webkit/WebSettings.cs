// Stands in for Android.Webkit.WebSettings (Mono.Android).
namespace Android.Webkit
{
    /// <summary>
    /// Android's WebSettings is abstract and comes only from WebView.Settings; here it is a plain
    /// holder that affects nothing.
    /// </summary>
    public class WebSettings : Java.Lang.Object
    {
        public bool AllowUniversalAccessFromFileURLs { get; set; }

        public bool AllowFileAccessFromFileURLs { get; set; }

        public bool JavaScriptEnabled { get; set; }
    }
}
