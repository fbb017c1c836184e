/*
 * SQLite lookup table of names, keyed by an id.
 */
using SQLite;

namespace Evsavik.Dal.Entities
{
    public class AbuseActionTakenEntity
    {
        [PrimaryKey]
        public int Id { get; set; }
        public string Name { get; set; }
    }
}
