/*
 * Reports whether the device has a usable network connection. If any step throws, the error is
 * logged and false is returned.
 */
namespace Evsavik.Controls
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using Helpers;
    using Evsavik.Helpers;
    using Evsavik.Interfaces;
    using Plugin.Connectivity;
    using Plugin.Connectivity.Abstractions;
    using Xamarin.Forms;

    public static class NetworkConnectionIdentifier
    {
        public static bool NetworkConnectionStatus()
        {
            try
            {
                // On iOS the answer comes from the Connectivity plugin: at least one connection
                // type must be reported and the bandwidth test must pass.
                if (Device.RuntimePlatform == "iOS")
                {
                    var optimalSpeed = 1000000;
                    var speeds = CrossConnectivity.Current.Bandwidths.ToString();
                    IEnumerable<ConnectionType> connectionTypes = CrossConnectivity.Current.ConnectionTypes;

                    if (connectionTypes != null && connectionTypes.ToList().Count > 0 &&
                        !connectionTypes.Any(speed => speeds[0] > optimalSpeed))
                    {
                        return true;
                    }

                    return false;
                }

                // On other platforms a platform INetworkConnection comes from DependencyService,
                // and CheckNetworkConnection must run before IsConnected is read. With no
                // registered implementation, Get returns null and the call throws, which yields
                // false.
                INetworkConnection networkConnection = DependencyService.Get<INetworkConnection>();
                networkConnection.CheckNetworkConnection();
                var isConnected = networkConnection.IsConnected;
                return isConnected;
            }
            catch (Exception e)
            {
                LoggingManager.Error(e);
                return false;
            }
        }
    }
}
