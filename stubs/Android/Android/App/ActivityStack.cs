// Stands in for Android's activity manager (the task's back stack): starts activities by class or by
// intent filter, honours LaunchMode and NoHistory, and runs the lifecycle as Android would. Intents that
// no activity of the app answers (the browser, a custom tab ...) are recorded as ExternalActivity; the
// host answers them and calls ExternalActivity.Finish to come back.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Android.Content;
using Android.Content.PM;

namespace Android.App
{
    public static class ActivityStack
    {
        static readonly List<Activity> _activities = new List<Activity>();
        static readonly List<ExternalActivity> _external = new List<ExternalActivity>();

        /// <summary>
        /// Raised when the app starts something outside itself (a browser tab ...).
        /// </summary>
        public static event Action<ExternalActivity> ExternalActivityStarted;

        public static IReadOnlyList<Activity> Activities => _activities.ToList();

        public static IReadOnlyList<ExternalActivity> ExternalActivities => _external.ToList();

        public static Activity Top => _activities.LastOrDefault(a => !a.IsDestroyed);

        /// <summary>
        /// Starts the activity the app marks MainLauncher, as the home screen does.
        /// </summary>
        public static Activity LaunchMain(Assembly assembly)
        {
            var type = assembly.GetTypes().First(t => typeof(Activity).IsAssignableFrom(t) && t.GetCustomAttribute<ActivityAttribute>()?.MainLauncher == true);
            return Start(new Intent(Application.Context, type), null, null);
        }

        public static Activity Start(Intent intent, Activity from, int? requestCode)
        {
            var type = intent.ComponentType ?? Resolve(intent);
            if (type == null)
            {
                var external = new ExternalActivity(intent, from, requestCode ?? -1);
                _external.Add(external);
                if (from != null)
                {
                    Pause(from);
                }

                ExternalActivityStarted?.Invoke(external);
                return null;
            }

            var attribute = type.GetCustomAttribute<ActivityAttribute>();
            var mode = attribute?.LaunchMode ?? LaunchMode.Multiple;
            var existing = _activities.LastOrDefault(a => a.GetType() == type && !a.IsDestroyed && !a.IsFinishing);
            if (existing != null && (mode == LaunchMode.SingleTask || mode == LaunchMode.SingleInstance || (mode == LaunchMode.SingleTop && existing == Top)))
            {
                BringToFront(existing, intent);
                return existing;
            }

            var activity = (Activity)Activator.CreateInstance(type);
            activity.Intent = intent;
            var previous = Top;
            if (previous != null)
            {
                // The covered activity is only paused and never stopped here, whereas Android also
                // stops an activity once a new one fully covers it.
                Pause(previous);
            }

            _activities.Add(activity);
            activity.IsCreating = true;
            try
            {
                activity.PerformCreate(null);
            }
            finally
            {
                activity.IsCreating = false;
            }

            if (activity.IsFinishing)
            {
                // An activity that finishes during OnCreate still gets OnStop before OnDestroy
                // here, whereas Android calls only onDestroy in that case.
                Destroy(activity);
            }
            else if (!activity.IsDestroyed && Top == activity)
            {
                activity.PerformStart();
                Resume(activity);
            }

            // An activity marked NoHistory is finished once another one covers it.
            if (previous != null && !previous.IsDestroyed && Top != previous && previous.GetType().GetCustomAttribute<ActivityAttribute>()?.NoHistory == true)
            {
                Destroy(previous);
            }

            ResumeTop();
            return activity;
        }

        /// <summary>
        /// The user leaves the app (the home button, another app): the activity on top pauses and stops.
        /// </summary>
        public static void MoveTaskToBack()
        {
            var top = Top;
            if (top != null && top.IsResumed)
            {
                Pause(top);
                top.PerformStop();
            }
        }

        /// <summary>
        /// The user comes back to the app: the activity on top starts and resumes.
        /// </summary>
        public static void MoveTaskToFront()
        {
            var top = Top;
            if (top != null && !top.IsResumed)
            {
                // Android calls onRestart before onStart when a stopped activity comes back; this
                // stub has no such callback.
                top.PerformStart();
                ResumeTop();
            }
        }

        internal static void Finish(Activity activity)
        {
            activity.IsFinishing = true;
            if (activity.IsCreating)
            {
                return;
            }

            Destroy(activity);
            ResumeTop();
        }

        internal static void FinishExternal(ExternalActivity external, Result resultCode, Intent data)
        {
            if (!_external.Remove(external))
            {
                return;
            }

            var requester = external.Requester;
            if (requester != null && !requester.IsDestroyed && external.RequestCode >= 0)
            {
                requester.PerformActivityResult(external.RequestCode, resultCode, data);
            }

            external.RaiseFinished(resultCode, data);

            ResumeTop();
        }

        static void BringToFront(Activity activity, Intent intent)
        {
            var index = _activities.IndexOf(activity);
            foreach (var above in _activities.Skip(index + 1).Reverse().ToList())
            {
                Destroy(above);
            }

            // What the activity started outside the app sat above it, so it is closed too.
            foreach (var external in _external.Where(e => e.Requester == activity).ToList())
            {
                FinishExternal(external, Result.Canceled, null);
            }

            activity.Intent = intent;
            // The activity is not paused before OnNewIntent here, and one that is already resumed
            // gets no new OnResume, whereas Android always pauses an activity before delivering a
            // new intent and resumes it afterwards.
            activity.PerformNewIntent(intent);
            Resume(activity);
        }

        static Type Resolve(Intent intent)
        {
            var scheme = intent.Data?.Scheme;
            var host = intent.Data?.Host;
            foreach (var assembly in AppDomain.CurrentDomain.GetAssemblies())
            {
                Type[] types;
                try
                {
                    types = assembly.GetTypes();
                }
                catch (ReflectionTypeLoadException ex)
                {
                    types = ex.Types.Where(t => t != null).ToArray();
                }

                foreach (var type in types.Where(t => typeof(Activity).IsAssignableFrom(t)))
                {
                    foreach (var filter in type.GetCustomAttributes<IntentFilterAttribute>())
                    {
                        if (filter.Actions.Contains(intent.Action)
                            && (filter.DataScheme == null || string.Equals(filter.DataScheme, scheme, StringComparison.OrdinalIgnoreCase))
                            && (filter.DataHost == null || string.Equals(filter.DataHost, host, StringComparison.OrdinalIgnoreCase)))
                        {
                            return type;
                        }
                    }
                }
            }

            return null;
        }

        static void Resume(Activity activity)
        {
            if (activity.IsResumed || activity.IsDestroyed)
            {
                return;
            }

            activity.IsResumed = true;
            activity.PerformResume();
        }

        static void Pause(Activity activity)
        {
            if (!activity.IsResumed)
            {
                return;
            }

            activity.IsResumed = false;
            activity.PerformPause();
        }

        static void Destroy(Activity activity)
        {
            if (activity.IsDestroyed)
            {
                return;
            }

            Pause(activity);
            activity.IsFinishing = true;
            activity.PerformStop();
            activity.IsDestroyed = true;
            _activities.Remove(activity);
            activity.PerformDestroy();
        }

        static void ResumeTop()
        {
            var top = Top;
            if (top != null && !top.IsCreating && !top.IsFinishing && !_external.Any(e => e.Requester == top))
            {
                Resume(top);
            }
        }
    }
}
