namespace Evsavik.Helpers
{
    /// <summary>
    /// Lookup ids the incident pages compare against.
    /// </summary>
    public static class Constants
    {
        public static class Enums
        {
            /// <summary>
            /// IncidentUserPermissionDto.IncidentPermissionId values (GetPermissionsForUser).
            /// </summary>
            public enum IncidentPermissions
            {
                CreateNewForm = 1
            }
        }
    }
}
