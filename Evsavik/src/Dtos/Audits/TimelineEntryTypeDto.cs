/*
 * Id, name, description and display colour for one kind of timeline entry.
 */
namespace Evsavik.Dtos.Audits
{
    public partial class TimelineEntryTypeDto
    {
        public int Id { get; set; }
        public string Name { get; set; }
        public string Description { get; set; }
        public string Color { get; set; }
    }
}
