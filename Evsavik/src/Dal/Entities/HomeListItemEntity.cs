/*
 * Home list row tagged with UserId, keyed by the text HomeGuid rather than the numeric home Id.
 */
using SQLite;

namespace Evsavik.Dal.Entities
{
    public class HomeListItemEntity
    {
        [PrimaryKey]
        public string HomeGuid { get; set; }
        public int UserId { get; set; }
        public int Id { get; set; }
        public bool IsActive { get; set; }
        public string Name { get; set; }
        public int OrganisationHomeId { get; set; }
    }
}
