/*
 * Describes an action status by long and short text and an id.
 */
namespace Evsavik.Dtos
{
    public class ActionStatus
    {
        public string ActionStatusDescription { get; set; }
        public string ActionStatusDescShort { get; set; }
        public int Id { get; set; }
    }
}
