/*
 * Declares services built partly on Xamarin.Essentials types. They cover page and screen
 * dimensions and density, device and application identity, display orientation and rotation, and
 * multi-file picking with a storage read-permission check. They also cover Base64 conversion of
 * picked files, the documents path, directory removal and creation, Base64 writes to disk, and
 * opening links in an overlay or an external window.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Evsavik.Models;
using Xamarin.Essentials;

namespace Evsavik.Interfaces
{
    public interface IXamarinService
    {
        double GetMainPageWidth();

        double GetMainPageHeight();

        double GetScreenWidthInPx();

        double GetScreenHeightInPx();

        double GetScreenDensity();

        string GetDeviceModel();

        string GetDeviceManufacturer();

        string GetDeviceName();

        string GetDeviceVersion();

        DevicePlatform GetDevicePlatform();

        DeviceIdiom GetDeviceIdiom();

        string GetApplicationVersion();

        DisplayOrientation GetDisplayOrientation();

        DisplayRotation GetDisplayRotation();

        Task<IList<FileResult>> PickMultipleFilesAsync(string title, IEnumerable<string> fileExtensions);

        /// <summary>
        /// The result pairs a bool with a string in a Tuple, so callers read them as Item1 and
        /// Item2 rather than named fields.
        /// </summary>
        Task<Tuple<bool, string>> VerifyStorageReadPermissionsAsync();

        Task<string> ConvertFileResultToBase64StringAsync(FileResult file);

        string GetMyDocumentPath();

        void RemoveDirectoryWhenExists(string path);

        void CreateDirectory(string path);

        Task WriteBase64ToDiskAsync(string path, string data);

        Task OpenBrowserLinkInOverlayAsync(string url);
			
        Task OpenBrowserLinkInExternalWindowAsync(string url);

    }
}
