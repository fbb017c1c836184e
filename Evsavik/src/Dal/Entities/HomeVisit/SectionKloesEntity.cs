/*
 * Maps a SectionId, which is the primary key, to a section name.
 */
using SQLite;

namespace Evsavik.Dal.Entities.HomeVisit
{
    public class SectionKloesEntity
    {
        [PrimaryKey]
        public int SectionId { get; set; }
        public string SectionName { get; set; }
    }
}
