/*
 * Holds one PrnType entry as an id, its text and a lookup key.
 */
namespace Evsavik.Dtos.IncidentManagement.BaseData
{
    public class PrnTypeDto
    {
        public int Id { get; set; }
        public string PrnType { get; set; }
        public string LookupKey { get; set; }
    }
}
