/*
 * sqlite-net lookup row for a restraint type; its text column is named RestriantType.
 */
using SQLite;
namespace Evsavik.Dal.Entities.ValvodexIncidentBase
{
    public class RestraintTypeEntity
    {
        [PrimaryKey]
        public int Id { get; set; }
        public string RestriantType { get; set; }
        public string LookupKey { get; set; }
    }
}
