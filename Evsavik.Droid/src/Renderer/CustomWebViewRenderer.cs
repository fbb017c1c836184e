/*
 * Shows a bundled asset document in CustomWebViewControl by loading the pdf.js viewer from app
 * assets and passing it a file URL to the document.
 */
using System;
using System.Net;
using Android.OS;
using Android.Webkit;
using Evsavik.Controls;
using Evsavik.Droid.Renderer;
using Plugin.CurrentActivity;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using WebView = Xamarin.Forms.WebView;

[assembly: ExportRenderer(typeof(CustomWebViewControl), typeof(CustomWebViewRenderer))]
namespace Evsavik.Droid.Renderer
{
    public class CustomWebViewRenderer : WebViewRenderer
    {
        protected override void OnElementChanged(ElementChangedEventArgs<WebView> e)
        {
            base.OnElementChanged(e);

            if (e.NewElement != null)
            {
                var element = (CustomWebViewControl)Element;

                // File-scheme access is allowed so the viewer page, itself a file URL, can read
                // the asset file; universal access stays off.
                Control.Settings.AllowUniversalAccessFromFileURLs = false;
                Control.Settings.AllowFileAccessFromFileURLs = true;
                Control.LoadUrl(string.Format("file:///android_asset/pdfjs/web/viewer.html?file={0}", string.Format("file:///android_asset/Content/{0}", WebUtility.UrlEncode(element.Uri))));
            }
        }
    }
}
