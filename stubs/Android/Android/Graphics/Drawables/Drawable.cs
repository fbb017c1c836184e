// Stands in for Android.Graphics.Drawables.Drawable (Mono.Android); ResourceId tells which drawable
// resource it came from.
namespace Android.Graphics.Drawables
{
    public class Drawable : Java.Lang.Object
    {
        public int ResourceId { get; set; }
    }
}
