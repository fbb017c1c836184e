/*
 * sqlite-net lookup row for a medication incident type, keyed by integer Id, with a lookup key.
 */
using SQLite;

namespace Evsavik.Dal.Entities.ValvodexIncidentBase
{
    public class MedicationIncidentTypeEntity
    {
        [PrimaryKey]
        public int Id { get; set; }
        public string MedicationType { get; set; }
        public string LookupKey { get; set; }
    }
}
