// Stands in for Android.Graphics.Canvas (Mono.Android): records what is drawn on it.
using System.Collections.Generic;

namespace Android.Graphics
{
    public class Canvas : Java.Lang.Object
    {
        public Canvas(int width, int height)
        {
            Width = width;
            Height = height;
        }

        public int Width { get; }

        public int Height { get; }

        public IList<Path> Paths { get; } = new List<Path>();

        public void DrawPath(Path path, Paint paint)
        {
            Paths.Add(path);
        }
    }
}
