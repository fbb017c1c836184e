/*
 * Models an audit or mock inspection. It holds the home, the creator, and the scores and remarks
 * from the manager and area manager, along with the computed and overall ratings. It also holds
 * the summaries, inspection dates, extra reports and rationale links. Read-only properties turn
 * the stored values into display text. A guid, the IsNew and IsLocalMockInspection flags, and
 * created and updated times sit beside the numeric id.
 */
using System;
using System.Collections.Generic;

namespace Evsavik.Dtos
{


    public class AuditV2
    {
        public Guid MockInnpectionLocalId { get; set; }
        public virtual IEnumerable<string> AdditionalManagers { get; set; }
        public virtual IEnumerable<AuditAdditionalReports> AdditionalReports { get; set; }
        public bool? AreaManagerAgreesWithScore { get; set; }
        public string AreaManagerRemarksOnScoring { get; set; }
        public bool? AuditHasComputedScoring { get; set; }
        public int? AuditScoringType { get; set; }
        public int? AuditType { get; set; }
        public int? ComputedRating { get; set; }
        public virtual AuditScore ComputedRatingName { get; set; }
        public virtual Employee Creator { get; set; }
        public int? CreatorId { get; set; }
        public DateTime? DateCreated { get; set; }
        public virtual AuditHomeInfo Home { get; set; }
        public int HomeId { get; set; }
        public virtual AuditScore HomeManagerScore { get; set; }
        public virtual Home HomeValue { get; set; }
        public int Id { get; set; }
        public string InspectionBackground { get; set; }
        public IEnumerable<AuditInspectionDate> InspectionDates { get; set; }
        public bool IsActive { get; set; }
        public bool? IsDiscarded { get; set; }
        public bool? ManagerAgreesWithScore { get; set; }
        public string ManagerRemarksOnScoring { get; set; }
        public int? ManagerScore { get; set; }
        public virtual AuditScore OverallRating { get; set; }
        public int? OverallRatingId { get; set; }
        public string OverallSummary { get; set; }
        public string PreliminarySummary { get; set; }
        public DateTime? PublicationDate { get; set; }
        public IEnumerable<AuditRationaleRelation> RationaleRelations { get; set; }
        public string ReportPath { get; set; }

        /// <summary>
        /// Null when Home is null.
        /// </summary>
        public string HomeName => Home?.Name;
        /// <summary>
        /// Formats as a two-digit day, the full month name and a four-digit year, using the current
        /// culture. It is null when PublicationDate is null.
        /// </summary>
        public string PublicationDatesting => PublicationDate?.ToString("dd MMMM yyyy");
        public string StatusString => IsActive ? "In progress" : "Closed";
        /// <summary>
        /// Null when there is no OverallRating.
        /// </summary>
        public string OverallRatingString => OverallRating?.ScoreName;
        /// <summary>
        /// Reads CreatedDateTime, not DateCreated, and is null when CreatedDateTime is unset.
        /// </summary>
        public string CreatedDateString => CreatedDateTime?.ToString("dd MMMM yyyy");
        public bool IsNew { get; set; }
        public DateTime? CreatedDateTime { get; set; }
        public DateTime? UpdatedDateTime { get; set; }
        public bool IsLocalMockInspection { get; set; }
    }
}
