/*
 * A WebView with a bindable string Uri; the shown code only stores the value, not loading it.
 */
using Xamarin.Forms;

namespace Evsavik.Controls {
    public class PdfView : WebView {
        public PdfView () {
        }
        /// <summary>
        /// Defaults to null and registers no property-changed callback.
        /// </summary>
        public static readonly BindableProperty UriProperty = BindableProperty.Create (nameof (Uri), typeof (string), typeof (PdfView), default (string));

        public string Uri {
            get { return (string)GetValue (UriProperty); }
            set { SetValue (UriProperty, value); }
        }
    }
}
