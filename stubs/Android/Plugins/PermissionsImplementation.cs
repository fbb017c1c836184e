// Stands in for Plugin.Permissions.PermissionsImplementation (Plugin.Permissions, Android part): the
// plug-in's own permission requests end in OnRequestPermissionsResult; none is made here (the shared
// code asks the plug-in for no permission), so there is nothing to complete.
using Android.Content.PM;

namespace Plugin.Permissions
{
    public class PermissionsImplementation
    {
        public static PermissionsImplementation Current { get; } = new PermissionsImplementation();

        public void OnRequestPermissionsResult(int requestCode, string[] permissions, Permission[] grantResults)
        {
        }
    }
}
