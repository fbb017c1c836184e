/*
 * Holds one medication incident type as an id, its text and a lookup key.
 */
namespace Evsavik.Dtos.IncidentManagement.BaseData
{
    public class MedicationIncidentTypeDto
    {
        public int Id { get; set; }
        public string MedicationType { get; set; }
        public string LookupKey { get; set; }
    }
}
