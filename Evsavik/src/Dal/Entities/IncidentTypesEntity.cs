/*
 * Local SQLite lookup row for an incident type, keyed by integer Id, with an Active flag and a
 * lookup key.
 */
using SQLite;

namespace Evsavik.Dal.Entities
{
    public class IncidentTypesEntity
    {
        [PrimaryKey]
        public int Id { get; set; }
        public string TypeOfIncident { get; set; }
        public bool Active { get; set; }
        public string LookupKey { get; set; }
    }
}
