// Stands in for Xamarin.Forms.Platform.Android.Forms (Xamarin.Forms.Platform.Android): Init sets the
// platform services (main-thread queue, timers, named sizes, RuntimePlatform "Android"), the device info
// and idiom, and registers the system resources and the store of Application.Properties.
using System;
using Android.Content;
using Android.OS;
using Xamarin.Forms.Internals;

namespace Xamarin.Forms.Platform.Android
{
    public static class Forms
    {
        public static Context Context { get; private set; }

        public static bool IsInitialized { get; private set; }

        public static void Init(Context activity, Bundle bundle)
        {
            Context = activity;
            if (IsInitialized)
            {
                return;
            }

            Device.PlatformServices = new AndroidPlatformServices();
            Device.Info = new AndroidDeviceInfo(activity);
            Device.SetIdiom(TargetIdiom.Phone);
            DependencyService.Register<ISystemResourcesProvider, ResourcesProvider>();
            DependencyService.Register<IDeserializer, Deserializer>();
            global::Android.Net.ConnectivityManager.ApplyToHttp();
            IsInitialized = true;
        }
    }
}
