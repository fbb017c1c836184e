// Stand-in for the NuGet package Xam.Plugin.Connectivity (not served here): only the members this app calls.
namespace Plugin.Connectivity
{
    using Plugin.Connectivity.Abstractions;

    public static class CrossConnectivity
    {
        public static IConnectivity Current { get; } = new ConnectivityImplementation();
    }
}
