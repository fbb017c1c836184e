namespace Evsavik.Dtos.IncidentManagement.BaseData
{
    /// <summary>
    /// Level of incident that a severity description belongs to.
    /// </summary>
    public class ValvodexLevelOfIncidentDto
    {
        public int Id { get; set; }
        public string LevelOfIncident { get; set; }
        public string LookupKey { get; set; }
    }
}
