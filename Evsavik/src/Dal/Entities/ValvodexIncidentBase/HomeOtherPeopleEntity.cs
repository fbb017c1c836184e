/*
 * sqlite-net row with the same columns as HomeEmployeeEntity plus a PeopleType integer, so one
 * table holds other people of several types for each home.
 */
using SQLite;

namespace Evsavik.Dal.Entities.ValvodexIncidentBase
{
    public class HomeOtherPeopleEntity
    {
        [PrimaryKey]
        public int Id { get; set; }
        public string FirstName { get; set; }
        public string ServiceUserIdentifier { get; set; }
        public bool IsSelected { get; set; }
        public string BodyMapDescription { get; set; }
        public string MedicalAttentionLevel { get; set; }
        public string BodyMapValues { get; set; }
        public string BodyMapNames { get; set; }
        /// <summary>
        /// Integer kind of person, which reads 0 when unset.
        /// </summary>
        public int PeopleType { get; set; }
        public int HomeId { get; set; }
        
    }
}
