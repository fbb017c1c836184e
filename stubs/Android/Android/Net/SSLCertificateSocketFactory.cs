// Stands in for Android.Net.SSLCertificateSocketFactory (Mono.Android): GetInsecure gives a factory that
// accepts every certificate.
namespace Android.Net
{
    public class SSLCertificateSocketFactory : Javax.Net.Ssl.SSLSocketFactory
    {
        SSLCertificateSocketFactory(bool insecure)
        {
            AcceptsAnyCertificate = insecure;
        }

        public static Javax.Net.Ssl.SSLSocketFactory GetInsecure(int handshakeTimeoutMillis, SSLSessionCache cache)
        {
            return new SSLCertificateSocketFactory(true);
        }
    }
}
