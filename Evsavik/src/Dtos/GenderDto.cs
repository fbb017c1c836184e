/*
 * Pairs a numeric gender id with its display name.
 */
namespace Evsavik.Dtos
{
    public class GenderDto
    {
        public int Id { get; set; }
        public string GenderName { get; set; }
    }
}
