/*
 * Declares file operations over paths or FileData objects: opening, picking, saving, checking a
 * file name, writing bytes to a path and opening a path in a previewer.
 */
using System.Threading.Tasks;
using Evsavik.Models.FilePicker;
using Xamarin.Essentials;

namespace Evsavik.Interfaces
{
    public interface IFilePicker
    {
        void OpenFile(string fileToOpen);
        void OpenFile(FileData fileToOpen);
        Task<FileData> PickFile();
        Task<bool> SaveFile(FileData fileToSave);
        bool CheckFile(string fileName);
        /// <summary>
        /// DataString is optional and defaults to null, so callers may pass only bytes and path.
        /// </summary>
        Task<string> WriteBytesToFile(byte[] fileBytes, string fileFullPath, string DataString = null);
        void OpenFileinPreviewer(string filePath);

    }
}
