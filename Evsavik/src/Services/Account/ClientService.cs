/*
 * Resolves client and identity settings from remote endpoints through ApiWrapper and a direct HTTP
 * token request. ValidateClientDetails first obtains an application token via GetToken, then asks
 * for the client's base URL and turns it into a backend address. The other calls query user
 * migration, client identity mode and mobile access. Every public method catches any exception,
 * logs it through LoggingManager and returns null, so null signals failure, an unusable response
 * or, for the identity lookups, no response.
 */
using Evsavik.Common.ApiWrappers;
using Evsavik.Dal.Entities;
using Evsavik.Helpers;
using System;
using System.Text;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;
using Evsavik.Interfaces;
using Evsavik.Dtos;
using System.Net.Http;
using Newtonsoft.Json;
using Evsavik.Dtos.Common;

namespace Evsavik.Services.Account
{
    public class ClientService
    {
        /// <summary>
        /// Shared instance. The class holds no other state, and its implicit public constructor
        /// still allows separate instances.
        /// </summary>
        public static readonly ClientService Instance = new ClientService();

        /// <summary>
        /// Returns the client's base URL with a trailing slash ensured and backend/ appended: abc
        /// becomes abc/backend/, and abc/ also becomes abc/backend/. A null response, a blank
        /// result, or the text Unknown Client ID in any letter case yields null.
        /// </summary>
        public async Task<string> ValidateClientDetails(long clinetId)
        {
            try
            {
                string appToken = await GetToken();

                string productId = "YOUR_PRODUCT_ID";
                string routeURL = string.Format("api/services/app/Client/GetClientUrl?ClientId={0}&ProductId={1}", clinetId, productId);
                ClientUrlResultDto response = await ApiWrapper.GetResultFromApi<ClientUrlResultDto>(routeURL, appToken);

                if (response != null && !string.IsNullOrWhiteSpace(response.result) &&
                    response.result.ToLower() != "Unknown Client ID".ToLower())
                {
                    // Only the last character is checked, so a base already ending in a slash is
                    // not doubled.
                    if (response.result[response.result.Length - 1] != '/')
                    {
                        response.result = response.result + "/";
                    }
                    return response.result + "backend/";
                }
            }
            catch (Exception exc)
            {
                LoggingManager.Error(exc);
            }
            return null;
        }
        /// <summary>
        /// Asks, without authorisation, whether the account for this email has been migrated; a
        /// null email is sent as an empty value. IsAccUser is true when either Username or Email in
        /// the response is non-empty, so an empty Username with a set Email still gives true.
        /// </summary>
        public async Task<UserIdentity> GetIdentityUserData(string userEmailAddress)
        {
            try
            {
                // The email is URL-encoded before it is put into the query string.
                var response = await ApiWrapper.GetResultFromApiWithoutAuthorization<UserIdentityData>("api/Account/CheckIfUserIsMigrated?fieldToEvaluate=" + Uri.EscapeDataString(userEmailAddress ?? string.Empty));

                if (response != null)
                {
                    var userIdentity = new UserIdentity
                    {
                        IsUserMigrated = response.IsUserMigrated,
                        Username = response.Username,
                        IsAccUser = !string.IsNullOrEmpty(response.Username) || !string.IsNullOrEmpty(response.Email)
                    };

                    return userIdentity;
                }
            }
            catch (Exception ex)
            {
                LoggingManager.Error(ex);
            }
            return null;
        }

        /// <summary>
        /// Reads the client's identity mode without authorisation and copies MigrationMode and
        /// UseIdentity into a ClientIdentity. It returns null when no response arrives.
        /// </summary>
        public async Task<ClientIdentity> GetIdentityClientData()
        {
            try
            {
                var response = await ApiWrapper.GetResultFromApiWithoutAuthorization<ClientIdentityData>("api/Account/GetIdentityClientData");

                if (response != null)
                {
                    var userIdentity = new ClientIdentity
                    {
                        MigrationMode = response.MigrationMode,
                        UseIdentity = response.UseIdentity
                    };

                    return userIdentity;
                }
            }
            catch (Exception ex)
            {
                LoggingManager.Error(ex);
            }
            return null;
        }

        /// <summary>
        /// Returns the server's boolean answer only when the response reports success. An
        /// unsuccessful response and any exception both give null, so null does not distinguish
        /// between them.
        /// </summary>
        public async Task<bool?> GetAccessRole(long clientId, string username)
        {
            try
            {
                var result = await ApiWrapper.GetResultFromApi<AccessRoleResultDto>($"identity/CheckMobileAccessRole?clientId={clientId}&fieldToEvaluate={Uri.EscapeDataString(username ?? string.Empty)}");
                if (result.success)
                {
                    return result.result;
                }
            }
            catch (Exception ex)
            {
                LoggingManager.Error(ex);
            }
            return null;
        }
        /// <summary>
        /// Posts the fixed credential as JSON to the token endpoint under the configured server
        /// URL, and returns Result.AccessToken from the deserialised RootObject.
        /// </summary>
        public async Task<string> GetToken()
        {
            try
            {
                var credential = new CorpSiteAuthModel() { UsernameOrEmailAddress = "admin", Password = "YOUR_PASSWORD" };
                // On iOS the request runs inside a using block, so the HttpClient is disposed
                // after the response is read. Other platforms fall through to the same request
                // below.
                if (Device.RuntimePlatform == "iOS")
                {
                    using (var httpClientWeb = new HttpClient())
                    {
                        var uriWeb = new Uri(Common.AppConstants.ServerUrl("https://corpsite.example/") + "api/TokenAuth/Authenticate");
                        var jsonWeb = JsonConvert.SerializeObject(credential);
                        var contentWeb = new StringContent(jsonWeb, Encoding.UTF8, "application/json");
                        var responseWeb = await httpClientWeb.PostAsync(uriWeb, contentWeb);
                        var contentResponseWeb = await responseWeb.Content.ReadAsStringAsync();
                        return JsonConvert.DeserializeObject<RootObject>(contentResponseWeb).Result.AccessToken;
                    }
                }
                var httpClient = new HttpClient();
                var uri = new Uri(Common.AppConstants.ServerUrl("https://corpsite.example/") + "api/TokenAuth/Authenticate");
                var json = JsonConvert.SerializeObject(credential);
                var content = new StringContent(json, Encoding.UTF8, "application/json");
                var response = await httpClient.PostAsync(uri, content);
                var contentResponse = await response.Content.ReadAsStringAsync();
                // If the body is not the expected shape, deserialisation or the Result access
                // throws, and the catch returns null.
                var result = JsonConvert.DeserializeObject<RootObject>(contentResponse).Result;
                return result.AccessToken;
            }
            catch (Exception exc)
            {
                LoggingManager.Error(exc);
            }
            return null;
        }
    }
}
