/*
 * Holds the same lookup lists as IncidentFormBaseData, typed as data-layer entities from
 * Evsavik.Dal.Entities.ValvodexIncidentBase. Property names match the DTO bundle one for one,
 * which lets each entity list be mapped onto its DTO counterpart by name. It has 20 lists against
 * 22 on the DTO bundle, because fall types and acquired types have no entity list here.
 */
using Evsavik.Common;
using System.Collections.Generic;
using Evsavik.Dal.Entities.ValvodexIncidentBase;

namespace Evsavik.Dtos.IncidentManagement.BaseData
{
    public class IncidentFormBaseLocalData
    {
        /// <summary>
        /// As on the DTO bundle, every list starts null, since none is created here.
        /// </summary>
        public List<IncidentTypeEntity> incidentTypes { get; set; }

        public List<ComplainedPersonTypeEntity> complainedPersonTypes { get; set; }

        public List<NatureOfComplaintEntity> natureOfComplaints { get; set; }

        public List<AbuseTypeEntity> abuseTypes { get; set; }

        public List<IncidentLocationEntity> incidentLocations { get; set; }

        public List<MedicationIncidentTypeEntity> medicationIncidentType { get; set; }

        public List<FinancialIncidentTypeEntity> financialIncidentType { get; set; }

        public List<EnvironmentalIncidentTypeEntity> environmentalIncidentType { get; set; }

        public List<RestraintTypeEntity> restraintTypes { get; set; }

        public List<PrnTypeEntity> prnTypes { get; set; }

        public List<LevelOfMedicalAttentionEntity> levelOfMedicalAttention { get; set; }

        public List<SelfProtectionTypeEntity> selfProtectionTypes { get; set; }

        public List<LevelOfIncidentEntity> levelOfIncident { get; set; }

        public List<GradeTypeEntity> gradeTypes { get; set; }

        public List<ValvodexNotificationTypeEntity> valvodexNotificationTypes { get; set; }

        public List<OutcomeEntity> outcomes { get; set; }

        public List<NotificationTypeEntity> notificationTypes { get; set; }

        public List<IncidentWorkflowTaskEntity> incidentWorkflowTasks { get; set; }

        /// <summary>
        /// states holds StateEntity rows where the DTO bundle uses StateDto.
        /// </summary>
        public List<StateEntity> states { get; set; }

        public List<LevelOfIncidentDescriptionEntity> levelOfIncidentDescription { get; set; }
    }
}
