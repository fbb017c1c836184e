/*
 * Records one person involved in an incident form, with their injury flag, body map and medical
 * attention details.
 */
using System.Collections.Generic;

namespace Evsavik.Dtos.IncidentManagement
{
    public class ValvodexPeopleInvolvedInAccidentDto
    {
        public int Id { get; set; }

        /// <summary>
        /// The form is referenced both by ValvodexIncidentFormId and by ValvodexFormGuid.
        /// </summary>
        public int ValvodexIncidentFormId { get; set; }

        public int PeopleDetails { get; set; }

        public int TypeOfPeople { get; set; }

        public int PeopleInvolvedType { get; set; }

        public bool IsInjuriesSustained { get; set; }

        public string BodyMapPoint { get; set; }

        public int CreatedBy { get; set; }

        /// <summary>
        /// Medical attention comes as a string here and also as MultipleMedicalAttentions, an int
        /// list, and nothing keeps the two aligned.
        /// </summary>
        public string LevelOfMedicalAttentionGiven { get; set; }

        public string BodyMapDescription { get; set; }

        public List<int> BodyMapPoints { get; set; }

        public List<int> MultipleMedicalAttentions { get; set; }

        public int UserId { get; set; }

        public string Ids { get; set; }

        public string ValvodexFormGuid { get; set; }

    }
}
