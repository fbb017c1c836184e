/*
 * Local SQLite lookup row for a place of care, keyed by integer Id; UniqueIdentifier is a plain
 * column.
 */
using SQLite;

namespace Evsavik.Dal.Entities
{
    public class PlaceOfCareEntity
    {
        [PrimaryKey]
        public int Id { get; set; }
        public string Name { get; set; }
        public string LookupKey { get; set; }
        public bool IsActive { get; set; }
        public string UniqueIdentifier { get; set; }
    }
}
