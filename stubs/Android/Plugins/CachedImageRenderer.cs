// Stands in for FFImageLoading.Forms.Platform.CachedImageRenderer (FFImageLoading.Forms, Android part):
// Init keeps the renderer linked in.
namespace FFImageLoading.Forms.Platform
{
    public class CachedImageRenderer
    {
        public static void Init(bool? enableFastRenderer)
        {
        }
    }
}
