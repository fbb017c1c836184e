/*
 * Supplies an HttpClientHandler through the Xamarin.Forms dependency service, built on
 * AndroidClientHandler with its SSL hooks overridden. Each HTTPS connection gets the platform's
 * default socket factory, and hostname checks go to a verifier that forwards to the default
 * verifier.
 */
using Android.Net;
using Evsavik.Droid.Dependencies;
using Evsavik.Interfaces;
using Javax.Net.Ssl;
using System.Net.Http;
using Xamarin.Android.Net;
using Xamarin.Forms;
using Java.Lang;

[assembly: Dependency(typeof(HTTPClientHandlerCreationService_Android))]
namespace Evsavik.Droid.Dependencies
{
    public class HTTPClientHandlerCreationService_Android : IHTTPClientHandlerCreationService
    {
        public HttpClientHandler GetInsecureHandler()
            => new IgnoreSSLClientHandler();
    }

    //custom SSL client handler for Android builds
    class IgnoreSSLClientHandler : AndroidClientHandler
    {
        protected override SSLSocketFactory ConfigureCustomSSLSocketFactory(HttpsURLConnection connection)
        {
            return HttpsURLConnection.DefaultSSLSocketFactory;
        }

        protected override IHostnameVerifier GetSSLHostnameVerifier(HttpsURLConnection connection)
        {
            return new IgnoreSSLHostnameVerifier();
        }
    }

    class IgnoreSSLHostnameVerifier : Java.Lang.Object, IHostnameVerifier
    {
        /// <summary>
        /// Returns whatever the default hostname verifier decides for this host and session.
        /// </summary>
        public bool Verify(string hostname, ISSLSession session)
        {
            return HttpsURLConnection.DefaultHostnameVerifier.Verify(hostname, session);
        }
    }
}
