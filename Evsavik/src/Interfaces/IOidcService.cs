/*
 * Declares login with a last-logged-in user email, logout with a token, and refresh-token request
 * and revocation. Each of these asynchronously returns an AuthenticationResponse.
 */
using Evsavik.Models;
using System.Threading.Tasks;

namespace Evsavik.Interfaces
{
    public interface IOidcService
    {
        Task<AuthenticationResponse> LogoutAsync(string identityLogoutToken);
        Task<AuthenticationResponse> LoginAsync(string lastLoggedInUserEmail);
        Task<AuthenticationResponse> RequestRefreshTokenAsync(string refreshToken);
        Task<AuthenticationResponse> RevokeRefreshTokenAsync(string refreshToken);
    }
}
