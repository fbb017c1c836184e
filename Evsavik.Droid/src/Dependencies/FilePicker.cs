/*
 * Implements the app's file service on Android and registers it with the Xamarin.Forms
 * DependencyService. Every name goes through GetPath: a rooted path is used as given, and a
 * relative name is placed under the local folder that ISqLite reports. WriteBytes creates any
 * missing folders before it writes. Opening a file turns its path into a file URI and starts a
 * view intent, and any failure is only logged. PickFile starts the document picker and stores a
 * TaskCompletionSource in a static field, and OnPickFileResult later completes it, so each new
 * pick replaces the one before and only the latest is completed.
 */
using System;
using System.IO;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Evsavik.Droid.Dependencies;
using Evsavik.Helpers;
using Evsavik.Interfaces;
using Evsavik.Models.FilePicker;
using Plugin.CurrentActivity;
using Xamarin.Forms;

[assembly: Dependency(typeof(FilePicker))]
namespace Evsavik.Droid.Dependencies
{
    /// <summary>
    /// Files are written to the app's local folder (ISqLite.GetLocalPath) and opened in the viewer
    /// that the device offers for them; picking a file goes through the device's document picker.
    /// </summary>
    public class FilePicker : IFilePicker
    {
        /// <summary>
        /// The action for the document picker; PickFile adds the OPENABLE category to it, so only
        /// content that can be opened as a stream is offered.
        /// </summary>
        private const string ActionGetContent = "android.intent.action.GET_CONTENT";
        /// <summary>
        /// The request code given to StartActivityForResult; it is public so the receiving side can
        /// tell this result apart from others.
        /// </summary>
        public const int PickFileRequestCode = 1001;

        /// <summary>
        /// The field is static because OnPickFileResult is static and has no instance; TrySetResult
        /// means a result that arrives after completion is ignored.
        /// </summary>
        private static TaskCompletionSource<FileData> _pickFileTask;

        public void OpenFile(string fileToOpen)
        {
            try
            {
                // For example, "report.pdf" becomes the local folder joined with "report.pdf", and
                // Uri.AbsoluteUri then turns that rooted path into a file URI string.
                var path = GetPath(fileToOpen);
                var intent = new Intent(Intent.ActionView, Android.Net.Uri.Parse(new Uri(path).AbsoluteUri));
                CrossCurrentActivity.Current.Activity.StartActivity(intent);
            }
            catch (Exception ex)
            {
                // A failure, such as no app to view the file, is logged and swallowed, so the
                // caller gets no signal.
                LoggingManager.Error(ex);
            }
        }

        public void OpenFile(FileData fileToOpen)
        {
            // When bytes are present, they are written first so that the viewer finds the file;
            // without bytes, the file must already be on disk.
            if (fileToOpen.DataArray != null)
            {
                WriteBytes(fileToOpen.DataArray, GetPath(fileToOpen.FilePath ?? fileToOpen.FileName));
            }

            // The same FilePath-then-FileName key is used here as in the write above, so the
            // written path and the opened path match.
            OpenFile(fileToOpen.FilePath ?? fileToOpen.FileName);
        }

        public Task<FileData> PickFile()
        {
            _pickFileTask = new TaskCompletionSource<FileData>();
            var intent = new Intent(ActionGetContent);
            intent.AddCategory("android.intent.category.OPENABLE");
            // The returned task stays pending until OnPickFileResult completes it.
            CrossCurrentActivity.Current.Activity.StartActivityForResult(intent, PickFileRequestCode);
            return _pickFileTask.Task;
        }

        /// <summary>
        /// The document picker's result, handed on by MainActivity.OnActivityResult.
        /// </summary>
        public static void OnPickFileResult(Result resultCode, Intent data)
        {
            try
            {
                // A cancel, or a result with no URI, completes the task with null instead of
                // faulting it, so callers test for null.
                if (resultCode != Result.Ok || data?.Data == null)
                {
                    _pickFileTask?.TrySetResult(null);
                    return;
                }

                var path = new Uri(data.DataString).LocalPath;
                // The whole file is read into memory here, and any read error goes to the catch
                // below.
                _pickFileTask?.TrySetResult(new FileData
                {
                    FileName = Path.GetFileName(path),
                    FilePath = path,
                    DataArray = File.ReadAllBytes(path)
                });
            }
            catch (Exception ex)
            {
                LoggingManager.Error(ex);
                // The task is completed even after an exception, so the awaiting caller is not
                // left waiting.
                _pickFileTask?.TrySetResult(null);
            }
        }

        public Task<bool> SaveFile(FileData fileToSave)
        {
            try
            {
                // A null DataArray makes File.WriteAllBytes throw, and the catch turns that into
                // false.
                WriteBytes(fileToSave.DataArray, GetPath(fileToSave.FilePath ?? fileToSave.FileName));
                return Task.FromResult(true);
            }
            catch (Exception ex)
            {
                LoggingManager.Error(ex);
                return Task.FromResult(false);
            }
        }

        public bool CheckFile(string fileName)
        {
            // The name is resolved the same way as for writes, so a relative name is checked in
            // the local folder.
            return File.Exists(GetPath(fileName));
        }

        public Task<string> WriteBytesToFile(byte[] fileBytes, string fileFullPath, string DataString = null)
        {
            var path = GetPath(fileFullPath);
            // The byte array wins; when it is null, DataString must be Base64. There is no catch,
            // so a bad or null string throws to the caller.
            WriteBytes(fileBytes ?? Convert.FromBase64String(DataString), path);
            return Task.FromResult(path);
        }

        public void OpenFileinPreviewer(string filePath)
        {
            OpenFile(filePath);
        }

        private static string GetPath(string fileName)
        {
            // For example, "a.pdf" becomes the local path joined with "a.pdf", while
            // "/sdcard/a.pdf" stays unchanged.
            return Path.IsPathRooted(fileName) ? fileName : Path.Combine(DependencyService.Get<ISqLite>().GetLocalPath(), fileName);
        }

        private static void WriteBytes(byte[] fileBytes, string path)
        {
            // This creates any missing parent folders and does nothing when they already exist.
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            File.WriteAllBytes(path, fileBytes);
        }
    }
}
