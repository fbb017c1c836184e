// Stands in for Javax.Net.Ssl.ISSLSession (Mono.Android).
namespace Javax.Net.Ssl
{
    public interface ISSLSession
    {
        string PeerHost { get; }
    }
}
