/*
 * Pairs a medication incident type identifier with its name.
 */
namespace Evsavik.Dtos
{
    public class MedicationIncidentType
    {
        public int Id { get; set; }
        public string Name { get; set; }
    }
}
