/*
 * Prompt within a section, keyed by Id, ordered by OrderNumber and linked to a parent through
 * ParrentId, which keeps this spelling as its column name.
 */
using SQLite;

namespace Evsavik.Dal.Entities.HomeVisit
{
    public class AuditPromptEntity
    {
        [PrimaryKey]
        public int Id { get; set; }
        public bool IsActive { get; set; }
        public int SectionId { get; set; }
        public bool IsMandatoryPrompt { get; set; }
        public int OrderNumber { get; set; }
        public int ParrentId { get; set; }
        public string Question { get; set; }
        public string Title { get; set; }
    }
}
