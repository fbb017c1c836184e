// Stand-in for the NuGet package Toasts.Forms.Plugin (not served here): only the members this app calls.
namespace Plugin.Toasts
{
    public class NotificationResult : INotificationResult
    {
    }
}
