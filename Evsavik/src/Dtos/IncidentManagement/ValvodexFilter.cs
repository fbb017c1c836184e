/*
 * Carries list filters, paging and sort settings for incident queries; every scalar is nullable,
 * so an unset criterion reads as null.
 */
namespace Evsavik.Dtos.IncidentManagement
{
    using System.Collections.Generic;

    public class ValvodexFilter
    {
        public int? HomeId { get; set; }

        public int? HouseholdId { get; set; }

        public int? ServiceUserId { get; set; }

        public int? PeriodId { get; set; }

        public int? ListSize { get; set; }

        public int? AssignedId { get; set; }

        public int? ReasonId { get; set; }

        public int? CauseId { get; set; }

        public int? TypeId { get; set; }

        public int? StateId { get; set; }

        public int? IncidentTypeId { get; set; }

        public int? PageNumber { get; set; }

        public bool? IsClose { get; set; }

        public string SortBy { get; set; }

        public string SortOrder { get; set; }

        /// <summary>
        /// Home ids arrive both as a list and as a single string, and nothing here keeps the two in
        /// step.
        /// </summary>
        public List<int> HomeIdsList { get; set; }

        public string HomeIds { get; set; }
    }
}
