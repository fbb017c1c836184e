/*
 * sqlite-net lookup row for a grade, held as text under an integer key with a lookup key.
 */
using SQLite;

namespace Evsavik.Dal.Entities.ValvodexIncidentBase
{
    public class GradeTypeEntity
    {
        [PrimaryKey]
        public int Id { get; set; }
        public string Grade { get; set; }
        public string LookupKey { get; set; }
    }
}
