// Stands in for Android.App.Activity (Mono.Android): the lifecycle methods are called by ActivityStack
// as Android calls them (OnCreate, OnStart, OnResume, OnPause, OnNewIntent, OnActivityResult, OnDestroy).
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Runtime;
using Android.Views;

namespace Android.App
{
    public class Activity : Context
    {
        readonly List<View> _views = new List<View>();
        ScreenOrientation _requestedOrientation = ScreenOrientation.Unspecified;

        public Intent Intent { get; set; }

        public Window Window { get; } = new Window();

        /// <summary>
        /// Locking the activity to an orientation turns the device's configuration to it.
        /// </summary>
        public ScreenOrientation RequestedOrientation
        {
            get { return _requestedOrientation; }
            set
            {
                _requestedOrientation = value;
                // Only Landscape and Portrait change the configuration here, and the activity is
                // never recreated, whereas Android by default destroys and recreates an activity
                // whose orientation configuration changes unless it declares that it handles that
                // change itself.
                if (value == ScreenOrientation.Landscape || value == ScreenOrientation.Portrait)
                {
                    Resources.Configuration.Orientation = value == ScreenOrientation.Landscape ? Android.Content.Res.Orientation.Landscape : Android.Content.Res.Orientation.Portrait;
                }
            }
        }

        public bool IsFinishing { get; internal set; }

        public bool IsDestroyed { get; internal set; }

        public bool IsResumed { get; internal set; }

        internal bool IsCreating { get; set; }

        #region Lifecycle

        /// <summary>
        /// These bodies are empty, so an override that skips the base call goes unnoticed here,
        /// whereas Android throws SuperNotCalledException when onCreate, onStart, onResume,
        /// onPause, onStop or onDestroy does not call through to the base.
        /// </summary>
        protected virtual void OnCreate(Bundle savedInstanceState)
        {
        }

        protected virtual void OnStart()
        {
        }

        protected virtual void OnResume()
        {
        }

        protected virtual void OnPause()
        {
        }

        protected virtual void OnStop()
        {
        }

        protected virtual void OnDestroy()
        {
        }

        protected virtual void OnNewIntent(Intent intent)
        {
        }

        protected virtual void OnActivityResult(int requestCode, [GeneratedEnum] Result resultCode, Intent data)
        {
        }

        public virtual void OnRequestPermissionsResult(int requestCode, string[] permissions, [GeneratedEnum] Permission[] grantResults)
        {
        }

        internal void PerformCreate(Bundle bundle) => OnCreate(bundle);
        internal void PerformStart() => OnStart();
        internal void PerformResume() => OnResume();
        internal void PerformPause() => OnPause();
        internal void PerformStop() => OnStop();
        internal void PerformDestroy() => OnDestroy();
        internal void PerformNewIntent(Intent intent) => OnNewIntent(intent);
        internal void PerformActivityResult(int requestCode, Result resultCode, Intent data) => OnActivityResult(requestCode, resultCode, data);

        #endregion

        public void StartActivityForResult(Intent intent, int requestCode)
        {
            ActivityStack.Start(intent, this, requestCode);
        }

        public virtual void Finish()
        {
            ActivityStack.Finish(this);
        }

        public virtual void OnBackPressed()
        {
            Finish();
        }

        /// <summary>
        /// The machine lets the app read and write its files, so every permission asked for is granted;
        /// the answer comes on the main thread, as Android's does.
        /// </summary>
        public void RequestPermissions(string[] permissions, int requestCode)
        {
            var grantResults = permissions.Select(p => Permission.Granted).ToArray();
            Looper.MainLooper.Post(() => OnRequestPermissionsResult(requestCode, permissions, grantResults));
        }

        public void SetContentView(View view)
        {
            _views.Clear();
            _views.Add(view);
        }

        public T FindViewById<T>(int id) where T : View
        {
            foreach (var view in _views)
            {
                var found = view.FindViewById(id);
                if (found is T typed)
                {
                    return typed;
                }
            }

            return null;
        }
    }
}
