/*
 * Hazard level lookup holding an id, a description and an integer Value.
 */
namespace Evsavik.Dtos.Audits
{
    public class LevelOfHazardDto
    {


        public int Id { get; set; }
        public string Description { get; set; }
        public int Value { get; set; }
    }
}
