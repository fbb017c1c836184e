/*
 * Local SQLite row keyed by HomeId, so each home holds at most one stored audit string and one tag
 * string.
 */
using SQLite;

namespace Evsavik.Dal.Entities
{
    public class MockInspectionCloneEntity
    {
        [PrimaryKey]
        public int HomeId { get; set; }
        public string AuditString { get; set; }
        public string AuditTagsString { get; set; }
    }
}
