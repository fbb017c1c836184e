/*
 * One row per HomeId holding that home's audit frequencies as a JSON string.
 */
using SQLite;

namespace Evsavik.Dal.Entities.Audits
{
    public class AuditHomeSchedulerEntity
    {
        [PrimaryKey]
        public int HomeId { get; set; }
        public string GenericAuditHomeFrequencyJsonString { get; set; }
    }
}
