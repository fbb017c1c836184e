/*
 * sqlite-net lookup row for a notification type, keyed by integer Id, with a lookup key.
 */
using SQLite;
namespace Evsavik.Dal.Entities.ValvodexIncidentBase
{
    public class ValvodexNotificationTypeEntity
    {
        [PrimaryKey]
        public int Id { get; set; }
        public string NotificationType { get; set; }
        public string LookupKey { get; set; }
    }
}
