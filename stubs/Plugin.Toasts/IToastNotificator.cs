// Stand-in for the NuGet package Toasts.Forms.Plugin (not served here): only the members this app calls.
namespace Plugin.Toasts
{
    using System.Threading.Tasks;

    /// <summary>
    /// Shows a toast; the platform part registers its implementation with DependencyService.
    /// </summary>
    public interface IToastNotificator
    {
        Task<INotificationResult> Notify(NotificationOptions options);
    }
}
