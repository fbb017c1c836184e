/*
 * Plain holder for a username and two account flags, with no table mapping.
 */
namespace Evsavik.Dal.Entities
{
    public class UserIdentity
    {
        public bool IsAccUser { get; set; }
        public bool IsUserMigrated { get; set; }
        public string Username { get; set; }
    }
}
