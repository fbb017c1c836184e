/*
 * Bundles the lookup lists an incident form offers into one object, one list per option set, so
 * all choices travel together. Each list holds DTO rows of the matching type, and
 * IncidentFormBaseLocalData mirrors this shape with data-layer entities instead. No property has
 * an initializer, so every list is null until assigned and readers must allow for null as well as
 * empty.
 */
using System.Collections.Generic;
using Evsavik.Common;

namespace Evsavik.Dtos.IncidentManagement.BaseData
{
    public class IncidentFormBaseData
    {
        /// <summary>
        /// Names mix singular and plural forms, such as incidentTypes and medicationIncidentType,
        /// but every property here is a list.
        /// </summary>
        public List<IncidentTypeDto> incidentTypes { get; set; }

        public List<ComplainedPersonTypeDto> complainedPersonTypes { get; set; }

        public List<NatureOfComplaintDto> natureOfComplaints { get; set; }

        public List<AbuseTypeDto> abuseTypes { get; set; }

        public List<IncidentLocationDto> incidentLocations { get; set; }

        public List<MedicationIncidentTypeDto> medicationIncidentType { get; set; }

        public List<FinancialIncidentTypeDto> financialIncidentType { get; set; }

        public List<EnvironmentalIncidentTypeDto> environmentalIncidentType { get; set; }

        public List<RestraintTypeDto> restraintTypes { get; set; }

        public List<PrnTypeDto> prnTypes { get; set; }

        public List<LevelOfMedicalAttentionDto> levelOfMedicalAttention { get; set; }

        public List<SelfProtectionTypeDto> selfProtectionTypes { get; set; }

        public List<LevelOfIncidentDto> levelOfIncident { get; set; }

        public List<GradeTypeDto> gradeTypes { get; set; }

        public List<ValvodexNotificationTypeDto> valvodexNotificationTypes { get; set; }

        public List<OutcomeDto> outcomes { get; set; }

        public List<NotificationTypeDto> notificationTypes { get; set; }

        public List<IncidentWorkflowTaskDto> incidentWorkflowTasks { get; set; }

        public List<StateDto> states { get; set; }

        public List<LevelOfIncidentDescriptionDto> levelOfIncidentDescription { get; set; }
        /// <summary>
        /// FallTypes and AcquiredTypes are PascalCase and have no counterpart on
        /// IncidentFormBaseLocalData, so copying list by list between the two leaves them unset.
        /// </summary>
        public List<FallTypeDto> FallTypes { get; set; }

        public List<AcquiredDto> AcquiredTypes { get; set; }
    }
}
