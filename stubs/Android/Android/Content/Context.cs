// Stands in for Android.Content.Context (Mono.Android): resources, files and starting activities.
using System;
using Android.App;
using Android.Content.PM;
using Android.Content.Res;
using Android.Graphics.Drawables;

namespace Android.Content
{
    public abstract class Context : Java.Lang.Object
    {
        public const string ConnectivityService = "connectivity";

        public virtual Resources Resources => Resources.Device;

        public virtual Resources.Theme Theme { get; } = new Resources.Theme();

        public virtual Context ApplicationContext => Application.Context;

        public virtual Java.IO.File FilesDir => new Java.IO.File(Application.DataDirectory);

        public virtual Java.IO.File GetExternalFilesDir(string type)
        {
            var path = System.IO.Path.Combine(Android.OS.Environment.ExternalStorageDirectory.AbsolutePath, "Android", "data", "files", type ?? "");
            System.IO.Directory.CreateDirectory(path);
            return new Java.IO.File(path);
        }

        public virtual string PackageName => PackageManager.Package.PackageName;

        public PackageManager PackageManager => PackageManager.Device;

        public Java.Lang.Object GetSystemService(string name)
        {
            // Every name but the connectivity service gives null here; Android returns its service
            // for each known name.
            return name == ConnectivityService ? new Android.Net.ConnectivityManager() : null;
        }

        public Drawable GetDrawable(int id)
        {
            // Any id gives a drawable here; Android throws for an unknown one.
            return new Drawable { ResourceId = id };
        }

        public void StartActivity(Type type)
        {
            StartActivity(new Intent(this, type));
        }

        public virtual void StartActivity(Intent intent)
        {
            ActivityStack.Start(intent, this as Activity, null);
        }
    }
}
