/*
 * Holds one service user's identity, home, household, gender and service dates, along with archive
 * status.
 */
namespace Evsavik.Dtos
{
    using System;

    using Evsavik.Models.IncidentBoard;
    using Newtonsoft.Json;

    public class ServiceUser
    {
        public DateTimeOffset CreatedAt { get; set; }
        public int CreatedById { get; set; }
        public DateTimeOffset DateBeganUsingService { get; set; }
        public DateTimeOffset DateOfBirth { get; set; }
        /// <summary>
        /// Unlike the other dates here, this one is a nullable DateTime with no offset, so null
        /// means no stop date is set.
        /// </summary>
        public DateTime? DateStoppedUsingService { get; set; }
        public int EthnicityId { get; set; }
        public string FirstName { get; set; }
        public int FundingId { get; set; }
        /// <summary>
        /// Typed as NotificationGender rather than Gender. It sits beside GenderId, and nothing
        /// keeps the two in step.
        /// </summary>
        public virtual NotificationGender Gender { get; set; }
        public int GenderId { get; set; }
        public virtual Home Home { get; set; }
        public int HomeId { get; set; }
        public virtual Household Household { get; set; }
        public int? HouseholdId { get; set; }
        public int Id { get; set; }
        public bool IsArchived { get; set; }
        public string LastName { get; set; }
        public string ReasonStoppedUsingService { get; set; }
        public string RoomNumber { get; set; }
        public string UniqueIdentifier { get; set; }
    }
}
