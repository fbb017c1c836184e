// Stand-in for the NuGet package Xam.Plugin.Media (not served here): only the members this app calls.
namespace Plugin.Media
{
    using System.Threading.Tasks;
    using Plugin.Media.Abstractions;

    /// <summary>
    /// The shared code's build has no camera: none is available, and no photo is taken (the Android part,
    /// Android/MediaImplementation.cs, has the device's).
    /// </summary>
    public class MediaImplementation : IMedia
    {
        public Task<bool> Initialize()
        {
            return Task.FromResult(true);
        }

        public bool IsCameraAvailable
        {
            get { return false; }
        }

        public bool IsTakePhotoSupported
        {
            get { return false; }
        }

        public Task<MediaFile> TakePhotoAsync(StoreCameraMediaOptions options)
        {
            return Task.FromResult<MediaFile>(null);
        }
    }
}
