/*
 * Holds an accident location as a numeric id and its name.
 */
namespace Evsavik.Dtos
{
    public class AccidentLocation
    {
        public int Id { get; set; }
        public string LocationName { get; set; }
    }
}
