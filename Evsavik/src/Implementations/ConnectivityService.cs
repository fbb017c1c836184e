using System.Linq;
using Evsavik.Controls;
using Evsavik.Interfaces;
using Plugin.Connectivity;

namespace Evsavik.Implementations
{
    /// <summary>
    /// Online means what NetworkConnectionIdentifier says (the check the rest of the app uses);
    /// the status text names the current connection types.
    /// </summary>
    public class ConnectivityService : IConnectivityService
    {
        public bool HasInternetConnection()
        {
            return NetworkConnectionIdentifier.NetworkConnectionStatus();
        }

        public string GetConnectionStatus()
        {
            var connectionTypes = CrossConnectivity.Current.ConnectionTypes?.ToList();
            if (connectionTypes == null || connectionTypes.Count == 0)
            {
                return "None";
            }

            return string.Join(", ", connectionTypes);
        }
    }
}
