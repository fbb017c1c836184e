// Stand-in for an activity of another app (a browser tab ...) that the app started: the host answers the
// intent and calls Finish, which hands the result back to the requester as Android does (and to whoever
// waits on Finished, as a registered activity-result callback).
using System;
using Android.Content;

namespace Android.App
{
    public class ExternalActivity
    {
        internal ExternalActivity(Intent intent, Activity requester, int requestCode)
        {
            Intent = intent;
            Requester = requester;
            RequestCode = requestCode;
        }

        public event Action<Result, Intent> Finished;

        public Intent Intent { get; }

        public Activity Requester { get; }

        /// <summary>
        /// The request code given to StartActivityForResult, or -1 for a plain StartActivity.
        /// </summary>
        public int RequestCode { get; }

        public void Finish(Result resultCode = Result.Canceled, Intent data = null)
        {
            ActivityStack.FinishExternal(this, resultCode, data);
        }

        internal void RaiseFinished(Result resultCode, Intent data)
        {
            Finished?.Invoke(resultCode, data);
        }
    }
}
