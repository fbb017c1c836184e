/*
 * Describes an action priority by long and short text and an id.
 */
namespace Evsavik.Dtos
{
    public class ActionPriority
    {
        public string ActionPriorityDescription { get; set; }
        public string ActionPriorityDescShort { get; set; }
        public int Id { get; set; }
    }
}
