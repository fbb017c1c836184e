// Stand-in for the NuGet package Microsoft.AppCenter (not served here): only the members this app calls.
namespace Microsoft.AppCenter
{
    using System;

    /// <summary>
    /// Telemetry service: nothing is sent or kept here.
    /// </summary>
    public static class AppCenter
    {
        public static void Start(string appSecret, params Type[] services)
        {
        }
    }
}
