/*
 * Holds login response values as strings, including expires_in and success, so callers must parse
 * them. Only MobileAppAccess is typed bool.
 */
namespace Evsavik.Dtos
{
    public class LoginDto
    {
        public string access_token { get; set; }
        public string expires_in { get; set; }
        public string success { get; set; }
        public string token_type { get; set; }
        public string user { get; set; }
        public bool MobileAppAccess { get; set; }
    }

}
