/*
 * sqlite-net lookup row for an abuse type, keyed by integer Id, with a lookup key.
 */
using SQLite;

namespace Evsavik.Dal.Entities.ValvodexIncidentBase
{
    public class AbuseTypeEntity
    {
        [PrimaryKey]
        public int Id { get; set; }
        public string LookupKey { get; set; }
        public string AbuseType { get; set; }
    }
}
