/*
 * Renders every Xamarin.Forms Label by parsing its Text as HTML into a spannable, on first attach
 * and again whenever Text changes.
 */
using System;
using System.ComponentModel;
using Android.Text;
using Android.Widget;
using Evsavik.Droid.Renderer;
using Evsavik.Helpers;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using IWindowManager = Android.Views.IWindowManager;

[assembly: ExportRenderer(typeof(Label), typeof(CustomHtmlLabelRenderer))]

namespace Evsavik.Droid.Renderer
{
    public class CustomHtmlLabelRenderer : LabelRenderer
    {

        protected override void OnElementChanged(ElementChangedEventArgs<Label> e)
        {
            base.OnElementChanged(e);

            // Any exception during the first conversion is logged and swallowed, so the label
            // keeps the text the base renderer set.
            try
            {
                if (Control != null)
                {
                    Control.SetText(Android.Text.Html.FromHtml(Element.Text), TextView.BufferType.Spannable);
                }
            }
            catch (Exception ex)
            {
                LoggingManager.Error(ex);
            }
        }

        protected override void OnElementPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            base.OnElementPropertyChanged(sender, e);

            if (e.PropertyName == Label.TextProperty.PropertyName && Control != null)
            {
                // Later updates replace null with an empty string before parsing, and they are not
                // wrapped in a try.
                Control.SetText(Android.Text.Html.FromHtml(Element.Text ?? string.Empty), TextView.BufferType.Spannable);
            }
        }
    }
}
