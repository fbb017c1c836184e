/*
 * Lookup row holding an injury cause text, keyed by an integer Id.
 */
using SQLite;

namespace Evsavik.Dal.Entities
{
    public class CauseOfInjuryEntity
    {
        [PrimaryKey]
        public int Id { get; set; }
        public string Cause { get; set; }
    }
}
