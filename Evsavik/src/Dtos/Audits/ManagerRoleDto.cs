namespace Evsavik.Dtos.Audits
{
    /// <summary>
    /// A manager role with what it may archive.
    /// </summary>
    public class ManagerRoleDto
    {
        public int Id { get; set; }
        public string RoleName { get; set; }
        public string Description { get; set; }
        public string RoleIcon { get; set; }
        public bool SelectedByDefault { get; set; }
        public bool CanArchiveActions { get; set; }
        public bool CanArchiveComplaints { get; set; }
    }
}
