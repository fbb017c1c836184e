/*
 * Declares device queries and controls: the operating-system theme, read synchronously or
 * asynchronously, the top bar height, the application version, and reading, locking or unlocking
 * the display orientation using the Xamarin.Essentials DisplayOrientation type.
 */
using Evsavik.Helpers.Enums;
using System.Threading.Tasks;
using Xamarin.Essentials;

namespace Evsavik.Interfaces
{
    public interface IDeviceService
    {
        Theme GetOperatingSystemTheme();
        Task<Theme> GetOperatingSystemThemeAsync();
        int GetTopBarHeight();
        string GetApplicationVersion();
        DisplayOrientation GetCurrentOrientation();
        void LockOrientation(DisplayOrientation orientation);
        void UnlockOrientation();
    }
}
