// Stands in for Xamarin.Android.Net.AndroidClientHandler (Mono.Android): an HttpClientHandler whose
// certificate and host-name checks can be replaced by a subclass, as on Android.
using System.Net.Http;
using System.Net.Security;
using Javax.Net.Ssl;

namespace Xamarin.Android.Net
{
    public class AndroidClientHandler : HttpClientHandler
    {
        public AndroidClientHandler()
        {
            ServerCertificateCustomValidationCallback = (request, certificate, chain, errors) =>
            {
                if (errors == SslPolicyErrors.None)
                {
                    return true;
                }

                var connection = new HttpsURLConnection(request.RequestUri);
                var factory = ConfigureCustomSSLSocketFactory(connection);
                var verifier = GetSSLHostnameVerifier(connection);
                // Here the overrides are consulted only after the managed check reports errors,
                // whereas Android's handler sets the factory and verifier on the Java connection
                // itself.
                var certificateAccepted = (errors & ~SslPolicyErrors.RemoteCertificateNameMismatch) == SslPolicyErrors.None || factory?.AcceptsAnyCertificate == true;
                var hostAccepted = (errors & SslPolicyErrors.RemoteCertificateNameMismatch) == 0 || verifier?.Verify(request.RequestUri.Host, null) == true;
                return certificateAccepted && hostAccepted;
            };
        }

        protected virtual SSLSocketFactory ConfigureCustomSSLSocketFactory(HttpsURLConnection connection)
        {
            return null;
        }

        protected virtual IHostnameVerifier GetSSLHostnameVerifier(HttpsURLConnection connection)
        {
            return null;
        }
    }
}
