/*
 * sqlite-net lookup row for a financial incident type, keyed by integer Id, with a lookup key.
 */
using SQLite;

namespace Evsavik.Dal.Entities.ValvodexIncidentBase
{
    public class FinancialIncidentTypeEntity
    {
        [PrimaryKey]
        public int Id { get; set; }
        public string IncidentType { get; set; }
        public string LookupKey { get; set; }
    }
}
