/*
 * Exposes static platform APIs as instance methods, so callers can depend on IXamarinService. Most
 * members return a single property. The file members work as a chain: PickMultipleFilesAsync
 * yields FileResults, ConvertFileResultToBase64StringAsync turns one of them into Base64 text, and
 * WriteBase64ToDiskAsync decodes such text back into a file, with the directory helpers preparing
 * the target folder under GetMyDocumentPath.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Evsavik.Interfaces;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace Evsavik.Implementations
{
    /// <summary>
    /// IXamarinService over Xamarin.Forms (main page size) and Xamarin.Essentials (device,
    /// display, files, permissions, browser).
    /// </summary>
    public class XamarinService : IXamarinService
    {
        public double GetMainPageWidth()
        {
            // In device-independent units; Xamarin.Forms reports -1 until the page has been laid
            // out.
            return Xamarin.Forms.Application.Current.MainPage.Width;
        }

        public double GetMainPageHeight()
        {
            return Xamarin.Forms.Application.Current.MainPage.Height;
        }

        public double GetScreenWidthInPx()
        {
            // In pixels: dividing by GetScreenDensity gives units, e.g. 1080 px at density 2.625
            // is about 411.
            return DeviceDisplay.MainDisplayInfo.Width;
        }

        public double GetScreenHeightInPx()
        {
            return DeviceDisplay.MainDisplayInfo.Height;
        }

        public double GetScreenDensity()
        {
            return DeviceDisplay.MainDisplayInfo.Density;
        }

        public string GetDeviceModel()
        {
            return DeviceInfo.Model;
        }

        public string GetDeviceManufacturer()
        {
            return DeviceInfo.Manufacturer;
        }

        public string GetDeviceName()
        {
            return DeviceInfo.Name;
        }

        public string GetDeviceVersion()
        {
            return DeviceInfo.VersionString;
        }

        public DevicePlatform GetDevicePlatform()
        {
            return DeviceInfo.Platform;
        }

        public DeviceIdiom GetDeviceIdiom()
        {
            return DeviceInfo.Idiom;
        }

        public string GetApplicationVersion()
        {
            return AppInfo.VersionString;
        }

        public DisplayOrientation GetDisplayOrientation()
        {
            return DeviceDisplay.MainDisplayInfo.Orientation;
        }

        public DisplayRotation GetDisplayRotation()
        {
            return DeviceDisplay.MainDisplayInfo.Rotation;
        }

        /// <summary>
        /// The extensions are the file types offered on every platform.
        /// </summary>
        public async Task<IList<FileResult>> PickMultipleFilesAsync(string title, IEnumerable<string> fileExtensions)
        {
            var options = new PickOptions { PickerTitle = title };
            // A null or empty list leaves FileTypes unset, so the picker offers all files.
            if (fileExtensions != null && fileExtensions.Any())
            {
                options.FileTypes = new FilePickerFileType(new Dictionary<DevicePlatform, IEnumerable<string>>
                {
                    { DevicePlatform.Android, fileExtensions },
                    { DevicePlatform.iOS, fileExtensions },
                    { DevicePlatform.UWP, fileExtensions }
                });
            }

            var files = await FilePicker.PickMultipleAsync(options);
            // PickMultipleAsync gives null when the user cancels; an empty list is returned
            // instead, so callers need no null check.
            return files?.ToList() ?? new List<FileResult>();
        }

        /// <summary>
        /// Asks for the permission when it is not granted yet. Item1 tells whether it is granted,
        /// Item2 is the permission status.
        /// </summary>
        public async Task<Tuple<bool, string>> VerifyStorageReadPermissionsAsync()
        {
            var status = await Permissions.CheckStatusAsync<Permissions.StorageRead>();
            // The permission is requested only when the current status is not Granted.
            if (status != PermissionStatus.Granted)
            {
                status = await Permissions.RequestAsync<Permissions.StorageRead>();
            }
            // Item2 is the enum name, e.g. "Denied".
            return new Tuple<bool, string>(status == PermissionStatus.Granted, status.ToString());
        }

        public async Task<string> ConvertFileResultToBase64StringAsync(FileResult file)
        {
            using (var stream = await file.OpenReadAsync())
            using (var memoryStream = new MemoryStream())
            {
                await stream.CopyToAsync(memoryStream);
                // The whole file is held in memory, and Base64 adds a third: a 3 MB file becomes a
                // 4 MB string.
                return Convert.ToBase64String(memoryStream.ToArray());
            }
        }

        public string GetMyDocumentPath()
        {
            // Resolves SpecialFolder.Personal.
            return System.Environment.GetFolderPath(System.Environment.SpecialFolder.Personal);
        }

        public void RemoveDirectoryWhenExists(string path)
        {
            if (Directory.Exists(path))
            {
                // Passing true deletes the contents as well; without it, a non-empty directory
                // would throw IOException.
                Directory.Delete(path, true);
            }
        }

        public void CreateDirectory(string path)
        {
            // Does nothing if the directory already exists and creates any missing parent folders.
            Directory.CreateDirectory(path);
        }

        public async Task WriteBase64ToDiskAsync(string path, string data)
        {
            // Invalid Base64 throws FormatException here, before the file is opened, so no file is
            // created in that case.
            byte[] bytes = Convert.FromBase64String(data);
            // FileMode.Create replaces an existing file and truncates it.
            using (var fileStream = new FileStream(path, FileMode.Create, FileAccess.Write))
            {
                await fileStream.WriteAsync(bytes, 0, bytes.Length);
            }
        }

        public Task OpenBrowserLinkInOverlayAsync(string url)
        {
            // SystemPreferred opens an in-app browser where the platform has one; the next method
            // hands the link to the separate browser app instead.
            return Browser.OpenAsync(url, BrowserLaunchMode.SystemPreferred);
        }

        public Task OpenBrowserLinkInExternalWindowAsync(string url)
        {
            return Browser.OpenAsync(url, BrowserLaunchMode.External);
        }
    }
}
