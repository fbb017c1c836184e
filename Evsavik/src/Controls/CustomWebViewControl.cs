/*
 * Extends WebView with a bindable string Uri, null by default, with bindings flowing one way from
 * source to control.
 */
using System;
using Xamarin.Forms;

namespace Evsavik.Controls
{
    public class CustomWebViewControl : WebView
    {
        // the bindable property
        public static readonly BindableProperty UriProperty =
            BindableProperty.Create(
                "Uri",
                typeof(string),
                typeof(CustomWebViewControl),
                default(string),
                BindingMode.OneWay);

        // wrapper around the bindable property
        public string Uri
        {
            get { return (string)GetValue(UriProperty); }
            // Storing through SetValue lets bindings and change notifications see the new value.
            set { SetValue(UriProperty, value); }
        }
    }
}
