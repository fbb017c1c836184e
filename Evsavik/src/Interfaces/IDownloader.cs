/*
 * Declares a download of a URL into a folder that reports success, plus an event carrying
 * DownloadEventArgs.
 */
using System;
using System.Threading.Tasks;

namespace Evsavik.Interfaces
{
    public interface IDownloader
    {
        Task<bool> DownloadFile(string url, string folder);
        event EventHandler<DownloadEventArgs> OnFileDownloaded;
    }
}
