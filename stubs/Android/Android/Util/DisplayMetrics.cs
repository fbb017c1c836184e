// Stands in for Android.Util.DisplayMetrics (Mono.Android): a 1080 x 1920 phone screen at density 3.
namespace Android.Util
{
    public class DisplayMetrics : Java.Lang.Object
    {
        public int WidthPixels { get; set; } = 1080;

        public int HeightPixels { get; set; } = 1920;

        public float Density { get; set; } = 3f;

        public float ScaledDensity { get; set; } = 3f;
    }
}
