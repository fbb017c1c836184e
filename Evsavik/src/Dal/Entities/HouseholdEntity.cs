/*
 * Household lookup row keyed by Id and tied to a home, with a lookup key, a name and an active
 * flag.
 */
using SQLite;

namespace Evsavik.Dal.Entities
{
    public class HouseholdEntity
    {
        [PrimaryKey]
        public int Id { get; set; }
        public string Description { get; set; }
        public int HomeId { get; set; }
        public bool IsActive { get; set; }
        public string LookupKey { get; set; }
        public string Name { get; set; }
    }
}
