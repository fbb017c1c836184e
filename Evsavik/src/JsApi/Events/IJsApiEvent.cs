/*
 * Declares a named handler: FunctionName identifies it, and HandleAsync turns
 * JsApiRequestParameters into a string result.
 */
using System.Threading.Tasks;
using Evsavik.JsApi.EventHandler;
using Evsavik.Models;

namespace Evsavik.JsApi.Events
{
    public interface IJsApiEvent
    {
        string FunctionName { get; }
        Task<string> HandleAsync(JsApiRequestParameters parameters);
    }
}
