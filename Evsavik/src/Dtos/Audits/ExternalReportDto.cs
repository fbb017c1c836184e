using System;

namespace Evsavik.Dtos.Audits
{
    /// <summary>
    /// External inspection report. Each related object is paired with its id, and the id may be
    /// filled while the object stays null.
    /// </summary>
    public class ExternalReportDto
    {
        /// <summary>
        /// Comment.
        /// </summary>
        public string Comment { get; set; }

        /// <summary>
        /// Created at.
        /// </summary>
        public DateTime CreatedAt { get; set; }

        /// <summary>
        /// Created by.
        /// </summary>
        public virtual Employee CreatedBy { get; set; }

        /// <summary>
        /// Created by identifier.
        /// </summary>
        public int CreatedById { get; set; }

        /// <summary>
        /// Date of inspection.
        /// </summary>
        public DateTime? DateOfInspection { get; set; }

        /// <summary>
        /// External auditor.
        /// </summary>
        public virtual ExternalAuditorDto ExternalAuditor { get; set; }

        /// <summary>
        /// External auditor identifier.
        /// </summary>
        public int? ExternalAuditorId { get; set; }

        /// <summary>
        /// External auditor string.
        /// </summary>
        public string ExternalAuditorString { get; set; }

        /// <summary>
        /// Home.
        /// </summary>
        public virtual Home Home { get; set; }

        /// <summary>
        /// Home identifier.
        /// </summary>
        public int HomeId { get; set; }

        /// <summary>
        /// Identifier.
        /// </summary>
        public int Id { get; set; }

        /// <summary>
        /// Is Active?
        /// </summary>
        public bool IsActive { get; set; }

        /// <summary>
        /// Items discussed.
        /// </summary>
        public string ItemsDiscussed { get; set; }

        /// <summary>
        /// Name of inspector.
        /// </summary>
        public string NameOfInspector { get; set; }

        /// <summary>
        /// Next visit date is a date?
        /// </summary>
        public bool? NextVisitDateIsActual { get; set; }

        /// <summary>
        /// Next visit due.
        /// </summary>
        public DateTime? NextVisitDue { get; set; }

        /// <summary>
        /// Rating.
        /// </summary>
        public virtual ExternalReportRatingDto Rating { get; set; }

        /// <summary>
        /// Rating identifier.
        /// </summary>
        public int? RatingId { get; set; }

        /// <summary>
        /// Review date.
        /// </summary>
        public DateTime? ReviewDate { get; set; }

        /// <summary>
        /// Status.
        /// </summary>
        public virtual ExternalReportStatusDto Status { get; set; }

        /// <summary>
        /// Status Identifier.
        /// </summary>
        public int StatusId { get; set; }

        /// <summary>
        /// Submitted at.
        /// </summary>
        public DateTime? SubmittedAt { get; set; }

        /// <summary>
        /// Submitted by.
        /// </summary>
        public virtual Employee SubmittedBy { get; set; }

        /// <summary>
        /// Submitted by identifier.
        /// </summary>
        public int? SubmittedById { get; set; }

        /// <summary>
        /// Updated at.
        /// </summary>
        public DateTime UpdatedAt { get; set; }

        /// <summary>
        /// Updated by.
        /// </summary>
        public virtual Employee UpdatedBy { get; set; }

        /// <summary>
        /// Updated by identifier.
        /// </summary>
        public int? UpdatedById { get; set; }
    }
}
