using Evsavik.Controls;
using Evsavik.Dtos;
using Evsavik.Helpers;
using Newtonsoft.Json;
using System;
using System.Diagnostics;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading.Tasks;
using System.Web;
using Xamarin.Forms;
using Evsavik.Interfaces;
using Evsavik.Dtos.IncidentManagement;

namespace Evsavik.Common.ApiWrappers
{
    /// <summary>
    /// API wrappers layer that encapsulates all HTTP methids
    /// </summary>
    public static class ApiWrapper
    {
        #region HTTP Methods
        /// <summary>
        /// HTTP client
        /// </summary>
        private static HttpClient _httpClient;

        /// <summary>
        /// Creates the shared HTTP client when none exists yet
        /// </summary>
        private static void GetConnection()
        {
            if (_httpClient == null)
            {
                _httpClient = new HttpClient();
                _httpClient.BaseAddress = new Uri(AppConstants.ServerUrl("https://portal.example/"));
            }
        }

        /// <summary>
        /// to get result from api without authorization.
        /// </summary>
        /// <typeparam name="T">default object</typeparam>
        /// <param name="serviceUrl">serviceUrl</param>
        /// <returns>object type</returns>
        public static async Task<T> GetResultFromApiWithoutAuthorization<T>(string serviceUrl)
        {
            try
            {                
                GetConnection();
                _httpClient = new HttpClient();
                _httpClient.Timeout = TimeSpan.FromMinutes(20);
                _httpClient.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));
                System.Net.Http.HttpResponseMessage response = await _httpClient.GetAsync(new System.Uri(ApplicationContext.CurrentCompanyUrl + "" + serviceUrl));

                string responseJsonString = await response.Content.ReadAsStringAsync();
                if (response.IsSuccessStatusCode)
                {
                    return JsonConvert.DeserializeObject<T>(responseJsonString);
                }
                else
                {
                    LoggingManager.Error("R:" + responseJsonString);
                    return default(T);
                }
            }
            catch (Exception ex)
            {
#if DEBUG
                System.Diagnostics.Debug.WriteLine("ApiWrapper.**RETRIEVE SECTION DATA** - Begin Error");
                System.Diagnostics.Debug.WriteLine(ex);
                System.Diagnostics.Debug.WriteLine("ApiWrapper.**RETRIEVE SECTION DATA** - End Error");
#endif
                LoggingManager.Error(ex);
                return default(T);
            }
        }

        /// <summary>
        /// Method to perform HTTP POST for Identity token with accessToken
        /// </summary>
        public static async Task<T> PostIdentityTokenLogin<T>(string serviceUrl, string accessToken)
        {
            try
            {
                GetConnection();
                _httpClient = new HttpClient();
                _httpClient.BaseAddress = new Uri(ApplicationContext.CurrentCompanyUrl);
                _httpClient.Timeout = TimeSpan.FromMinutes(20);
                _httpClient.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));
                _httpClient.DefaultRequestHeaders.Referrer = new Uri(ApplicationContext.CurrentCompanyUrl);
                _httpClient.DefaultRequestHeaders.TryAddWithoutValidation("X-Proxy-Token", accessToken);
                System.Net.Http.HttpRequestMessage requestMessage = new System.Net.Http.HttpRequestMessage(System.Net.Http.HttpMethod.Post, ApplicationContext.CurrentCompanyUrl + "" + serviceUrl)
                {
                    Content = new System.Net.Http.StringContent("grant_type=password&username=&password=", Encoding.UTF8, "application/x-www-form-urlencoded")
                };
                requestMessage.Content.Headers.ContentType = new System.Net.Http.Headers.MediaTypeHeaderValue("application/x-www-form-urlencoded");
                Stopwatch apiTimeWatcher = Stopwatch.StartNew();
                string apiStartTime = DateTime.Now.ToString();
                System.Net.Http.HttpResponseMessage response = await _httpClient.SendAsync(requestMessage);
                apiTimeWatcher.Stop();
                string apiEndTime = DateTime.Now.ToString();
                LoggingManager.LogApiResponseTimeInLocal(serviceUrl, apiStartTime, apiEndTime, apiTimeWatcher.ElapsedMilliseconds.ToString());
                string responseJsonString = await response.Content.ReadAsStringAsync();
                if (response.IsSuccessStatusCode)
                {
                    return JsonConvert.DeserializeObject<T>(responseJsonString);
                }
                else
                {
                    LoggingManager.Error("R:" + responseJsonString);
                    return default(T);
                }
            }
            catch (Exception ex)
            {
#if DEBUG
                System.Diagnostics.Debug.WriteLine("ApiWrapper.**RETRIEVE SECTION DATA** - Begin Error");
                System.Diagnostics.Debug.WriteLine(ex);
                System.Diagnostics.Debug.WriteLine("ApiWrapper.**RETRIEVE SECTION DATA** - End Error");
#endif
                LoggingManager.Error(ex);
                return default(T);
            }
        }

        /// <summary>
        /// Method to perform HTTP POST
        /// </summary>
        public static async Task<T> PostLogin<T>(string serviceUrl, string email, string password)
        {
            try
            {
                GetConnection();
                _httpClient = new HttpClient();
                _httpClient.BaseAddress = new Uri(ApplicationContext.CurrentCompanyUrl);
                _httpClient.Timeout = TimeSpan.FromMinutes(20);
                _httpClient.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));
                _httpClient.DefaultRequestHeaders.Referrer = new Uri(ApplicationContext.CurrentCompanyUrl);
                System.Net.Http.HttpRequestMessage requestMessage = new System.Net.Http.HttpRequestMessage(System.Net.Http.HttpMethod.Post, ApplicationContext.CurrentCompanyUrl + "" + serviceUrl)
                {
                    Content = new System.Net.Http.StringContent("grant_type=password&username=" + HttpUtility.UrlEncode(email) + "&password=" + HttpUtility.UrlEncode(password), Encoding.UTF8, "application/x-www-form-urlencoded")
                };
                requestMessage.Content.Headers.ContentType = new System.Net.Http.Headers.MediaTypeHeaderValue("application/x-www-form-urlencoded");
                Stopwatch apiTimeWatcher = Stopwatch.StartNew();
                string apiStartTime = DateTime.Now.ToString();
                System.Net.Http.HttpResponseMessage response = await _httpClient.SendAsync(requestMessage);
                apiTimeWatcher.Stop();
                string apiEndTime = DateTime.Now.ToString();
                LoggingManager.LogApiResponseTimeInLocal(serviceUrl, apiStartTime, apiEndTime, apiTimeWatcher.ElapsedMilliseconds.ToString());
                string responseJsonString = await response.Content.ReadAsStringAsync();
                if (response.IsSuccessStatusCode)
                {
                    return JsonConvert.DeserializeObject<T>(responseJsonString);
                }
                else
                {
                    LoggingManager.Error("R:" + responseJsonString);
                    return default(T);
                }
            }
            catch (Exception ex)
            {
#if DEBUG
                System.Diagnostics.Debug.WriteLine("ApiWrapper.**RETRIEVE SECTION DATA** - Begin Error");
                System.Diagnostics.Debug.WriteLine(ex);
                System.Diagnostics.Debug.WriteLine("ApiWrapper.**RETRIEVE SECTION DATA** - End Error");
#endif
                LoggingManager.Error(ex);
                return default(T);
            }
        }

        /// <summary>
        /// to get result from api with authorization.
        /// </summary>
        /// <typeparam name="T">object type</typeparam>
        /// <param name="serviceUrl">serviceUrl</param>
        /// <param name="userDto">userDto</param>
        /// <returns>object type</returns>
        public static async Task<T> GetResultsFromApiWithAuthorization<T>(string serviceUrl, UserDto userDto = null)
        {
            try
            {
                using (HttpClient _httpClient = new HttpClient())
                {
                    _httpClient.BaseAddress = new Uri(ApplicationContext.CurrentCompanyUrl);
                    _httpClient.Timeout = TimeSpan.FromMinutes(20);
                    _httpClient.DefaultRequestHeaders.Add("Authorization", "Bearer " + ApplicationContext.AccessToken);
                    _httpClient.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));
                    _httpClient.DefaultRequestHeaders.Referrer = new Uri(ApplicationContext.CurrentCompanyUrl);
                    System.Net.Http.StringContent content = new System.Net.Http.StringContent(userDto != null
                                                                                          ? JsonConvert.SerializeObject(userDto, Newtonsoft.Json.Formatting.None)
                                                                                          : string.Empty, Encoding.UTF8, "application/json");
                    Stopwatch apiTimeWatcher = Stopwatch.StartNew();
                    string apiStartTime = DateTime.Now.ToString();
                    System.Net.Http.HttpResponseMessage response = await _httpClient.PostAsync(new System.Uri(ApplicationContext.CurrentCompanyUrl + "" + serviceUrl), content);
                    apiTimeWatcher.Stop();
                    string apiEndTime = DateTime.Now.ToString();
                    LoggingManager.LogApiResponseTimeInLocal(serviceUrl, apiStartTime, apiEndTime, apiTimeWatcher.ElapsedMilliseconds.ToString());
                    string responseJsonString = await response.Content.ReadAsStringAsync();
                    if (response.IsSuccessStatusCode)
                    {
                        return JsonConvert.DeserializeObject<T>(responseJsonString);
                    }
                    else
                    {
                        LoggingManager.Error("R:" + responseJsonString);
                        return default(T);
                    }
                }
            }
            catch (Exception ex)
            {
#if DEBUG
                System.Diagnostics.Debug.WriteLine("ApiWrapper.**RETRIEVE SECTION DATA** - Begin Error");
                System.Diagnostics.Debug.WriteLine(ex);
                System.Diagnostics.Debug.WriteLine("ApiWrapper.**RETRIEVE SECTION DATA** - End Error");
#endif
                LoggingManager.Error(ex);
                return default(T);
            }
        }

        /// <summary>
        /// Using Post
        /// </summary>
        ///	<typeparam name="T">object type</typeparam>
        public static async Task<T> GetResultsFromApiWithAuthorizationUsingPost<T>(string serviceUrl, ValvodexFilter valvodexFilter = null)
        {
            try
            {
                using (HttpClient _httpClient = new HttpClient())
                {
                    _httpClient.BaseAddress = new Uri(ApplicationContext.CurrentCompanyUrl);
                    _httpClient.Timeout = TimeSpan.FromMinutes(20);
                    _httpClient.DefaultRequestHeaders.Add("Authorization", "Bearer " + ApplicationContext.AccessToken);
                    _httpClient.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));
                    _httpClient.DefaultRequestHeaders.Referrer = new Uri(ApplicationContext.CurrentCompanyUrl);
                    System.Net.Http.StringContent content = new System.Net.Http.StringContent(valvodexFilter != null
                                                                                          ? JsonConvert.SerializeObject(valvodexFilter, Newtonsoft.Json.Formatting.None)
                                                                                          : string.Empty, Encoding.UTF8, "application/json");
                    Stopwatch apiTimeWatcher = Stopwatch.StartNew();
                    string apiStartTime = DateTime.Now.ToString();
                    System.Net.Http.HttpResponseMessage response = await _httpClient.PostAsync(new System.Uri(ApplicationContext.CurrentCompanyUrl + "" + serviceUrl), content);
                    apiTimeWatcher.Stop();
                    string apiEndTime = DateTime.Now.ToString();
                    LoggingManager.LogApiResponseTimeInLocal(serviceUrl, apiStartTime, apiEndTime, apiTimeWatcher.ElapsedMilliseconds.ToString());
                    string responseJsonString = await response.Content.ReadAsStringAsync();
                    if (response.IsSuccessStatusCode)
                    {
                        return JsonConvert.DeserializeObject<T>(responseJsonString);
                    }
                    else
                    {
                        LoggingManager.Error("R:" + responseJsonString);
                        return default(T);
                    }
                }
            }
            catch (Exception ex)
            {
#if DEBUG
                System.Diagnostics.Debug.WriteLine("ApiWrapper.**RETRIEVE SECTION DATA** - Begin Error");
                System.Diagnostics.Debug.WriteLine(ex);
                System.Diagnostics.Debug.WriteLine("ApiWrapper.**RETRIEVE SECTION DATA** - End Error");
#endif
                LoggingManager.Error(ex);
                return default(T);
            }
        }

        /// <summary>
        /// Using Post
        /// </summary>
        ///	<typeparam name="T">object type</typeparam>
        public static async Task<T> GetResultsFromApiWithAuthorizationUsingPostRequest<T>(string serviceUrl, ValvodexIncidentAccident valvodexFilter = null)
        {
            try
            {
                using (HttpClient _httpClient = new HttpClient())
                {
                    _httpClient.BaseAddress = new Uri(ApplicationContext.CurrentCompanyUrl);
                    _httpClient.Timeout = TimeSpan.FromMinutes(20);
                    _httpClient.DefaultRequestHeaders.Add("Authorization", "Bearer " + ApplicationContext.AccessToken);
                    _httpClient.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));
                    _httpClient.DefaultRequestHeaders.Referrer = new Uri(ApplicationContext.CurrentCompanyUrl);
                    System.Net.Http.StringContent content = new System.Net.Http.StringContent(valvodexFilter != null
                                                                                          ? JsonConvert.SerializeObject(valvodexFilter, Newtonsoft.Json.Formatting.None)
                                                                                          : string.Empty, Encoding.UTF8, "application/json");
                    Stopwatch apiTimeWatcher = Stopwatch.StartNew();
                    string apiStartTime = DateTime.Now.ToString();
                    System.Net.Http.HttpResponseMessage response = await _httpClient.PostAsync(new System.Uri(ApplicationContext.CurrentCompanyUrl + "" + serviceUrl), content);
                    apiTimeWatcher.Stop();
                    string apiEndTime = DateTime.Now.ToString();
                    LoggingManager.LogApiResponseTimeInLocal(serviceUrl, apiStartTime, apiEndTime, apiTimeWatcher.ElapsedMilliseconds.ToString());
                    string responseJsonString = await response.Content.ReadAsStringAsync();
                    if (response.IsSuccessStatusCode)
                    {
                        return JsonConvert.DeserializeObject<T>(responseJsonString);
                    }
                    else
                    {
                        LoggingManager.Error("R:" + responseJsonString);
                        return default(T);
                    }
                }
            }
            catch (Exception ex)
            {
#if DEBUG
                System.Diagnostics.Debug.WriteLine("ApiWrapper.**RETRIEVE SECTION DATA** - Begin Error");
                System.Diagnostics.Debug.WriteLine(ex);
                System.Diagnostics.Debug.WriteLine("ApiWrapper.**RETRIEVE SECTION DATA** - End Error");
#endif
                LoggingManager.Error(ex);
                return default(T);
            }
        }

        /// <summary>
        /// to get result from api with uthorization using Get.
        /// </summary>
        /// <typeparam name="T">object type</typeparam>
        /// <param name="serviceUrl">serviceUrl</param>
        /// <param name="userDto"> userDto</param>
        /// <returns>object type</returns>
        public static async Task<T> GetResultsFromApiWithAuthorizationUsingGet<T>(string serviceUrl, UserDto userDto = null)
        {
            try
            {
                using (HttpClient _httpClient = new HttpClient())
                {
                    _httpClient.BaseAddress = new Uri(ApplicationContext.CurrentCompanyUrl);
                    _httpClient.Timeout = TimeSpan.FromMinutes(20);
                    _httpClient.DefaultRequestHeaders.Add("Authorization", "Bearer " + ApplicationContext.AccessToken);
                    _httpClient.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));
                    _httpClient.DefaultRequestHeaders.Referrer = new Uri(ApplicationContext.CurrentCompanyUrl);
                    System.Net.Http.StringContent content = new System.Net.Http.StringContent(userDto != null
                                                                                          ? JsonConvert.SerializeObject(userDto, Newtonsoft.Json.Formatting.None)
                                                                                          : string.Empty, Encoding.UTF8, "application/json");
                    Stopwatch apiTimeWatcher = Stopwatch.StartNew();
                    string apiStartTime = DateTime.Now.ToString();
                    System.Net.Http.HttpResponseMessage response = await _httpClient.GetAsync(new System.Uri(ApplicationContext.CurrentCompanyUrl + "" + serviceUrl));
                    apiTimeWatcher.Stop();
                    string apiEndTime = DateTime.Now.ToString();
                    LoggingManager.LogApiResponseTimeInLocal(serviceUrl, apiStartTime, apiEndTime, apiTimeWatcher.ElapsedMilliseconds.ToString());
                    string responseJsonString = await response.Content.ReadAsStringAsync();
                    if (response.IsSuccessStatusCode)
                    {
                        return JsonConvert.DeserializeObject<T>(responseJsonString);
                    }
                    else
                    {
                        LoggingManager.Error("R:" + responseJsonString);
                        return default(T);
                    }
                }
            }
            catch (Exception ex)
            {
#if DEBUG
                System.Diagnostics.Debug.WriteLine("ApiWrapper.**RETRIEVE SECTION DATA** - Begin Error");
                System.Diagnostics.Debug.WriteLine(ex);
                System.Diagnostics.Debug.WriteLine("ApiWrapper.**RETRIEVE SECTION DATA** - End Error");
#endif
                LoggingManager.Error(ex);
                return default(T);
            }
        }

        /// <summary>
        /// Method to synchronise the data to API
        /// </summary>
        /// <typeparam name="T">T</typeparam>
        /// <param name="apiUrl">api url</param>
        /// <param name="dto">dto</param>
        /// <returns>Task string </returns>
        public static async Task<string> PostentityToApi<T>(string apiUrl, T dto)
        {
            try
            {
                using (HttpClient httpClient = new HttpClient())
                {
                    httpClient.BaseAddress = new Uri(ApplicationContext.CurrentCompanyUrl);
                    httpClient.Timeout = TimeSpan.FromMinutes(20);
                    httpClient.DefaultRequestHeaders.Add("Authorization", "Bearer " + ApplicationContext.AccessToken);
                    httpClient.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));
                    httpClient.DefaultRequestHeaders.Referrer = new Uri(ApplicationContext.CurrentCompanyUrl);
                    StringContent content = new System.Net.Http.StringContent(JsonConvert.SerializeObject(dto, Formatting.None), Encoding.UTF8, "application/json");
                    Stopwatch apiTimeWatcher = Stopwatch.StartNew();
                    string apiStartTime = DateTime.Now.ToString();
                    System.Net.Http.HttpResponseMessage response = await httpClient.PostAsync(new Uri((ApplicationContext.CurrentCompanyUrl + "" + apiUrl), UriKind.Absolute), content);
                    apiTimeWatcher.Stop();
                    string apiEndTime = DateTime.Now.ToString();
                    LoggingManager.LogApiResponseTimeInLocal(apiUrl, apiStartTime, apiEndTime, apiTimeWatcher.ElapsedMilliseconds.ToString());
                    string responseJsonString = await response.Content.ReadAsStringAsync();
                    if (response.IsSuccessStatusCode)
                    {
                        return responseJsonString;
                    }
                    else
                    {
                        LoggingManager.Error("R:" + responseJsonString);
                        return null;
                    }
                }
            }
            catch (Exception ex)
            {
#if DEBUG
                System.Diagnostics.Debug.WriteLine("ApiWrapper.**RETRIEVE SECTION DATA** - Begin Error");
                System.Diagnostics.Debug.WriteLine(ex);
                System.Diagnostics.Debug.WriteLine("ApiWrapper.**RETRIEVE SECTION DATA** - End Error");
#endif
                LoggingManager.Error(ex);
                return null;
            }
        }

        /// <summary>
        /// Method to download the file
        /// </summary>
        /// <param name="fileName">file url</param>
        /// <returns>File content</returns>
        public static async Task<byte[]> DownloadFile(string fileName)
        {
            try
            {
                if (!NetworkConnectionIdentifier.NetworkConnectionStatus())
                {
                    Xamarin.Forms.Device.BeginInvokeOnMainThread(async () =>
                    {
                        await Helper.InformUser("Please check your internet connectivity");
                    });
                    return null;
                }
                GetConnection();
                using (HttpClient downloadClient = new HttpClient())
                {
                    downloadClient.Timeout = TimeSpan.FromMinutes(20);
                    Stopwatch apiTimeWatcher = Stopwatch.StartNew();
                    string apiStartTime = DateTime.Now.ToString();
                    System.Net.Http.HttpResponseMessage response = await downloadClient.GetAsync(new System.Uri(fileName));
                    apiTimeWatcher.Stop();
                    string apiEndTime = DateTime.Now.ToString();
                    LoggingManager.LogApiResponseTimeInLocal(fileName, apiStartTime, apiEndTime, apiTimeWatcher.ElapsedMilliseconds.ToString());
                    if (!response.IsSuccessStatusCode)
                    {
                        LoggingManager.Error("R:" + response.StatusCode);
                        return null;
                    }
                    return await response.Content.ReadAsByteArrayAsync();
                }
            }
            catch (Exception ex)
            {
#if DEBUG
                System.Diagnostics.Debug.WriteLine("ApiWrapper.**RETRIEVE SECTION DATA** - Begin Error");
                System.Diagnostics.Debug.WriteLine(ex);
                System.Diagnostics.Debug.WriteLine("ApiWrapper.**RETRIEVE SECTION DATA** - End Error");
#endif
                LoggingManager.Error(ex);
                return null;
            }
        }

        /// <summary>
        /// to get result from api.
        /// </summary>
        /// <typeparam name="T">object</typeparam>
        /// <param name="serviceUrl">serviceUrl</param>
        /// <param name="token">token</param>
        /// <returns>object type</returns>
        public static async Task<T> GetResultFromApi<T>(string serviceUrl, string token)
        {
            try
            {
                GetConnection();
                Stopwatch apiMethodTimeWatcher = Stopwatch.StartNew();
                _httpClient = new HttpClient();


                string apiStartTime = DateTime.Now.ToString();
                _httpClient.Timeout = TimeSpan.FromMinutes(20);
                _httpClient.DefaultRequestHeaders.Add("Authorization", "Bearer " + token);
                _httpClient.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));
                System.Net.Http.HttpResponseMessage response = await _httpClient.GetAsync(new Uri(AppConstants.ServerUrl("https://portal.example/") + serviceUrl));
                apiMethodTimeWatcher.Stop();
                string apiEndTime = DateTime.Now.ToString();
                LoggingManager.LogApiResponseTimeInLocal(serviceUrl, apiStartTime, apiEndTime, apiMethodTimeWatcher.ElapsedMilliseconds.ToString());
                string responseJsonString = await response.Content.ReadAsStringAsync();
                if (response.IsSuccessStatusCode)
                {
                    return JsonConvert.DeserializeObject<T>(responseJsonString);
                }
                else
                {
                    LoggingManager.Error("R:" + responseJsonString);
                    return default(T);
                }
            }
            catch (Exception ex)
            {
#if DEBUG
                System.Diagnostics.Debug.WriteLine("ApiWrapper.**RETRIEVE SECTION DATA** - Begin Error");
                System.Diagnostics.Debug.WriteLine(ex);
                System.Diagnostics.Debug.WriteLine("ApiWrapper.**RETRIEVE SECTION DATA** - End Error");
#endif
                LoggingManager.Error(ex);
                return default(T);
            }
        }

        /// <summary>
        /// to get result from api without authorization.
        /// </summary>
        /// <typeparam name="T">T</typeparam>
        /// <param name="serviceUrl">Service url</param>
        /// <returns>response</returns>
        public static async Task<T> GetResultFromApi<T>(string serviceUrl)
        {
            try
            {
                GetConnection();
                Stopwatch apiMethodTimeWatcher = Stopwatch.StartNew();
                _httpClient = new HttpClient();
                string apiStartTime = DateTime.Now.ToString();
                _httpClient.Timeout = TimeSpan.FromMinutes(20);
                _httpClient.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));
                System.Net.Http.HttpResponseMessage response = await _httpClient.GetAsync(new Uri(AppConstants.ServerUrl("https://portal.example/") + serviceUrl));
                apiMethodTimeWatcher.Stop();
                string apiEndTime = DateTime.Now.ToString();
                LoggingManager.LogApiResponseTimeInLocal(serviceUrl, apiStartTime, apiEndTime, apiMethodTimeWatcher.ElapsedMilliseconds.ToString());
                string responseJsonString = await response.Content.ReadAsStringAsync();
                if (response.IsSuccessStatusCode)
                {
                    return JsonConvert.DeserializeObject<T>(responseJsonString);
                }
                else
                {
                    LoggingManager.Error("R:" + responseJsonString);
                    return default(T);
                }
            }
            catch (Exception ex)
            {
#if DEBUG
                System.Diagnostics.Debug.WriteLine("ApiWrapper.**RETRIEVE SECTION DATA** - Begin Error");
                System.Diagnostics.Debug.WriteLine(ex);
                System.Diagnostics.Debug.WriteLine("ApiWrapper.**RETRIEVE SECTION DATA** - End Error");
#endif
                LoggingManager.Error(ex);
                return default(T);
            }
        }
        #endregion
    }
}
