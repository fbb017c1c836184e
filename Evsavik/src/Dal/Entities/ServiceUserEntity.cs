/*
 * Local SQLite row for one service user, keyed by integer Id, with names, home and household,
 * service and birth dates, creator, reference ids and archive state.
 */
using System;
using SQLite;

namespace Evsavik.Dal.Entities
{
    public class ServiceUserEntity
    {
        [PrimaryKey]
        public int Id { get; set; }
        /// <summary>
        /// HouseholdId is nullable but HomeId is not, so every row has a HomeId, which reads 0 if
        /// never set.
        /// </summary>
        public int? HouseholdId { get; set; }
        public string FirstName { get; set; }
        public string LastName { get; set; }
        public string UniqueIdentifier { get; set; }
        public int HomeId { get; set; }
        public string RoomNumber { get; set; }
        public DateTimeOffset DateBeganUsingService { get; set; }
        public DateTimeOffset DateOfBirth { get; set; }
        public DateTimeOffset CreatedAt { get; set; }
        public int CreatedById { get; set; }
        public int EthnicityId { get; set; }
        public int GenderId { get; set; }
        public int FundingId { get; set; }
        /// <summary>
        /// DateStoppedUsingService is a nullable DateTime, while the other dates are non-nullable
        /// DateTimeOffset. It can therefore be null, and it carries no offset.
        /// </summary>
        public DateTime? DateStoppedUsingService { get; set; }
        public string ReasonStoppedUsingService { get; set; }
        public bool IsArchived { get; set; }
    }
}
