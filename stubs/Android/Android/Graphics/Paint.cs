// Stands in for Android.Graphics.Paint (Mono.Android).
namespace Android.Graphics
{
    public class Paint : Java.Lang.Object
    {
        public bool AntiAlias { get; set; }

        public float StrokeWidth { get; set; }

        public Color Color { get; set; }

        /// <summary>
        /// This starts null here; a new Android Paint has the fill style.
        /// </summary>
        public Style PaintStyle { get; private set; }

        public void SetStyle(Style style)
        {
            PaintStyle = style;
        }

        public sealed class Style : Java.Lang.Object
        {
            Style(string name)
            {
                Name = name;
            }

            public string Name { get; }

            public static Style Fill { get; } = new Style("FILL");
            public static Style Stroke { get; } = new Style("STROKE");
            public static Style FillAndStroke { get; } = new Style("FILL_AND_STROKE");

            protected override void Dispose(bool disposing)
            {
            }
        }
    }
}
