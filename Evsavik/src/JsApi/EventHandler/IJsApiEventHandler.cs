/*
 * Declares one asynchronous step that turns a jsEvent string into a string result.
 */
using System;
using System.Threading.Tasks;

namespace Evsavik.JsApi.EventHandler
{
    public interface IJsApiEventHandler
    {
        Task<string> ProcessAsync(string jsEvent);
    }
}
