// Stands in for Android.Content.PM.PackageManager (Mono.Android): the installed package is described by
// the AndroidManifest.xml beside the app's assemblies (package, versionName, versionCode).
using System;
using System.IO;
using System.Xml.Linq;

namespace Android.Content.PM
{
    public class PackageManager : Java.Lang.Object
    {
        static readonly Lazy<PackageInfo> _package = new Lazy<PackageInfo>(ReadManifest);

        public static PackageManager Device { get; } = new PackageManager();

        internal static PackageInfo Package => _package.Value;

        public PackageInfo GetPackageInfo(string packageName, PackageInfoFlags flags)
        {
            // Only the app's own package is known, and the flags are ignored; Android also finds
            // other installed packages and fills fields by flag.
            if (packageName != Package.PackageName)
            {
                throw new NameNotFoundException(packageName);
            }

            return Package;
        }

        static PackageInfo ReadManifest()
        {
            var path = Path.Combine(AppContext.BaseDirectory, "AndroidManifest.xml");
            if (!File.Exists(path))
            {
                return new PackageInfo { PackageName = "", VersionName = "", LongVersionCode = 0 };
            }

            XNamespace android = "http://schemas.android.com/apk/res/android";
            var manifest = XDocument.Load(path).Root;
            long.TryParse((string)manifest.Attribute(android + "versionCode"), out var versionCode);
            return new PackageInfo
            {
                PackageName = (string)manifest.Attribute("package") ?? "",
                VersionName = (string)manifest.Attribute(android + "versionName") ?? "",
                LongVersionCode = versionCode
            };
        }

        public class NameNotFoundException : Exception
        {
            public NameNotFoundException(string name) : base(name)
            {
            }
        }
    }

    public class PackageInfo : Java.Lang.Object
    {
        public string PackageName { get; set; }

        public string VersionName { get; set; }

        public long LongVersionCode { get; set; }
    }

    [Flags]
    public enum PackageInfoFlags
    {
        None = 0
    }
}
