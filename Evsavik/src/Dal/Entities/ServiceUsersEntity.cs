/*
 * sqlite-net row for a service user, keyed by a string GUID rather than the integer Id. It holds
 * identity, home placement, service dates and archive details, together with display names for
 * home, gender, archive reason and household.
 */
using System;
using SQLite;

namespace Evsavik.Dal.Entities
{
    public class ServiceUsersEntity
    {
        /// <summary>
        /// Rows are unique by ServiceUserGuid; the integer Id below is a plain column with no
        /// uniqueness of its own.
        /// </summary>
        [PrimaryKey]
        public string ServiceUserGuid { get; set; }
        public int Id { get; set; }
        public string FirstName { get; set; }
        public string LastName { get; set; }
        public string UniqueIdentifier { get; set; }
        public int HomeId { get; set; }
        public int? HouseholdId { get; set; }
        public string RoomNumber { get; set; }
        public DateTimeOffset DateBeganUsingService { get; set; }
        public DateTimeOffset? DateOfBirth { get; set; }
        public DateTimeOffset CreatedAt { get; set; }
        public int CreatedById { get; set; }
        public int? EthnicityId { get; set; }
        public int GenderId { get; set; }
        public int? FundingId { get; set; }
        /// <summary>
        /// Unlike the other dates here, this is a DateTime rather than a DateTimeOffset, so it
        /// carries no offset.
        /// </summary>
        public DateTime? DateStoppedUsingService { get; set; }
        public string ReasonStoppedUsingService { get; set; }
        /// <summary>
        /// The archive fields after this flag are nullable and stay null until set.
        /// </summary>
        public bool IsArchived { get; set; }
        public int? ArchiveUserReasonId { get; set; }
        public string ArchiveComment { get; set; }
        public DateTimeOffset? ArchivedAt { get; set; }
        public int? ArchivedById { get; set; }
        public string AuditInstanceGuid { get; set; }
        public bool IsServiceUserValid { get; set; }
        public string HomeName { get; set; }
        public string GenderName { get; set; }
        public string ArchiveUserReason { get; set; }
        public string Household { get; set; }
        
        
        
    }
}
