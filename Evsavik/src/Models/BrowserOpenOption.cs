/*
 * Enumerates two browser-opening modes, Overlay with value 0 and External with value 1.
 */
namespace Evsavik.Models
{
    public enum BrowserOpenOption
    {
        Overlay,
        External
    }
}
