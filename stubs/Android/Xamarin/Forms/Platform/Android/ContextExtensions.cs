// Stands in for Xamarin.Forms.Platform.Android.ContextExtensions: device-independent units to pixels.
using System;
using Android.Content;

namespace Xamarin.Forms.Platform.Android
{
    public static class ContextExtensions
    {
        public static float ToPixels(this Context self, double dp)
        {
            return (float)Math.Round(dp * self.Resources.DisplayMetrics.Density);
        }

        public static double FromPixels(this Context self, double pixels)
        {
            return pixels / self.Resources.DisplayMetrics.Density;
        }
    }
}
