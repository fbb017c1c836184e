/*
 * Gives the shared code SQLite connections, sync and async, to one database file in the app's
 * personal folder, plus an app-specific external folder for documents.
 */
using System;
using System.IO;
using SQLite;
using Evsavik.Interfaces;
using Xamarin.Forms;
using Evsavik.Droid;
using Android.App;
using Evsavik.Helpers;

[assembly: Dependency(typeof(SqLiteAndroid))]

namespace Evsavik.Droid
{
    public class SqLiteAndroid : ISqLite
    {
        /// <summary>
        /// Opens a new connection on each call. On any exception it logs and returns null, so
        /// callers must check the result.
        /// </summary>
        public SQLiteConnection GetConnection()
        {

            try
            {
                LoggingManager.Enter();

                // The sync and async methods must use the same name so both open the same
                // database.
                var dbFileName = "AccMobileApp00098";

                var dbPath = Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.Personal), dbFileName);
                var connection = new SQLiteConnection(dbPath);

                LoggingManager.Exit();

                return connection;
            }
            catch (Exception e)
            {
                LoggingManager.Error(e);
                return null;
            }
        }

        public SQLiteAsyncConnection GetAsyncConnection()
        {

            try
            {
                LoggingManager.Enter();

                var dbFileName = "AccMobileApp00098";

                var dbPath = Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.Personal), dbFileName);
                var asyncConnection = new SQLiteAsyncConnection(dbPath);

                LoggingManager.Exit();

                return asyncConnection;
            }
            catch (Exception e)
            {
                LoggingManager.Error(e);
                return null;
            }
        }

        /// <summary>
        /// Builds the path under the app's external files directory; CreateDirectory has no effect
        /// if the folder already exists.
        /// </summary>
        public string GetLocalPath()
        {
            var docsPath = Path.Combine(Android.App.Application.Context.GetExternalFilesDir("").AbsolutePath, "Contoso Care Compliance");
            Directory.CreateDirectory(docsPath);
            return docsPath;
        }
    }
}
