// Stands in for Android.OS.Environment (Mono.Android): the shared storage is the "sdcard" folder under the
// app's data folder (Android.App.Application.DataDirectory).
namespace Android.OS
{
    public static class Environment
    {
        public static Java.IO.File ExternalStorageDirectory => new Java.IO.File(System.IO.Path.Combine(Android.App.Application.DataDirectory, "sdcard"));
    }
}
