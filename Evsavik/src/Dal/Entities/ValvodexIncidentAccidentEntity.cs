/*
 * sqlite-net row for one incident or accident form, keyed by a string GUID; the integer Id is
 * nullable, so a row can exist without one. Nearly every answer is nullable, which keeps an
 * unanswered question apart from false or zero. Single choices are stored as integer lookup Ids.
 * Multi-choice answers, such as InjuryTypeIds and the lessons learned Id columns, are packed into
 * strings. Audit, workflow, follow-up check and permission fields live on the same row.
 */
using System;
using SQLite;

namespace Evsavik.Dal.Entities
{
    public class ValvodexIncidentAccidentEntity
    {
        /// <summary>
        /// Two rows with the same GUID clash on a plain insert; nothing here constrains Id.
        /// </summary>
        [PrimaryKey]
        public string ValvodexIncidentAccidentGuid { get; set; }
        /// <summary>
        /// Nullable, so null means no integer Id is set, and lookups by Id have to allow for that.
        /// </summary>
        public int? Id { get; set; }
        /// <summary>
        /// Nullable, and it sits beside the FormNotRelatedToServiceUsers flag, so a form can be
        /// stored without a service user.
        /// </summary>
        public int? ServiceUserId { get; set; }
        /// <summary>
        /// A plain int, unlike most columns, so an unset home reads 0 rather than null.
        /// </summary>
        public int HomeId { get; set; }
        public bool? FormNotRelatedToServiceUsers { get; set; }
        public DateTimeOffset? DateOfIncident { get; set; }
        /// <summary>
        /// The time of day is kept apart from the date as a nullable hour and minute, e.g. 14 and 5
        /// for 14:05.
        /// </summary>
        public int? HourWhenTimeOfIncident { get; set; }
        public int? MinuteWhenTimeOfIncident { get; set; }
        /// <summary>
        /// Nullable location Id; OtherLocationName next to it holds free text.
        /// </summary>
        public int? IncidentLocationId { get; set; }
        public string OtherLocationName { get; set; }
        /// <summary>
        /// Non-nullable int that reads 0 until set; IncidentLocationEntity carries an int column
        /// with the same name.
        /// </summary>
        public int OnOrOffSite { get; set; }
        public string LocationDetails { get; set; }
        /// <summary>
        /// TypeOfIncident and the following type fields hold lookup Ids from the
        /// ValvodexIncidentBase tables, not the entities themselves.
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
        /// Yes/no answers are bool?, so null (unanswered) differs from false; the follow-up detail,
        /// such as TypeOfRestraint or TypeOfPrn, is its own nullable column.
        /// </summary>
        public bool? WasRpiUsed { get; set; }
        public int? TypeOfRestraint { get; set; }
        public bool? WasPrnGiven { get; set; }
        public int? TypeOfPrn { get; set; }
        public string PrnOtherTypeDetail { get; set; }
        public bool? WereAnyInjuriesSustained { get; set; }
        public string PeopleInvolved { get; set; }
        public int? LevelOfMedicalAttentionGiven { get; set; }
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
        /// <summary>
        /// Nullable counts, where null means no number was entered, which is distinct from 0.
        /// </summary>
        public int? NumberOfWitnessStatementsRequired { get; set; }
        public int? NumberRelatedNotifications { get; set; }
        public int NotCountSort { get; set; }
        public int? WorkflowId { get; set; }
        public bool? IsActive { get; set; }
        public bool? IsCallConfirmed { get; set; }
        public bool? IsCaresysNotesConfirmed { get; set; }
        public int? ActionId { get; set; }
        /// <summary>
        /// Held as a string, not a bool, despite the Is prefix.
        /// </summary>
        public string IsRiddorReview { get; set; }
        public string WorkflowPersonName { get; set; }
        public string ActionTitle { get; set; }
        public DateTimeOffset? DueDate { get; set; }
        /// <summary>
        /// Plain bools such as IsSubmitted default to false, unlike the nullable
        /// IsSubmittedStepChecked further down.
        /// </summary>
        public bool IsSubmitted { get; set; }
        public bool IsUserOpenedNotificationsTab { get; set; }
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
        /// A single minute count; DurationHours, DurationMinutes and DurationSeconds further down
        /// form a separate split duration.
        /// </summary>
        public int? DurationInMinutes { get; set; }
        /// <summary>
        /// Setting event, antecedent, behaviour and intervention each get three strings: the chosen
        /// details, an other-details text and a free description.
        /// </summary>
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
        /// <summary>
        /// Three nullable parts of one duration, e.g. 1, 30 and 0 for an hour and a half.
        /// </summary>
        public int? DurationHours { get; set; }
        public int? DurationMinutes { get; set; }
        public int? DurationSeconds { get; set; }
        public int? EnvironmentalRestrictionOnOrOffSite { get; set; }
        public string EnvironmentalRestrictionLocationDetails { get; set; }
        public string DescriptionOfEnvironmentalRestriction { get; set; }
        /// <summary>
        /// Staff members for each body part (arms, legs, head, chest), each held as one string.
        /// </summary>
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
        public int? TypeOfFall { get; set; }
        public bool? WasPPEWorn { get; set; }
        public string WasPPEWornDescription { get; set; }
        /// <summary>
        /// Several injury type Ids held in one string; OtherInjuryTypeName beside it carries a
        /// free-text name.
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
        /// <summary>
        /// Ids of the people in each group (service users, staff, other professionals, family and
        /// friends, visitors), with each group held in one string.
        /// </summary>
        public string LessonsLearnedServiceUserIds { get; set; }
        public string LessonsLearnedStaffIds { get; set; }
        public string LessonsLearnedOtherProfessionalIds { get; set; }
        public string LessonsLearnedFamilyFriendsIds { get; set; }
        public string LessonsLearnedVisitorIds { get; set; }
        /// <summary>
        /// Each of these checks pairs a bool? answer with a description string.
        /// </summary>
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
        /// Creator fields are required; updater fields are nullable and stay null until an update
        /// sets them.
        /// </summary>
        public int CreatedById { get; set; }
        public DateTimeOffset CreatedAt { get; set; }
        public int? UpdatedById { get; set; }
        public DateTimeOffset? UpdatedAt { get; set; }
        public bool? IsSubmittedStepChecked { get; set; }
        /// <summary>
        /// Follow-up check flags named for 24, 60 and 72 hours and five days, each null until set.
        /// </summary>
        public bool? IsTwentyFourhourCheckIsCompleted { get; set; }
        public bool? IsSixtyHourCheckIsCompleted { get; set; }
        public bool? IsSeventyTwoHourCheckIsCompleted { get; set; }
        public bool? IsFiveDaysCheckIsCompleted { get; set; }
        /// <summary>
        /// Non-nullable, so both read false unless set.
        /// </summary>
        public bool CanEdit { get; set; }
        public bool CanView { get; set; }
        public string RpiUsedDescription { get; set; }
        public bool IsUpdatedInLocal { get; set; }
        /// <summary>
        /// String action GUID, the same kind of link that ActionCommentEntity keeps in its
        /// ActionGuid.
        /// </summary>
        public string ActionGuid { get; set; }
    }
}
