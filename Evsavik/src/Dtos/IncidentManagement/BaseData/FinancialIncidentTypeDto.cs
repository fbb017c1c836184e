/*
 * Carries one financial incident type option: id, display text and lookup key.
 */
namespace Evsavik.Dtos.IncidentManagement.BaseData
{
    public class FinancialIncidentTypeDto
    {
        public int Id { get; set; }

        public string IncidentType { get; set; }

        public string LookupKey { get; set; }
    }


}
