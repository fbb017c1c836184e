// Stand-in for the NuGet package Xam.Plugin.Connectivity (not served here): only the members this app calls.
namespace Plugin.Connectivity
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Net.NetworkInformation;
    using Plugin.Connectivity.Abstractions;

    /// <summary>
    /// Reads the machine's network interfaces: an interface counts when it is up and is neither
    /// the loopback nor a tunnel.
    /// </summary>
    public class ConnectivityImplementation : IConnectivity
    {
        public IEnumerable<ConnectionType> ConnectionTypes
        {
            get
            {
                return UpInterfaces().Select(ToConnectionType).ToList();
            }
        }

        public IEnumerable<UInt64> Bandwidths
        {
            get
            {
                return UpInterfaces().Where(i => i.Speed > 0).Select(i => (UInt64)i.Speed).ToList();
            }
        }

        private static IEnumerable<NetworkInterface> UpInterfaces()
        {
            return NetworkInterface.GetAllNetworkInterfaces()
                .Where(i => i.OperationalStatus == OperationalStatus.Up
                    && i.NetworkInterfaceType != NetworkInterfaceType.Loopback
                    && i.NetworkInterfaceType != NetworkInterfaceType.Tunnel);
        }

        private static ConnectionType ToConnectionType(NetworkInterface networkInterface)
        {
            switch (networkInterface.NetworkInterfaceType)
            {
                case NetworkInterfaceType.Wireless80211:
                    return ConnectionType.WiFi;
                case NetworkInterfaceType.Wwanpp:
                case NetworkInterfaceType.Wwanpp2:
                    return ConnectionType.Cellular;
                case NetworkInterfaceType.Ethernet:
                case NetworkInterfaceType.GigabitEthernet:
                case NetworkInterfaceType.FastEthernetT:
                case NetworkInterfaceType.FastEthernetFx:
                case NetworkInterfaceType.Ethernet3Megabit:
                    return ConnectionType.Desktop;
                default:
                    return ConnectionType.Other;
            }
        }
    }
}
