/*
 * Local SQLite lookup row keyed by integer Id, holding a name, a description, an IsActive flag and
 * a lookup key.
 */
using SQLite;

namespace Evsavik.Dal.Entities
{
    public class IncidentWayEntity
    {
        [PrimaryKey]
        public int Id { get; set; }
        public string Name { get; set; }
        public string Description { get; set; }
        public bool IsActive { get; set; }
        public string LookupKey { get; set; }
    }
}
