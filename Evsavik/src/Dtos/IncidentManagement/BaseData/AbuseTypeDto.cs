/*
 * Carries one abuse-type lookup row: numeric id, lookup key and display text.
 */
namespace Evsavik.Dtos.IncidentManagement.BaseData
{
    public class AbuseTypeDto
    {
        public int Id { get; set; }

        public string LookupKey { get; set; }

        public string AbuseType { get; set; }
    }
}
