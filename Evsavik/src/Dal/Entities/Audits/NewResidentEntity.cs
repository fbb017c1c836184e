/*
 * Represents a resident row keyed by the string ResidentGuid and tied to an audit instance by both
 * guid and int id. It holds personal details, service dates and archive fields.
 */
using System;
using SQLite;

namespace Evsavik.Dal.Entities.Audits
{
    public class NewResidentEntity
    {
        [PrimaryKey]
        public string ResidentGuid { get; set; }
        public int AuditInstanceId { get; set; }
        public string AuditInstanceGuid { get; set; }
        public int Id { get; set; }
        public string Name { get; set; }
        public int ResidentTypeId { get; set; }
        public int HomeId { get; set; }
        public string HomeName { get; set; }
        public string ResidentTypeName { get; set; }
        public string FirstName { get; set; }
        public string LastName { get; set; }
        public string FullName { get; set; }
        public string UniqueIdentifier { get; set; }
        public int? HouseholdId { get; set; }
        public string RoomNumber { get; set; }
        /// <summary>
        /// These dates use DateTimeOffset and carry their offset, while DateStoppedUsingService
        /// below is a plain DateTime.
        /// </summary>
        public DateTimeOffset DateBeganUsingService { get; set; }
        public DateTimeOffset? DateOfBirth { get; set; }
        /// <summary>
        /// Non-nullable, so an unset creation time reads as DateTimeOffset.MinValue.
        /// </summary>
        public DateTimeOffset CreatedAt { get; set; }
        public int CreatedById { get; set; }
        public int? EthnicityId { get; set; }
        public int GenderId { get; set; }
        public int? FundingId { get; set; }
        public DateTime? DateStoppedUsingService { get; set; }
        public string ReasonStoppedUsingService { get; set; }
        /// <summary>
        /// Archive state is held by IsArchived together with the nullable reason, comment,
        /// ArchivedAt and ArchivedById fields, which can be null when no archive details exist.
        /// </summary>
        public bool IsArchived { get; set; }
        public int? ArchiveUserReasonId { get; set; }
        public string ArchiveComment { get; set; }
        /// <summary>
        /// Starts false on objects built in code.
        /// </summary>
        public bool IsServiceUserValid { get; set; } = false;
        public string GenderName { get; set; }
        public DateTimeOffset? ArchivedAt { get; set; }
        public int? ArchivedById { get; set; }
    }
}
