// Stand-in for the NuGet package Toasts.Forms.Plugin (not served here): only the members this app calls.
namespace Plugin.Toasts
{
    /// <summary>
    /// What came of a toast (the app reads nothing from it).
    /// </summary>
    public interface INotificationResult
    {
    }
}
