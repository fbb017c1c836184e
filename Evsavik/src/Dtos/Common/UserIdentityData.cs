namespace Evsavik.Dtos.Common
{
    /// <summary>
    /// Reply of api/Account/CheckIfUserIsMigrated for one user name or email.
    /// </summary>
    public class UserIdentityData
    {
        public bool IsUserMigrated { get; set; }
        public string Username { get; set; }
        public string Email { get; set; }
    }
}
