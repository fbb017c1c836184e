/*
 * Describes an action state by long and short text and an id.
 */
namespace Evsavik.Dtos
{
    public class ActionState
    {
        public string ActionStateDescription { get; set; }
        public string ActionStateDescShort { get; set; }
        public int Id { get; set; }
    }
}
