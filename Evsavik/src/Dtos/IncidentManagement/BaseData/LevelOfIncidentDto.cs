/*
 * Holds one incident level entry as an id, its text and a lookup key.
 */
namespace Evsavik.Dtos.IncidentManagement.BaseData
{
    public class LevelOfIncidentDto
    {
        public int Id { get; set; }
        public string LevelOfIncident { get; set; }
        public string LookupKey { get; set; }
    }
}
