/*
 * sqlite-net lookup row naming a nature of complaint, keyed by integer Id.
 */
using SQLite;
namespace Evsavik.Dal.Entities.ValvodexIncidentBase
{
    public class NatureOfComplaintEntity
    {
        [PrimaryKey]
        public int Id { get; set; }
        public string NatureOfComplaint { get; set; }
    }
}
