using System;
using System.Globalization;
using System.Threading.Tasks;
using Evsavik.Helpers;
using Evsavik.Helpers.Enums;
using Evsavik.Interfaces;
using Evsavik.Models;

namespace Evsavik.Implementations
{
    /// <summary>
    /// Sign-in through the identity service (IOidcService). The tokens of the last sign-in or
    /// refresh are kept in ISecureStorageService, and the signed-in user's email in the
    /// preferences, so the next sign-in can suggest it.
    /// </summary>
    public class AuthenticationService : IAuthenticationService
    {
        private const string AccessTokenKey = "AccessToken";
        private const string AccessTokenExpirationKey = "AccessTokenExpiration";
        private const string RefreshTokenKey = "RefreshToken";
        private const string IdentityLogoutTokenKey = "IdentityLogoutToken";
        private const string LastLoggedInUserEmailKey = "LastLoggedInUserEmail";
        /// <summary>
        /// The error OidcClient gives when the user closes the browser.
        /// </summary>
        private const string UserCancelError = "UserCancel";

        private readonly IOidcService _oidcService;
        private readonly ISecureStorageService _secureStorageService;
        private readonly IPreferenceService _preferenceService;
        private readonly IConnectivityService _connectivityService;
        private string _identityLogoutToken;

        public AuthenticationService(IOidcService oidcService, ISecureStorageService secureStorageService, IPreferenceService preferenceService, IConnectivityService connectivityService)
        {
            _oidcService = oidcService;
            _secureStorageService = secureStorageService;
            _preferenceService = preferenceService;
            _connectivityService = connectivityService;
        }

        public async Task<LoginResult> AuthenticateAsync()
        {
            try
            {
                if (!_connectivityService.HasInternetConnection())
                {
                    return LoginResult.NoConnectivity;
                }

                string lastLoggedInUserEmail = _preferenceService.Get(LastLoggedInUserEmailKey, (string)null);
                AuthenticationResponse response = await _oidcService.LoginAsync(lastLoggedInUserEmail);
                if (response.IsError)
                {
                    return response.Exception is OperationCanceledException || response.Error == UserCancelError ? LoginResult.UserCancel : LoginResult.Error;
                }

                await SaveTokensAsync(response);
                if (!string.IsNullOrWhiteSpace(response.Email))
                {
                    _preferenceService.Set(LastLoggedInUserEmailKey, response.Email);
                }
                return LoginResult.Success;
            }
            catch (Exception ex)
            {
                LoggingManager.Error(ex);
                return LoginResult.Error;
            }
        }

        public async Task<LoginResult> AuthenticateWithRefreshTokenAsync()
        {
            try
            {
                if (!_connectivityService.HasInternetConnection())
                {
                    return LoginResult.NoConnectivity;
                }

                string refreshToken = await _secureStorageService.GetAsync(RefreshTokenKey);
                if (string.IsNullOrWhiteSpace(refreshToken))
                {
                    return LoginResult.NoRefreshToken;
                }

                AuthenticationResponse response = await _oidcService.RequestRefreshTokenAsync(refreshToken);
                if (response.IsError)
                {
                    return LoginResult.Error;
                }

                await SaveTokensAsync(response);
                return LoginResult.Success;
            }
            catch (Exception ex)
            {
                LoggingManager.Error(ex);
                return LoginResult.Error;
            }
        }

        /// <summary>
        /// Success while the stored access token has not expired; otherwise the refresh token is
        /// used to get a new one.
        /// </summary>
        public async Task<LoginResult> VerifyAuthenticationAsync()
        {
            try
            {
                string accessToken = await _secureStorageService.GetAsync(AccessTokenKey);
                string accessTokenExpiration = await _secureStorageService.GetAsync(AccessTokenExpirationKey);
                if (!string.IsNullOrWhiteSpace(accessToken)
                    && DateTimeOffset.TryParse(accessTokenExpiration, CultureInfo.InvariantCulture, DateTimeStyles.None, out DateTimeOffset expiration)
                    && expiration > DateTimeOffset.Now)
                {
                    return LoginResult.Success;
                }

                return await AuthenticateWithRefreshTokenAsync();
            }
            catch (Exception ex)
            {
                LoggingManager.Error(ex);
                return LoginResult.Error;
            }
        }

        /// <summary>
        /// Ends the session at the identity service and forgets the stored tokens.
        /// </summary>
        public async Task<bool> LogoutAsync(string identityLogoutToken)
        {
            try
            {
                AuthenticationResponse response = await _oidcService.LogoutAsync(identityLogoutToken);
                _secureStorageService.RemoveAll();
                _identityLogoutToken = null;
                return !response.IsError;
            }
            catch (Exception ex)
            {
                LoggingManager.Error(ex);
                return false;
            }
        }

        public Task<string> GetAccessTokenAsync()
        {
            return _secureStorageService.GetAsync(AccessTokenKey);
        }

        /// <summary>
        /// The identity token of the last sign-in, or null. The stored copy answers at once
        /// (ISecureStorageService keeps it in memory), so waiting on it here does not block.
        /// </summary>
        public string GetIdentityLogoutToken()
        {
            return _identityLogoutToken ?? _secureStorageService.GetAsync(IdentityLogoutTokenKey).Result;
        }

        /// <summary>
        /// A refresh may come back without a new refresh or identity token; the stored ones are
        /// then kept.
        /// </summary>
        private async Task SaveTokensAsync(AuthenticationResponse response)
        {
            await _secureStorageService.SetAsync(AccessTokenKey, response.AccessToken);
            await _secureStorageService.SetAsync(AccessTokenExpirationKey, response.AccessTokenExpiration.ToString("o", CultureInfo.InvariantCulture));
            if (!string.IsNullOrWhiteSpace(response.RefreshToken))
            {
                await _secureStorageService.SetAsync(RefreshTokenKey, response.RefreshToken);
            }
            if (!string.IsNullOrWhiteSpace(response.IdentityLogoutToken))
            {
                _identityLogoutToken = response.IdentityLogoutToken;
                await _secureStorageService.SetAsync(IdentityLogoutTokenKey, response.IdentityLogoutToken);
            }
        }
    }
}
