/*
 * sqlite-net lookup row for a treatment received: integer key, active flag, lookup key, name and
 * identifier.
 */
using SQLite;

namespace Evsavik.Dal.Entities
{
    public class TreatmentReceivedEntity
    {
        [PrimaryKey]
        public int Id { get; set; }
        public bool IsActive { get; set; }
        public string LookupKey { get; set; }
        public string Name { get; set; }
        public string UniqueIdentifier { get; set; }
    }
}
