/*
 * Holds two flags, MigrationMode and UseIdentity. It carries no SQLite attributes.
 */
namespace Evsavik.Dal.Entities
{
    public class ClientIdentity
    {
        public bool MigrationMode { get; set; }
        public bool UseIdentity { get; set; }
    }
}
