// The text a browser would show for an HTML page: tags dropped, blocks on their own lines, entities decoded.
using System.Linq;
using System.Net;
using System.Text.RegularExpressions;

namespace Launcher
{
    public static class HtmlText
    {
        public static string ToText(string html)
        {
            if (string.IsNullOrEmpty(html))
            {
                return "";
            }

            var text = Regex.Replace(html, @"<(script|style|head)[^>]*>.*?</\1>", "", RegexOptions.Singleline | RegexOptions.IgnoreCase);
            text = Regex.Replace(text, @"<(br|/p|/div|/h[1-6]|/li|/tr|/title)[^>]*>", "\n", RegexOptions.IgnoreCase);
            text = Regex.Replace(text, "<[^>]+>", "");
            text = WebUtility.HtmlDecode(text);
            var lines = text.Split('\n').Select(l => Regex.Replace(l, @"\s+", " ").Trim()).Where(l => l.Length > 0);
            return string.Join("\n", lines);
        }
    }
}
