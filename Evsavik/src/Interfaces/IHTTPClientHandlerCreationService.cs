/*
 * Declares one method, GetInsecureHandler, which returns an HttpClientHandler.
 */
using System.Net.Http;

namespace Evsavik.Interfaces
{
    public interface IHTTPClientHandlerCreationService
    {
        HttpClientHandler GetInsecureHandler();
    }
}
