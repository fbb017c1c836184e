// Stands in for CarouselView.FormsPlugin.Android.CarouselViewRenderer (CarouselView.FormsPlugin, Android
// part): Init keeps the renderer linked in.
namespace CarouselView.FormsPlugin.Android
{
    public class CarouselViewRenderer
    {
        public static void Init()
        {
        }
    }
}
