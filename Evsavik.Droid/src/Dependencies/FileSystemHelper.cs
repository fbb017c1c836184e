/*
 * Keeps files under the app's Personal folder, which GetFullPath and CopyFileToFolder use as their
 * root. Relative paths take the form categoryId/imageName. IsFileExisting, ReadAllBytes and
 * WriteBytesToFile use a path exactly as given, so callers pass a full path built by GetFullPath.
 */
using System.IO;
using Evsavik.Droid.Dependencies;
using Evsavik.Interfaces;
using Xamarin.Forms;

[assembly: Dependency(typeof(FileSystemHelper))]
namespace Evsavik.Droid.Dependencies
{
    /// <summary>
    /// Files live under the app's private folder (the same folder as the local database); relative
    /// paths are category id plus image name.
    /// </summary>
    public class FileSystemHelper : IFileSystemHelper
    {
        public string CopyFileToFolder(byte[] resizedImage, string folderPath, string imageFileName)
        {
            // folderPath is relative to the Personal folder; if it is rooted, Path.Combine returns
            // folderPath alone.
            var folder = Path.Combine(GetPersonalFolder(), folderPath);
            // Directory.CreateDirectory has no effect when the folder already exists.
            Directory.CreateDirectory(folder);
            var fullPath = Path.Combine(folder, imageFileName);
            File.WriteAllBytes(fullPath, resizedImage);
            return fullPath;
        }

        public string GetFullPath(string categoryId, string imageName)
        {
            // For example, ("12", "a.jpg") gives Personal/12/a.jpg.
            return GetFullPath(GetRelativePath(categoryId, imageName));
        }

        public string GetFullPath(string relativePath)
        {
            return Path.Combine(GetPersonalFolder(), relativePath);
        }

        public string GetPersonalFolder()
        {
            return System.Environment.GetFolderPath(System.Environment.SpecialFolder.Personal);
        }

        public string GetRelativePath(string categoryId, string imageName)
        {
            return Path.Combine(categoryId, imageName);
        }

        public bool IsFileExisting(string imagePath)
        {
            return File.Exists(imagePath);
        }

        public byte[] ReadAllBytes(string imageUrl)
        {
            return File.ReadAllBytes(imageUrl);
        }

        public void WriteBytesToFile(byte[] fileBytes, string fileFullPath)
        {
            // Missing parent folders are created so that the write does not fail on a new category
            // folder.
            Directory.CreateDirectory(Path.GetDirectoryName(fileFullPath));
            File.WriteAllBytes(fileFullPath, fileBytes);
        }
    }
}
