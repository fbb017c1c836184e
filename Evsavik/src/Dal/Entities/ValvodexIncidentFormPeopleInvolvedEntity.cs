/*
 * Two shapes for a person involved in an incident. One is a sqlite-net row keyed by a string
 * PeopleInvolvedId. The other is Details, a class without attributes that has the same columns
 * plus an integer PelopleInvolvedId and a SusteinedInjuriyPeopleGuid.
 */
using SQLite;

namespace Evsavik.Dal.Entities
{
    public class ValvodexIncidentFormPeopleInvolvedEntity
    {
        /// <summary>
        /// String primary key; Id below is a plain int column, 0 until set, with no uniqueness of
        /// its own.
        /// </summary>
        [PrimaryKey]
        public string PeopleInvolvedId { get; set; }
        /// <summary>
        /// IncidnetFormId is a string, while ValvodexIncidentFormId is the integer form id; both are
        /// kept.
        /// </summary>
        public string IncidnetFormId { get; set; }
        public int Id { get; set; }
        public int ValvodexIncidentFormId { get; set; }
        public int PeopleDetails { get; set; }
        public int TypeOfPeople { get; set; }
        public int PeopleInvolvedType { get; set; }
        public bool IsInjuriesSustained { get; set; }
        public string BodyMapPoint { get; set; }
        public int CreatedBy { get; set; }
        /// <summary>
        /// The medical attention level is held as text here, unlike the incident form's nullable
        /// integer LevelOfMedicalAttentionGiven.
        /// </summary>
        public string LevelOfMedicalAttentionGiven { get; set; }
        public string BodyMapDescription { get; set; }
        public int UserId { get; set; }
        public string Ids { get; set; }

    }

    /// <summary>
    /// Copies every column of the entity above and adds PelopleInvolvedId and
    /// SusteinedInjuriyPeopleGuid; it has no attributes, so no key is declared.
    /// </summary>
    public class Details
    {
        public int PelopleInvolvedId { get; set; }
        public string SusteinedInjuriyPeopleGuid { get; set; }
        public string PeopleInvolvedId { get; set; }
        public string IncidnetFormId { get; set; }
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
        public int UserId { get; set; }
        public string Ids { get; set; }

    }
}
