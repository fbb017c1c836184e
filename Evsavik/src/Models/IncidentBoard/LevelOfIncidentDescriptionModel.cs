/*
 * Groups incident-level description records under a level name and id.
 */
using System.Collections.Generic;
using Evsavik.Dtos.IncidentManagement.BaseData;

namespace Evsavik.Models.IncidentBoard
{
    public class LevelOfIncidentDescriptionModel : List<LevelOfIncidentDescriptionDto>
    {
        public string LevelName { get; set; }
        public int LevelId { get; set; }
        /// <summary>
        /// This list is separate from the inherited list, so items added to the model itself do not
        /// appear here.
        /// </summary>
        public List<LevelOfIncidentDescriptionDto> LevelOfIncidentDescriptionDtos = new List<LevelOfIncidentDescriptionDto>();
    }
}
