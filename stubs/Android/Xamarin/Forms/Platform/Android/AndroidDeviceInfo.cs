// Stands in for the DeviceInfo of Xamarin.Forms.Platform.Android: the screen of Android.Util.DisplayMetrics.
using Android.Content;
using Xamarin.Forms.Internals;

namespace Xamarin.Forms.Platform.Android
{
    internal sealed class AndroidDeviceInfo : DeviceInfo
    {
        readonly global::Android.Util.DisplayMetrics _metrics;

        public AndroidDeviceInfo(Context context)
        {
            _metrics = context.Resources.DisplayMetrics;
            // The orientation stays Portrait in this stub, whereas Xamarin.Forms updates it as the
            // device rotates.
            CurrentOrientation = DeviceOrientation.Portrait;
        }

        public override Size PixelScreenSize => new Size(_metrics.WidthPixels, _metrics.HeightPixels);

        public override Size ScaledScreenSize => new Size(_metrics.WidthPixels / _metrics.Density, _metrics.HeightPixels / _metrics.Density);

        public override double ScalingFactor => _metrics.Density;
    }
}
