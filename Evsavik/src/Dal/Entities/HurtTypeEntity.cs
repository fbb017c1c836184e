/*
 * Hurt type lookup keyed by Id, with a name and a LookupKey.
 */
using SQLite;

namespace Evsavik.Dal.Entities
{
    public class HurtTypeEntity
    {
        [PrimaryKey]
        public int Id { get; set; }
        public string Name { get; set; }
        public string LookupKey { get; set; }
    }
}
