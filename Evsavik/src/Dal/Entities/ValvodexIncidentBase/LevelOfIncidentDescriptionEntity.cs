/*
 * sqlite-net row holding description text for an incident severity, with create, update and delete
 * audit columns.
 */
using System;
using SQLite;

namespace Evsavik.Dal.Entities.ValvodexIncidentBase
{
    public class LevelOfIncidentDescriptionEntity
    {
        [PrimaryKey]
        public int Id { get; set; }
        public int TypeOfSeverity { get; set; }
        public string Description { get; set; }
        public DateTime CreatedAt { get; set; }
        public int CreatedById { get; set; }
        public DateTime? UpdatedAt { get; set; }
        public int? UpdatedById { get; set; }
        /// <summary>
        /// The delete fields are nullable, so a row can be stored with none of them set.
        /// </summary>
        public bool? IsDeleted { get; set; }
        public DateTime? DeletedAt { get; set; }
        public int? DeletedById { get; set; }
        public string LookupKey { get; set; }
    }
}
