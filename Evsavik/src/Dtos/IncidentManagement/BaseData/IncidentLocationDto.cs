/*
 * Carries one incident location option; OnOrOffSite is stored as an int, not a flag.
 */
namespace Evsavik.Dtos.IncidentManagement.BaseData
{
    public class IncidentLocationDto
    {
        public int Id { get; set; }

        public string LookupKey { get; set; }

        public int OnOrOffSite { get; set; }

        public string Name { get; set; }
    }

}
