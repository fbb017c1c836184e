// Stand-in for the NuGet package Xam.Plugin.Media (not served here): only the members this app calls.
namespace Plugin.Media.Abstractions
{
    public class StoreCameraMediaOptions
    {
        public CameraDevice DefaultCamera { get; set; }

        public PhotoSize PhotoSize { get; set; }

        /// <summary>
        /// Percent of the full size, used when PhotoSize is Custom.
        /// </summary>
        public int CustomPhotoSize { get; set; }

        /// <summary>
        /// JPEG quality, 0 to 100.
        /// </summary>
        public int CompressionQuality { get; set; }

        public bool SaveToAlbum { get; set; }
    }
}
