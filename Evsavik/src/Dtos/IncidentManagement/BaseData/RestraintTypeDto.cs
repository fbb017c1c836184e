/*
 * Holds one restraint type as an id, its text in RestriantType and a lookup key.
 */
namespace Evsavik.Dtos.IncidentManagement.BaseData
{
    public class RestraintTypeDto
    {
        public int Id { get; set; }
        public string RestriantType { get; set; }
        public string LookupKey { get; set; }
    }
}
