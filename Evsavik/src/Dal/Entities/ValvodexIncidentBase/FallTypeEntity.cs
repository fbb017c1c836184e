/*
 * sqlite-net lookup row for a fall type: integer key, name, lookup key and an Active flag that is
 * false unless set.
 */
using SQLite;

namespace Evsavik.Dal.Entities.ValvodexIncidentBase
{
    public class FallTypeEntity
    {
        [PrimaryKey]
        public int Id { get; set; }
        public string FallType { get; set; }
        public bool Active { get; set; }
        public string LookupKey { get; set; }        
    }
}
