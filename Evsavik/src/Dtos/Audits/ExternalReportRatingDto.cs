/*
 * Lookup row for a report rating: id, name, description, colour string and active flag.
 */
namespace Evsavik.Dtos.Audits
{
    public class ExternalReportRatingDto
    {
        public string Color { get; set; }
        public string Description { get; set; }
        public int Id { get; set; }
        public bool IsActive { get; set; }
        public string Name { get; set; }
    }
}
