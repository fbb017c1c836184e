/*
 * Renders every Xamarin.Forms Frame and, after the base drawing, strokes a rounded outline over
 * the whole canvas.
 */
using Android.Content;
using Android.Graphics;
using Evsavik.Droid.Renderer;
using Xamarin.Forms.Platform.Android;
using Xamarin.Forms;

[assembly: ExportRenderer(typeof(Frame), typeof(CustomFrameRenderer))]
namespace Evsavik.Droid.Renderer
{
    public class CustomFrameRenderer : FrameRenderer
    {
        public override void Draw(Canvas canvas)
        {
            base.Draw(canvas);
            // Drawing after base puts the outline on top of the frame's content; the radius is 5
            // dp.
            DrawOutline(canvas, canvas.Width, canvas.Height, 5);
        }

        void DrawOutline(Canvas canvas, int width, int height, float cornerRadius)
        {
            // Each native object is disposed at the end of the block, so nothing is kept between
            // draws.
            using (var strokePaint = new Paint { AntiAlias = true })
            using (var path = new Path())
            using (var direction = Android.Graphics.Path.Direction.Cw)
            using (var strokeStyle = Android.Graphics.Paint.Style.Stroke)
            using (var rect = new RectF(0, 0, width, height))
            {
                // Converts dp to pixels: at density 3, 5 dp gives 15 px for both corner radii.
                var rx = Xamarin.Forms.Platform.Android.ContextExtensions.ToPixels(Forms.Context, cornerRadius);
                var ry = Xamarin.Forms.Platform.Android.ContextExtensions.ToPixels(Forms.Context, cornerRadius);
                path.AddRoundRect(rect, rx, ry, direction);
                // The stroke width is in raw pixels, not dp.
                strokePaint.StrokeWidth = 2;
                strokePaint.SetStyle(strokeStyle);
                strokePaint.Color = Android.Graphics.Color.ParseColor("#17A8F1");
                canvas.DrawPath(path, strokePaint);
            }
        }
        protected override void OnElementChanged(ElementChangedEventArgs<Frame> e)
        {
            base.OnElementChanged(e);
        }
    }
}
