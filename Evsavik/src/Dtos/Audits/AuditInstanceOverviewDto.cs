/*
 * A flat summary row of one audit instance: id, guid, type, home, status as text, schedule dates,
 * submission, auditor, service user and two outcome strings.
 */
using System;

namespace Evsavik.Dtos.Audits
{
    /// <summary>
    /// One audit instance as the instance lists show it.
    /// </summary>
    public class AuditInstanceOverviewDto
    {
        public int AuditInstanceId { get; set; }
        public string AuditInstanceGuid { get; set; }
        public int? GenericAuditTypeId { get; set; }
        public string AuditTypeName { get; set; }
        public int? HomeId { get; set; }
        public string HomeName { get; set; }
        public string AuditInstanceStatus { get; set; }
        /// <summary>
        /// CreatedDate is the only non-nullable date here; every schedule and submission date may
        /// be null.
        /// </summary>
        public DateTime CreatedDate { get; set; }
        public DateTime? StartDate { get; set; }
        public DateTime? DueDate { get; set; }
        public DateTime? ActiveFromDate { get; set; }
        public DateTime? ActiveToDate { get; set; }
        public DateTime? ExtendedToDate { get; set; }
        public int? FrequencyId { get; set; }
        public int? OverdueType { get; set; }
        public DateTime? SubmittedDate { get; set; }
        public string AuditedByFullName { get; set; }
        /// <summary>
        /// Outcome1 and Outcome2 are plain strings, and only Outcome2 has a description field.
        /// </summary>
        public string Outcome1 { get; set; }
        public string Outcome2 { get; set; }
        public string Outcome2Description { get; set; }
        public string PdfType { get; set; }
        public string ServiceUserFullName { get; set; }
    }
}
