/*
 * Pairs a gender identifier with its name. ServiceUser uses this type for its Gender.
 */
namespace Evsavik.Dtos
{
    public class NotificationGender
    {
        public string GenderName { get; set; }
        public int Id { get; set; }
    }

}
