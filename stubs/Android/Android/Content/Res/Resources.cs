// Stands in for Android.Content.Res.Resources (Mono.Android): one device, a 1080 x 1920 phone screen at
// density 3 with a 24 dp status bar.
using System.Collections.Generic;

namespace Android.Content.Res
{
    public class Resources : Java.Lang.Object
    {
        const int StatusBarHeightId = 0x01050000;
        static readonly Dictionary<string, int> _systemDimensions = new Dictionary<string, int> { ["status_bar_height"] = StatusBarHeightId };

        public static Resources Device { get; } = new Resources();

        public Android.Util.DisplayMetrics DisplayMetrics { get; } = new Android.Util.DisplayMetrics();

        public Configuration Configuration { get; } = new Configuration();

        public int GetIdentifier(string name, string defType, string defPackage)
        {
            // Only the status bar height is known here; other names give 0, which Android gives
            // only for names it lacks.
            return defType == "dimen" && defPackage == "android" && _systemDimensions.TryGetValue(name, out var id) ? id : 0;
        }

        public int GetDimensionPixelSize(int id)
        {
            if (id == StatusBarHeightId)
            {
                return (int)(24 * DisplayMetrics.Density);
            }

            throw new NotFoundException("Resource ID #0x" + id.ToString("x"));
        }

        public class Theme : Java.Lang.Object
        {
            public TypedArray ObtainStyledAttributes(int[] attrs)
            {
                return new TypedArray();
            }
        }

        public class NotFoundException : System.Exception
        {
            public NotFoundException(string message) : base(message)
            {
            }
        }
    }
}
