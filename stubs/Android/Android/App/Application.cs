// Stands in for Android.App.Application (Mono.Android): the application context. DataDirectory is the
// app's private files folder (the launcher may point it elsewhere); it defaults to the folder that
// Environment.SpecialFolder.Personal gives, as on Android.
using System;

namespace Android.App
{
    public class Application : Android.Content.Context
    {
        static string _dataDirectory;

        public static Android.Content.Context Context { get; } = new Application();

        public static string DataDirectory
        {
            get
            {
                var path = _dataDirectory ?? Environment.GetFolderPath(Environment.SpecialFolder.Personal);
                System.IO.Directory.CreateDirectory(path);
                return path;
            }
            set
            {
                _dataDirectory = value;
            }
        }

        public override Android.Content.Context ApplicationContext => this;
    }
}
