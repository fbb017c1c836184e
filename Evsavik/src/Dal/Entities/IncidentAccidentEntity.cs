/*
 * Incident or accident form keyed by the text IdGuid, with draft and new-form flags next to a
 * nullable numeric Id. It records when and where the incident happened, witnesses, contacts,
 * hospital transfer, follow-up checks and notifications.
 */
using System;
using SQLite;

namespace Evsavik.Dal.Entities
{
    public class IncidentAccidentEntity
    {
        [PrimaryKey]
        public string IdGuid { get; set; }
        public bool IsSaveDraft { get; set; }
        public bool IsNewform { get; set; }
        /// <summary>
        /// Id is nullable, so a form reads null until a numeric id is set. IdGuid alone is the
        /// row's key.
        /// </summary>
        public int? Id { get; set; }
        public int ServiceUserId { get; set; }
        public int HomeId { get; set; }
        public bool IsActive { get; set; }
        /// <summary>
        /// CreatedAt and the other dates are DateTimeOffset, so each keeps the offset it was
        /// recorded with.
        /// </summary>
        public DateTimeOffset CreatedAt { get; set; }
        public int CreatedById { get; set; }
        public int? CauseOfInjuryId { get; set; }
        public int? IncidentWayId { get; set; }
        public DateTimeOffset? DateOfIncident { get; set; }
        /// <summary>
        /// Times are split into separate hour and minute ints beside a DateTimeOffset date. For
        /// example, 14:05 is stored as HourOfIncident 14 and MinuteOfIncident 5.
        /// </summary>
        public int? HourOfIncident { get; set; }
        public int? MinuteOfIncident { get; set; }
        public int? IncidentLocationId { get; set; }
        public bool? IsIncidentWitnessed { get; set; }
        public string WitnessName { get; set; }
        public bool? IsSomeoneContacted { get; set; }
        public string ContactedName { get; set; }
        public string ContactedPhone { get; set; }
        public string ContactedBy { get; set; }
        public DateTimeOffset? ContactedDate { get; set; }
        public int? HourContactedTime { get; set; }
        public int? MinuteContactedTime { get; set; }
        /// <summary>
        /// The Recurrence answers and the other bool? columns have three states, and are stored as
        /// NULL when unset.
        /// </summary>
        public bool? RecurrenceInType { get; set; }
        public bool? RecurrenceInLocation { get; set; }
        public bool? RecurrenceInTime { get; set; }
        public string IncidentOutcome { get; set; }
        public int? ActionTakenId { get; set; }
        public bool? IsAdmissionToHospitalCreated { get; set; }
        public int? AdmissionToHospitalId { get; set; }
        public int? HourWhenMedicalActionRequested { get; set; }
        public int? MinuteWhenMedicalActionRequested { get; set; }
        public DateTimeOffset? DateTransferedToHospital { get; set; }
        public int? HourTransferedToHospital { get; set; }
        public int? MinuteTransferedToHospital { get; set; }
        public int? MedicalIntervention { get; set; }
        public bool? IsBelongUsedAtHome { get; set; }
        public bool? IsBelongCoordinatorAdvised { get; set; }
        public bool? IsCarePlanReviewed { get; set; }
        public bool? RiskAssessmentCompleted { get; set; }
        /// <summary>
        /// IsNotificationRequired and IsCCGNotificationRequired are nullable ints, not bools, so
        /// they can hold more than two states.
        /// </summary>
        public int? IsNotificationRequired { get; set; }
        public int? NotificationId { get; set; }
        public int? IsCCGNotificationRequired { get; set; }
        public int? CCGNotificationId { get; set; }
        public int? NumberRelatedNotifications { get; set; }
        public int? UpdatedById { get; set; }
        public DateTimeOffset? UpdatedAt { get; set; }
        public string Details { get; set; }
        public int? WorkflowId { get; set; }
    }
}
