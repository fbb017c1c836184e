// Stands in for Javax.Net.Ssl.IHostnameVerifier (Mono.Android).
namespace Javax.Net.Ssl
{
    public interface IHostnameVerifier
    {
        bool Verify(string hostname, ISSLSession session);
    }
}
