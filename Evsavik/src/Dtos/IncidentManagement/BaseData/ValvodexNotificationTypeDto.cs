namespace Evsavik.Dtos.IncidentManagement.BaseData
{
    /// <summary>
    /// Notification type of an incident form, with its lookup key.
    /// </summary>
    public class ValvodexNotificationTypeDto
    {
        public int Id { get; set; }
        public string NotificationType { get; set; }
        public string LookupKey { get; set; }
    }
}
