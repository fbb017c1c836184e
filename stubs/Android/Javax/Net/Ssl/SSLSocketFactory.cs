// Stands in for Javax.Net.Ssl.SSLSocketFactory (Mono.Android); AcceptsAnyCertificate marks an insecure one.
namespace Javax.Net.Ssl
{
    public class SSLSocketFactory : Java.Lang.Object
    {
        public bool AcceptsAnyCertificate { get; protected set; }
    }
}
