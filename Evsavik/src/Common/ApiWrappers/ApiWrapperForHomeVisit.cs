using Newtonsoft.Json;
using System.IO;
using System.Net.Http;
using System.Threading.Tasks;

namespace Evsavik.Common.ApiWrappers
{
    /// <summary>
    /// HTTP calls of the home visit reports and actions. They go to the same backend, with the
    /// same token, as ApiWrapperForAuditApp, whose request helpers they use.
    /// </summary>
    public static class ApiWrapperForHomeVisit
    {
        #region HTTP Methods

        /// <summary>
        /// GET, answer deserialised to T.
        /// </summary>
        public static async Task<T> GetResultsFromApiWithAuthorizationUsingGet<T>(string serviceUrl)
        {
            return ApiWrapperForAuditApp.Deserialize<T>(await ApiWrapperForAuditApp.SendAsync(HttpMethod.Get, serviceUrl, null));
        }

        /// <summary>
        /// POST without a body, answer deserialised to T (as ApiWrapper.GetResultsFromApiWithAuthorization).
        /// </summary>
        public static async Task<T> GetResultsFromApiWithAuthorization<T>(string serviceUrl)
        {
            return ApiWrapperForAuditApp.Deserialize<T>(await ApiWrapperForAuditApp.SendAsync(HttpMethod.Post, serviceUrl, string.Empty));
        }

        /// <summary>
        /// POST of the dto as JSON; gives the raw answer text, or null when the call failed.
        /// </summary>
        public static async Task<string> PostentityToApi<T>(string apiUrl, T dto)
        {
            return await ApiWrapperForAuditApp.SendAsync(HttpMethod.Post, apiUrl, JsonConvert.SerializeObject(dto, Formatting.None));
        }

        /// <summary>
        /// POST of the dto as JSON; gives the entity the server sends back.
        /// </summary>
        public static async Task<T> PostentityToServerApi<T>(string apiUrl, T dto)
        {
            return ApiWrapperForAuditApp.Deserialize<T>(await ApiWrapperForAuditApp.SendAsync(HttpMethod.Post, apiUrl, JsonConvert.SerializeObject(dto, Formatting.None)));
        }

        /// <summary>
        /// PUT of the dto as JSON; gives the raw answer text, or null when the call failed.
        /// </summary>
        public static async Task<string> PutentityToApi<T>(string apiUrl, T dto)
        {
            return await ApiWrapperForAuditApp.SendAsync(HttpMethod.Put, apiUrl, JsonConvert.SerializeObject(dto, Formatting.None));
        }

        /// <summary>
        /// DELETE, answer deserialised to T.
        /// </summary>
        public static async Task<T> DeleteEntityFromApi<T>(string apiUrl)
        {
            return ApiWrapperForAuditApp.Deserialize<T>(await ApiWrapperForAuditApp.SendAsync(HttpMethod.Delete, apiUrl, null));
        }

        /// <summary>
        /// GET of a PDF report; null when the call failed.
        /// </summary>
        public static async Task<MemoryStream> DownloadFilePdf(string serviceUrl)
        {
            return await ApiWrapperForAuditApp.DownloadFile(serviceUrl);
        }

        #endregion
    }
}
