// Stands in for Android.Graphics.Path (Mono.Android).
using System.Collections.Generic;

namespace Android.Graphics
{
    public class Path : Java.Lang.Object
    {
        public IList<RectF> RoundRects { get; } = new List<RectF>();

        public void AddRoundRect(RectF rect, float rx, float ry, Direction dir)
        {
            // The radii and direction are dropped; only the rectangle is recorded.
            RoundRects.Add(rect);
        }

        public sealed class Direction : Java.Lang.Object
        {
            Direction(string name)
            {
                Name = name;
            }

            public string Name { get; }

            public static Direction Cw { get; } = new Direction("CW");
            public static Direction Ccw { get; } = new Direction("CCW");
        }
    }
}
