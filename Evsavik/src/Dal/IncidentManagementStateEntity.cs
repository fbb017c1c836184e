/*
 * SQLite row for one incident management state, keyed by Id, with its name, lookup key, active
 * flag and display colour.
 */
using SQLite;

namespace Evsavik.Dal
{
    public class IncidentManagementStateEntity
    {
        [PrimaryKey]
        public int Id { get; set; }
        public string Name { get; set; }
        public string UniqueIdentifier { get; set; }
        public string LookupKey { get; set; }
        public bool IsActive { get; set; }
        public string Color { get; set; }

    }
}
