/*
 * Holds one likelihood option per int Id, with its description, numeric value and lookup key.
 */
using SQLite;

namespace Evsavik.Dal.Entities.Audits
{
    public class LikelihoodEntity
    {
        [PrimaryKey]
        public int Id { get; set; }
        public string Description { get; set; }
        public int Value { get; set; }
        public string LookupKey { get; set; }
    }
}
