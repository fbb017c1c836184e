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
    }
}
