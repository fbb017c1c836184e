/*
 * Each call builds a new OidcClient from the platform's settings, performs one sign-in, sign-out
 * or refresh, and translates the library result into an AuthenticationResponse. Sign-in and
 * refresh copy the tokens across; a library error carries only its Error text, while a thrown
 * exception is logged and also kept in Exception, which lets callers recognise cancellation.
 * Revocation does not go through OidcClient: it reads the discovery document with the injected
 * HttpClient and calls the revocation endpoint listed there.
 */
using System;
using System.Net.Http;
using System.Threading.Tasks;
using Evsavik.Common;
using Evsavik.Helpers;
using Evsavik.Interfaces;
using Evsavik.Models;
using IdentityModel.Client;
using IdentityModel.OidcClient;
using IdentityModel.OidcClient.Browser;
using IdentityModel.OidcClient.Results;
using Xamarin.Forms;

namespace Evsavik.Implementations
{
    /// <summary>
    /// Signs in and out at the identity service (OpenID Connect, code flow with PKCE) through
    /// OidcClient, with the settings in AppConstants.DefaultIdentitySettings and the platform's
    /// IBrowser. Every failure comes back as an AuthenticationResponse with IsError set.
    /// </summary>
    public class OidcService : IOidcService
    {
        private readonly IBrowser _browser;
        /// <summary>
        /// Used only by RevokeRefreshTokenAsync; it is not handed to the OidcClient options.
        /// </summary>
        private readonly HttpClient _httpClient;

        public OidcService(IBrowser browser, HttpClient httpClient)
        {
            _browser = browser;
            _httpClient = httpClient;
        }

        public async Task<AuthenticationResponse> LoginAsync(string lastLoggedInUserEmail)
        {
            try
            {
                var loginRequest = new LoginRequest();
                // login_hint is the OpenID Connect parameter for pre-filling the account; it is
                // sent only when an email is known, so a first sign-in starts with an empty form.
                if (!string.IsNullOrWhiteSpace(lastLoggedInUserEmail))
                {
                    loginRequest.FrontChannelExtraParameters = new Parameters
                    {
                        { "login_hint", lastLoggedInUserEmail }
                    };
                }

                // Opens the browser through _browser and completes once the redirect arrives or
                // the browser is closed.
                LoginResult result = await CreateOidcClient().LoginAsync(loginRequest);
                if (result.IsError)
                {
                    // Only the error text is passed on; AuthenticationService compares it with
                    // "UserCancel" to tell a closed browser from a real failure.
                    return new AuthenticationResponse { IsError = true, Error = result.Error };
                }

                return new AuthenticationResponse
                {
                    AccessToken = result.AccessToken,
                    AccessTokenExpiration = result.AccessTokenExpiration,
                    RefreshToken = result.RefreshToken,
                    IdentityLogoutToken = result.IdentityToken,
                    Email = result.User?.FindFirst("email")?.Value
                };
            }
            catch (Exception ex)
            {
                LoggingManager.Error(ex);
                return new AuthenticationResponse { IsError = true, Error = ex.Message, Exception = ex };
            }
        }

        public async Task<AuthenticationResponse> LogoutAsync(string identityLogoutToken)
        {
            try
            {
                // IdTokenHint identifies which session the identity service should end.
                LogoutResult result = await CreateOidcClient().LogoutAsync(new LogoutRequest { IdTokenHint = identityLogoutToken });
                // A sign-out returns no tokens, so only the outcome is copied.
                return new AuthenticationResponse { IsError = result.IsError, Error = result.Error };
            }
            catch (Exception ex)
            {
                LoggingManager.Error(ex);
                return new AuthenticationResponse { IsError = true, Error = ex.Message, Exception = ex };
            }
        }

        public async Task<AuthenticationResponse> RequestRefreshTokenAsync(string refreshToken)
        {
            try
            {
                // A refresh is a direct token request and does not open the browser.
                RefreshTokenResult result = await CreateOidcClient().RefreshTokenAsync(refreshToken);
                if (result.IsError)
                {
                    return new AuthenticationResponse { IsError = true, Error = result.Error };
                }

                // RefreshToken and IdentityLogoutToken can be null when the server does not issue
                // new ones; AuthenticationService keeps the stored values in that case.
                return new AuthenticationResponse
                {
                    AccessToken = result.AccessToken,
                    AccessTokenExpiration = result.AccessTokenExpiration,
                    RefreshToken = result.RefreshToken,
                    IdentityLogoutToken = result.IdentityToken
                };
            }
            catch (Exception ex)
            {
                LoggingManager.Error(ex);
                return new AuthenticationResponse { IsError = true, Error = ex.Message, Exception = ex };
            }
        }

        public async Task<AuthenticationResponse> RevokeRefreshTokenAsync(string refreshToken)
        {
            try
            {
                // The discovery document is fetched again on every call, from the same authority
                // CreateOidcClient uses.
                var discovery = await _httpClient.GetDiscoveryDocumentAsync(AppConstants.DefaultIdentitySettings.Identity);
                if (discovery.IsError)
                {
                    return new AuthenticationResponse { IsError = true, Error = discovery.Error };
                }

                // ClientId comes from GetClientId, the same as the client that obtained the token,
                // and the type hint marks it as a refresh token.
                var result = await _httpClient.RevokeTokenAsync(new TokenRevocationRequest
                {
                    Address = discovery.RevocationEndpoint,
                    ClientId = GetClientId(),
                    Token = refreshToken,
                    TokenTypeHint = "refresh_token"
                });
                return new AuthenticationResponse { IsError = result.IsError, Error = result.Error };
            }
            catch (Exception ex)
            {
                LoggingManager.Error(ex);
                return new AuthenticationResponse { IsError = true, Error = ex.Message, Exception = ex };
            }
        }

        private OidcClient CreateOidcClient()
        {
            bool isIos = Device.RuntimePlatform == Device.iOS;
            // One redirect URI serves both the sign-in callback and the return after sign-out, so
            // only one callback per platform has to be registered.
            string redirectUri = isIos ? AppConstants.DefaultIdentitySettings.iOSRedirectUri : AppConstants.DefaultIdentitySettings.AndroidRedirectUri;
            var options = new OidcClientOptions
            {
                Authority = AppConstants.DefaultIdentitySettings.Identity,
                ClientId = GetClientId(),
                Scope = isIos ? AppConstants.DefaultIdentitySettings.iOSScope : AppConstants.DefaultIdentitySettings.AndroidScope,
                RedirectUri = redirectUri,
                PostLogoutRedirectUri = redirectUri,
                Browser = _browser
            };
            return new OidcClient(options);
        }

        private static string GetClientId()
        {
            // Any platform other than iOS receives the Android client id.
            return Device.RuntimePlatform == Device.iOS ? AppConstants.DefaultIdentitySettings.iOSClientId : AppConstants.DefaultIdentitySettings.AndroidClientId;
        }
    }
}
