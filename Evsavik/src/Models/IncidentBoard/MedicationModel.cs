/*
 * Plain data holder for a medication entry: id, type text, lookup key and name.
 */
namespace Evsavik.Models.IncidentBoard
{
    public class MedicationModel
    {
        public int Id { get; set; }
        public string MedicationType { get; set; }
        public string LookupKey { get; set; }
        public string Name { get; set; }
    }
}
