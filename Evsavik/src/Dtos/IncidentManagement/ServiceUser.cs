/*
 * Describes a service user: personal details, home and household placement, service start and stop
 * dates, archive state, and resolved display names such as HomeName and GenderName beside their
 * ids.
 */
using System;

namespace Evsavik.Dtos.IncidentManagement
{
    public class ServiceUser
    {
        public int Id { get; set; }

        public string FirstName { get; set; }

        public string LastName { get; set; }

        public string UniqueIdentifier { get; set; }

        public int HomeId { get; set; }

        /// <summary>
        /// HouseholdId is nullable, while HomeId is a plain int that reads 0 if unset.
        /// </summary>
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
        /// DateStoppedUsingService is a DateTime without offset, unlike DateBeganUsingService.
        /// </summary>
        public DateTime? DateStoppedUsingService { get; set; }

        public string ReasonStoppedUsingService { get; set; }

        public bool IsArchived { get; set; }

        /// <summary>
        /// The archive fields around IsArchived are all nullable, and nothing here ties them to the
        /// flag.
        /// </summary>
        public int? ArchiveUserReasonId { get; set; }

        public string ArchiveComment { get; set; }

        public DateTimeOffset? ArchivedAt { get; set; }

        public int? ArchivedById { get; set; }

        public string ServiceUserGuid { get; set; }

        public bool IsServiceUserValid { get; set; }

        public string HomeName { get; set; }

        public string GenderName { get; set; }

        public string ArchiveUserReason { get; set; }

        public string Household { get; set; }
    }
}
