/*
 * Summarises notifications of one status: its name, display colour and how many there are.
 */
namespace Evsavik.Dtos.IncidentManagement
{
    public class NotificationStatusOverview
    {
        public string StatusName { get; set; }

        public string StatusColor { get; set; }

        public int Count { get; set; }
    }
}
