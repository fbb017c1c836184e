using Android.Content;
using Android.Net;
using Evsavik.Droid.Dependencies;
using Evsavik.Interfaces;
using Xamarin.Forms;

[assembly: Dependency(typeof(NetworkConnection))]
namespace Evsavik.Droid.Dependencies
{
    /// <summary>
    /// The device counts as online when it has an active network that is connected.
    /// </summary>
    public class NetworkConnection : INetworkConnection
    {
        public bool IsConnected { get; private set; }

        public void CheckNetworkConnection()
        {
            var connectivityManager = (ConnectivityManager)Android.App.Application.Context.GetSystemService(Context.ConnectivityService);
            var activeNetworkInfo = connectivityManager?.ActiveNetworkInfo;
            IsConnected = activeNetworkInfo != null && activeNetworkInfo.IsConnected;
        }
    }
}
