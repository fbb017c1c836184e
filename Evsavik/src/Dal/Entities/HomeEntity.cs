/*
 * Home record keyed by Id, with contact details, address parts, capacity and regulatory fields.
 */
using System;
using SQLite;

namespace Evsavik.Dal.Entities
{
    public class HomeEntity
    {
        [PrimaryKey]
        public int Id { get; set; }
        public string Email { get; set; }
        /// <summary>
        /// The address is split over six Address_ text columns, and sqlite-net uses these names,
        /// underscores included, as the column names.
        /// </summary>
        public string Address_Area { get; set; }
        public string Address_City { get; set; }
        public string Address_County { get; set; }
        public string Address_Line { get; set; }
        public string Address_LocalAuthority { get; set; }
        public string Address_Postcode { get; set; }
        /// <summary>
        /// Capacity, Population, Status and TotalEmployees are nullable ints, so a missing figure
        /// reads back as null rather than 0.
        /// </summary>
        public int? Capacity { get; set; }
        public string CQCLocationID { get; set; }
        public string Name { get; set; }
        public string Phone { get; set; }
        public string Website { get; set; }
        public DateTime? StartDate { get; set; }
        public int? Population { get; set; }
        public int? RegionId { get; set; }
        public string Fax { get; set; }
        /// <summary>
        /// Status is an int? while IsActive is a separate bool, and nothing here ties the two
        /// together.
        /// </summary>
        public int? Status { get; set; }
        public int? TotalEmployees { get; set; }
        public string RegulatedActivities { get; set; }
        public int? ProviderId { get; set; }
        public string HomeManagerEmail { get; set; }
        public string CQCLocationURL { get; set; }
        public bool IsActive { get; set; }
    }
}
