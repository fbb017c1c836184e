/*
 * Pairs a numeric gender identifier with its display name and holds nothing else.
 */
namespace Evsavik.Dtos
{
    public class Gender
    {
        public int Id { get; set; }
        public string GenderName { get; set; }
    }
}
