using Evsavik.Dtos.Audits;
using Evsavik.Helpers;
using Newtonsoft.Json;
using System;
using System.Diagnostics;
using System.IO;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading.Tasks;

namespace Evsavik.Common.ApiWrappers
{
    /// <summary>
    /// HTTP calls of the audit app to the company's backend (ApplicationContext.CurrentCompanyUrl)
    /// with the signed-in user's bearer token, in the way of ApiWrapper: a failed call is logged
    /// and gives null or the default value.
    /// </summary>
    public static class ApiWrapperForAuditApp
    {
        #region HTTP Methods

        /// <summary>
        /// GET, answer deserialised to T.
        /// </summary>
        public static async Task<T> GetResultsFromApiWithAuthorizationUsingGet<T>(string serviceUrl)
        {
            return Deserialize<T>(await SendAsync(HttpMethod.Get, serviceUrl, null));
        }

        /// <summary>
        /// POST without a body, answer deserialised to T (as ApiWrapper.GetResultsFromApiWithAuthorization).
        /// </summary>
        public static async Task<T> GetResultsFromApiWithAuthorization<T>(string serviceUrl)
        {
            return Deserialize<T>(await SendAsync(HttpMethod.Post, serviceUrl, string.Empty));
        }

        /// <summary>
        /// GET of the action filter lists, answer deserialised to T.
        /// </summary>
        public static async Task<T> GetResultsFromApiWithAuthorizationUsingGetToGetActionFilters<T>(string serviceUrl)
        {
            return Deserialize<T>(await SendAsync(HttpMethod.Get, serviceUrl, null));
        }

        /// <summary>
        /// GET of the audit related details of a home, answer deserialised to T.
        /// </summary>
        public static async Task<T> GetResultsFromApiWithAuthorizationUsingGetToGetAuditRelatedDetails<T>(string serviceUrl)
        {
            return Deserialize<T>(await SendAsync(HttpMethod.Get, serviceUrl, null));
        }

        /// <summary>
        /// POST of the audit filter, answer (the homes with their audit counts) deserialised to T.
        /// </summary>
        public static async Task<T> GetHomeFromServerForAudits<T>(string serviceUrl, MyAuditFilterDto myAuditFilterDto)
        {
            return Deserialize<T>(await SendAsync(HttpMethod.Post, serviceUrl, JsonConvert.SerializeObject(myAuditFilterDto, Formatting.None)));
        }

        /// <summary>
        /// POST of the dto as JSON; gives the raw answer text, or null when the call failed.
        /// </summary>
        public static async Task<string> PostentityToApi<T>(string apiUrl, T dto = default(T))
        {
            return await SendAsync(HttpMethod.Post, apiUrl, JsonConvert.SerializeObject(dto, Formatting.None));
        }

        /// <summary>
        /// POST of the dto as JSON; gives the entity the server sends back.
        /// </summary>
        public static async Task<T> PostentityToServerApi<T>(string apiUrl, T dto)
        {
            return Deserialize<T>(await SendAsync(HttpMethod.Post, apiUrl, JsonConvert.SerializeObject(dto, Formatting.None)));
        }

        /// <summary>
        /// PUT of the dto as JSON; gives the raw answer text, or null when the call failed.
        /// </summary>
        public static async Task<string> PutentityToApi<T>(string apiUrl, T dto)
        {
            return await SendAsync(HttpMethod.Put, apiUrl, JsonConvert.SerializeObject(dto, Formatting.None));
        }

        /// <summary>
        /// PUT without a body, answer deserialised to T.
        /// </summary>
        public static async Task<T> PutDataToserver<T>(string apiUrl)
        {
            return Deserialize<T>(await SendAsync(HttpMethod.Put, apiUrl, string.Empty));
        }

        /// <summary>
        /// DELETE, answer deserialised to T.
        /// </summary>
        public static async Task<T> DeleteEntityFromApi<T>(string apiUrl)
        {
            return Deserialize<T>(await SendAsync(HttpMethod.Delete, apiUrl, null));
        }

        /// <summary>
        /// GET of a file (a PDF report); null when the call failed.
        /// </summary>
        public static async Task<MemoryStream> DownloadFile(string serviceUrl)
        {
            var bytes = await DownlaodAttachmentsFromServer(serviceUrl);
            return bytes != null ? new MemoryStream(bytes) : null;
        }

        /// <summary>
        /// GET of a file's bytes; null when the call failed.
        /// </summary>
        public static async Task<byte[]> DownlaodAttachmentsFromServer(string serviceUrl)
        {
            try
            {
                using (HttpClient httpClient = CreateClient())
                {
                    Stopwatch apiTimeWatcher = Stopwatch.StartNew();
                    string apiStartTime = DateTime.Now.ToString();
                    HttpResponseMessage response = await httpClient.GetAsync(new Uri(ApplicationContext.CurrentCompanyUrl + "" + serviceUrl));
                    apiTimeWatcher.Stop();
                    string apiEndTime = DateTime.Now.ToString();
                    LoggingManager.LogApiResponseTimeInLocal(serviceUrl, apiStartTime, apiEndTime, apiTimeWatcher.ElapsedMilliseconds.ToString());
                    if (response.IsSuccessStatusCode)
                    {
                        return await response.Content.ReadAsByteArrayAsync();
                    }
                    LoggingManager.Error("R:" + await response.Content.ReadAsStringAsync());
                    return null;
                }
            }
            catch (Exception ex)
            {
                LoggingManager.Error(ex);
                return null;
            }
        }

        #endregion

        #region Helpers

        /// <summary>
        /// Sends one request to CurrentCompanyUrl + serviceUrl. jsonBody null sends no body. Gives
        /// the answer text of a successful call, or null.
        /// </summary>
        internal static async Task<string> SendAsync(HttpMethod method, string serviceUrl, string jsonBody)
        {
            try
            {
                using (HttpClient httpClient = CreateClient())
                {
                    var request = new HttpRequestMessage(method, new Uri(ApplicationContext.CurrentCompanyUrl + "" + serviceUrl, UriKind.Absolute));
                    if (jsonBody != null)
                    {
                        request.Content = new StringContent(jsonBody, Encoding.UTF8, "application/json");
                    }
                    Stopwatch apiTimeWatcher = Stopwatch.StartNew();
                    string apiStartTime = DateTime.Now.ToString();
                    HttpResponseMessage response = await httpClient.SendAsync(request);
                    apiTimeWatcher.Stop();
                    string apiEndTime = DateTime.Now.ToString();
                    LoggingManager.LogApiResponseTimeInLocal(serviceUrl, apiStartTime, apiEndTime, apiTimeWatcher.ElapsedMilliseconds.ToString());
                    string responseJsonString = await response.Content.ReadAsStringAsync();
                    if (response.IsSuccessStatusCode)
                    {
                        return responseJsonString;
                    }
                    LoggingManager.Error("R:" + responseJsonString);
                    return null;
                }
            }
            catch (Exception ex)
            {
                LoggingManager.Error(ex);
                return null;
            }
        }

        internal static T Deserialize<T>(string responseJsonString)
        {
            try
            {
                return string.IsNullOrEmpty(responseJsonString) ? default(T) : JsonConvert.DeserializeObject<T>(responseJsonString);
            }
            catch (Exception ex)
            {
                LoggingManager.Error(ex);
                return default(T);
            }
        }

        private static HttpClient CreateClient()
        {
            var httpClient = new HttpClient();
            httpClient.BaseAddress = new Uri(ApplicationContext.CurrentCompanyUrl);
            httpClient.Timeout = TimeSpan.FromMinutes(20);
            httpClient.DefaultRequestHeaders.Add("Authorization", "Bearer " + ApplicationContext.AccessToken);
            httpClient.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));
            httpClient.DefaultRequestHeaders.Referrer = new Uri(ApplicationContext.CurrentCompanyUrl);
            return httpClient;
        }

        #endregion
    }
}
