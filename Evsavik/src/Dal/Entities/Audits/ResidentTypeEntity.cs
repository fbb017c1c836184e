/*
 * Stores resident types with a lookup key and a name per home, keyed by Guid so an Id can repeat
 * across homes.
 */
using SQLite;

namespace Evsavik.Dal.Entities.Audits
{
    public class ResidentTypeEntity
    {
        [PrimaryKey]
        public string Guid { get; set; }
        public int Id { get; set; }
        public string LookupKey { get; set; }
        public string Name { get; set; }
        public int HomeId { get; set; }
    }
}
