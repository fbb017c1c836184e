// Stands in for Xamarin.Forms.Platform.Android.ColorExtensions.
using AColor = Android.Graphics.Color;

namespace Xamarin.Forms.Platform.Android
{
    public static class ColorExtensions
    {
        public static AColor ToAndroid(this Color self)
        {
            return new AColor(unchecked((byte)(byte.MaxValue * self.R)), unchecked((byte)(byte.MaxValue * self.G)), unchecked((byte)(byte.MaxValue * self.B)), unchecked((byte)(byte.MaxValue * self.A)));
        }
    }
}
