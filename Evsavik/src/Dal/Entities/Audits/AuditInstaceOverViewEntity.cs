/*
 * Holds one audit instance's home, room, type, status, dates, outcomes, timing and signature
 * fields in a single flat row.
 */
using System;
using SQLite;

namespace Evsavik.Dal.Entities.Audits
{
    /// <summary>
    /// Overview row of one audit instance, keyed by AuditInstanceGuid so an instance started
    /// offline can be stored before it has a server AuditInstanceId. IsAuditInstanceUpdated marks it
    /// as changed on the device.
    /// </summary>
    public class AuditInstaceOverViewEntity
    {
        [PrimaryKey]
        public string AuditInstanceGuid { get; set; }
        /// <summary>
        /// AuditInstanceId is a plain int and reads 0 until a value is set. The Guid key is what
        /// identifies the row.
        /// </summary>
        public int AuditInstanceId { get; set; }
        /// <summary>
        /// RoomGuid links a room by Guid, while RoomId holds the numeric room id.
        /// </summary>
        public string RoomGuid { get; set; }
        public int HomeId { get; set; }
        public int? FrequencyId { get; set; }
        public bool IsAuditInstanceUpdated { get; set; }
        public int AuditTypeId { get; set; }
        public string AuditInstanceStatus { get; set; }
        public DateTime CreatedDate { get; set; }
        public string HomeName { get; set; }
        public string AuditTypeName { get; set; }
        public int UserId { get; set; }
        public int RoomId { get; set; }
        public DateTime? StartDate { get; set; }
        /// <summary>
        /// DueDate is a DateTimeOffset, unlike the DateTime columns around it, so it keeps an
        /// offset.
        /// </summary>
        public DateTimeOffset? DueDate { get; set; }
        public DateTime? ActiveFromDate { get; set; }
        public DateTime? ActiveToDate { get; set; }
        /// <summary>
        /// The Str columns hold text forms of the dates above. They are separate columns, and
        /// nothing here keeps them in step with the dates.
        /// </summary>
        public string StartDateStr { get; set; }
        public string DueDateStr { get; set; }
        public string ActiveFromDateStr { get; set; }
        public string ActiveToDateStr { get; set; }
        public string AuditedByFullName { get; set; }
        public string Outcome1 { get; set; }
        public string Outcome2 { get; set; }
        public string Outcome2Description { get; set; }
        public string PdfType { get; set; }
        public string ServiceUserFullName { get; set; }
        public DateTime? SubmittedDate { get; set; }
        public DateTime? ExtendedToDate { get; set; }
        public int? OverdueType { get; set; }
        public bool IsDeleted { get; set; }
        public string AuditInstanceName { get; set; }
        public int StatusId { get; set; }
        public int OrganisationHomeId { get; set; }
        public int? GenericLocationId { get; set; }
        public int OrganisationId { get; set; }
        public DateTime? AuditDate { get; set; }
        public string Notes { get; set; }
        /// <summary>
        /// StartTime and AuditFinishTime are non-nullable, so they read DateTime.MinValue unless
        /// set.
        /// </summary>
        public DateTime StartTime { get; set; }
        public DateTime AuditFinishTime { get; set; }
        public DateTime? AuditSubmittedTime { get; set; }
        public int? AnswerSetId { get; set; }
        public bool IsAuditInProgress { get; set; }
        public int AuditScore { get; set; }
        public int? AuditVoidReasonId { get; set; }
        public DateTime? PauseTimer { get; set; }
        /// <summary>
        /// Id is a separate integer from both AuditInstanceId and the Guid key, and it carries no
        /// key attribute.
        /// </summary>
        public int Id { get; set; }
        public DateTime DateLastModified { get; set; }
        /// <summary>
        /// IsSynced, AuditStatus and the other bool columns are stored as integers and default to
        /// false for a new row.
        /// </summary>
        public bool IsSynced { get; set; }
        public bool AuditStatus { get; set; }
        public string Signature { get; set; }
        public string SignaturedName { get; set; }
        public Guid? SignatureId { get; set; }
        public string SignatureLocation { get; set; }
    }
}
