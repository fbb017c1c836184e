namespace Evsavik.Dtos.Common
{
    /// <summary>
    /// Reply of api/Account/GetIdentityClientData: how the company signs its users in.
    /// </summary>
    public class ClientIdentityData
    {
        public bool MigrationMode { get; set; }
        public bool UseIdentity { get; set; }
    }
}
