/*
 * sqlite-net lookup row for an incident level, with the same columns as LevelOfIncidentEntity.
 */
using SQLite;
namespace Evsavik.Dal.Entities.ValvodexIncidentBase
{
    public  class ValvodexLevelOfIncidentEntity
    {
        [PrimaryKey]
        public int Id { get; set; }
        public string LevelOfIncident { get; set; }
        public string LookupKey { get; set; }
    }
}
