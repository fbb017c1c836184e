/*
 * Carries one incident type option with an Active flag; IncidentTypesDto has identical members.
 */
namespace Evsavik.Dtos.IncidentManagement.BaseData
{
    public class IncidentTypeDto
    {
        public int Id { get; set; }

        public string TypeOfIncident { get; set; }

        public bool Active { get; set; }

        public string LookupKey { get; set; }
    }
}
