/*
 * sqlite-net lookup row for a self protection type, keyed by integer Id, with a lookup key.
 */
using SQLite;
namespace Evsavik.Dal.Entities.ValvodexIncidentBase
{
    public class SelfProtectionTypeEntity
    {
        [PrimaryKey]
        public int Id { get; set; }
        public string SelfProtectionType { get; set; }
        public string LookupKey { get; set; }
    }
}
