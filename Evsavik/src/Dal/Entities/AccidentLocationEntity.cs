/*
 * SQLite lookup table of accident location names, keyed by an id.
 */
using SQLite;

namespace Evsavik.Dal.Entities
{
    public class AccidentLocationEntity
    {
        [PrimaryKey]
        public int Id { get; set; }
        public string LocationName { get; set; }
    }
}
