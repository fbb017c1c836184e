/*
 * Declares a connectivity check as a bool and a connection status as text.
 */
namespace Evsavik.Interfaces
{
    public interface IConnectivityService
    {
        bool HasInternetConnection();
        string GetConnectionStatus();
    }
}
