/*
 * Stores a role with its name, icon, description and archive permissions, keyed by a string Guid
 * and tagged with a user id and a home id.
 */
using SQLite;

namespace Evsavik.Dal.Entities.Audits
{
    public class ManagerRoleEntity
    {
        [PrimaryKey]
        public string Guid { get; set; }
        /// <summary>
        /// Because Guid is the key, the same role Id can be stored in several rows, for example
        /// under different UserId and HomeId values.
        /// </summary>
        public int Id { get; set; }
        public string RoleName { get; set; }
        public string RoleIcon { get; set; }
        public bool SelectedByDefault { get; set; }
        public string Description { get; set; }
        public bool CanArchiveActions { get; set; }
        public bool CanArchiveComplaints { get; set; }
        public int UserId { get; set; }
        public int HomeId { get; set; }
    }
}
