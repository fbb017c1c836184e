/*
 * Carries a username or email address and a password for sign-in.
 */
namespace Evsavik.Dtos
{
    public class CorpSiteAuthModel
    {
        public string UsernameOrEmailAddress { get; set; }
        public string Password { get; set; }
    }
}
