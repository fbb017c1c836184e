/*
 * Local SQLite table whose rows hold nothing but the integer primary key Id.
 */
using SQLite;

namespace Evsavik.Dal.Entities
{
    public class RegistrationEntity
    {
        [PrimaryKey]
        public int Id { get; set; }
    }
}
