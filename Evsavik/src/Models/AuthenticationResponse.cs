/*
 * Reports a sign-in outcome. On error it carries IsError with Error text or an Exception;
 * otherwise it carries tokens, the access-token expiry and the email.
 */
using IdentityModel.OidcClient;

using System;

namespace Evsavik.Models
{
    public class AuthenticationResponse
    {
        public bool IsError { get; set; }

        public string Error { get; set; }

        public string AccessToken { get; set; }

        public DateTimeOffset AccessTokenExpiration { get; set; }

        public string RefreshToken { get; set; }

        public string IdentityLogoutToken { get; set; }

        public Exception Exception { get; set; }

        public string Email { get; set; }
    }
}
