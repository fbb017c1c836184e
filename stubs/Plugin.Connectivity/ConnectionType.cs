// Stand-in for the NuGet package Xam.Plugin.Connectivity (not served here): only the members this app calls.
namespace Plugin.Connectivity.Abstractions
{
    /// <summary>
    /// Kind of a network connection that is up.
    /// </summary>
    public enum ConnectionType
    {
        Cellular,
        WiFi,
        Desktop,
        Other
    }
}
