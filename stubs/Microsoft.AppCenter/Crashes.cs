// Stand-in for the NuGet package Microsoft.AppCenter.Crashes (not served here): only the members this app calls.
namespace Microsoft.AppCenter.Crashes
{
    using System;
    using System.Collections.Generic;

    /// <summary>
    /// Telemetry service: errors are neither sent nor kept here.
    /// </summary>
    public static class Crashes
    {
        public static void TrackError(Exception exception, IDictionary<string, string> properties = null)
        {
        }
    }
}
