/*
 * Records a service user's admission to hospital. It holds the transfer and discharge times as
 * DateTimeOffset values. It also holds yes or no answers, such as whether 999 was called, whether
 * family and the line manager were informed, whether a DNAR was in place and whether staff
 * escorted the customer. It links to the reason for admission, treatment received, place of care,
 * discussion, workflow and creator. Every field is nullable.
 */
using System;

namespace Evsavik.Dtos
{
    public class AdmissionToHospital
    {
        public bool? Called999 { get; set; }
        public DateTimeOffset? CreatedAt { get; set; }
        public virtual Employee CreatedBy { get; set; }
        public int? CreatedById { get; set; }
        public bool? CunstomerUnderDOLS { get; set; }
        public DateTimeOffset? DateOfDischarge { get; set; }
        public DateTimeOffset? DateTransferedToHospital { get; set; }
        public virtual DiscusionSendToHospital DiscusionSendToHospital { get; set; }
        public int? DiscusionSendToHospitalId { get; set; }
        public bool? DNARInPlace { get; set; }
        public bool? FamilyInformed { get; set; }
        public bool? HospitalAdmissionToWard { get; set; }
        /// <summary>
        /// Id is nullable here, unlike most other records, so an admission can exist without an id.
        /// </summary>
        public int? Id { get; set; }
        public bool? IncidentAccidentCompleted { get; set; }
        public int? IncidentAccidentId { get; set; }
        public bool? IsActive { get; set; }
        public string LineManagerComment { get; set; }
        public bool? LineManagerInformed { get; set; }
        public virtual PlaceOfCare PlaceOfCare { get; set; }
        public int? PlaceOfCareId { get; set; }
        public virtual ReasonForAdmission ReasonForAdmission { get; set; }
        public int? ReasonForAdmissionId { get; set; }
        public virtual ServiceUser ServiceUser { get; set; }
        public int? ServiceUserId { get; set; }
        public bool? StaffEscortCustomer { get; set; }
        public virtual TreatmentReceived TreatmentReceived { get; set; }
        public int? TreatmentReceivedId { get; set; }
        public string WhoInformedLineManager { get; set; }
        public virtual IncidentManagementWorkflow Workflow { get; set; }
        public int? WorkflowId { get; set; }
    }
}
