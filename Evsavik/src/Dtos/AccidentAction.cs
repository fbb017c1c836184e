/*
 * Links an accident id to an action id, with its own row id.
 */
namespace Evsavik.Dtos
{
    public class AccidentAction
    {
        public int AccidentId { get; set; }
        public int ActionId { get; set; }
        public int Id { get; set; }
    }
}
