using Newtonsoft.Json.Linq;

namespace Evsavik.JsApi.EventHandler
{
    /// <summary>
    /// A call from the web page's JavaScript: the function it names and its parameters.
    /// </summary>
    public class JsApiRequestParameters
    {
        public string FunctionName { get; set; }
        public JObject Parameters { get; set; }
    }
}
