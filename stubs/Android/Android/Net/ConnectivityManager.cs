// Stands in for Android.Net.ConnectivityManager (Mono.Android): the network state is the machine's (an
// interface that is up, loopback included, since the app's servers may be on this machine), unless the
// environment variable ANDROID_OFFLINE is 1 or true, read at each check, which puts the device offline.
// While offline the process's HTTP requests fail as on a device without network (ApplyToHttp).
using System;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.NetworkInformation;

namespace Android.Net
{
    public class ConnectivityManager : Java.Lang.Object
    {
        public const string OfflineVariable = "ANDROID_OFFLINE";

        static bool _appliedToHttp;

        /// <summary>The device's network is switched off (ANDROID_OFFLINE is 1 or true).</summary>
        public static bool IsOffline
        {
            get
            {
                var offline = Environment.GetEnvironmentVariable(OfflineVariable);
                return offline == "1" || string.Equals(offline, "true", StringComparison.OrdinalIgnoreCase);
            }
        }

        /// <summary>
        /// Makes the HTTP requests of this process (HttpClients made after this call) fail while the device is
        /// offline, as they do on a device without network; online they go as before.
        /// </summary>
        public static void ApplyToHttp()
        {
            if (!_appliedToHttp)
            {
                _appliedToHttp = true;
                HttpClient.DefaultProxy = new OfflineProxy(HttpClient.DefaultProxy);
            }
        }

        public NetworkInfo ActiveNetworkInfo
        {
            get
            {
                if (IsOffline)
                {
                    return null;
                }

                var up = NetworkInterface.GetAllNetworkInterfaces().Any(n => n.OperationalStatus == OperationalStatus.Up || n.NetworkInterfaceType == NetworkInterfaceType.Loopback);
                return up ? new NetworkInfo(true) : null;
            }
        }
    }

    public class NetworkInfo : Java.Lang.Object
    {
        public NetworkInfo(bool isConnected)
        {
            IsConnected = isConnected;
        }

        public bool IsConnected { get; }
    }

    /// <summary>
    /// Sends every request to a closed local port while the device is offline (the request fails with
    /// "connection refused"), and as the system proxy says otherwise.
    /// </summary>
    sealed class OfflineProxy : IWebProxy
    {
        static readonly System.Uri Nowhere = new System.Uri("http://127.0.0.1:9/");
        readonly IWebProxy _system;

        public OfflineProxy(IWebProxy system)
        {
            _system = system;
        }

        public ICredentials Credentials
        {
            get { return _system?.Credentials; }
            set { if (_system != null) _system.Credentials = value; }
        }

        public System.Uri GetProxy(System.Uri destination)
        {
            return ConnectivityManager.IsOffline ? Nowhere : _system?.GetProxy(destination);
        }

        public bool IsBypassed(System.Uri host)
        {
            return !ConnectivityManager.IsOffline && (_system == null || _system.IsBypassed(host));
        }
    }
}
