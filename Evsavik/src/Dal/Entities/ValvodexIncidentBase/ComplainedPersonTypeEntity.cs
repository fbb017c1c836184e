/*
 * sqlite-net lookup row naming a person type, keyed by integer Id.
 */
using SQLite;

namespace Evsavik.Dal.Entities.ValvodexIncidentBase
{
    public class ComplainedPersonTypeEntity
    {
        [PrimaryKey]
        public int Id { get; set; }
        public string PersonType { get; set; }
    }
}
