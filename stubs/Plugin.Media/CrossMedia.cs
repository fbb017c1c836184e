// Stand-in for the NuGet package Xam.Plugin.Media (not served here): only the members this app calls.
namespace Plugin.Media
{
    using Plugin.Media.Abstractions;

    public static class CrossMedia
    {
        public static IMedia Current { get; } = new MediaImplementation();
    }
}
