/*
 * Section row keyed by Id, with its order number, name, description, main question and LimiterHtml
 * text.
 */
using SQLite;

namespace Evsavik.Dal.Entities.HomeVisit
{
    public class AuditSectionEntity
    {
        [PrimaryKey]
        public int Id { get; set; }
        public string LimiterHtml { get; set; }
        public int OrderNumber { get; set; }
        public string SectionDescription { get; set; }
        public string SectionMainQuestion { get; set; }
        public string SectionName { get; set; }
    }
}
