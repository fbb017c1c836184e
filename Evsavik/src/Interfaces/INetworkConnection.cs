/*
 * Declares a read-only connection flag and a separate check method.
 */
namespace Evsavik.Interfaces
{
    public interface INetworkConnection
    {
        bool IsConnected { get; }
        void CheckNetworkConnection();

    }
}
