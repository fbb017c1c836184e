/*
 * Renders every Xamarin.Forms Button with a rounded-rectangle GradientDrawable built from its
 * background color, border and corner radius. OnElementChanged paints once, and
 * OnElementPropertyChanged repaints when one of those four properties changes. Each paint builds a
 * new drawable rather than changing the old one.
 */
using System;
using System.ComponentModel;
using Android.Content;
using Android.Content.Res;
using Android.Graphics.Drawables;
using Android.Util;
using Evsavik.Droid.Renderer;
using Evsavik.Helpers;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using Button = Xamarin.Forms.Button;
using Color = Android.Graphics.Color;

[assembly: ExportRenderer(typeof(Button), typeof(CustomButtonRenderer))]
namespace Evsavik.Droid.Renderer
{
    public class CustomButtonRenderer : ButtonRenderer
    {
        /// <summary>
        /// Replaced on each Paint call; it holds only the most recent background.
        /// </summary>
        GradientDrawable _gradientBackground;

        public CustomButtonRenderer(Context context) : base(context)
        {
        }

        protected override void OnElementChanged(ElementChangedEventArgs<Button> e)
        {
            base.OnElementChanged(e);
            var view = Element;
            if (view == null) return;
            Paint(view);
        }

        protected override void OnElementPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            base.OnElementPropertyChanged(sender, e);
            // Only these four properties feed Paint; other changes leave the background as it is.
            if (e.PropertyName == Button.BorderColorProperty.PropertyName ||
                e.PropertyName == Button.CornerRadiusProperty.PropertyName ||
                e.PropertyName == Button.BorderWidthProperty.PropertyName ||
                e.PropertyName == Button.BackgroundColorProperty.PropertyName)
            {
                if (Element != null)
                {
                    Paint(Element);
                }
            }
        }

        /// <summary>
        /// A new drawable is built each time because GradientDrawable keeps the fill, stroke and
        /// radius together.
        /// </summary>
        void Paint(Button view)
        {
            _gradientBackground = new GradientDrawable();
            _gradientBackground.SetShape(ShapeType.Rectangle);
            _gradientBackground.SetColor(view.BackgroundColor.ToAndroid());
            // The border width is cast straight to pixels without dp scaling; 1.5 is cut down to 1
            // px.
            _gradientBackground.SetStroke((int)view.BorderWidth, view.BorderColor.ToAndroid());
            // The corner radius is given in dp and converted, so it looks the same across screen
            // densities.
            _gradientBackground.SetCornerRadius(DpToPixels(Context, Convert.ToSingle(view.CornerRadius)));
            Control.SetBackground(_gradientBackground);
        }

        /// <summary>
        /// TypedValue multiplies by the display density: at density 2.0, 10 dp gives 20 px.
        /// </summary>
        public static float DpToPixels(Context context, float valueInDp)
        {
            DisplayMetrics metrics = context.Resources.DisplayMetrics;
            return TypedValue.ApplyDimension(ComplexUnitType.Dip, valueInDp, metrics);
        }
    }
}
