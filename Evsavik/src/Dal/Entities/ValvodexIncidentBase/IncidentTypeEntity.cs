/*
 * sqlite-net lookup row for an incident type, keyed by integer Id, with an Active flag.
 */
using SQLite;

namespace Evsavik.Dal.Entities.ValvodexIncidentBase
{
    public class IncidentTypeEntity
    {
        [PrimaryKey]
        public int Id { get; set; }
        public string TypeOfIncident { get; set; }
        public bool Active { get; set; }
        public string LookupKey { get; set; }
    }
}
