// Stand-in for the NuGet package Xam.Plugin.Media (not served here): only the members this app calls.
namespace Plugin.Media.Abstractions
{
    /// <summary>
    /// A photo that was taken, kept as a file.
    /// </summary>
    public class MediaFile
    {
        public MediaFile(string path)
        {
            Path = path;
        }

        public string Path { get; }
    }
}
