/*
 * Carries the full state of one incident form: who and where it involves, what happened, follow-up
 * checks, workflow and notification status, and edit and view flags. Almost every answer is
 * nullable, so an unanswered question stays null instead of collapsing to false or zero. People
 * are split into separate lists by group and role, and some roles also have free-text fields. The
 * type holds no logic, so any rule that links one field to another must be applied by whoever
 * fills or reads it.
 */
using System;
using System.Collections.Generic;
using Evsavik.Dtos;
using Evsavik.Dtos.IncidentManagement;
using Evsavik.Models.IncidentBoard;

namespace Evsavik.Dtos
{
    public class IncidentFormPeopleInvolvedDetailsDto
    {
        /// <summary>
        /// Id is nullable, so an instance can exist before any identifier is assigned. HomeId below
        /// is a plain int and reads 0 when unset.
        /// </summary>
        public int? Id { get; set; }
        public int? ServiceUserId { get; set; }
        public int HomeId { get; set; }
        /// <summary>
        /// Like the other bool? answers on this type, null means the question was not answered,
        /// which is distinct from an explicit false.
        /// </summary>
        public bool? FormNotRelatedToServiceUsers { get; set; }
        public DateTimeOffset? DateOfIncident { get; set; }
        /// <summary>
        /// The time of the incident is kept apart from DateOfIncident as separate hour and minute
        /// values. Nothing here limits them to 0–23 or 0–59, so code that combines them must check
        /// them. For example, hour 14 and minute 5 give 14:05.
        /// </summary>
        public int? HourWhenTimeOfIncident { get; set; }
        public int? MinuteWhenTimeOfIncident { get; set; }
        public int? IncidentLocationId { get; set; }
        public string OtherLocationName { get; set; }
        /// <summary>
        /// Unlike EnvironmentalRestrictionOnOrOffSite further down, this is a non-nullable int, so
        /// an unset value reads as 0 and cannot be told apart from a chosen 0.
        /// </summary>
        public int OnOrOffSite { get; set; }
        public string LocationDetails { get; set; }
        /// <summary>
        /// TypeOfIncident and the similar int? codes below hold numeric selections whose meanings
        /// are not defined on this type.
        /// </summary>
        public int? TypeOfIncident { get; set; }
        public int? TypeOfAbuse { get; set; }
        public int? PressureSoreServiceType { get; set; }
        public int? Grade { get; set; }
        public int? MedicationTypeOfIncident { get; set; }
        public int? FinancialIncidentType { get; set; }
        public int? EnvironmentalIncidentType { get; set; }
        public string DescriptionOfIncident { get; set; }
        public bool? WasRpiUsed { get; set; }
        public int? TypeOfRestraint { get; set; }
        public bool? WasPrnGiven { get; set; }
        public int? TypeOfPrn { get; set; }
        public string PrnOtherTypeDetail { get; set; }
        public bool? WereAnyInjuriesSustained { get; set; }
        /// <summary>
        /// PeopleInvolved is a plain string kept separately from PeopleInvolvedList, and nothing
        /// here keeps the two consistent.
        /// </summary>
        public string PeopleInvolved { get; set; }
        public int? LevelOfMedicalAttentionGiven { get; set; }
        public string BodyMapPoint { get; set; }
        public bool? WasAnyPropertyDamage { get; set; }
        public string PropertyDamageDetails { get; set; }
        public bool? WereAnyEmployeesInjured { get; set; }
        public bool? WereEmployeesWearingPPE { get; set; }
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
        public bool? IsInUnderInvestigation { get; set; }
        public bool? IsInClosedInvestigation { get; set; }
        public bool? AreWitnessStatementsRequired { get; set; }
        public int? NumberOfWitnessStatementsRequired { get; set; }
        public int? WorkflowId { get; set; }
        public bool? IsActive { get; set; }
        public bool? IsCallConfirmed { get; set; }
        public bool? IsCaresysNotesConfirmed { get; set; }
        public int? ActionId { get; set; }
        public string ActionTitle { get; set; }
        public DateTimeOffset? DueDate { get; set; }
        /// <summary>
        /// This count is kept beside RelatedNotifications and nothing recomputes it, so it can
        /// disagree with the number of items actually in that sequence.
        /// </summary>
        public int? NumberRelatedNotifications { get; set; }
        public IEnumerable<NotificationStatusOverview> RelatedNotifications { get; set; }
        /// <summary>
        /// Non-nullable, unlike IsSubmittedStepChecked, so a new instance reads as not submitted.
        /// </summary>
        public bool IsSubmitted { get; set; }
        public bool IsUserOpenedNotificationsTab { get; set; }
        /// <summary>
        /// Despite its Is prefix this is a string, not a bool, so it may hold any text, including
        /// null.
        /// </summary>
        public string IsRiddorReview { get; set; }
        public string WorkflowPersonName { get; set; }
        public string LessonsLearntFromIncident { get; set; }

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
        /// DurationInMinutes and the DurationHours, DurationMinutes and DurationSeconds trio are
        /// independent fields. Nothing converts between them, so 90 in DurationInMinutes does not
        /// fill in 1 hour and 30 minutes.
        /// </summary>
        public int? DurationInMinutes { get; set; }
        public string SettingEventDetails { get; set; }
        public string SettingEventOtherDetails { get; set; }
        public string DescriptionOfSettingEvent { get; set; }
        public string AntecedentDetails { get; set; }
        public string AntecedentOtherDetails { get; set; }
        public string DescriptionOfAntecedent { get; set; }
        public string BehaviourDetails { get; set; }
        public string BehaviourOtherDetails { get; set; }
        public string DescriptionOfBehaviour { get; set; }
        public string InterventionDetails { get; set; }
        public string InterventionOtherDetails { get; set; }
        public string DescriptionOfIntervention { get; set; }
        public bool? HasEnvironmentalRestrictionRequired { get; set; }
        public int? DurationHours { get; set; }
        public int? DurationMinutes { get; set; }
        public int? DurationSeconds { get; set; }
        public int? EnvironmentalRestrictionOnOrOffSite { get; set; }
        public string EnvironmentalRestrictionLocationDetails { get; set; }
        public string DescriptionOfEnvironmentalRestriction { get; set; }
        public string RightArmStaffMembers { get; set; }
        public string LeftArmStaffMembers { get; set; }
        public string RightLegStaffMembers { get; set; }
        public string LeftLegStaffMembers { get; set; }
        public string HeadStaffMembers { get; set; }
        public string ChestStaffMembers { get; set; }
        public string MoniteredStaffDetails { get; set; }
        public int? NumberOfPeopleRecordsAffected { get; set; }
        public string SensitivityFactor { get; set; }
        public string SensitivityFactorDesription { get; set; }
        /// <summary>
        /// Answer-and-detail pairs such as WasPPEWorn and WasPPEWornDescription are not linked. A
        /// description can be set while the answer is false or null.
        /// </summary>
        public bool? WasPPEWorn { get; set; }
        public string WasPPEWornDescription { get; set; }
        /// <summary>
        /// InjuryTypeIds and the LessonsLearned...Ids fields hold identifiers as a single string,
        /// not a list, and their separator format is not defined here.
        /// </summary>
        public string InjuryTypeIds { get; set; }
        public string OtherInjuryTypeName { get; set; }
        public bool? AreMediaAware { get; set; }
        public bool? ArePoliceAware { get; set; }
        public bool? WasKinInformed { get; set; }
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
        public int? TypeOfFall { get; set; }
        /// <summary>
        /// The creation stamps are non-nullable and default to 0 and DateTimeOffset.MinValue when
        /// unset. The update pair stays null until it is filled.
        /// </summary>
        public int CreatedById { get; set; }
        public DateTimeOffset CreatedAt { get; set; }
        public int? UpdatedById { get; set; }
        public DateTimeOffset? UpdatedAt { get; set; }

        public bool? IsSubmittedStepChecked { get; set; }
        /// <summary>
        /// Each follow-up check flag is independent, so nothing makes a later check wait for an
        /// earlier one to be completed.
        /// </summary>
        public bool? IsTwentyFourhourCheckIsCompleted { get; set; }
        public bool? IsSixtyHourCheckIsCompleted { get; set; }
        public bool? IsSeventyTwoHourCheckIsCompleted { get; set; }
        public bool? IsFiveDaysCheckIsCompleted { get; set; }
        /// <summary>
        /// Twenty-five of these lists form a grid: five groups (service users, staff, other
        /// professionals, family or friends, visitors) by five roles (general, instigator, victim,
        /// witness, reported). PeopleInvolvedList is the twenty-sixth. None of them is initialised,
        /// so each is null until assigned and must be checked before iterating.
        /// </summary>
        public List<PeopleInvolvedInModel> ServiceUserList { get; set; }
        public List<PeopleInvolvedInModel> StaffList { get; set; }
        public List<PeopleInvolvedInModel> OtherProfessionalList { get; set; }
        public List<PeopleInvolvedInModel> FamilyFriendsList { get; set; }
        public List<PeopleInvolvedInModel> VisitorList { get; set; }
        public List<PeopleInvolvedInModel> ServiceUsersInsitigatorList { get; set; }
        public List<PeopleInvolvedInModel> StaffInsitigatorList { get; set; }
        public List<PeopleInvolvedInModel> OtherProfessionalsInsitigatorList { get; set; }
        public List<PeopleInvolvedInModel> FamilyFriendsInsitigatorList { get; set; }
        public List<PeopleInvolvedInModel> VisitorInsitigatorList { get; set; }
        public List<PeopleInvolvedInModel> ServiceUsersVictimsList { get; set; }
        public List<PeopleInvolvedInModel> StaffVictimsList { get; set; }
        public List<PeopleInvolvedInModel> OtherProfessionalVictimsList { get; set; }
        public List<PeopleInvolvedInModel> FamilyFriendsVictimsList { get; set; }
        public List<PeopleInvolvedInModel> VisitorVictimsList { get; set; }
        public List<PeopleInvolvedInModel> ServiceUsersWitnessList { get; set; }
        public List<PeopleInvolvedInModel> StaffWitnessList { get; set; }
        public List<PeopleInvolvedInModel> OtherProfessionalWitnessList { get; set; }
        public List<PeopleInvolvedInModel> FamilyFriendsWitnessList { get; set; }
        public List<PeopleInvolvedInModel> VisitorWitnessList { get; set; }
        public List<PeopleInvolvedInModel> ServiceUsersReportedList { get; set; }
        public List<PeopleInvolvedInModel> StaffReportedList { get; set; }
        public List<PeopleInvolvedInModel> OtherProfessionalReportedList { get; set; }
        public List<PeopleInvolvedInModel> FamilyFriendsReportedList { get; set; }
        public List<PeopleInvolvedInModel> VisitorReportedList { get; set; }
        public List<PeopleInvolvedInModel> PeopleInvolvedList { get; set; }
        /// <summary>
        /// These are free-text entries for the instigator and victim roles only. The witness and
        /// reported roles have no string counterpart here.
        /// </summary>
        public string OtherInsitigatorPeople { get; set; }
        public string FamilyOrFriendsInsitigatorPeople { get; set; }
        public string VisitorInsitigatorPeople { get; set; }
        public string OtherVictimPeople { get; set; }
        public string FamilyOrFriendsVictimPeople { get; set; }
        public string VisitorVictimPeople { get; set; }
        /// <summary>
        /// Both are non-nullable, so they read false unless set explicitly.
        /// </summary>
        public bool CanEdit { get; set; }
        public bool CanView { get; set; }
    }
}
