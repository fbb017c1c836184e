// Stand-in for the NuGet package Microsoft.AppCenter.Analytics (not served here): only the members this app calls.
namespace Microsoft.AppCenter.Analytics
{
    using System.Collections.Generic;
    using System.Threading.Tasks;

    /// <summary>
    /// Telemetry service: events are neither sent nor kept here.
    /// </summary>
    public static class Analytics
    {
        public static Task SetEnabledAsync(bool enabled)
        {
            return Task.CompletedTask;
        }

        public static void TrackEvent(string name, IDictionary<string, string> properties = null)
        {
        }
    }
}
