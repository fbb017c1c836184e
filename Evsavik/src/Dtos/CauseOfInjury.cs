/*
 * Holds one cause of injury as text with a numeric id.
 */
namespace Evsavik.Dtos
{
    public class CauseOfInjury
    {
        public string Cause { get; set; }
        public int Id { get; set; }
    }
}
