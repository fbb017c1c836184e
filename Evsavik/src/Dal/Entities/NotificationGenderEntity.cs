/*
 * Local SQLite table whose only column is the integer primary key Id.
 */
using SQLite;

namespace Evsavik.Dal.Entities
{
    public class NotificationGenderEntity
    {
        [PrimaryKey]
        public int Id { get; set; }
    }
}
