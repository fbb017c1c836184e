// Stands in for AndroidX.Core.Content.ContextCompat (AndroidX.Core): the machine lets the app use its
// files, so every permission counts as granted.
using Android.Content;
using Android.Content.PM;

namespace AndroidX.Core.Content
{
    public static class ContextCompat
    {
        public static Permission CheckSelfPermission(Context context, string permission)
        {
            return Permission.Granted;
        }
    }
}
