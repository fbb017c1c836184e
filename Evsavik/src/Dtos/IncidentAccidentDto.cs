/*
 * Data holder for an incident or accident report about a service user in a home. It holds timing,
 * hospital transfer, contact, witness, recurrence and notification details, plus a link to a
 * management workflow. Related records appear both as virtual navigation objects and as id fields,
 * and nothing here keeps each pair in step. Times of day are split into separate nullable hour and
 * minute values beside the date fields.
 */
using System;


namespace Evsavik.Dtos
{
    public class IncidentAccidentDto
    {
        public virtual AbuseActionTaken ActionTaken { get; set; }
        public int? ActionTakenId { get; set; }
        public int? AdmissionToHospitalId { get; set; }
        public virtual CauseOfInjury CauseOfInjury { get; set; }
        public int? CauseOfInjuryId { get; set; }
        public int? CCGNotificationId { get; set; }
        public string ContactedBy { get; set; }
        public DateTimeOffset? ContactedDate { get; set; }
        public string ContactedName { get; set; }
        public string ContactedPhone { get; set; }
        /// <summary>
        /// CreatedAt, CreatedById, HomeId and ServiceUserId are non-nullable, so unset values read
        /// as the default offset or 0 rather than null.
        /// </summary>
        public DateTimeOffset CreatedAt { get; set; }
        public virtual Employee CreatedBy { get; set; }
        public int CreatedById { get; set; }
        public DateTimeOffset? DateOfIncident { get; set; }
        public DateTimeOffset? DateTransferedToHospital { get; set; }
        public string Details { get; set; }
        public int HomeId { get; set; }
        /// <summary>
        /// The contact hour and minute are separate ints, and either may be null independently of
        /// the other and of ContactedDate.
        /// </summary>
        public int? HourContactedTime { get; set; }
        public int? HourOfIncident { get; set; }
        public int? HourTransferedToHospital { get; set; }
        public int? HourWhenMedicalActionRequested { get; set; }
        /// <summary>
        /// Id is nullable here, unlike most of these DTOs, and IdGuid adds a second identifier held
        /// as a string.
        /// </summary>
        public int? Id { get; set; }
        public string IdGuid { get; set; }
        public int? IncidentLocationId { get; set; }
        public string IncidentOutcome { get; set; }
        public virtual IncidentWay IncidentWay { get; set; }
        public int? IncidentWayId { get; set; }
        public bool IsActive { get; set; }
        public bool? IsAdmissionToHospitalCreated { get; set; }
        public bool? IsBelongCoordinatorAdvised { get; set; }
        public bool? IsBelongUsedAtHome { get; set; }
        public bool? IsCarePlanReviewed { get; set; }
        /// <summary>
        /// Held as a nullable int rather than a bool like the other Is flags, so it may carry
        /// values other than zero and one.
        /// </summary>
        public int? IsCCGNotificationRequired { get; set; }
        public bool? IsIncidentWitnessed { get; set; }
        public int? IsNotificationRequired { get; set; }
        public bool? IsSomeoneContacted { get; set; }
        public virtual AccidentLocation Location { get; set; }
        public int? MedicalIntervention { get; set; }
        /// <summary>
        /// The int? MedicalIntervention property takes the type's name, so the related
        /// MedicalIntervention object is exposed under this different name.
        /// </summary>
        public virtual MedicalIntervention MedicalInterventionValue { get; set; }
        public int? MinuteContactedTime { get; set; }
        public int? MinuteOfIncident { get; set; }
        public int? MinuteTransferedToHospital { get; set; }
        public int? MinuteWhenMedicalActionRequested { get; set; }
        public int? NotificationId { get; set; }
        public int? NumberRelatedNotifications { get; set; }
        public bool? RecurrenceInLocation { get; set; }
        public bool? RecurrenceInTime { get; set; }
        public bool? RecurrenceInType { get; set; }
        public bool? RiskAssessmentCompleted { get; set; }
        public virtual ServiceUser ServiceUser { get; set; }
        public int ServiceUserId { get; set; }
        public DateTimeOffset? UpdatedAt { get; set; }
        public virtual Employee UpdatedBy { get; set; }
        public int? UpdatedById { get; set; }
        public string WitnessName { get; set; }
        public virtual IncidentManagementWorkflow Workflow { get; set; }
        /// <summary>
        /// The workflow is referenced three ways: this guid string, WorkflowId and the Workflow
        /// object.
        /// </summary>
        public string WorkflowGuid { get; set; }
        public int? WorkflowId { get; set; }
    }
}
