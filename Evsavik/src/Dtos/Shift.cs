/*
 * Carries a shift's id, name and time, with the time held as text.
 */
namespace Evsavik.Dtos
{
    public class Shift
    {
        public int Id { get; set; }
        public string ShiftName { get; set; }
        public string ShiftTime { get; set; }
    }
}
