/*
 * Carries one severity description record as plain settable properties, with audit fields for its
 * creation, update and soft deletion, plus a nested ValvodexLevelOfIncidentDto; it holds no logic.
 */
using System;

namespace Evsavik.Dtos.IncidentManagement.BaseData
{
    public class LevelOfIncidentDescriptionDto
    {
        public int Id { get; set; }
        public int TypeOfSeverity { get; set; }
        public string Description { get; set; }
        public DateTime CreatedAt { get; set; }
        public int CreatedById { get; set; }
        public DateTime? UpdatedAt { get; set; }
        public int? UpdatedById { get; set; }
        /// <summary>
        /// Nullable, so a record can carry no deletion state at all.
        /// </summary>
        public bool? IsDeleted { get; set; }
        public DateTime? DeletedAt { get; set; }
        public int? DeletedById { get; set; }

        public string LookupKey { get; set; }

        public ValvodexLevelOfIncidentDto ValvodexLevelOfIncident { get; set; }
    }
}
