// Stands in for the sign-in side: the corpsite app token, the portal's client lookup and mobile-access check, the company service's
// password "token" endpoint and account checks, and the identity service (OpenID Connect discovery, keys, authorize, token, userinfo, end session).
using System.Security.Cryptography;
using System.Text;
using Microsoft.AspNetCore.WebUtilities;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Evsavik.StandInServer
{
    public static class SignIn
    {
        #region State

        private const string KeyId = "stand-in-key-1";
        private static readonly RSA SigningKey = RSA.Create(2048);

        /// <summary>Company-service bearer tokens and identity access tokens, each to a user id.</summary>
        private static readonly Dictionary<string, int> CompanyTokens = new Dictionary<string, int>();
        private static readonly Dictionary<string, int> IdentityTokens = new Dictionary<string, int>();
        private static readonly Dictionary<string, int> RefreshTokens = new Dictionary<string, int>();
        private static readonly HashSet<string> PortalTokens = new HashSet<string>();

        /// <summary>Authorization codes not yet redeemed.</summary>
        private static readonly Dictionary<string, JObject> Codes = new Dictionary<string, JObject>();

        private static Store Store => Program.Store;

        #endregion

        public static void Register(Dictionary<string, Func<Call, object>> routes)
        {
            // corpsite and portal (the client lookup)
            routes["api/TokenAuth/Authenticate"] = PortalAuthenticate;
            routes["api/services/app/Client/GetClientUrl"] = GetClientUrl;
            routes["identity/CheckMobileAccessRole"] = CheckMobileAccessRole;

            // company service, before sign-in
            routes["api/Account/GetIdentityClientData"] = GetIdentityClientData;
            routes["api/Account/CheckIfUserIsMigrated"] = CheckIfUserIsMigrated;
            routes["token"] = CompanyToken;
            routes["api/account/login"] = CompanyToken;

            // identity service
            routes[".well-known/openid-configuration"] = Discovery;
            routes[".well-known/openid-configuration/jwks"] = Jwks;
            routes["connect/authorize"] = Authorize;
            routes["connect/token"] = IdentityToken;
            routes["connect/userinfo"] = UserInfo;
            routes["connect/endsession"] = EndSession;
        }

        #region Users

        public static JObject UserById(int? id)
        {
            return id == null ? null : Store.Find("users", "UserId", id.Value);
        }

        /// <summary>The user whose e-mail or user name is given (any case).</summary>
        public static JObject UserByName(string name)
        {
            if (string.IsNullOrWhiteSpace(name))
            {
                return null;
            }
            return Store.Find("users", "Email", name.Trim()) ?? Store.Find("users", "UserName", name.Trim());
        }

        /// <summary>The user of a company-service "Authorization: Bearer" header, or null.</summary>
        public static JObject UserForBearer(string header)
        {
            string token = BearerToken(header);
            return token != null && CompanyTokens.TryGetValue(token, out int id) ? UserById(id) : null;
        }

        private static string BearerToken(string header)
        {
            if (string.IsNullOrWhiteSpace(header) || !header.StartsWith("Bearer ", StringComparison.OrdinalIgnoreCase))
            {
                return null;
            }
            return header.Substring("Bearer ".Length).Trim();
        }

        private static string NewToken()
        {
            return Base64Url(RandomNumberGenerator.GetBytes(32));
        }

        #endregion

        #region Portal and corpsite

        /// <summary>ABP-style envelope, as the portal and corpsite answer.</summary>
        private static JObject Abp(object result, bool success = true, object error = null, bool unauthorized = false)
        {
            return new JObject
            {
                ["result"] = result == null ? JValue.CreateNull() : JToken.FromObject(result),
                ["targetUrl"] = null,
                ["success"] = success,
                ["error"] = error == null ? JValue.CreateNull() : JToken.FromObject(error),
                ["unAuthorizedRequest"] = unauthorized,
                ["__abp"] = true
            };
        }

        /// <summary>POST api/TokenAuth/Authenticate {UsernameOrEmailAddress, Password}: the app's own portal token.</summary>
        private static object PortalAuthenticate(Call call)
        {
            var portal = (JObject)Store.Section("portal");
            string user = Json.Text(Json.Get(call.BodyObject, "UsernameOrEmailAddress"));
            string password = Json.Text(Json.Get(call.BodyObject, "Password"));
            if (!string.Equals(user, Json.Text(Json.Get(portal, "UsernameOrEmailAddress")), StringComparison.OrdinalIgnoreCase)
                || password != Json.Text(Json.Get(portal, "Password")))
            {
                return Reply.Json(500, Abp(null, false, new { code = 0, message = "Login failed!", details = "Invalid user name or password" }));
            }
            string token = NewToken();
            PortalTokens.Add(token);
            return Abp(new { accessToken = token, encryptedAccessToken = token, expireInSeconds = 86400, userId = 1 });
        }

        /// <summary>GET api/services/app/Client/GetClientUrl?ClientId&amp;ProductId: the company address, or "Unknown Client ID".</summary>
        private static object GetClientUrl(Call call)
        {
            string token = BearerToken(call.Header("Authorization"));
            if (token == null || !PortalTokens.Contains(token))
            {
                return Reply.Json(401, Abp(null, false, new { code = 0, message = "Current user did not login to the application!" }, true));
            }
            var client = Store.Find("clients", "ClientId", call.Q("ClientId"));
            // The company service of every known client is this server; the app appends "backend/".
            return Abp(client == null ? "Unknown Client ID" : call.BaseUrl);
        }

        /// <summary>GET identity/CheckMobileAccessRole?clientId&amp;fieldToEvaluate: {success, result: may use the app}.</summary>
        private static object CheckMobileAccessRole(Call call)
        {
            var client = Store.Find("clients", "ClientId", call.Q("clientId"));
            var user = UserByName(call.Q("fieldToEvaluate"));
            bool allowed = client != null && user != null && Json.Bool(Json.Get(user, "MobileAppAccess"));
            return Abp(allowed);
        }

        #endregion

        #region Company service sign-in

        private static JObject CurrentClient()
        {
            return Store.Items("clients").FirstOrDefault();
        }

        /// <summary>GET api/Account/GetIdentityClientData: whether the company signs in through the identity service.</summary>
        private static object GetIdentityClientData(Call call)
        {
            var client = CurrentClient();
            return new JObject
            {
                ["UseIdentity"] = Json.Bool(Json.Get(client, "UseIdentity")),
                ["MigrationMode"] = Json.Bool(Json.Get(client, "MigrationMode"))
            };
        }

        /// <summary>GET api/Account/CheckIfUserIsMigrated?fieldToEvaluate=email: an unknown user has no Username and no Email.</summary>
        private static object CheckIfUserIsMigrated(Call call)
        {
            var user = UserByName(call.Q("fieldToEvaluate"));
            return new JObject
            {
                ["IsUserMigrated"] = user != null && Json.Bool(Json.Get(user, "IsUserMigrated")),
                ["Username"] = user == null ? null : Json.Get(user, "UserName").DeepClone(),
                ["Email"] = user == null ? null : Json.Get(user, "Email").DeepClone()
            };
        }

        /// <summary>
        /// POST token, form grant_type=password&amp;username&amp;password; or, after the identity
        /// sign-in, an empty user name and password with the identity access token in X-Proxy-Token.
        /// </summary>
        private static object CompanyToken(Call call)
        {
            if (!string.Equals(call.Form.GetValueOrDefault("grant_type"), "password", StringComparison.Ordinal))
            {
                return Reply.Json(400, new { error = "unsupported_grant_type" });
            }
            JObject user = null;
            string proxyToken = call.Header("X-Proxy-Token");
            if (!string.IsNullOrEmpty(proxyToken))
            {
                if (IdentityTokens.TryGetValue(proxyToken, out int id))
                {
                    user = UserById(id);
                }
            }
            else
            {
                user = UserByName(call.Form.GetValueOrDefault("username"));
                string password = Json.Text(Json.Get(user, "Password"));
                if (user != null && (password == null || password != call.Form.GetValueOrDefault("password")))
                {
                    user = null;
                }
            }
            if (user == null)
            {
                return Reply.Json(400, new { error = "invalid_grant", error_description = "The user name or password is incorrect." });
            }

            string token = NewToken();
            CompanyTokens[token] = Json.Int(Json.Get(user, "UserId")).Value;
            var userDto = Json.Pick(user, "UserId", "UserName", "Email", "FirstName", "LastName", "IsAdmin", "MobileAppAccess", "roleId");
            return new JObject
            {
                ["access_token"] = token,
                ["token_type"] = "bearer",
                ["expires_in"] = "86399",
                ["success"] = "true",
                // The app reads "user" as text holding the user as JSON.
                ["user"] = userDto.ToString(Formatting.None),
                ["MobileAppAccess"] = Json.Bool(Json.Get(user, "MobileAppAccess")),
                [".issued"] = DateTime.UtcNow.ToString("r"),
                [".expires"] = DateTime.UtcNow.AddDays(1).ToString("r")
            };
        }

        #endregion

        #region Identity service

        private static string Issuer(Call call)
        {
            return call.BaseUrl.TrimEnd('/');
        }

        private static object Discovery(Call call)
        {
            string b = call.BaseUrl;
            return new JObject
            {
                ["issuer"] = Issuer(call),
                ["jwks_uri"] = b + ".well-known/openid-configuration/jwks",
                ["authorization_endpoint"] = b + "connect/authorize",
                ["token_endpoint"] = b + "connect/token",
                ["userinfo_endpoint"] = b + "connect/userinfo",
                ["end_session_endpoint"] = b + "connect/endsession",
                ["scopes_supported"] = new JArray("openid", "profile", "email", "offline_access"),
                ["claims_supported"] = new JArray("sub", "name", "email", "preferred_username", "given_name", "family_name"),
                ["grant_types_supported"] = new JArray("authorization_code", "refresh_token"),
                ["response_types_supported"] = new JArray("code"),
                ["response_modes_supported"] = new JArray("query"),
                ["subject_types_supported"] = new JArray("public"),
                ["id_token_signing_alg_values_supported"] = new JArray("RS256"),
                ["code_challenge_methods_supported"] = new JArray("plain", "S256"),
                ["token_endpoint_auth_methods_supported"] = new JArray("none", "client_secret_post", "client_secret_basic"),
                ["request_parameter_supported"] = false
            };
        }

        private static object Jwks(Call call)
        {
            var parameters = SigningKey.ExportParameters(false);
            return new JObject
            {
                ["keys"] = new JArray(new JObject
                {
                    ["kty"] = "RSA",
                    ["use"] = "sig",
                    ["kid"] = KeyId,
                    ["alg"] = "RS256",
                    ["e"] = Base64Url(parameters.Exponent),
                    ["n"] = Base64Url(parameters.Modulus)
                })
            };
        }

        private static JObject IdentityClient(string clientId)
        {
            return Store.Find("identityClients", "ClientId", clientId);
        }

        private static bool RedirectAllowed(JObject client, string redirectUri)
        {
            var uris = Json.Get(client, "RedirectUris") as JArray;
            return redirectUri != null && uris != null && uris.Any(x => string.Equals((string)x, redirectUri, StringComparison.Ordinal));
        }

        /// <summary>
        /// GET connect/authorize: signs in, without a page, the user that login_hint names (a user
        /// marked as migrated to the identity service) and redirects to the app's redirect URI with
        /// a code and the state; any other user comes back with error=login_required. Without a
        /// login_hint (the app's first identity sign-in sends none) the user signed in is the first
        /// migrated user of the seed, as if the browser already held that session.
        /// </summary>
        private static object Authorize(Call call)
        {
            var client = IdentityClient(call.Q("client_id"));
            string redirectUri = call.Q("redirect_uri");
            if (client == null || !RedirectAllowed(client, redirectUri))
            {
                return Reply.Html(400, "<html><body><h1>Sign-in error</h1><p>unauthorized_client</p></body></html>");
            }
            var parameters = new Dictionary<string, string>();
            string state = call.Q("state");
            var user = string.IsNullOrWhiteSpace(call.Q("login_hint"))
                ? Store.Items("users").FirstOrDefault(x => Json.Bool(Json.Get(x, "IsUserMigrated")))
                : UserByName(call.Q("login_hint"));
            if (call.Q("response_type") != "code")
            {
                parameters["error"] = "unsupported_response_type";
            }
            else if (user == null || !Json.Bool(Json.Get(user, "IsUserMigrated")))
            {
                parameters["error"] = "login_required";
                parameters["error_description"] = "No identity account for " + (call.Q("login_hint") ?? "(no login_hint)");
            }
            else
            {
                string code = NewToken();
                Codes[code] = new JObject
                {
                    ["UserId"] = Json.Get(user, "UserId").DeepClone(),
                    ["ClientId"] = call.Q("client_id"),
                    ["RedirectUri"] = redirectUri,
                    ["Nonce"] = call.Q("nonce"),
                    ["Scope"] = call.Q("scope") ?? "openid",
                    ["CodeChallenge"] = call.Q("code_challenge"),
                    ["CodeChallengeMethod"] = call.Q("code_challenge_method") ?? "plain",
                    ["AuthTime"] = DateTimeOffset.UtcNow.ToUnixTimeSeconds()
                };
                parameters["code"] = code;
                parameters["scope"] = call.Q("scope") ?? "openid";
            }
            if (state != null)
            {
                parameters["state"] = state;
            }
            return Reply.Redirect(QueryHelpers.AddQueryString(redirectUri, parameters));
        }

        /// <summary>POST connect/token: authorization_code (with PKCE) or refresh_token.</summary>
        private static object IdentityToken(Call call)
        {
            string grantType = call.Form.GetValueOrDefault("grant_type");
            if (grantType == "refresh_token")
            {
                string refresh = call.Form.GetValueOrDefault("refresh_token") ?? string.Empty;
                if (!RefreshTokens.TryGetValue(refresh, out int refreshUserId))
                {
                    return Reply.Json(400, new { error = "invalid_grant" });
                }
                RefreshTokens.Remove(refresh);
                // The refreshed grant always carries the fixed scope "openid offline_access",
                // whatever scope the original code was issued for, unlike an OAuth provider, which
                // keeps the originally granted scope on refresh.
                var refreshGrant = new JObject { ["UserId"] = refreshUserId, ["ClientId"] = call.Form.GetValueOrDefault("client_id"), ["Scope"] = "openid offline_access" };
                return IssueIdentityTokens(call, refreshGrant, false);
            }
            if (grantType != "authorization_code")
            {
                return Reply.Json(400, new { error = "unsupported_grant_type" });
            }
            string code = call.Form.GetValueOrDefault("code") ?? string.Empty;
            if (!Codes.TryGetValue(code, out JObject grant))
            {
                return Reply.Json(400, new { error = "invalid_grant" });
            }
            Codes.Remove(code);
            if ((string)grant["RedirectUri"] != call.Form.GetValueOrDefault("redirect_uri")
                || ((string)grant["ClientId"] != null && call.Form.ContainsKey("client_id") && (string)grant["ClientId"] != call.Form["client_id"]))
            {
                return Reply.Json(400, new { error = "invalid_grant" });
            }
            string challenge = (string)grant["CodeChallenge"];
            if (!string.IsNullOrEmpty(challenge))
            {
                string verifier = call.Form.GetValueOrDefault("code_verifier") ?? string.Empty;
                string expected = (string)grant["CodeChallengeMethod"] == "S256"
                    ? Base64Url(SHA256.HashData(Encoding.ASCII.GetBytes(verifier)))
                    : verifier;
                if (expected != challenge)
                {
                    return Reply.Json(400, new { error = "invalid_grant", error_description = "PKCE check failed" });
                }
            }
            return IssueIdentityTokens(call, grant, true);
        }

        private static object IssueIdentityTokens(Call call, JObject grant, bool withIdToken)
        {
            var user = UserById((int?)grant["UserId"]);
            if (user == null)
            {
                return Reply.Json(400, new { error = "invalid_grant" });
            }
            int userId = Json.Int(Json.Get(user, "UserId")).Value;
            string accessToken = NewToken();
            IdentityTokens[accessToken] = userId;
            string refreshToken = NewToken();
            RefreshTokens[refreshToken] = userId;

            long now = DateTimeOffset.UtcNow.ToUnixTimeSeconds();
            var claims = new JObject
            {
                ["iss"] = Issuer(call),
                ["aud"] = (string)grant["ClientId"],
                ["sub"] = userId.ToString(),
                ["iat"] = now,
                ["nbf"] = now,
                ["exp"] = now + 3600,
                ["auth_time"] = (long?)grant["AuthTime"] ?? now,
                ["idp"] = "local",
                ["amr"] = new JArray("pwd"),
                ["at_hash"] = Base64Url(SHA256.HashData(Encoding.ASCII.GetBytes(accessToken)).Take(16).ToArray()),
                ["email"] = Json.Text(Json.Get(user, "Email")),
                ["preferred_username"] = Json.Text(Json.Get(user, "UserName")),
                ["name"] = $"{Json.Text(Json.Get(user, "FirstName"))} {Json.Text(Json.Get(user, "LastName"))}".Trim()
            };
            if (!string.IsNullOrEmpty((string)grant["Nonce"]))
            {
                claims["nonce"] = (string)grant["Nonce"];
            }

            var reply = new JObject
            {
                ["access_token"] = accessToken,
                ["expires_in"] = 3600,
                ["token_type"] = "Bearer",
                ["refresh_token"] = refreshToken,
                ["scope"] = (string)grant["Scope"] ?? "openid"
            };
            if (withIdToken)
            {
                reply["id_token"] = SignJwt(claims);
            }
            return reply;
        }

        /// <summary>GET connect/userinfo with the identity access token.</summary>
        private static object UserInfo(Call call)
        {
            string token = BearerToken(call.Header("Authorization"));
            // Identity access tokens are never removed from IdentityTokens, so this check accepts
            // a token after the hour that expires_in states and after end session, unlike an
            // OpenID Connect provider, which refuses an expired access token.
            if (token == null || !IdentityTokens.TryGetValue(token, out int id))
            {
                return Reply.Json(401, new { error = "invalid_token" });
            }
            var user = UserById(id);
            return new JObject
            {
                ["sub"] = id.ToString(),
                ["email"] = Json.Text(Json.Get(user, "Email")),
                ["preferred_username"] = Json.Text(Json.Get(user, "UserName")),
                ["given_name"] = Json.Text(Json.Get(user, "FirstName")),
                ["family_name"] = Json.Text(Json.Get(user, "LastName")),
                ["name"] = $"{Json.Text(Json.Get(user, "FirstName"))} {Json.Text(Json.Get(user, "LastName"))}".Trim()
            };
        }

        /// <summary>GET connect/endsession: back to post_logout_redirect_uri (with the state), or a plain page.</summary>
        private static object EndSession(Call call)
        {
            string back = call.Q("post_logout_redirect_uri");
            // Any post_logout_redirect_uri is followed without checking it against the client's
            // RedirectUris or any registered logout URI, unlike OpenID Connect RP-initiated
            // logout, where the provider redirects only to a URI registered for the client.
            if (!string.IsNullOrEmpty(back))
            {
                return Reply.Redirect(call.Q("state") == null ? back : QueryHelpers.AddQueryString(back, "state", call.Q("state")));
            }
            return Reply.Html(200, "<html><body><p>You are now signed out.</p></body></html>");
        }

        private static string SignJwt(JObject claims)
        {
            var header = new JObject { ["alg"] = "RS256", ["kid"] = KeyId, ["typ"] = "JWT" };
            string signingInput = Base64Url(Encoding.UTF8.GetBytes(header.ToString(Formatting.None)))
                + "." + Base64Url(Encoding.UTF8.GetBytes(claims.ToString(Formatting.None)));
            byte[] signature = SigningKey.SignData(Encoding.ASCII.GetBytes(signingInput), HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1);
            return signingInput + "." + Base64Url(signature);
        }

        private static string Base64Url(byte[] bytes)
        {
            return WebEncoders.Base64UrlEncode(bytes);
        }

        #endregion
    }
}
