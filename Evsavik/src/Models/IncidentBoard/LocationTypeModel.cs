/*
 * Plain data holder for a location type: id, lookup key, an on-or-off-site integer and two names.
 */
namespace Evsavik.Models.IncidentBoard
{
    public class LocationTypeModel
    {
        public int Id { get; set; }
        public string LookupKey { get; set; }
        public int OnOrOffSite { get; set; }
        public string Name { get; set; }
        public string LocationTypeName { get; set; }
    }
}
