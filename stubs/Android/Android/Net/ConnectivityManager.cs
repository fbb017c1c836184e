// Stands in for Android.Net.ConnectivityManager (Mono.Android): the network state is the machine's (an
// interface that is up, loopback included, since the app's servers may be on this machine), unless the
// environment variable ANDROID_OFFLINE is 1 or true, read at each check, which puts the device offline.
using System;
using System.Linq;
using System.Net.NetworkInformation;

namespace Android.Net
{
    public class ConnectivityManager : Java.Lang.Object
    {
        public const string OfflineVariable = "ANDROID_OFFLINE";

        public NetworkInfo ActiveNetworkInfo
        {
            get
            {
                var offline = Environment.GetEnvironmentVariable(OfflineVariable);
                if (offline == "1" || string.Equals(offline, "true", StringComparison.OrdinalIgnoreCase))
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
}
