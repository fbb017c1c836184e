/*
 * Starts the Xamarin.Forms app on Android. OnCreate sets up the Forms layouts and plugins,
 * registers platform services in the shared SimpleInjector container, asks for missing storage
 * permissions, starts local database setup in the background and then loads the App. Permission
 * results go to the permissions plugin, and activity results go either to the browser sign-in flow
 * or to the file picker. Each resume pushes offline audit data online.
 */
using System;
using Android.App;
using Android.Content.PM;
using Android.OS;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using Xamarin.Forms.PlatformConfiguration.AndroidSpecific;
using ImageCircle.Forms.Plugin.Droid;
using SimpleInjector;
using SimpleInjector.Advanced;
using Evsavik.Helpers;
using Plugin.CurrentActivity;
using Plugin.Toasts;
using CarouselView.FormsPlugin.Android;
using Evsavik.Droid.Implementations;
using Evsavik.Droid.Interfaces;
using Android;
using AndroidX.Core.Content;
using Plugin.Permissions;
using Android.Runtime;
using System.Linq;
using System.Threading.Tasks;
using IdentityModel.OidcClient.Browser;
using Evsavik.Droid.Identity;
using Android.Content;
using Evsavik.Interfaces;
using Evsavik.Implementations;
using System.Collections.Generic;
using Evsavik.Dal;
using Android.Views;
using Evsavik.Services.Local.AuditLocalServices;
using FFImageLoading.Forms.Platform;
using Xfx;

namespace Evsavik.Droid
{
    /// <summary>
    /// SingleTask reuses one running instance instead of stacking new ones, and Portrait locks the
    /// screen orientation.
    /// </summary>
    [Activity(Label = "Access Care Compliance", Icon = "@drawable/icon", Theme = "@style/MyTheme", MainLauncher = false, Exported = true, LaunchMode = LaunchMode.SingleTask, ScreenOrientation = ScreenOrientation.Portrait)]
    public class MainActivity : global::Xamarin.Forms.Platform.Android.FormsAppCompatActivity
    {
        /// <summary>
        /// Storage permissions still missing at startup, filled by RequestPermissionsManually;
        /// OnRequestPermissionsResult replaces it with an empty list when it finds a denial.
        /// </summary>
        private List<string> _permission = new List<string>();
        private const string HockeyappAppid = "YOUR_HOCKEYAPP_APP_ID";

        protected override async void OnCreate(Bundle bundle)
        {
            // Both layouts are assigned before base.OnCreate, so Forms already has them when it
            // builds its toolbar and tabs.
            FormsAppCompatActivity.ToolbarResource = Resource.Layout.toolbar;
            FormsAppCompatActivity.TabLayoutResource = Resource.Layout.tabs;
            Window.SetFlags(WindowManagerFlags.KeepScreenOn, WindowManagerFlags.KeepScreenOn);
            base.OnCreate(bundle);
            Forms.Init(this, bundle);
            CrossCurrentActivity.Current.Init(this, bundle);
            Xamarin.Essentials.Platform.Init(this, bundle);
            ImageCircleRenderer.Init();

            // Registrations are added before the App is created and loaded below.
            InitIoCContainer();

            // Pixels divided by density give device-independent units, e.g. 1920 px at density 3.0
            // stores 640.
            Evsavik.Helpers.ApplicationContext.ScreenHeight = Resources.DisplayMetrics.HeightPixels / Resources.DisplayMetrics.Density;
            Evsavik.Helpers.ApplicationContext.ScreenWidth = Resources.DisplayMetrics.WidthPixels / Resources.DisplayMetrics.Density;
            XfxControls.Init();
            DependencyService.Register<ToastNotification>();
            ToastNotification.Init(this);
            CarouselViewRenderer.Init();
            var app = new App();
            // The request code sent here is the number of missing permissions, so it is 2 only
            // when both storage permissions are missing.
            RequestPermissionsManually();
            AppDomain.CurrentDomain.UnhandledException += HandleUnhandledException;
            // The database setup runs without being awaited, so startup goes on at once, and a
            // failure is logged instead of being thrown.
            Task.Factory.StartNew(async () => { try { await LocalDatabaseService.Instance.Initialize(); } catch (Exception e) { LoggingManager.Error(e); } });
            CachedImageRenderer.Init(true);
            LoadApplication(app);
            // Runs after LoadApplication, so Application.Current is the App just loaded.
            Xamarin.Forms.Application.Current.On<Xamarin.Forms.PlatformConfiguration.Android>().UseWindowSoftInputModeAdjust(WindowSoftInputModeAdjust.Resize);
        }

        public override void OnRequestPermissionsResult(int requestCode, string[] permissions, Permission[] grantResults)
        {
            // Passes the result on first, so requests made through Plugin.Permissions still
            // complete.
            PermissionsImplementation.Current.OnRequestPermissionsResult(requestCode, permissions, grantResults);

            // Code 2 only comes from RequestPermissionsManually asking for both storage
            // permissions at once.
            if (requestCode == 2)
            {
                // On Android 13 and later, the write and read results are set to Granted before
                // the check below, so that check never sees them as denied.
                if (Xamarin.Essentials.DeviceInfo.Version.Major >= 13)
                {
                    if (permissions.Where(p => p.Equals(Manifest.Permission.WriteExternalStorage)).Any() ||
                        permissions.Where(p => p.Equals(Manifest.Permission.ReadExternalStorage)).Any())
                    {
                        int writeIndex = Array.IndexOf(permissions, Manifest.Permission.WriteExternalStorage);
                        int readIndex = Array.IndexOf(permissions, Manifest.Permission.ReadExternalStorage);

                        if (writeIndex != -1 && writeIndex < permissions.Length)
                        {
                            grantResults[writeIndex] = Permission.Granted;
                        }

                        if (readIndex != -1 && readIndex < permissions.Length)
                        {
                            grantResults[readIndex] = Permission.Granted;
                        }
                    }
                }

                // Runs only when the result count equals the pending list. It checks the first
                // requestCode entries, which is 2 here. For example, with write granted and read
                // denied, the list is reset and the method returns.
                if (grantResults.Length == _permission.Count)
                {
                    for (int i = 0; i < requestCode; i++)
                    {
                        if (grantResults[i] != Permission.Granted)
                        {
                            _permission = new List<string>();
                            return;
                        }
                    }
                }
            }
        }

        protected void HandleUnhandledException(object sender, UnhandledExceptionEventArgs args)
        {
        }

        /// <summary>
        /// Checks each storage permission and asks for all missing ones in one call. Any exception
        /// is logged, so startup goes on.
        /// </summary>
        private void RequestPermissionsManually()
        {
            try
            {
                if (ContextCompat.CheckSelfPermission(this, Manifest.Permission.WriteExternalStorage) != Permission.Granted)
                {
                    _permission.Add(Manifest.Permission.WriteExternalStorage);
                }
                if (ContextCompat.CheckSelfPermission(this, Manifest.Permission.ReadExternalStorage) != Permission.Granted)
                {
                    _permission.Add(Manifest.Permission.ReadExternalStorage);
                }
                if (_permission.Count > 0)
                {
                    var _permissions = _permission.ToArray();
                    RequestPermissions(_permissions, _permissions.Length);
                }
            }
            catch (Exception ex)
            {
                LoggingManager.Error(ex);
            }
        }

        protected override void OnResume()
        {
            base.OnResume();
            // Runs on every resume, including the first one after OnCreate, and is not awaited.
            GenericAuditSyncService.Instance.SyncOfflineStorageToOnline();

        }

        protected override void OnActivityResult(int requestCode, [GeneratedEnum] Result resultCode, Intent data)
        {
            base.OnActivityResult(requestCode, resultCode, data);

            // Code 100 completes the task waiting on the sign-in browser. The browser is fetched
            // as the container singleton, so it is the same instance that opened the flow.
            if (requestCode == 100)
            {
                try
                {
                    var browser = Evsavik.Helpers.SimpleInjector.Container.GetInstance<IBrowser>();
                    ((IAndroidBrowser)browser).FinaliseTaskCompletionSource();
                }
                catch (Exception ex)
                {
                    // A failure to finish the browser task is reported, not rethrown.
                    var appCenter = Evsavik.Helpers.SimpleInjector.Container.GetInstance<IAppCenterService>();
                    appCenter.TrackError(ex);
                }

            }
            else if (requestCode == Dependencies.FilePicker.PickFileRequestCode)
            {
                // Any other request code that matches the file picker gets the picked file's
                // result.
                Dependencies.FilePicker.OnPickFileResult(resultCode, data);
            }
        }

        private void InitIoCContainer()
        {
            // SimpleInjector locks the container on its first resolve and throws on later
            // registration, so a recreated activity skips registering again.
            if (Evsavik.Helpers.SimpleInjector.Container.IsLocked())
            {
                return;
            }

            //IoC for service used by this project
            Evsavik.Helpers.SimpleInjector.Container.Register<ICurrentActivityService, CurrentActivityService>(Lifestyle.Singleton);
            Evsavik.Helpers.SimpleInjector.Container.Register<IBrowser, ChromeCustomTabBrowser>(Lifestyle.Singleton);
            Evsavik.Helpers.SimpleInjector.Container.Register<IDeviceService, DeviceService>(Lifestyle.Singleton);
        }
    }

}
