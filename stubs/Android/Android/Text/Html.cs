// Stands in for Android.Text.Html (Mono.Android): FromHtml gives the text with the markup read (tags
// dropped, line and paragraph breaks kept, entities decoded), as its ToString does on Android.
using System.Net;
using System.Text.RegularExpressions;

namespace Android.Text
{
    public static class Html
    {
        public static ISpanned FromHtml(string source)
        {
            var text = source ?? "";
            text = Regex.Replace(text, @"<\s*br\s*/?\s*>", "\n", RegexOptions.IgnoreCase);
            text = Regex.Replace(text, @"</\s*(p|div|li|h[1-6])\s*>", "\n\n", RegexOptions.IgnoreCase);
            text = Regex.Replace(text, @"<[^>]*>", "");
            return new SpannedString(WebUtility.HtmlDecode(text).TrimEnd('\n'));
        }

        sealed class SpannedString : Java.Lang.Object, ISpanned
        {
            readonly string _text;

            public SpannedString(string text)
            {
                _text = text;
            }

            public override string ToString()
            {
                return _text;
            }
        }
    }
}
