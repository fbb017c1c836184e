// Stands in for Android.Net.Uri (Mono.Android): a parsed URI, custom schemes included.
namespace Android.Net
{
    public class Uri : Java.Lang.Object
    {
        readonly string _text;
        readonly System.Uri _uri;

        Uri(string text)
        {
            _text = text;
            // A relative or unparsable string leaves every part null here; Android still parses
            // its path.
            System.Uri.TryCreate(text, System.UriKind.Absolute, out _uri);
        }

        public static Uri Parse(string uriString)
        {
            return new Uri(uriString);
        }

        public string Scheme => _uri?.Scheme;

        public string Host => _uri?.Host;

        public string Path => _uri?.AbsolutePath;

        /// <summary>
        /// Here the query stays percent-encoded and is empty, not null, when absent; Android's
        /// getQuery decodes it and gives null.
        /// </summary>
        public string Query => _uri?.Query.TrimStart('?');

        public override string ToString()
        {
            return _text;
        }
    }
}
