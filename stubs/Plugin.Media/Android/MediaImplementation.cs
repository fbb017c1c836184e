// Stand-in for the Android part of the NuGet package Xam.Plugin.Media (not served here): only the members
// this app calls. The stand-in device has a camera that the host plays: the current activity starts
// IMAGE_CAPTURE, the host answers with a picture (or cancels), and the picture is kept in the app's own
// Pictures folder, as the camera app would save it there.
namespace Plugin.Media
{
    using System;
    using System.IO;
    using System.Linq;
    using System.Threading.Tasks;
    using Android.App;
    using Android.Content;
    using Plugin.CurrentActivity;
    using Plugin.Media.Abstractions;

    public class MediaImplementation : IMedia
    {
        const string ActionImageCapture = "android.media.action.IMAGE_CAPTURE";
        const int TakePhotoRequestCode = 4571;

        public Task<bool> Initialize()
        {
            return Task.FromResult(true);
        }

        public bool IsCameraAvailable
        {
            get { return true; }
        }

        public bool IsTakePhotoSupported
        {
            get { return true; }
        }

        /// <summary>
        /// Runs on the main thread, as the page's handler does: the camera is open once the activity has started it.
        /// </summary>
        public Task<MediaFile> TakePhotoAsync(StoreCameraMediaOptions options)
        {
            var result = new TaskCompletionSource<MediaFile>();
            var intent = new Intent(ActionImageCapture);
            CrossCurrentActivity.Current.Activity.StartActivityForResult(intent, TakePhotoRequestCode);
            var camera = ActivityStack.ExternalActivities.Last(e => e.Intent == intent);
            camera.Finished += (resultCode, data) =>
            {
                try
                {
                    if (resultCode != Result.Ok || data?.Data == null)
                    {
                        result.TrySetResult(null);
                        return;
                    }

                    var picture = new Uri(data.DataString).LocalPath;
                    var folder = Application.Context.GetExternalFilesDir("Pictures").AbsolutePath;
                    var path = Path.Combine(folder, "IMG_" + DateTime.Now.ToString("yyyyMMdd_HHmmss") + Path.GetExtension(picture));
                    File.Copy(picture, path, true);
                    result.TrySetResult(new MediaFile(path));
                }
                catch (Exception ex)
                {
                    result.TrySetException(ex);
                }
            };
            return result.Task;
        }
    }
}
