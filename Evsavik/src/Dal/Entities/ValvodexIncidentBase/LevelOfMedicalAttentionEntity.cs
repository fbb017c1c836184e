/*
 * sqlite-net lookup row for a medical attention level, keyed by integer Id, with a lookup key.
 */
using SQLite;

namespace Evsavik.Dal.Entities.ValvodexIncidentBase
{
    public class LevelOfMedicalAttentionEntity
    {
        [PrimaryKey]
        public int Id { get; set; }
        public string MedicalAttentionLevel { get; set; }
        public string LookupKey { get; set; }
    }
}
