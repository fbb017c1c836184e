/*
 * Holds one named environment's client id, identity, web service, workspace and web app addresses,
 * redirect URI and scope.
 */
namespace Evsavik.Models
{
    public class Environment
    {
        public string Name { get; set; }
        public string ClientId { get; set; }
        public string Identity { get; set; }
        public string WebService { get; set; }
        public string Workspace { get; set; }
        public string RedirectUri { get; set; }
        public string Scope { get; set; }
        public string WebAppUrl { get; set; }
    }
}
