/*
 * Downloads a URL into a folder under the external storage root, naming the file after the URL's
 * last path segment. Success is reported twice: as the task's bool result and through the
 * OnFileDownloaded event raised from WebClient's completion handler. Failures are logged and
 * turned into false instead of being thrown.
 */
using Evsavik.Interfaces;
using System;
using System.ComponentModel;
using System.Net;
using System.IO;
using System.Threading.Tasks;
using Xamarin.Forms;
using Evsavik.Droid.Dependencies;
using Android.OS;
using Evsavik.Helpers;

[assembly: Dependency(typeof(AndroidDownloader))]
namespace Evsavik.Droid.Dependencies
{
    public class AndroidDownloader : IDownloader
    {
        public event EventHandler<DownloadEventArgs> OnFileDownloaded;

        public async Task<bool> DownloadFile(string url, string folder)
        {
            // For folder "Docs" and a URL ending in "/a/report.pdf", the file lands at <external
            // storage>/Docs/report.pdf. CreateDirectory leaves an existing folder untouched.
            string folderpath = Path.Combine(Android.OS.Environment.ExternalStorageDirectory.AbsolutePath, folder);
            Directory.CreateDirectory(folderpath);

            try
            {
                // It's probably better NOT to use WebClient, as Task versions are 100% working from 4.5+
                // http://forums.xamarin.com/discussion/26185/httpclient-async-start-callback-method-vs-task-returned-object-is-always-empty
                WebClient webClient = new WebClient();
                webClient.DownloadFileCompleted += Completed;
                var filepath = Path.Combine(folderpath, Path.GetFileName(url));
                var task = webClient.DownloadFileTaskAsync(new System.Uri(url), filepath);
                do
                {
                }
                while (!task.IsCompleted);
                await task;
                return true;
            }
            catch (Exception ex)
            {
                LoggingManager.Error(ex);
                return false;
            }
        }

        /// <summary>
        /// WebClient raises this when the transfer ends, so subscribers hear the outcome apart from
        /// the awaited result. A failed download raises a false event, and the await rethrows, so
        /// the method also returns false.
        /// </summary>
        void Completed(object sender, AsyncCompletedEventArgs e)
        {
            if (e.Error != null)
            {
                OnFileDownloaded?.Invoke(this, new DownloadEventArgs(false));
            }
            else
            {
                OnFileDownloaded?.Invoke(this, new DownloadEventArgs(true));
            }
        }
    }
}
