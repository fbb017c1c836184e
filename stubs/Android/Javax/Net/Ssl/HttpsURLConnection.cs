// Stands in for Javax.Net.Ssl.HttpsURLConnection (Mono.Android): the connection a request goes over.
namespace Javax.Net.Ssl
{
    public class HttpsURLConnection : Java.Lang.Object
    {
        public HttpsURLConnection(System.Uri url)
        {
            Url = url;
        }

        public System.Uri Url { get; }

        /// <summary>The platform's factory: it checks certificates.</summary>
        public static SSLSocketFactory DefaultSSLSocketFactory { get; } = new SSLSocketFactory();

        /// <summary>The platform's host-name check.</summary>
        public static IHostnameVerifier DefaultHostnameVerifier { get; } = new PlatformHostnameVerifier();

        sealed class PlatformHostnameVerifier : Java.Lang.Object, IHostnameVerifier
        {
            // AndroidClientHandler asks only once .NET has found that the certificate does not name
            // the host, so the platform's check refuses it.
            public bool Verify(string hostname, ISSLSession session)
            {
                return false;
            }
        }
    }
}
