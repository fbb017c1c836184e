/*
 * Holds a rating's identifier and description, plus its colour as a hex string.
 */
namespace Evsavik.Dtos
{
    public class Rating
    {
        public int Id { get; set; }

        public string RatingDesc { get; set; }

        public string RatingHexColor { get; set; }
    }
}
