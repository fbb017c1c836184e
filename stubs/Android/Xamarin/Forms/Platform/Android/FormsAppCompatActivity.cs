// Stands in for Xamarin.Forms.Platform.Android.FormsAppCompatActivity: LoadApplication makes the app's
// MainPage the screen (see PagePresenter) and the activity's lifecycle drives the application's
// (SendStart, SendSleep, SendResume) and the back button.
using System;
using Android.OS;
using AndroidX.AppCompat.App;

namespace Xamarin.Forms.Platform.Android
{
    public class FormsAppCompatActivity : AppCompatActivity
    {
        Application _application;
        bool _started;
        bool _paused;

        public static int ToolbarResource { get; set; }

        public static int TabLayoutResource { get; set; }

        /// <summary>
        /// The application the last LoadApplication showed.
        /// </summary>
        public static Application CurrentApplication { get; private set; }

        /// <summary>
        /// What shows the application's pages.
        /// </summary>
        public static PagePresenter Presenter { get; private set; }

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
        }

        protected void LoadApplication(Application application)
        {
            if (!Forms.IsInitialized)
            {
                throw new InvalidOperationException("Call Forms.Init (Activity, Bundle) before this");
            }

            _application = application ?? throw new ArgumentNullException(nameof(application));
            Application.SetCurrentApplication(application);
            CurrentApplication = application;
            Presenter?.Dispose();
            Presenter = new PagePresenter(application, this);
        }

        protected override void OnStart()
        {
            base.OnStart();
            if (!_started)
            {
                _started = true;
                _application?.SendStart();
            }
        }

        protected override void OnResume()
        {
            base.OnResume();
            if (_paused)
            {
                _paused = false;
                _application?.SendResume();
            }
        }

        protected override void OnPause()
        {
            base.OnPause();
            _paused = true;
            _application?.SendSleep();
        }

        /// <summary>
        /// Back goes to the pages first (a modal page, the navigation stack); when they do not take it,
        /// the activity closes, as on Android.
        /// </summary>
        public override void OnBackPressed()
        {
            if (Presenter != null && Presenter.SendBackButtonPressed())
            {
                return;
            }

            base.OnBackPressed();
        }
    }
}
