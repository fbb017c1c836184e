/*
 * Declares authentication operations. The interactive, refresh-token and verification flows each
 * asynchronously yield a LoginResult, alongside logout, access-token retrieval and a synchronous
 * logout-token getter.
 */
using System.Threading.Tasks;
using Evsavik.Helpers.Enums;

namespace Evsavik.Interfaces
{
    public interface IAuthenticationService
    {
        Task<LoginResult> AuthenticateAsync();
        Task<LoginResult> AuthenticateWithRefreshTokenAsync();
        Task<LoginResult> VerifyAuthenticationAsync();
        Task<bool> LogoutAsync(string identityLogoutToken);
        Task<string> GetAccessTokenAsync();
        string GetIdentityLogoutToken();
    }
}
