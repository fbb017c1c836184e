/*
 * Holds a service user's identity, home placement, service dates and archive details, plus a
 * selection flag for views. Only IsSelected notifies through OnPropertyChanged, so changing any
 * other property raises no change event and bound views will not refresh on their own.
 */
using System;
using Evsavik.ViewModel.Base;

namespace Evsavik.Models.IncidentBoard
{
    public class ServiceUserModel : ViewModelBase
    {
        private bool _isSelected;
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
        /// Uses DateTime rather than DateTimeOffset like the other dates here, so no offset is
        /// stored with this value.
        /// </summary>
        public DateTime? DateStoppedUsingService { get; set; }
        public string ReasonStoppedUsingService { get; set; }
        public bool IsArchived { get; set; }
        public int? ArchiveUserReasonId { get; set; }
        public string ArchiveComment { get; set; }
        public DateTimeOffset? ArchivedAt { get; set; }
        public int? ArchivedById { get; set; }
        public string ServiceUserName { get; set; }
        public int Value { get; set; }
        public bool IsSelected
        {
            get { return _isSelected; }
            set
            {
                _isSelected = value;
                // The event names the property through nameof, so renaming the property keeps the
                // event string in step.
                OnPropertyChanged(nameof(IsSelected));
            }
        }
    }
}
