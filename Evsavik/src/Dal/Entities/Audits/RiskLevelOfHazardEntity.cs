/*
 * Holds one hazard level per int Id with its description and int value. Unlike
 * LevelOfHazardEntity, it has no Guid or audit instance link.
 */
using SQLite;

namespace Evsavik.Dal.Entities.Audits
{
    public class RiskLevelOfHazardEntity
    {
        [PrimaryKey]
        public int Id { get; set; }
        public string Description { get; set; }
        public int Value { get; set; }
    }
}
