namespace Evsavik.Dtos.Common
{
    /// <summary>
    /// Reply of the mobile access-role check: success tells whether the check ran, result whether the
    /// user may use the app.
    /// </summary>
    public class AccessRoleResultDto
    {
        public bool success { get; set; }
        public bool? result { get; set; }
    }
}
