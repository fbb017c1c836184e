// Stands in for Plugin.Toasts.ToastNotification (Toasts.Forms.Plugin, Android part): a notification shows
// as an Android toast with its title and description.
using System;
using System.Threading.Tasks;
using Android.Content;
using Android.Widget;

namespace Plugin.Toasts
{
    public class ToastNotification : IToastNotificator
    {
        static Context _context;

        public static void Init(Context context)
        {
            _context = context;
        }

        public async Task<INotificationResult> Notify(NotificationOptions options)
        {
            if (options.DelayUntil.HasValue && options.DelayUntil.Value > DateTime.Now)
            {
                // A DelayUntil in the future is awaited in-process here, unlike the plugin, which
                // schedules the notification with Android's AlarmManager.
                await Task.Delay(options.DelayUntil.Value - DateTime.Now);
            }

            var text = string.IsNullOrEmpty(options.Description) ? options.Title : string.IsNullOrEmpty(options.Title) ? options.Description : options.Title + "\n" + options.Description;
            Toast.MakeText(_context ?? Android.App.Application.Context, text, ToastLength.Long).Show();
            return new NotificationResult();
        }
    }
}
