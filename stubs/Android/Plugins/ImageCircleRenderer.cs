// Stands in for ImageCircle.Forms.Plugin.Droid.ImageCircleRenderer (ImageCircle, Android part): Init keeps
// the renderer linked in; the circle is only drawn by Android.
namespace ImageCircle.Forms.Plugin.Droid
{
    public class ImageCircleRenderer
    {
        public static void Init()
        {
        }
    }
}
