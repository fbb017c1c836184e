/*
 * Carries a service user along with display names, archive details and validation results. Several
 * fields are nullable here even though they are non-nullable on ServiceUser.
 */
using Evsavik.Models.IncidentBoard;
using System;
using System.Collections.Generic;

namespace Evsavik.Dtos
{
    public class ServiceUserDto
    {
        public int Id { get; set; }



        public string FirstName { get; set; }

        public string LastName { get; set; }

        /// <summary>
        /// FullName is stored separately from FirstName and LastName, and nothing here builds it
        /// from them.
        /// </summary>
        public string FullName { get; set; }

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
        public DateTime? DateStoppedUsingService { get; set; }

        public string ReasonStoppedUsingService { get; set; }
        public bool IsArchived { get; set; }
        public int? ArchiveUserReasonId { get; set; }
        public string ArchiveComment { get; set; }

        public bool IsServiceUserValid { get; set; }

        /// <summary>
        /// Not initialised, so Messages is null until assigned, even when IsServiceUserValid is
        /// false.
        /// </summary>
        public List<string> Messages { get; set; }

        public string HomeName { get; set; }

        public string GenderName { get; set; }
        public DateTimeOffset? ArchivedAt { get; set; }

        public int? ArchivedById { get; set; }
        /// <summary>
        /// ArchiveUserReason and Household are typed object, so any value can be stored in them and
        /// readers must cast.
        /// </summary>
        public object ArchiveUserReason { get; set; }
        public Home Home { get; set; }

        public object Household { get; set; }
        /// <summary>
        /// Typed Gender here, while ServiceUser uses NotificationGender.
        /// </summary>
        public Gender Gender { get; set; }
        public string ServiceUserGuid { get; set; }
    }

}
