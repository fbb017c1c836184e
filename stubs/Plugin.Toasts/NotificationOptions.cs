// Stand-in for the NuGet package Toasts.Forms.Plugin (not served here): only the members this app calls.
namespace Plugin.Toasts
{
    using System;

    public class NotificationOptions
    {
        public string Title { get; set; }

        public string Description { get; set; }

        /// <summary>
        /// When the toast is shown; null shows it now.
        /// </summary>
        public DateTime? DelayUntil { get; set; }
    }
}
