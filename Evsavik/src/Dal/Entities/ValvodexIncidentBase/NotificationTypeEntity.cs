/*
 * sqlite-net lookup row for a notification type, with a name, identifier and URL text under an
 * integer key.
 */
using SQLite;
namespace Evsavik.Dal.Entities.ValvodexIncidentBase
{
    public class NotificationTypeEntity
    {
        [PrimaryKey]
        public int Id { get; set; }
        public string Name { get; set; }
        public string UniqueIdentifier { get; set; }
        public string Url { get; set; }
    }
}
