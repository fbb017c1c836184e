/*
 * Holds one outcome entry as an id, its text and a lookup key.
 */
namespace Evsavik.Dtos.IncidentManagement.BaseData
{
    public class OutcomeDto
    {
        public int Id { get; set; }
        public string Outcome { get; set; }

        public string LookupKey { get; set; }
    }
}
