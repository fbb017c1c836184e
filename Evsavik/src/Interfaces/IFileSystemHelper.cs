/*
 * Declares file-system helpers: copying image bytes into a folder, building relative or full paths
 * from a category id and image name, checking whether a file exists, and reading or writing raw
 * bytes.
 */
namespace Evsavik.Interfaces
{
    public interface IFileSystemHelper
    {
        string CopyFileToFolder(byte[] resizedImage, string folderPath, string imageFileName);
        string GetFullPath(string categoryId, string imageName);
        string GetFullPath(string relativePath);
        string GetPersonalFolder();
        string GetRelativePath(string categoryId, string imageName);
        bool IsFileExisting(string imagePath);
        byte[] ReadAllBytes(string imageUrl);
        void WriteBytesToFile(byte[] fileBytes, string fileFullPath);
    }
}
