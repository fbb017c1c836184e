/*
 * Carries a user's account details: email, first and last names, user name, password, admin and
 * mobile-app access flags, user id and a role id.
 */
namespace Evsavik.Dtos
{
    public class UserDto
    {
        public string Email { get; set; }

        public string FirstName { get; set; }               

        public bool IsAdmin { get; set; }

        public string LastName { get; set; }

        public string Password { get; set; }

        public int UserId { get; set; }

        public string UserName { get; set; }

        public bool MobileAppAccess { get; set; }

        public int roleId { get; set; }
    }
}
