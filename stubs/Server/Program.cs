// Stand-in for the company web service, the client lookup (portal, corpsite) and the identity (sign-in) service, on 127.0.0.1.
// Start: dotnet run --project stubs/Server -- --urls http://127.0.0.1:5080   (optional: --data path/to/data.json)
using System.Text;
using System.Text.RegularExpressions;
using Microsoft.AspNetCore.WebUtilities;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Evsavik.StandInServer
{
    public static class Program
    {
        /// <summary>Every path this server answers (lower case is not needed: keys compare in any case), without "backend/".</summary>
        public static readonly Dictionary<string, Func<Call, object>> Routes = new Dictionary<string, Func<Call, object>>(StringComparer.OrdinalIgnoreCase);

        public static Store Store { get; private set; }

        public static void Main(string[] args)
        {
            var builder = WebApplication.CreateBuilder(args);
            if (string.IsNullOrEmpty(builder.Configuration["urls"]))
            {
                builder.WebHost.UseUrls("http://127.0.0.1:5080");
            }
            builder.Logging.SetMinimumLevel(LogLevel.Warning);
            builder.Logging.AddFilter("Microsoft.Hosting.Lifetime", LogLevel.Information);
            var app = builder.Build();

            string dataPath = builder.Configuration["data"] ?? Path.Combine(AppContext.BaseDirectory, "data.json");
            Store = Store.Load(dataPath);
            SignIn.Register(Routes);
            CompanyRoutes.Register(Routes);
            AuditRoutes.Register(Routes);
            IncidentRoutes.Register(Routes);

            app.Run(HandleAsync);
            app.Run();
        }

        public static string Serialize(object value)
        {
            if (value is JToken token)
            {
                return token.ToString(Formatting.None);
            }
            return JsonConvert.SerializeObject(value);
        }

        private static async Task HandleAsync(HttpContext context)
        {
            var request = context.Request;
            // The app joins "backend/" and a path that may start with "/", giving "//": collapse it.
            string path = Regex.Replace(request.Path.Value ?? "/", "/{2,}", "/").Trim('/');
            Func<Call, object> handler;
            if (!Routes.TryGetValue(path, out handler) && path.StartsWith("backend/", StringComparison.OrdinalIgnoreCase))
            {
                path = path.Substring("backend/".Length);
                Routes.TryGetValue(path, out handler);
            }

            var call = new Call
            {
                Http = context,
                Path = path,
                BaseUrl = $"{request.Scheme}://{request.Host}{request.PathBase}/"
            };
            foreach (var pair in request.Query)
            {
                call.Query[pair.Key] = pair.Value.ToString();
            }
            string bodyText;
            using (var reader = new StreamReader(request.Body, Encoding.UTF8))
            {
                bodyText = await reader.ReadToEndAsync();
            }
            if (!string.IsNullOrWhiteSpace(bodyText))
            {
                if ((request.ContentType ?? string.Empty).StartsWith("application/x-www-form-urlencoded", StringComparison.OrdinalIgnoreCase))
                {
                    foreach (var pair in QueryHelpers.ParseQuery(bodyText))
                    {
                        call.Form[pair.Key] = pair.Value.ToString();
                    }
                }
                else
                {
                    try
                    {
                        using (var jsonReader = new JsonTextReader(new StringReader(bodyText)) { DateParseHandling = DateParseHandling.None })
                        {
                            call.Body = JToken.ReadFrom(jsonReader);
                        }
                    }
                    catch (JsonException)
                    {
                        call.Body = new JValue(bodyText);
                    }
                }
            }

            Reply reply;
            if (handler == null)
            {
                reply = Reply.Json(404, new { message = "No stand-in route for " + request.Path });
            }
            else
            {
                try
                {
                    lock (Store.Sync)
                    {
                        call.User = SignIn.UserForBearer(request.Headers.Authorization.ToString());
                        object result = handler(call);
                        reply = result as Reply ?? new Reply { Body = Serialize(result) };
                    }
                }
                catch (Exception ex)
                {
                    reply = Reply.Json(500, new { message = ex.Message });
                }
            }
            Console.WriteLine($"{request.Method} {request.Path}{request.QueryString} -> {reply.Status}{(handler == null ? " (no route)" : string.Empty)}");

            context.Response.StatusCode = reply.Status;
            context.Response.ContentType = reply.ContentType;
            if (reply.Location != null)
            {
                context.Response.Headers.Location = reply.Location;
            }
            if (reply.Bytes != null)
            {
                await context.Response.Body.WriteAsync(reply.Bytes);
            }
            else if (reply.Body != null)
            {
                await context.Response.WriteAsync(reply.Body);
            }
        }
    }
}
