/*
 * Gathers numbered option sets for incidents, behaviour, abuse, body maps, care quality, audits,
 * actions, mail notifications, roles and workflow as enums nested in one static class, so each one
 * is named as Enumerators.X. Every member has an explicit number, and none of these enums defines
 * 0. A field of any of these types that was never assigned therefore holds 0 with no matching
 * name, and Enum.IsDefined returns false for it. Numbers are chosen per enum, so the same number
 * means different things in different enums. Converting between them needs matching by name or an
 * explicit mapping, not a cast.
 */
namespace Evsavik.Helpers.Enums
{
    /// <summary>
    /// Static container: it cannot be instantiated and holds nothing but the nested enums.
    /// </summary>
    public static class Enumerators
    {
        /// <summary>
        /// Pairs a source with a target. Members 1 to 5 have a service user as the target, and 6 to
        /// 9 have a service user as the source.
        /// </summary>
        public enum AbuseUsersEnum
        {
            RelativeOrfriendOnServiceUser = 1,
            VisitorOnServiceUser = 2,
            ServiceUserOnServiceUser = 3,
            StaffOnServiceUser = 4,
            MemberOfthePublicOnServiceUser = 5,
            ServiceUserOnStaff = 6,
            ServiceUserOnVisitor = 7,
            ServiceUserOnMemberofthePublic = 8,
            ServiceUserOnRelativeOrfriend = 9,
        }

        /// <summary>
        /// Six comparison operators numbered 1 to 6: equality and inequality first, then strict
        /// greater and less, then their inclusive forms.
        /// </summary>
        public enum ActionRequiredRules
        {
            EqualTo = 1,
            NotEqualTo = 2,
            GreaterThan = 3,
            LessThan = 4,
            GreaterThanEqualTo = 5,
            LessThanEqualTo = 6
        }

        /// <summary>
        /// Three levels numbered 1 to 3, from action that must be taken down to action not
        /// required.
        /// </summary>
        public enum ActionRequiredTypes
        {
            ActionMustBeTaken = 1,
            ActionIsRecommended = 2,
            ActionNotRequired = 3
        }

        /// <summary>
        /// Numbered 1 to 16 without gaps, with Other last, so every value in that range has a name.
        /// </summary>
        public enum AntecedentEnum
        {
            Demand = 1,
            Task = 2,
            Communication = 3,
            InteractionalStyle = 4,
            Environment = 5,
            UnmetRequest = 6,
            ContactWithCertainperson = 7,
            Time = 8,
            ChangeInRoutine = 9,
            ThoughtProcesses = 10,
            Frustration = 11,
            Proximity = 12,
            ReactionToMedication = 13,
            BeginningEndOfActivity = 14,
            RemovalOfAttention = 15,
            Other = 16,
        }

        /// <summary>
        /// All is 1 here and in AuditStatusFilterTypes, so All is not the default value 0.
        /// </summary>
        public enum AuditPeriodFilterTypes
        {
            All = 1,
            ThisWeek = 2,
            ThisMonth = 3,
            ThisQuarter = 4,
            ThisYear = 5
        }

        /// <summary>
        /// After All = 1, the statuses Overdue, NotStarted, InProgress and Completed run from 2 to
        /// 5.
        /// </summary>
        public enum AuditStatusFilterTypes
        {
            All = 1,
            Overdue = 2,
            NotStarted = 3,
            InProgress = 4,
            Completed = 5
        }

        /// <summary>
        /// Numbered 1 to 24 without gaps, with Other last at 24.
        /// </summary>
        public enum BehaviourTypeEnum
        {
            ActualPhysicalAggression = 1,
            AttemptedPhysicalAggression = 2,
            PropertyDamage = 3,
            SexualisedBehaviour = 4,
            AbscondingLeavingWithoutStaffSupport = 5,
            UseOfAWeapon = 6,
            Accusations = 7,
            PICA = 8,
            UseOfLigature = 9,
            Exposure = 10,
            Flooding = 11,
            Smearing = 12,
            Spitting = 13,
            InappropriateUrination = 14,
            InappropriateDefecation = 15,
            RitualsRoutines = 16,
            NonEngagement = 17,
            Withdrawing = 18,
            Throwing = 19,
            DroppingToTheFloor = 20,
            ThreateningBehaviour = 21,
            BangingDoorsWindows = 22,
            SelfInjury = 23,
            Other = 24,
        }

        /// <summary>
        /// Starts at 2, so neither 0 nor 1 has a name. The Right members 10 to 12 follow the
        /// unprefixed areas 2 to 9.
        /// </summary>
        public enum BodyMapPoint
        {
            OtherInjuries = 2,
            HeadBrainAndSenses = 3,
            ArmsAndHands = 4,
            NeckAndBack = 5,
            Shoulders = 6,
            InternalOrgans = 7,
            PelvisAndHips = 8,
            LegsAndFeet = 9,
            RightArmsAndHands = 10,
            RightLegsAndFeet = 11,
            RightShoulders = 12,
        }

        /// <summary>
        /// Uses the same names and numbers 1 to 4 as PressureSoreGradeTypesEnum, so a cast between
        /// the two maps Grade1 to Grade1, and so on.
        /// </summary>
        public enum CareQualityGrade
        {
            Grade1 = 1,
            Grade2 = 2,
            Grade3 = 3,
            Grade4 = 4,
        }

        /// <summary>
        /// Eight types numbered 1 to 8, with Other last.
        /// </summary>
        public enum CareQualityInfectionType
        {
            Chest = 1,
            Urine = 2,
            Eye = 3,
            DandV = 4,
            Wound = 5,
            MRSA = 6,
            Cdiff = 7,
            Other = 8,
        }

        public enum CareQualityOrigin
        {
            IH = 1,
            Com = 2,
            Hosp = 3,
        }

        /// <summary>
        /// Nine options numbered 1 to 9 without gaps.
        /// </summary>
        public enum DataConfidentialityOptionEnum
        {
            DisclosedInError = 1,
            LostOrInappropriateTransitOfPersonalIdentifiable = 2,
            LostOrstolenHardware = 3,
            LostOrStolenPaperWork = 4,
            NonSecuredIsposalHardware = 5,
            NonSecuredisposalPaperwork = 6,
            TechnicalSecurityFailure = 7,
            UnauthorisedAccessDisclosure = 8,
            Uploadtoawebsiteinerror = 9,
        }

        /// <summary>
        /// GradeTypes.Administrator is 9, while ManagerRoles.Administrator is 1. A cast from a
        /// grade to a role by number would therefore give a different member.
        /// </summary>
        public enum GradeTypes
        {
            CareAssistant = 1,
            SeniorCareAssistant = 2,
            Nurse = 3,
            KitchenStaff = 4,
            LaundryDomesticStaff = 5,
            MaintenanceStaff = 6,
            ActivityStaff = 7,
            AdminStaff = 8,
            Administrator = 9,
        }

        /// <summary>
        /// Some similar names are separate members with separate numbers: PressureSore 8 and
        /// PressureUlcer 27, AWOLMissingPerson 13 and MissingPerson 24, ConfidentialityBreach 19
        /// and DataConfidentiality 25. Code that matches one value does not match the other.
        /// </summary>
        public enum IncidentTypesEnum
        {
            ServiceUserServiceUser = 1,
            ServiceUserStaff = 2,
            ServiceUserPublic = 3,
            PublicServiceUser = 4,
            StaffServiceUser = 5,
            FamilyFriendToServiceUser = 6,
            Serviceusertofamilyfriends = 7,
            PressureSore = 8,
            Medication = 9,
            Safeguarding = 10,
            Accident = 11,
            Slip = 12,
            AWOLMissingPerson = 13,
            DrugsAlcohol = 14,
            PoliceCrime = 15,
            Financial = 16,
            SelfHarm = 17,
            Environmental = 18,
            ConfidentialityBreach = 19,
            Trip = 20,
            Fall = 21,
            BehaviourEvent = 22,
            ScreamingOrShoutingEvent = 23,
            MissingPerson = 24,
            DataConfidentiality = 25,
            PsychologicalEmotional = 26,
            PressureUlcer = 27,
            TheftLoss = 28,
            Coshh = 29,
            InappropriateUseOfInternet = 30,
            AltercationOrAbuse = 31
        }

        /// <summary>
        /// Numbered 1 to 17. SupineRestraint here is 14, while
        /// ValvodexRestriantType.SupineRestraint is 6 and MailType.SupineRestraint is 17.
        /// </summary>
        public enum InterventionOptions
        {
            DiffuseOrDistract = 1,
            StimulusChange = 2,
            StaffWithdrawal = 3,
            ReinforcingActivity = 4,
            CompellingActivity = 5,
            StrategicCapitulation = 6,
            VerbalPrompt = 7,
            Breakaway = 8,
            OnePersonAssistedSupport = 9,
            TwoPersonAssistedSupport = 10,
            OnePersonRemoval = 11,
            TwoPersonRemoval = 12,
            SeatedRestraint = 13,
            SupineRestraint = 14,
            UseOfDesignatedCalmingArea = 15,
            PRNMedicationAdministered = 16,
            Other = 17,
        }

        /// <summary>
        /// Six levels numbered 1 to 6, from FirstAid up to Hospital.
        /// </summary>
        public enum LevelOfMedicalAttention
        {
            FirstAid = 1,
            OneOneOneGuidance = 2,
            WalkInCenter = 3,
            Doctor = 4,
            Ambulance = 5,
            Hospital = 6,
        }

        /// <summary>
        /// The severity members here are 18 to 20, while SeverityLevels uses the same names for 1
        /// to 3. Casting SeverityLevels.LowSeverity (1) to MailType gives PressureSore, not
        /// LowSeverity.
        /// </summary>
        public enum MailType
        {
            PressureSore = 1,
            SexualAbuse = 2,
            Environmental = 3,
            MedicalAttentionHospital = 4,
            NotificationNotOpenedInTwentyFourHours = 5,
            NotificationNotOpenedInSixtyHours = 6,
            NotificationOpenedButNoActionAfterTwentyFourHours = 7,
            InvestigationStageNotCommencedInSeventyTwoHours = 8,
            InvestigationNotCompletedInFiveDays = 9,
            TeamLeaderMail = 10,
            ImmediateResponseRequired = 11,
            PRNHasBeenGiven = 12,
            WasRpiUsedYes = 13,
            IsStaffInvolved = 14,
            RiddorReview = 15,
            SupportPlan = 16,
            SupineRestraint = 17,
            LowSeverity = 18,
            MediumSeverity = 19,
            HighSeverity = 20,
            MedicationIncident = 21,
            RequestInvestigation = 22,
            ActionsIdentified = 23,
            MediaOrPoliceAwareNotification = 24,
            EnvironmentalRestriction = 25,
            SensitivityScoreZero = 26,
            SensitivityScoreOtherThanZero = 27
        }

        /// <summary>
        /// Fourteen roles numbered 1 to 14 without gaps.
        /// </summary>
        public enum ManagerRoles
        {
            Administrator = 1,
            AreaManager = 2,
            HomeManager = 3,
            HomeAdmin = 4,
            HomeDeputy = 5,
            VisitingManager = 6,
            ArchiveActionManager = 7,
            NotificationReviewer = 8,
            RegionalDirector = 9,
            RegionalAdministrator = 10,
            OpsDirector = 11,
            DirectoryOfQualityAndGovernance = 12,
            Ceo = 13,
            PropertyPeople = 14
        }

        /// <summary>
        /// The bands join without overlap: each upper bound is one below the next lower bound
        /// (10/11, 50/51, 100/101, up to 100000/100001), and member 10 is the open-ended top band.
        /// A count of 75 falls in band 3, InformationAbout51To100Individuals.
        /// </summary>
        public enum NumberOfPeopleRecordsOptions
        {
            InformationAboutLessThan11Individuals = 1,
            InformationAbout11To50Individuals = 2,
            InformationAbout51To100Individuals = 3,
            InformationAbout101To200Individuals = 4,
            InformationAbout201To500Individuals = 5,
            InformationAbout501To1000Individuals = 6,
            InformationAbout1001To5000Individuals = 7,
            InformationAbout5001To10000Individuals = 8,
            InformationAbout10001To100000Individuals = 9,
            InformationAbout100001Individuals = 10,
        }

        /// <summary>
        /// Eleven outcomes numbered 1 to 11.
        /// </summary>
        public enum Outcomes
        {
            Furtherneedfortrainingandskillsidentified = 1,
            ReviewAndUpdateSupportPlans = 2,
            ReviewAndUpdateRiskAssessment = 3,
            ReviewAndUpdatePbsScales = 4,
            MedicationReview = 5,
            HealthCareCheck = 6,
            DiseaseSpecific = 7,
            ReferralToOtherHealthCareProfessional = 8,
            RiskPlan = 9,
            EnvironmentalChanges = 10,
            McaOrDolsOrBestInterest = 11
        }

        /// <summary>
        /// Four grades numbered 1 to 4, matching CareQualityGrade number for number.
        /// </summary>
        public enum PressureSoreGradeTypesEnum
        {
            Grade1 = 1,
            Grade2 = 2,
            Grade3 = 3,
            Grade4 = 4
        }

        /// <summary>
        /// Two values, 1 and 2.
        /// </summary>
        public enum PressureSoreServiceType
        {
            InService = 1,
            OutService = 2
        }

        /// <summary>
        /// Has a single member, numbered 5. Any other number cast to PrnTypes has no name.
        /// </summary>
        public enum PrnTypes
        {
            Other = 5,
        }

        /// <summary>
        /// Two values, 1 and 2; a form status left at 0 matches neither.
        /// </summary>
        public enum QualityIndicatorFormStatus
        {
            InProgress = 1,
            Submitted = 2
        }

        public enum QualityIndicatorFormTypes
        {
            PressureUlcers = 1,
            Infections = 2
        }

        /// <summary>
        /// Ten options numbered 1 to 10 without gaps.
        /// </summary>
        public enum SensitivityOptions
        {
            InformationReadilyAccessible = 1,
            InformationUnlikelyToIdentifyIndividual = 2,
            NoSensitivePersonalData = 3,
            DetailedInformationAtRisk = 4,
            FailureToImplement = 5,
            HighRiskConfidentialInformation = 6,
            IndividualsAffectedAreLikelyToHaveBeenPlacedAtRisk = 7,
            IndividualsAffectedAreLikelyToSufferSubstantialDamage = 8,
            LikelyToAttractMediaInterest = 9,
            OneOrMorePreviousIncidents = 10,
        }

        /// <summary>
        /// Ten events numbered 1 to 10, with Other last.
        /// </summary>
        public enum SettingsEventEnum
        {
            PhysicallyUnwell = 1,
            MentallyUnwell = 2,
            PreviousIncident = 3,
            Environment = 4,
            LifeEvent = 5,
            AnticipatedEvent = 6,
            LackOfCctivity = 7,
            Boredom = 8,
            ChangeOfRoutine = 9,
            Other = 10,
        }

        /// <summary>
        /// The numbers rise with severity, so comparing them as integers orders Low below Medium
        /// below High.
        /// </summary>
        public enum SeverityLevels
        {
            LowSeverity = 1,
            MediumSeverity = 2,
            HighSeverity = 3
        }

        /// <summary>
        /// Three choices numbered 1 to 3.
        /// </summary>
        public enum SuggestedActionTypes
        {
            UseThisSuggestedAction = 1,
            EditThisSuggestedAction = 2,
            CreateMyOwnAction = 3
        }

        /// <summary>
        /// Three types numbered 1 to 3, with Others last.
        /// </summary>
        public enum ValvodexExternalInvestigatorTypes
        {
            Police = 1,
            Sova = 2,
            Others = 3,
        }

        /// <summary>
        /// Only 9 and 10 are named here; every other value, including 0, has no name.
        /// </summary>
        public enum ValvodexIncidentLocations
        {
            OutdoorActivity = 9,
            IndoorActivity = 10
        }

        public enum ValvodexIncidentMainLocations
        {
            OnSite = 1,
            OffSite = 2
        }

        public enum ValvodexInvestigatingType
        {
            Investigating = 1,
            Leading = 2,
        }

        /// <summary>
        /// UnderOrClosed is a separate member. Its number 3 equals Under | Closed, but without a
        /// Flags attribute the enum does not treat it as a combination, and HasFlag checks are not
        /// implied by the names.
        /// </summary>
        public enum ValvodexInvestigationAccessTypes
        {
            Under = 1,
            Closed = 2,
            UnderOrClosed = 3,
        }

        /// <summary>
        /// Four roles numbered 1 to 4.
        /// </summary>
        public enum ValvodexPeopleInvoledColumn
        {
            Insitigator = 1,
            Victims = 2,
            Witness = 3,
            ReportedBy = 4,
        }

        /// <summary>
        /// Five kinds of person numbered 1 to 5.
        /// </summary>
        public enum ValvodexPeopleInvoledType
        {
            ServiceUser = 1,
            Staff = 2,
            OtherProfessional = 3,
            FamilyOrFriend = 4,
            Visitor = 5,
        }

        /// <summary>
        /// Six restraint types numbered 1 to 6.
        /// </summary>
        public enum ValvodexRestriantType
        {
            OneArmBodyWrap = 1,
            CaptureWrap = 2,
            TwoPersonMovingTechnique = 3,
            SeatedRestraint = 4,
            RecoveryPositionRestraint = 5,
            SupineRestraint = 6,
        }

        /// <summary>
        /// Seven types numbered 1 to 7.
        /// </summary>
        public enum TypesOfAbuse
        {
            Cyber = 1,
            Physical = 2,
            Verbal = 3,
            Emotional = 4,
            Sexual = 5,
            Psychological = 6,
            Neglect = 7,
        }

        /// <summary>
        /// Numbered 6 to 14 without gaps; 0 to 5 have no name in this enum.
        /// </summary>
        public enum WorkFlowStates
        {
            IncidentSubmitted = 6,
            PendingReview = 7,
            RegulatoryNotification = 8,
            InvestigationStage = 9,
            BeingInvestigatedByExternal = 10,
            AwaitingStatements = 11,
            IncidentOutcomesneedCompleting = 12,
            IncidentClosed = 13,
            IsInvestigationRequired = 14,
        }
    }
}
