/*
 * Stores hazard levels with a description and int value, keyed by Guid and tagged with an
 * AuditInstanceGuid, so one Id can appear in several rows.
 */
using SQLite;

namespace Evsavik.Dal.Entities.Audits
{
    public class LevelOfHazardEntity
    {
        [PrimaryKey]
        public string Guid { get; set; }
        public int Id { get; set; }
        public string Description { get; set; }
        public int Value { get; set; }
        public string AuditInstanceGuid { get; set; }
    }
}
