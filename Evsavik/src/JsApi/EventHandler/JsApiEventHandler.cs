using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Evsavik.Helpers;
using Evsavik.JsApi.Events;
using Newtonsoft.Json;

namespace Evsavik.JsApi.EventHandler
{
    /// <summary>
    /// Reads the JSON a page sends ({"functionName": ..., "parameters": {...}}), hands the
    /// parameters to the registered IJsApiEvent of that name and returns its answer. An unknown
    /// name, bad JSON or a failing event answers null.
    /// </summary>
    public class JsApiEventHandler : IJsApiEventHandler
    {
        private readonly IEnumerable<IJsApiEvent> _events;

        public JsApiEventHandler(IEnumerable<IJsApiEvent> events)
        {
            _events = events;
        }

        public async Task<string> ProcessAsync(string jsEvent)
        {
            try
            {
                var parameters = JsonConvert.DeserializeObject<JsApiRequestParameters>(jsEvent);
                if (parameters == null || string.IsNullOrWhiteSpace(parameters.FunctionName))
                {
                    return null;
                }

                var jsApiEvent = _events.FirstOrDefault(x => x.FunctionName == parameters.FunctionName);
                if (jsApiEvent == null)
                {
                    return null;
                }

                return await jsApiEvent.HandleAsync(parameters);
            }
            catch (Exception ex)
            {
                LoggingManager.Error(ex);
                return null;
            }
        }
    }
}
