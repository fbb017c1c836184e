// Stands in for the request and reply plumbing of the company web service, the client lookup and the identity service: what a handler reads (query, body, signed-in user) and what it answers.
using Newtonsoft.Json.Linq;

namespace Evsavik.StandInServer
{
    /// <summary>One request as the handlers see it.</summary>
    public sealed class Call
    {
        public HttpContext Http { get; set; }

        /// <summary>The path without the leading slash and without "backend/", in its own case.</summary>
        public string Path { get; set; }

        public Dictionary<string, string> Query { get; } = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);

        /// <summary>The JSON body, or null when there is none or it is not JSON.</summary>
        public JToken Body { get; set; }

        /// <summary>The form fields of an application/x-www-form-urlencoded body.</summary>
        public Dictionary<string, string> Form { get; } = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);

        /// <summary>This server's own address, ending in "/" (e.g. http://127.0.0.1:5080/).</summary>
        public string BaseUrl { get; set; }

        /// <summary>The user that the bearer token names, or null.</summary>
        public JObject User { get; set; }

        public string Q(string name)
        {
            return Query.TryGetValue(name, out string value) ? value : null;
        }

        public int? QInt(string name)
        {
            return Json.Int(Q(name));
        }

        public JObject BodyObject => Body as JObject;

        public string Header(string name)
        {
            return Http.Request.Headers.TryGetValue(name, out var values) ? values.ToString() : null;
        }
    }

    /// <summary>A reply other than plain 200 JSON.</summary>
    public sealed class Reply
    {
        public int Status { get; set; } = 200;
        public string Body { get; set; }
        public byte[] Bytes { get; set; }
        public string ContentType { get; set; } = "application/json; charset=utf-8";
        public string Location { get; set; }

        public static Reply Json(int status, object body)
        {
            return new Reply { Status = status, Body = Program.Serialize(body) };
        }

        public static Reply Redirect(string url)
        {
            return new Reply { Status = 302, Location = url, Body = string.Empty, ContentType = "text/plain" };
        }

        public static Reply Html(int status, string html)
        {
            return new Reply { Status = status, Body = html, ContentType = "text/html; charset=utf-8" };
        }

        public static Reply File(byte[] bytes, string contentType)
        {
            return new Reply { Bytes = bytes, ContentType = contentType };
        }
    }
}
