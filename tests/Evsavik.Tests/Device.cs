using System;
using System.IO;
using Android.App;
using Xamarin.Forms.Platform.Android;
using Xunit;

// The app keeps its state in statics (the database service, ApplicationContext, Application.Current):
// tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Evsavik.Tests
{
    /// <summary>
    /// The stand-in device the tests run on: Forms.Init as the head's activities call it, with the
    /// app's private folder (HOME, under which SqLiteAndroid keeps its database) in a new temporary folder.
    /// </summary>
    public static class Device
    {
        public static readonly string DataFolder = Path.Combine(Path.GetTempPath(), "evsavik-tests-" + Guid.NewGuid().ToString("N"));

        static Device()
        {
            // .NET on Linux maps SpecialFolder.Personal (Android's files folder) to $HOME/Documents.
            Directory.CreateDirectory(Path.Combine(DataFolder, "Documents"));
            Environment.SetEnvironmentVariable("HOME", DataFolder);
            // The head's assembly is loaded as on the device, so DependencyService finds its
            // [assembly: Dependency] services (SqLiteAndroid ...).
            System.Reflection.Assembly.Load("Evsavik.Droid");
            Forms.Init(new Activity(), null);
        }

        public static void Start()
        {
        }
    }
}
