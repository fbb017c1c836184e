/*
 * Runs an OIDC browser sign-in in a Chrome Custom Tab. InvokeAsync opens the start URL, subscribes
 * to OidcCallbackActivity's static Callbacks event, and returns a task that the callback completes
 * with the redirect URL. FinaliseTaskCompletionSource cancels a sign-in that is still pending. The
 * current activity comes from the container, so it must be resolvable at construction and on each
 * call.
 */
using Android.App;
using Android.Graphics;
using Android.Net;
using AndroidX.Browser.CustomTabs;
using IdentityModel.OidcClient.Browser;
using Evsavik.Droid.Interfaces;
using Evsavik.Helpers.Enums;
using static Evsavik.Helpers.SimpleInjector;
using Evsavik.Interfaces;
using System.Threading;
using System.Threading.Tasks;
using static System.Drawing.Color;
using Color = System.Drawing.Color;
using CancellationToken = System.Threading.CancellationToken;

namespace Evsavik.Droid.Identity
{
    public class ChromeCustomTabBrowser : IBrowser, IAndroidBrowser
    {
        private Activity _activity;
        private CustomTabsActivityManager _customTabsActivityManager;
        private TaskCompletionSource<BrowserResult> _taskCompletionSource;

        public ChromeCustomTabBrowser()
        {
            var currentActivityService = Container.GetInstance<ICurrentActivityService>();
            _activity = currentActivityService.GetCurrentActivity();
            _customTabsActivityManager = new CustomTabsActivityManager(_activity);
        }

        public Task<BrowserResult> InvokeAsync(BrowserOptions options,CancellationToken cancellationToken = default(CancellationToken))
        {
            var currentActivity = Container.GetInstance<ICurrentActivityService>().GetCurrentActivity();
            // Switches to a newer foreground activity so the tab launches from a live one. A null
            // current activity keeps the old one.
            if (currentActivity != null && currentActivity != _activity)
            {
                _activity = currentActivity;
                _customTabsActivityManager = new CustomTabsActivityManager(_activity);
            }

            _taskCompletionSource = new TaskCompletionSource<BrowserResult>();
            // Drops handlers left by earlier sign-ins, so only the handler added below receives
            // the next redirect.
            OidcCallbackActivity.ClearCallbacks();

            var deviceService = Container.GetInstance<IDeviceService>();
            var theme = deviceService.GetOperatingSystemTheme();
            // The light theme gives a white toolbar; any other theme gives near-black (RGB
            // 18,18,18).
            var toolBarColor = theme == Theme.Light ? FromArgb(255, 255, 255, 255).ToArgb() : FromArgb(255, 18, 18, 18).ToArgb();

            var customTabsIntent = new CustomTabsIntent.Builder(_customTabsActivityManager.Session)
                .SetToolbarColor(toolBarColor)
                .SetShowTitle(true)
                .EnableUrlBarHiding()
                .Build();

            OidcCallbackActivity.Callbacks += url =>
            {
                // Unsubscribes before completing, so a second redirect cannot call SetResult again
                // on the same source, which would throw.
                OidcCallbackActivity.ClearCallbacks();
                _taskCompletionSource.SetResult(new BrowserResult
                {
                    Response = url
                });
            };

            customTabsIntent.Intent.SetData(Uri.Parse(options.StartUrl));

            _activity.StartActivityForResult(customTabsIntent.Intent, 100);

            return _taskCompletionSource.Task;
        }
        public void FinaliseTaskCompletionSource()
        {
            // Returns when no sign-in has started or its task has already finished. Otherwise it
            // cancels the task, and awaiting callers see a cancellation.
            if (_taskCompletionSource?.Task.IsCompleted != false)
            {
                return;
            }

            _taskCompletionSource.TrySetCanceled(new CancellationToken(true));
        }
    }
}
