/*
 * Reads the theme, status bar height, version and orientation from the application context's
 * resources through CrossCurrentActivity. The two orientation setters need a live current
 * Activity, while the getters use only AppContext.
 */
using System.Threading.Tasks;
using Android.Content.PM;
using Android.Content.Res;
using Evsavik.Helpers.Enums;
using Evsavik.Interfaces;
using Plugin.CurrentActivity;
using Xamarin.Essentials;

namespace Evsavik.Droid.Implementations
{
    /// <summary>
    /// Reads the theme, status bar, version and orientation from the device, and locks the current
    /// activity's orientation.
    /// </summary>
    public class DeviceService : IDeviceService
    {
        public Theme GetOperatingSystemTheme()
        {
            // The mask keeps only the night bits; any value other than NightYes, including
            // undefined, counts as Light.
            var uiMode = CrossCurrentActivity.Current.AppContext.Resources.Configuration.UiMode & UiMode.NightMask;
            return uiMode == UiMode.NightYes ? Theme.Dark : Theme.Light;
        }

        public Task<Theme> GetOperatingSystemThemeAsync()
        {
            // The theme is read synchronously and wrapped in a completed task.
            return Task.FromResult(GetOperatingSystemTheme());
        }

        /// <summary>
        /// The status bar height in device-independent units, or 0 when the device has none.
        /// </summary>
        public int GetTopBarHeight()
        {
            var resources = CrossCurrentActivity.Current.AppContext.Resources;
            // This looks up the system dimension by name; a result of 0 means the device does not
            // define it.
            var resourceId = resources.GetIdentifier("status_bar_height", "dimen", "android");
            // The pixel size is divided by the density and truncated, so 72 px at 3.0 gives 24,
            // and 63 px at 2.625 gives 24.
            return resourceId > 0 ? (int)(resources.GetDimensionPixelSize(resourceId) / resources.DisplayMetrics.Density) : 0;
        }

        public string GetApplicationVersion()
        {
            var context = CrossCurrentActivity.Current.AppContext;
            return context.PackageManager.GetPackageInfo(context.PackageName, 0).VersionName;
        }

        public DisplayOrientation GetCurrentOrientation()
        {
            // Any orientation other than landscape or portrait, such as undefined, maps to
            // Unknown.
            switch (CrossCurrentActivity.Current.AppContext.Resources.Configuration.Orientation)
            {
                case Orientation.Landscape:
                    return DisplayOrientation.Landscape;
                case Orientation.Portrait:
                    return DisplayOrientation.Portrait;
                default:
                    return DisplayOrientation.Unknown;
            }
        }

        public void LockOrientation(DisplayOrientation orientation)
        {
            // Any value other than Landscape, including Unknown, locks the activity to portrait.
            CrossCurrentActivity.Current.Activity.RequestedOrientation = orientation == DisplayOrientation.Landscape ? ScreenOrientation.Landscape : ScreenOrientation.Portrait;
        }

        public void UnlockOrientation()
        {
            // Unspecified hands the orientation choice back to the system.
            CrossCurrentActivity.Current.Activity.RequestedOrientation = ScreenOrientation.Unspecified;
        }
    }
}
