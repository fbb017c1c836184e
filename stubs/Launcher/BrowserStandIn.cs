// Stands in for the apps outside this one that the app starts (Android's answer to an intent that no
// activity of the app takes): a browser for http(s) addresses, which follows redirects and hands an
// address of another scheme (the app's sign-in redirect URI) back to Android as a VIEW intent, so the
// activity that filters it (OidcCallbackActivity) receives it; a file chooser for GET_CONTENT; a camera
// for IMAGE_CAPTURE, whose picture is a file the user names; and a viewer for anything else. A page that
// stays open shows as the screen until `back`.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.OS;

namespace Launcher
{
    public sealed class BrowserStandIn
    {
        const int MaxRedirects = 20;
        const string ActionGetContent = "android.intent.action.GET_CONTENT";
        const string ActionImageCapture = "android.media.action.IMAGE_CAPTURE";

        static readonly HttpClient _client = new HttpClient(new HttpClientHandler { AllowAutoRedirect = false, UseCookies = true, CookieContainer = new CookieContainer() });
        readonly Dictionary<ExternalActivity, string> _pages = new Dictionary<ExternalActivity, string>();
        readonly Action<string> _message;

        public BrowserStandIn(Action<string> message)
        {
            _message = message;
        }

        /// <summary>
        /// The outside app on top, if any (it covers the app's screen).
        /// </summary>
        public ExternalActivity Current => ActivityStack.ExternalActivities.LastOrDefault();

        /// <summary>
        /// Called on the main thread when the app starts something outside itself.
        /// </summary>
        public void OnStarted(ExternalActivity external)
        {
            var data = external.Intent.Data;
            if (external.Intent.Action == Intent.ActionView && (data?.Scheme == "http" || data?.Scheme == "https"))
            {
                _pages[external] = "(loading " + data + ")";
                Task.Run(() => Browse(external, data.ToString()));
            }
            else if (external.Intent.Action == ActionGetContent)
            {
                _pages[external] = "A file chooser is open. Type `file PATH` to choose a file, or `back`.";
            }
            else if (external.Intent.Action == ActionImageCapture)
            {
                _pages[external] = "The camera is open. Type `file PATH` to take that picture, or `back`.";
            }
            else
            {
                _pages[external] = "Opened outside the app: " + external.Intent.Action + " " + data + "\nType `back` to return to the app.";
            }
        }

        public List<string> Screen(ExternalActivity external)
        {
            var lines = new List<string>();
            var data = external.Intent.Data?.ToString();
            var title = external.Intent.Action == ActionGetContent ? "File chooser" : external.Intent.Action == ActionImageCapture ? "Camera" : data != null && data.StartsWith("http", StringComparison.OrdinalIgnoreCase) ? "Browser: " + data : "Outside the app";
            lines.Add("== " + title + " ==");
            _pages.TryGetValue(external, out var page);
            lines.AddRange((page ?? "").Split('\n').Select(l => "  " + l));
            lines.Add("  (type back to return to the app)");
            return lines;
        }

        /// <summary>
        /// Closes the outside app: the requester gets the result, as from Android.
        /// </summary>
        public void Close(ExternalActivity external, Result result = Result.Canceled, Intent data = null)
        {
            _pages.Remove(external);
            external.Finish(result, data);
        }

        public string ChooseFile(ExternalActivity external, string path)
        {
            if (external.Intent.Action != ActionGetContent && external.Intent.Action != ActionImageCapture)
            {
                return "No file chooser or camera is open.";
            }

            var full = System.IO.Path.GetFullPath(path);
            if (!System.IO.File.Exists(full))
            {
                return "No such file: " + full;
            }

            Close(external, Result.Ok, new Intent().SetData(Android.Net.Uri.Parse(new System.Uri(full).AbsoluteUri)));
            return null;
        }

        async Task Browse(ExternalActivity external, string url)
        {
            string page;
            try
            {
                for (var i = 0; ; i++)
                {
                    using (var response = await _client.GetAsync(url).ConfigureAwait(false))
                    {
                        var status = (int)response.StatusCode;
                        if (status >= 300 && status < 400 && response.Headers.Location != null && i < MaxRedirects)
                        {
                            var next = response.Headers.Location.IsAbsoluteUri ? response.Headers.Location : new System.Uri(new System.Uri(url), response.Headers.Location);
                            if (next.Scheme == "http" || next.Scheme == "https")
                            {
                                url = next.AbsoluteUri;
                                continue;
                            }

                            // Another scheme: the browser hands it to Android, which starts the app's
                            // activity that filters it.
                            var target = response.Headers.Location.OriginalString;
                            Looper.MainLooper.Post(() => OpenInApp(external, target));
                            return;
                        }

                        var body = await response.Content.ReadAsStringAsync().ConfigureAwait(false);
                        var isHtml = response.Content.Headers.ContentType?.MediaType?.Contains("html") == true;
                        page = (status >= 400 ? "HTTP " + status + "\n" : "") + (isHtml ? HtmlText.ToText(body) : body);
                        break;
                    }
                }
            }
            catch (Exception ex)
            {
                page = "This page cannot be reached: " + url + "\n" + ex.Message;
            }

            Looper.MainLooper.Post(() =>
            {
                if (_pages.ContainsKey(external))
                {
                    _pages[external] = page;
                }
            });
        }

        void OpenInApp(ExternalActivity external, string address)
        {
            _pages[external] = "(handed " + address + " to the app)";
            var query = address.IndexOf('?');
            _message("browser: back to the app at " + (query < 0 ? address : address.Substring(0, query)));
            ActivityStack.Start(new Intent(Intent.ActionView, Android.Net.Uri.Parse(address)), null, null);
        }
    }
}
