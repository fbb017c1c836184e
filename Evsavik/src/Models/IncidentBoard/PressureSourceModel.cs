/*
 * Plain data holder for a pressure source: id, grade text, lookup key and name.
 */
namespace Evsavik.Models.IncidentBoard
{
    public class PressureSourceModel
    {
        public int Id { get; set; }
        public string Grade { get; set; }
        public string LookupKey { get; set; }
        public string Name { get; set; }
    }
}
