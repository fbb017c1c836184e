// Stands in for Android.Graphics.Drawables.GradientDrawable (Mono.Android).
using Android.Content.Res;

namespace Android.Graphics.Drawables
{
    public class GradientDrawable : Drawable
    {
        public ShapeType Shape { get; private set; }
        public int Color { get; private set; }
        public int StrokeWidth { get; private set; }
        public int StrokeColor { get; private set; }
        public float CornerRadius { get; private set; }

        public void SetShape(ShapeType shape)
        {
            Shape = shape;
        }

        public void SetColor(int argb)
        {
            Color = argb;
        }

        public void SetColor(ColorStateList colorStateList)
        {
            // Only the default colour is kept here; Android keeps the whole state list.
            Color = colorStateList?.DefaultColor ?? 0;
        }

        public void SetStroke(int width, int color)
        {
            StrokeWidth = width;
            StrokeColor = color;
        }

        public void SetCornerRadius(float radius)
        {
            CornerRadius = radius;
        }
    }
}
