/*
 * Holds one medical attention level as an id, its text and a lookup key.
 */
namespace Evsavik.Dtos.IncidentManagement.BaseData
{
    public class LevelOfMedicalAttentionDto
    {
        public int Id { get; set; }
        public string MedicalAttentionLevel { get; set; }
        public string LookupKey { get; set; }
    }
}
