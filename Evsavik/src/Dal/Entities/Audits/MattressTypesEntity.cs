/*
 * Stores mattress types with a name and description, keyed by Guid so the same Id can appear under
 * several HomeId values.
 */
using SQLite;

namespace Evsavik.Dal.Entities.Audits
{
    public class MattressTypesEntity
    {
        [PrimaryKey]
        public string Guid { get; set; }
        public int Id { get; set; }
        public string Name { get; set; }
        public string Description { get; set; }
        public int HomeId { get; set; }
    }
}
