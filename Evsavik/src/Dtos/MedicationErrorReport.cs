/*
 * Holds one medication error report: when and where the error happened, who filled in the report
 * and who was responsible, which kinds of error occurred, who was notified and what was
 * recommended.
 */
using System;
using System.Collections.Generic;

namespace Evsavik.Dtos
{
    public class MedicationErrorReport
    {
        /// <summary>
        /// Not initialised, so Actions is null until assigned.
        /// </summary>
        public virtual System.Collections.Generic.IEnumerable<Actions> Actions { get; set; }
        public bool AreaManagerNotified { get; set; }
        public bool CQCNotified { get; set; }
        public DateTime DateOfCompletion { get; set; }
        /// <summary>
        /// Each DateTime here has a separate offset field instead of being a DateTimeOffset. The
        /// unit of the offset is not defined on this type, so readers must pair the two values
        /// themselves.
        /// </summary>
        public int DateOfCompletionOffset { get; set; }
        public DateTime DateOfIncident { get; set; }
        public int DateOfIncidentOffset { get; set; }
        public bool DoctorNotified { get; set; }
        /// <summary>
        /// Dosage and MedicationIncident are nullable numbers that sit beside their object forms,
        /// and nothing here keeps a number and its object in step.
        /// </summary>
        public int? Dosage { get; set; }
        public virtual MedicationDosage DosageValue { get; set; }
        public int FilledInBy { get; set; }
        public string FilledInByName { get; set; }
        public virtual Employee FilledInByValue { get; set; }
        public int HomeId { get; set; }
        public virtual Home HomeValue { get; set; }
        public int Id { get; set; }
        public string JobTitle { get; set; }
        public string ManagerRoleName { get; set; }

        public int? MedicationIncident { get; set; }
        public virtual MedicationIncidentType MedicationIncidentValue { get; set; }
        public bool MedicationNotGiven { get; set; }
        public bool NHSNotified { get; set; }
        public bool NotInTheList { get; set; }
        public string Recommendations { get; set; }
        public string ReportPath { get; set; }
        public int? ResponsiblePerson { get; set; }
        public string ResponsiblePersonName { get; set; }
        public virtual Employee ResponsiblePersonValue { get; set; }
        public bool SafeguardingNotified { get; set; }
        /// <summary>
        /// ServiceUserId is a string here, unlike the int ServiceUserId on other types in this
        /// namespace.
        /// </summary>
        public string ServiceUserId { get; set; }
        public int Shift { get; set; }
        public virtual Shift ShiftValue { get; set; }
        public string SpecifyReason { get; set; }
        public DateTime SubmittingDate { get; set; }
        public DateTime? TimeGiven { get; set; }
        public int? TimeGivenOffset { get; set; }
        /// <summary>
        /// The Wrong flags are independent, so several of them can be true at once.
        /// </summary>
        public bool WrongDosage { get; set; }
        public bool WrongMedication { get; set; }
        public bool WrongRecipient { get; set; }
        public bool WrongRoute { get; set; }
        public bool WrongTime { get; set; }
    }

}
