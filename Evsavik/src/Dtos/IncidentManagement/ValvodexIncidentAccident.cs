/*
 * Holds one complete incident or accident form: identity, when and where it happened,
 * classification ids chosen from the base-data lists, yes/no answers with their detail text,
 * workflow and action status, the behaviour and restriction sections, lessons learned, follow-up
 * check flags, and audit and permission data. Most answers are nullable, so an unanswered question
 * stays distinct from a false or zero one. No member derives or checks another, so keeping related
 * fields consistent rests on whoever fills the object.
 */
using System;
using System.Collections.Generic;

namespace Evsavik.Dtos.IncidentManagement
{
    public class ValvodexIncidentAccident
    {
        /// <summary>
        /// The record is addressed both by this guid string and by Id; Id is nullable, so a form
        /// can exist without a numeric id.
        /// </summary>
        public string ValvodexIncidentAccidentGuid { get; set; }

        public int? Id { get; set; }

        public int? ServiceUserId { get; set; }

        /// <summary>
        /// HomeId is a plain int and reads 0 when unset, unlike the nullable ServiceUserId.
        /// </summary>
        public int HomeId { get; set; }

        /// <summary>
        /// This nullable flag sits beside ServiceUserId, and nothing here forces ServiceUserId to
        /// be null when it is true.
        /// </summary>
        public bool? FormNotRelatedToServiceUsers { get; set; }

        public DateTimeOffset? DateOfIncident { get; set; }

        /// <summary>
        /// Time of day is kept as separate hour and minute ints beside DateOfIncident, and no range
        /// is enforced here.
        /// </summary>
        public int? HourWhenTimeOfIncident { get; set; }

        public int? MinuteWhenTimeOfIncident { get; set; }

        /// <summary>
        /// OtherLocationName holds free text beside the IncidentLocationId choice; OnOrOffSite
        /// below is non-nullable and defaults to 0.
        /// </summary>
        public int? IncidentLocationId { get; set; }

        public string OtherLocationName { get; set; }

        public int OnOrOffSite { get; set; }

        public string LocationDetails { get; set; }



        /// <summary>
        /// This and the following type and grade fields hold ids of base-data rows as nullable
        /// ints, not display text.
        /// </summary>
        public int? TypeOfIncident { get; set; }

        public int? TypeOfAbuse { get; set; }

        public int? PressureSoreServiceType { get; set; }

        public int? Grade { get; set; }

        public int? MedicationTypeOfIncident { get; set; }

        public int? FinancialIncidentType { get; set; }

        public int? EnvironmentalIncidentType { get; set; }

        public string DescriptionOfIncident { get; set; }

        /// <summary>
        /// Many questions pair a nullable yes/no flag with detail fields, as WasPrnGiven does with
        /// TypeOfPrn and PrnOtherTypeDetail.
        /// </summary>
        public bool? WasRpiUsed { get; set; }

        public int? TypeOfRestraint { get; set; }

        public bool? WasPrnGiven { get; set; }

        public int? TypeOfPrn { get; set; }

        public string PrnOtherTypeDetail { get; set; }

        public bool? WereAnyInjuriesSustained { get; set; }

        /// <summary>
        /// PeopleInvolved is a single string, and its format is not defined here.
        /// </summary>
        public string PeopleInvolved { get; set; }

        public int? LevelOfMedicalAttentionGiven { get; set; }

        /// <summary>
        /// Body map points as one string, whereas ValvodexPeopleInvolvedInAccidentDto also has a
        /// List&lt;int&gt; form.
        /// </summary>
        public string BodyMapPoint { get; set; }

        public bool? WasAnyPropertyDamage { get; set; }

        public string PropertyDamageDetails { get; set; }

        public bool? WasFaultyEquipmentInvolved { get; set; }

        public bool? HasEquipmentTakenOutOfUse { get; set; }

        public bool? WasBedRailsInvolved { get; set; }

        public string BedRailsDetails { get; set; }

        public string HasEquipmentNotTakenOutOfUseDetails { get; set; }

        public bool? WereSelfProtectionSkillsUsed { get; set; }

        public int? TypeOfSelfProtections { get; set; }

        public int? LevelOfIncident { get; set; }

        public bool? IsRegulatoryNotificationRequireToSent { get; set; }

        public bool? IsInvestigationRequired { get; set; }

        public bool? AreWitnessStatementsRequired { get; set; }

        public bool? IsInUnderInvestigation { get; set; }

        public bool? IsInClosedInvestigation { get; set; }

        public int? NumberOfWitnessStatementsRequired { get; set; }

        /// <summary>
        /// NumberRelatedNotifications and RelatedNotifications are set independently, so the count
        /// need not match the sum of the overview Counts.
        /// </summary>
        public int? NumberRelatedNotifications { get; set; }

        /// <summary>
        /// NotCountSort is a non-nullable int and reads 0 when unset.
        /// </summary>
        public int NotCountSort { get; set; }

        public IEnumerable<NotificationStatusOverview> RelatedNotifications { get; set; }

        public int? WorkflowId { get; set; }

        public bool? IsActive { get; set; }

        public bool? IsCallConfirmed { get; set; }

        public bool? IsCaresysNotesConfirmed { get; set; }

        /// <summary>
        /// The linked action is identified by ActionId here and by the ActionGuid string at the end
        /// of the class.
        /// </summary>
        public int? ActionId { get; set; }

        public string IsRiddorReview { get; set; }

        public string WorkflowPersonName { get; set; }

        public string ActionTitle { get; set; }

        public DateTimeOffset? DueDate { get; set; }

        /// <summary>
        /// IsSubmitted is non-nullable, unlike IsSubmittedStepChecked further down, so it always
        /// reads true or false.
        /// </summary>
        public bool IsSubmitted { get; set; }

        public bool IsUserOpenedNotificationsTab { get; set; }

        public string LessonsLearntFromIncident { get; set; }


        //Valvodex Additional Data
        public bool? ThisWasNearMiss { get; set; }


        public string DataConfidentialityDetails { get; set; }


        public string AltercationDetails { get; set; }

        public bool? WasLigatureInvolved { get; set; }

        public string FinancialAbuseDetails { get; set; }

        public int? PersonResponsibleForAdministeringMedicine { get; set; }

        public bool? IsAgencyStaffSelected { get; set; }

        public string AgencyStaffName { get; set; }

        public string PsychologicalOptionSelected { get; set; }

        /// <summary>
        /// DurationInMinutes stands apart from DurationHours, DurationMinutes and DurationSeconds
        /// in the restriction section, and neither is computed from the other.
        /// </summary>
        public int? DurationInMinutes { get; set; }

        //Setting Event
        public string SettingEventDetails { get; set; }

        public string SettingEventOtherDetails { get; set; }

        public string DescriptionOfSettingEvent { get; set; }
        //Antecedent
        public string AntecedentDetails { get; set; }

        public string AntecedentOtherDetails { get; set; }

        public string DescriptionOfAntecedent { get; set; }
        //Behaviuor
        public string BehaviourDetails { get; set; }

        public string BehaviourOtherDetails { get; set; }

        public string DescriptionOfBehaviour { get; set; }
        //Intervation
        public string InterventionDetails { get; set; }

        public string InterventionOtherDetails { get; set; }

        public string DescriptionOfIntervention { get; set; }

        //Restriction
        public bool? HasEnvironmentalRestrictionRequired { get; set; }

        public int? DurationHours { get; set; }

        public int? DurationMinutes { get; set; }

        public int? DurationSeconds { get; set; }

        /// <summary>
        /// EnvironmentalRestrictionOnOrOffSite is nullable, whereas OnOrOffSite for the incident
        /// itself is not.
        /// </summary>
        public int? EnvironmentalRestrictionOnOrOffSite { get; set; }

        public string EnvironmentalRestrictionLocationDetails { get; set; }

        public string DescriptionOfEnvironmentalRestriction { get; set; }
        //Monitered
        public string RightArmStaffMembers { get; set; }

        /// <summary>
        /// Each body part gets its own staff-members string, and the format of these strings is not
        /// defined here.
        /// </summary>
        public string LeftArmStaffMembers { get; set; }

        public string RightLegStaffMembers { get; set; }

        public string LeftLegStaffMembers { get; set; }

        public string HeadStaffMembers { get; set; }

        public string ChestStaffMembers { get; set; }

        public string MoniteredStaffDetails { get; set; }

        //Valvodex Additional data
        public int? NumberOfPeopleRecordsAffected { get; set; }

        public string SensitivityFactor { get; set; }

        public string SensitivityFactorDesription { get; set; }

        public int? TypeOfFall { get; set; }
        public bool? WasPPEWorn { get; set; }

        public string WasPPEWornDescription { get; set; }

        /// <summary>
        /// InjuryTypeIds and the LessonsLearned*Ids fields hold ids as strings rather than lists,
        /// so any splitting or parsing happens outside this class.
        /// </summary>
        public string InjuryTypeIds { get; set; }

        public string OtherInjuryTypeName { get; set; }

        public bool? AreMediaAware { get; set; }
        public bool? ArePoliceAware { get; set; }

        /// <summary>
        /// WasKinInformed is a nullable bool like its neighbours; the spacing around the question
        /// mark does not change the type.
        /// </summary>
        public bool ?WasKinInformed { get; set; }

        public string AreMediaOrPoliceAwareDescription { get; set; }

        public string RiddorReportableDescription { get; set; }

        public bool? IsLessonsLearnedForServiceUser { get; set; }
        public string LessonsLearnedForServiceUserDescription { get; set; }

        public bool? IsLessonsLearnedForWholeService { get; set; }

        public string LessonsLearnedForWholeServiceDescription { get; set; }

        public string LessonsLearnedServiceUserIds { get; set; }

        public string LessonsLearnedStaffIds { get; set; }

        public string LessonsLearnedOtherProfessionalIds { get; set; }

        public string LessonsLearnedFamilyFriendsIds { get; set; }

        public string LessonsLearnedVisitorIds { get; set; }

        public bool? WereVisibleInjuriesForServiceUser { get; set; }

        public string VisibleInjuriesForServiceUserDescription { get; set; }

        public bool? DidServiceUserExpressHowFelt { get; set; }

        public string ServiceUserExpressHowFeltDescription { get; set; }

        public bool? IsAnyNewRisk { get; set; }

        public string AnyNewRiskDescription { get; set; }

        public bool? DoesFallOutsideTrainingOfStaffMember { get; set; }

        public string FallOutsideTrainingOfStaffMemberDescription { get; set; }

        public bool? DoesFallOutsideBSP { get; set; }
        public string FallOutsideBSPDescription { get; set; }

        /// <summary>
        /// CreatedById and CreatedAt are non-nullable, so an unset record shows 0 and the default
        /// date, while the update pair is nullable.
        /// </summary>
        public int CreatedById { get; set; }

        public DateTimeOffset CreatedAt { get; set; }

        public int? UpdatedById { get; set; }

        public DateTimeOffset? UpdatedAt { get; set; }

        public bool? IsSubmittedStepChecked { get; set; }

        /// <summary>
        /// Each follow-up check flag is a nullable bool, leaving three states per check.
        /// </summary>
        public bool? IsTwentyFourhourCheckIsCompleted { get; set; }

        public bool? IsSixtyHourCheckIsCompleted { get; set; }

        public bool? IsSeventyTwoHourCheckIsCompleted { get; set; }

        public bool? IsFiveDaysCheckIsCompleted { get; set; }

        /// <summary>
        /// CanEdit and CanView are plain bools and read false when not set.
        /// </summary>
        public bool CanEdit { get; set; }

        public bool CanView { get; set; }

        public string RpiUsedDescription { get; set; }

        /// <summary>
        /// IsUpdatedInLocal is a plain bool and reads false unless set.
        /// </summary>
        public bool IsUpdatedInLocal { get; set; }

        public string ActionGuid { get; set; }

    }
}
