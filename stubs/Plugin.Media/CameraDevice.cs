// Stand-in for the NuGet package Xam.Plugin.Media (not served here): only the members this app calls.
namespace Plugin.Media.Abstractions
{
    public enum CameraDevice
    {
        Rear,
        Front
    }
}
