/*
 * Has the same four members as BaseData.IncidentTypeDto: id, type text, Active flag and lookup
 * key.
 */
namespace Evsavik.Dtos.IncidentManagement
{
    public class IncidentTypesDto
    {
        public int Id { get; set; }

        public string TypeOfIncident { get; set; }

        public bool Active { get; set; }

        public string LookupKey { get; set; }
    }
}
