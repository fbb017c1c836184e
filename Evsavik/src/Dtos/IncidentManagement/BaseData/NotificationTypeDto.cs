/*
 * Holds a notification type's id, name, unique identifier string and URL as plain settable
 * properties.
 */
namespace Evsavik.Dtos.IncidentManagement.BaseData
{
    public class NotificationTypeDto
    {
        public int Id { get; set; }
        public string Name { get; set; }
        public string UniqueIdentifier { get; set; }
        public string Url { get; set; }
    }
}
