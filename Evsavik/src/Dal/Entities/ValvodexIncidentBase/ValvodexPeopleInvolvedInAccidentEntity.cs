/*
 * sqlite-net row for one person involved in an incident, stored under a locally generated key and
 * tied to its form both by the integer ValvodexIncidentFormId and by ValvodexFormGuid.
 */
using SQLite;
namespace Evsavik.Dal.Entities.ValvodexIncidentBase
{
    public class ValvodexPeopleInvolvedInAccidentEntity
    {
        /// <summary>
        /// sqlite-net assigns this on insert, so Id and PeopleInvolvedIdFromServer remain separate
        /// plain columns.
        /// </summary>
        [PrimaryKey]
        [AutoIncrement]
        public int ValvodexPeopleInvolvedId { get; set; }
        public int Id { get; set; }
        public int ValvodexIncidentFormId { get; set; }
        public int PeopleDetails { get; set; }
        public int TypeOfPeople { get; set; }
        public int PeopleInvolvedType { get; set; }
        public bool IsInjuriesSustained { get; set; }
        public string BodyMapPoint { get; set; }
        public int CreatedBy { get; set; }
        public string LevelOfMedicalAttentionGiven { get; set; }
        public string BodyMapDescription { get; set; }
        public string BodyMapPoints { get; set; }
        public string MultipleMedicalAttentions { get; set; }
        public int UserId { get; set; }
        public string Ids { get; set; }
        public string ValvodexFormGuid { get; set; }
        public int PeopleInvolvedIdFromServer { get; set; }
    }
}
