using System;

namespace Evsavik.Interfaces
{
    /// <summary>
    /// Tells the IDownloader listeners whether the downloaded file was saved.
    /// </summary>
    public class DownloadEventArgs : EventArgs
    {
        public DownloadEventArgs(bool fileSaved)
        {
            FileSaved = fileSaved;
        }

        public bool FileSaved { get; }
    }
}
