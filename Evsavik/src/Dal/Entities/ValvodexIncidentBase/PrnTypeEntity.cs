/*
 * sqlite-net lookup row for a PRN type, keyed by integer Id, with a lookup key.
 */
using SQLite;

namespace Evsavik.Dal.Entities.ValvodexIncidentBase
{
    public class PrnTypeEntity
    {
        [PrimaryKey]
        public int Id { get; set; }
        public string PrnType { get; set; }
        public string LookupKey { get; set; }
    }
}
