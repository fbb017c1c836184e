/*
 * sqlite-net lookup row for an outcome, keyed by integer Id, with a lookup key.
 */
using SQLite;

namespace Evsavik.Dal.Entities.ValvodexIncidentBase
{
    public class OutcomeEntity
    {
        [PrimaryKey]
        public int Id { get; set; }
        public string Outcome { get; set; }
        public string LookupKey { get; set; }
    }
}
