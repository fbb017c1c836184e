/*
 * Two themes numbered implicitly, with Light as 0 and therefore the default.
 */
namespace Evsavik.Helpers.Enums
{
    using Xamarin.Forms;

    public enum Theme
    {
        Light,

        Dark
    }
}
