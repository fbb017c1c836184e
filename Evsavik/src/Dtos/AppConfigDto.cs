/*
 * Holds one configuration key and value, with an input type, a description and an active flag.
 */
namespace Evsavik.Dtos
{
    public class AppConfigDto
    {
        public int Id { get; set; }
        public string Key { get; set; }
        public string Value { get; set; }
        public string InputType { get; set; }
        public string Description { get; set; }
        public bool IsActive { get; set; }
    }
}
