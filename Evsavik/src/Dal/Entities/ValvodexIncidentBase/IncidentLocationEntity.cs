/*
 * sqlite-net lookup row for an incident location, with an integer OnOrOffSite value of the same
 * type as the incident form's column.
 */
using SQLite;


namespace Evsavik.Dal.Entities.ValvodexIncidentBase
{
    public class IncidentLocationEntity
    {
        [PrimaryKey]
        public int Id { get; set; }
        public string LookupKey { get; set; }
        public int OnOrOffSite { get; set; }
        public string Name { get; set; }
    }
}
