/*
 * Holds one incident or accident record as bindable state: who and where it concerns, when it
 * happened, category-specific detail, injuries and body-map entries, follow-up and investigation
 * flags, workflow and action data, audit stamps and permission flags. Every public property except
 * the last three keeps its value in a private backing field. Its setter writes that field and then
 * calls the inherited OnPropertyChanged with the property's own name, so anything bound through
 * ViewModelBase hears of the change. No setter compares old and new values, checks a range or
 * touches another property. So nothing here is derived from or kept in step with anything else;
 * the code that fills the model keeps paired answers and descriptions consistent. Nullable types
 * give most answers an unset state, while the non-nullable members start at zero, false or the
 * type's default until assigned.
 */
using System;
using System.Collections.Generic;

namespace Evsavik.Models.IncidentBoard
{
    using Dtos.IncidentManagement;
    using Evsavik.ViewModel.Base;

    /// <summary>
    /// Each setter below stores first and notifies second. A listener reacting to the notification
    /// therefore reads the new value; reversing the two lines would hand it the old one.
    /// </summary>
    public class ValvodexIncidentAccidentModel : ViewModelBase
    {
        /// <summary>
        /// Stays null until something assigns an identifier; neither the constructor nor any setter
        /// here fills it in.
        /// </summary>
        private int? _id;

        public int? Id
        {
            get { return _id; }
            set
            {
                _id = value;
                // The notified name comes from nameof, so renaming the property renames the
                // notification with it. A hand-typed string would keep compiling but stop matching
                // bindings after a rename.
                OnPropertyChanged(nameof(Id));
            }
        }

        /// <summary>
        /// Null means no service user is attached; nothing in this class requires it to be set
        /// together with FormNotRelatedToServiceUsers.
        /// </summary>
        private int? _serviceUserId;

        public int? ServiceUserId
        {
            get { return _serviceUserId; }
            set
            {
                _serviceUserId = value;
                OnPropertyChanged(nameof(ServiceUserId));
            }
        }

        /// <summary>
        /// Non-nullable, so a fresh model reports 0 here. This class cannot tell an unassigned home
        /// from one whose id really is 0.
        /// </summary>
        private int _homeId;

        public int HomeId
        {
            get { return _homeId; }
            set
            {
                _homeId = value;
                OnPropertyChanged(nameof(HomeId));
            }
        }

        /// <summary>
        /// Three states: null (not answered), true and false. Setting true does not clear
        /// ServiceUserId, and setting false does not require one.
        /// </summary>
        private bool? _formNotRelatedToServiceUsers;

        public bool? FormNotRelatedToServiceUsers
        {
            get { return _formNotRelatedToServiceUsers; }
            set
            {
                _formNotRelatedToServiceUsers = value;
                OnPropertyChanged(nameof(FormNotRelatedToServiceUsers));
            }
        }

        /// <summary>
        /// Holds the date together with its UTC offset. The hour and minute of the incident are
        /// kept in the two properties that follow and are never merged into this value here.
        /// </summary>
        private DateTimeOffset? _dateOfIncident;
        public DateTimeOffset? DateOfIncident
        {
            get { return _dateOfIncident; }
            set
            {
                _dateOfIncident = value;
                OnPropertyChanged(nameof(DateOfIncident));
            }
        }

        /// <summary>
        /// Any integer is stored as given. A value such as 25 or -1 is kept unchanged, because no
        /// range check runs and DateOfIncident is not adjusted.
        /// </summary>
        private int? _hourWhenTimeOfIncident;
        public int? HourWhenTimeOfIncident
        {
            get { return _hourWhenTimeOfIncident; }
            set
            {
                _hourWhenTimeOfIncident = value;
                OnPropertyChanged(nameof(HourWhenTimeOfIncident));
            }
        }

        /// <summary>
        /// Independent of the hour. Setting 75 here is not carried over into an extra hour; it
        /// stays 75.
        /// </summary>
        private int? _minuteWhenTimeOfIncident;
        public int? MinuteWhenTimeOfIncident
        {
            get { return _minuteWhenTimeOfIncident; }
            set
            {
                _minuteWhenTimeOfIncident = value;
                OnPropertyChanged(nameof(MinuteWhenTimeOfIncident));
            }
        }

        /// <summary>
        /// Kept alongside OtherLocationName with no link between them. Choosing a location id does
        /// not clear a previously typed other name, and the reverse also holds.
        /// </summary>
        private int? _incidentLocationId;
        public int? IncidentLocationId
        {
            get { return _incidentLocationId; }
            set
            {
                _incidentLocationId = value;
                OnPropertyChanged(nameof(IncidentLocationId));
            }
        }

        private string _otherLocationName;
        public string OtherLocationName
        {
            get { return _otherLocationName; }
            set
            {
                _otherLocationName = value;
                OnPropertyChanged(nameof(OtherLocationName));
            }
        }

        /// <summary>
        /// Non-nullable, so it reads 0 before any assignment. EnvironmentalRestrictionOnOrOffSite
        /// further down is int? and starts as null instead.
        /// </summary>
        private int _onOrOffSite;
        public int OnOrOffSite
        {
            get { return _onOrOffSite; }
            set
            {
                _onOrOffSite = value;
                OnPropertyChanged(nameof(OnOrOffSite));
            }
        }

        /// <summary>
        /// Free text with no length or content check; null and empty string are both possible and
        /// are stored differently.
        /// </summary>
        private string _locationDetails;
        public string LocationDetails
        {
            get { return _locationDetails; }
            set
            {
                _locationDetails = value;
                OnPropertyChanged(nameof(LocationDetails));
            }
        }

        /// <summary>
        /// The category and each subtype below (abuse, pressure sore, grade, medication, financial,
        /// environmental) are separate nullable ints. Changing the category leaves any earlier
        /// subtype value in place.
        /// </summary>
        private int? _typeOfIncident;
        public int? TypeOfIncident
        {
            get { return _typeOfIncident; }
            set
            {
                _typeOfIncident = value;
                OnPropertyChanged(nameof(TypeOfIncident));
            }
        }

        private int? _typeOfAbuse;
        public int? TypeOfAbuse
        {
            get { return _typeOfAbuse; }
            set
            {
                _typeOfAbuse = value;
                OnPropertyChanged(nameof(TypeOfAbuse));
            }
        }

        private int? _pressureSoreServiceType;
        public int? PressureSoreServiceType
        {
            get { return _pressureSoreServiceType; }
            set
            {
                _pressureSoreServiceType = value;
                OnPropertyChanged(nameof(PressureSoreServiceType));
            }
        }

        /// <summary>
        /// Stored as supplied; no check ties a grade value to PressureSoreServiceType being set.
        /// </summary>
        private int? _grade;
        public int? Grade
        {
            get { return _grade; }
            set
            {
                _grade = value;
                OnPropertyChanged(nameof(Grade));
            }
        }

        private int? _medicationTypeOfIncident;
        public int? MedicationTypeOfIncident
        {
            get { return _medicationTypeOfIncident; }
            set
            {
                _medicationTypeOfIncident = value;
                OnPropertyChanged(nameof(MedicationTypeOfIncident));
            }
        }

        private int? _financialIncidentType;
        public int? FinancialIncidentType
        {
            get { return _financialIncidentType; }
            set
            {
                _financialIncidentType = value;
                OnPropertyChanged(nameof(FinancialIncidentType));
            }
        }

        private int? _environmentalIncidentType;
        public int? EnvironmentalIncidentType
        {
            get { return _environmentalIncidentType; }
            set
            {
                _environmentalIncidentType = value;
                OnPropertyChanged(nameof(EnvironmentalIncidentType));
            }
        }

        /// <summary>
        /// Main narrative of the incident; raises its own notification and nothing else in the
        /// model reads it.
        /// </summary>
        private string _descriptionOfIncident;
        public string DescriptionOfIncident
        {
            get { return _descriptionOfIncident; }
            set
            {
                _descriptionOfIncident = value;
                OnPropertyChanged(nameof(DescriptionOfIncident));
            }
        }

        /// <summary>
        /// Null, true or false. Turning this to false does not reset TypeOfRestraint or
        /// RpiUsedDescription, so those keep whatever they last held.
        /// </summary>
        private bool? _wasRpiUsed;
        public bool? WasRpiUsed
        {
            get { return _wasRpiUsed; }
            set
            {
                _wasRpiUsed = value;
                OnPropertyChanged(nameof(WasRpiUsed));
            }
        }

        private int? _typeOfRestraint;
        public int? TypeOfRestraint
        {
            get { return _typeOfRestraint; }
            set
            {
                _typeOfRestraint = value;
                OnPropertyChanged(nameof(TypeOfRestraint));
            }
        }

        /// <summary>
        /// Works with TypeOfPrn and PrnOtherTypeDetail, but the three are set independently. A
        /// detail string can stay populated even when this is false.
        /// </summary>
        private bool? _wasPrnGiven;
        public bool? WasPrnGiven
        {
            get { return _wasPrnGiven; }
            set
            {
                _wasPrnGiven = value;
                OnPropertyChanged(nameof(WasPrnGiven));
            }
        }

        private int? _typeOfPrn;
        public int? TypeOfPrn
        {
            get { return _typeOfPrn; }
            set
            {
                _typeOfPrn = value;
                OnPropertyChanged(nameof(TypeOfPrn));
            }
        }

        private string _prnOtherTypeDetail;
        public string PrnOtherTypeDetail
        {
            get { return _prnOtherTypeDetail; }
            set
            {
                _prnOtherTypeDetail = value;
                OnPropertyChanged(nameof(PrnOtherTypeDetail));
            }
        }

        /// <summary>
        /// The injury answer is not checked against LevelOfMedicalAttentionGiven or BodyMapPoint;
        /// any combination can be stored.
        /// </summary>
        private bool? _wereAnyInjuriesSustained;
        public bool? WereAnyInjuriesSustained
        {
            get { return _wereAnyInjuriesSustained; }
            set
            {
                _wereAnyInjuriesSustained = value;
                OnPropertyChanged(nameof(WereAnyInjuriesSustained));
            }
        }

        private string _peopleInvolved;
        public string PeopleInvolved
        {
            get { return _peopleInvolved; }
            set
            {
                _peopleInvolved = value;
                OnPropertyChanged(nameof(PeopleInvolved));
            }
        }

        private int? _levelOfMedicalAttentionGiven;
        public int? LevelOfMedicalAttentionGiven
        {
            get { return _levelOfMedicalAttentionGiven; }
            set
            {
                _levelOfMedicalAttentionGiven = value;
                OnPropertyChanged(nameof(LevelOfMedicalAttentionGiven));
            }
        }

        /// <summary>
        /// A single string for the body-map selection. This class neither parses nor validates its
        /// contents.
        /// </summary>
        private string _bodyMapPoint;
        public string BodyMapPoint
        {
            get { return _bodyMapPoint; }
            set
            {
                _bodyMapPoint = value;
                OnPropertyChanged(nameof(BodyMapPoint));
            }
        }

        /// <summary>
        /// Flag and PropertyDamageDetails are separate fields, so a false flag with leftover
        /// details is storable.
        /// </summary>
        private bool? _wasAnyPropertyDamage;
        public bool? WasAnyPropertyDamage
        {
            get { return _wasAnyPropertyDamage; }
            set
            {
                _wasAnyPropertyDamage = value;
                OnPropertyChanged(nameof(WasAnyPropertyDamage));
            }
        }

        private string _propertyDamageDetails;
        public string PropertyDamageDetails
        {
            get { return _propertyDamageDetails; }
            set
            {
                _propertyDamageDetails = value;
                OnPropertyChanged(nameof(PropertyDamageDetails));
            }
        }

        /// <summary>
        /// The three equipment answers below are separate nullable flags. Marking equipment as not
        /// faulty does not reset HasEquipmentTakenOutOfUse.
        /// </summary>
        private bool? _wasFaultyEquipmentInvolved;
        public bool? WasFaultyEquipmentInvolved
        {
            get { return _wasFaultyEquipmentInvolved; }
            set
            {
                _wasFaultyEquipmentInvolved = value;
                OnPropertyChanged(nameof(WasFaultyEquipmentInvolved));
            }
        }

        private bool? _hasEquipmentTakenOutOfUse;
        public bool? HasEquipmentTakenOutOfUse
        {
            get { return _hasEquipmentTakenOutOfUse; }
            set
            {
                _hasEquipmentTakenOutOfUse = value;
                OnPropertyChanged(nameof(HasEquipmentTakenOutOfUse));
            }
        }

        private bool? _wasBedRailsInvolved;
        public bool? WasBedRailsInvolved
        {
            get { return _wasBedRailsInvolved; }
            set
            {
                _wasBedRailsInvolved = value;
                OnPropertyChanged(nameof(WasBedRailsInvolved));
            }
        }

        private string _bedRailsDetails;
        public string BedRailsDetails
        {
            get { return _bedRailsDetails; }
            set
            {
                _bedRailsDetails = value;
                OnPropertyChanged(nameof(BedRailsDetails));
            }
        }

        /// <summary>
        /// Its name is negated relative to HasEquipmentTakenOutOfUse. No code here fills or clears
        /// it based on that flag.
        /// </summary>
        private string _hasEquipmentNotTakenOutOfUseDetails;
        public string HasEquipmentNotTakenOutOfUseDetails
        {
            get { return _hasEquipmentNotTakenOutOfUseDetails; }
            set
            {
                _hasEquipmentNotTakenOutOfUseDetails = value;
                OnPropertyChanged(nameof(HasEquipmentNotTakenOutOfUseDetails));
            }
        }

        /// <summary>
        /// Self-protection flag and TypeOfSelfProtections follow the same pattern: flag and detail
        /// held apart, with no clearing.
        /// </summary>
        private bool? _wereSelfProtectionSkillsUsed;
        public bool? WereSelfProtectionSkillsUsed
        {
            get { return _wereSelfProtectionSkillsUsed; }
            set
            {
                _wereSelfProtectionSkillsUsed = value;
                OnPropertyChanged(nameof(WereSelfProtectionSkillsUsed));
            }
        }

        private int? _typeOfSelfProtections;
        public int? TypeOfSelfProtections
        {
            get { return _typeOfSelfProtections; }
            set
            {
                _typeOfSelfProtections = value;
                OnPropertyChanged(nameof(TypeOfSelfProtections));
            }
        }

        /// <summary>
        /// Held as text rather than a number or enum, so comparisons against it are string
        /// comparisons.
        /// </summary>
        private string _levelOfIncident;
        public string LevelOfIncident
        {
            get { return _levelOfIncident; }
            set
            {
                _levelOfIncident = value;
                OnPropertyChanged(nameof(LevelOfIncident));
            }
        }

        /// <summary>
        /// Three-state flag; this class raises no notification when it changes beyond its own name.
        /// </summary>
        private bool? _isRegulatoryNotificationRequireToSent;
        public bool? IsRegulatoryNotificationRequireToSent
        {
            get { return _isRegulatoryNotificationRequireToSent; }
            set
            {
                _isRegulatoryNotificationRequireToSent = value;
                OnPropertyChanged(nameof(IsRegulatoryNotificationRequireToSent));
            }
        }

        private bool? _isInvestigationRequired;
        public bool? IsInvestigationRequired
        {
            get { return _isInvestigationRequired; }
            set
            {
                _isInvestigationRequired = value;
                OnPropertyChanged(nameof(IsInvestigationRequired));
            }
        }

        /// <summary>
        /// The flag and NumberOfWitnessStatementsRequired are not linked. False with a count of 3,
        /// or true with null, are both storable.
        /// </summary>
        private bool? _areWitnessStatementsRequired;
        public bool? AreWitnessStatementsRequired
        {
            get { return _areWitnessStatementsRequired; }
            set
            {
                _areWitnessStatementsRequired = value;
                OnPropertyChanged(nameof(AreWitnessStatementsRequired));
            }
        }

        /// <summary>
        /// Both this and IsInClosedInvestigation may be true at the same time; nothing here makes
        /// the two mutually exclusive.
        /// </summary>
        private bool? _isInUnderInvestigation;
        public bool? IsInUnderInvestigation
        {
            get { return _isInUnderInvestigation; }
            set
            {
                _isInUnderInvestigation = value;
                OnPropertyChanged(nameof(IsInUnderInvestigation));
            }
        }

        private bool? _isInClosedInvestigation;
        public bool? IsInClosedInvestigation
        {
            get { return _isInClosedInvestigation; }
            set
            {
                _isInClosedInvestigation = value;
                OnPropertyChanged(nameof(IsInClosedInvestigation));
            }
        }

        /// <summary>
        /// Any integer is accepted, including 0 or a negative value.
        /// </summary>
        private int? _numberOfWitnessStatementsRequired;
        public int? NumberOfWitnessStatementsRequired
        {
            get { return _numberOfWitnessStatementsRequired; }
            set
            {
                _numberOfWitnessStatementsRequired = value;
                OnPropertyChanged(nameof(NumberOfWitnessStatementsRequired));
            }
        }

        /// <summary>
        /// Not computed from RelatedNotifications. After a sequence of two items is assigned there,
        /// this keeps whatever value was last set, which may differ.
        /// </summary>
        private int? _numberRelatedNotifications;
        public int? NumberRelatedNotifications
        {
            get { return _numberRelatedNotifications; }
            set
            {
                _numberRelatedNotifications = value;
                OnPropertyChanged(nameof(NumberRelatedNotifications));
            }
        }

        /// <summary>
        /// Non-nullable and 0 by default. It is not filled from NumberRelatedNotifications or any
        /// other member here.
        /// </summary>
        private int _notCountSort;
        public int NotCountSort
        {
            get { return _notCountSort; }
            set
            {
                _notCountSort = value;
                OnPropertyChanged(nameof(NotCountSort));
            }
        }

        /// <summary>
        /// Notification fires only when a new sequence reference is assigned. Changes inside an
        /// existing sequence raise nothing for this property, and null is accepted.
        /// </summary>
        private IEnumerable<NotificationStatusOverview> _relatedNotifications;
        public IEnumerable<NotificationStatusOverview> RelatedNotifications
        {
            get => _relatedNotifications;
            set
            {
                _relatedNotifications = value;
                OnPropertyChanged(nameof(RelatedNotifications));
            }
        }

        /// <summary>
        /// Workflow and action identifiers, names, title and due date below are plain stored
        /// values; the model does not look any of them up.
        /// </summary>
        private int? _workflowId;
        public int? WorkflowId
        {
            get { return _workflowId; }
            set
            {
                _workflowId = value;
                OnPropertyChanged(nameof(WorkflowId));
            }
        }

        private bool? _isActive;
        public bool? IsActive
        {
            get { return _isActive; }
            set
            {
                _isActive = value;
                OnPropertyChanged(nameof(IsActive));
            }
        }

        /// <summary>
        /// Two independent confirmation flags. Either can be true while the other stays null.
        /// </summary>
        private bool? _isCallConfirmed;
        public bool? IsCallConfirmed
        {
            get { return _isCallConfirmed; }
            set
            {
                _isCallConfirmed = value;
                OnPropertyChanged(nameof(IsCallConfirmed));
            }
        }

        private bool? _isCaresysNotesConfirmed;
        public bool? IsCaresysNotesConfirmed
        {
            get { return _isCaresysNotesConfirmed; }
            set
            {
                _isCaresysNotesConfirmed = value;
                OnPropertyChanged(nameof(IsCaresysNotesConfirmed));
            }
        }

        private int? _actionId;
        public int? ActionId
        {
            get { return _actionId; }
            set
            {
                _actionId = value;
                OnPropertyChanged(nameof(ActionId));
            }
        }

        /// <summary>
        /// Despite the Is prefix this holds a string, so code reading it must compare text rather
        /// than test a boolean.
        /// </summary>
        private string _isRiddorReview;
        public string IsRiddorReview
        {
            get { return _isRiddorReview; }
            set
            {
                _isRiddorReview = value;
                OnPropertyChanged(nameof(IsRiddorReview));
            }
        }

        private string _workflowPersonName;
        public string WorkflowPersonName
        {
            get => _workflowPersonName;
            set
            {
                _workflowPersonName = value;
                OnPropertyChanged(nameof(WorkflowPersonName));
            }
        }

        private string _actionTitle;
        public string ActionTitle
        {
            get => _actionTitle;
            set
            {
                _actionTitle = value;
                OnPropertyChanged(nameof(ActionTitle));
            }
        }

        /// <summary>
        /// Nullable with its offset kept; no comparison with CreatedAt or DateOfIncident is made
        /// here.
        /// </summary>
        private DateTimeOffset? _dueDate;
        public DateTimeOffset? DueDate
        {
            get { return _dueDate; }
            set
            {
                _dueDate = value;
                OnPropertyChanged(nameof(DueDate));
            }
        }

        /// <summary>
        /// Non-nullable, so a new model reports false. It is separate from IsSubmittedStepChecked
        /// further down, which is nullable and not synchronised with it.
        /// </summary>
        private bool _isSubmitted;
        public bool IsSubmitted
        {
            get { return _isSubmitted; }
            set
            {
                _isSubmitted = value;
                OnPropertyChanged(nameof(IsSubmitted));
            }
        }

        /// <summary>
        /// Plain false/true state with a notification, so a binding can react when it flips.
        /// </summary>
        private bool _isUserOpenedNotificationsTab;
        public bool IsUserOpenedNotificationsTab
        {
            get { return _isUserOpenedNotificationsTab; }
            set
            {
                _isUserOpenedNotificationsTab = value;
                OnPropertyChanged(nameof(IsUserOpenedNotificationsTab));
            }
        }

        /// <summary>
        /// Separate from the page-four lessons fields further down; setting one leaves the others
        /// unchanged.
        /// </summary>
        private string _lessonsLearntFromIncident;
        public string LessonsLearntFromIncident
        {
            get { return _lessonsLearntFromIncident; }
            set
            {
                _lessonsLearntFromIncident = value;
                OnPropertyChanged(nameof(LessonsLearntFromIncident));
            }
        }

        /// <summary>
        /// Three-state answer stored independently of WereAnyInjuriesSustained and
        /// WasAnyPropertyDamage.
        /// </summary>
        private bool? _thisWasNearMiss;
        public bool? ThisWasNearMiss
        {
            get { return _thisWasNearMiss; }
            set
            {
                _thisWasNearMiss = value;
                OnPropertyChanged(nameof(ThisWasNearMiss));
            }
        }

        private string _dataConfidentialityDetails;
        public string DataConfidentialityDetails
        {
            get { return _dataConfidentialityDetails; }
            set
            {
                _dataConfidentialityDetails = value;
                OnPropertyChanged(nameof(DataConfidentialityDetails));
            }
        }

        private string _altercationDetails;
        public string AltercationDetails
        {
            get { return _altercationDetails; }
            set
            {
                _altercationDetails = value;
                OnPropertyChanged(nameof(AltercationDetails));
            }
        }

        private bool? _wasLigatureInvolved;
        public bool? WasLigatureInvolved
        {
            get { return _wasLigatureInvolved; }
            set
            {
                _wasLigatureInvolved = value;
                OnPropertyChanged(nameof(WasLigatureInvolved));
            }
        }

        private string _financialAbuseDetails;

        /// <summary>
        /// Nullable int, so null means no person selected rather than id 0.
        /// </summary>
        private int? _personResponsibleForAdministeringMedicine;
        public int? PersonResponsibleForAdministeringMedicine
        {
            get { return _personResponsibleForAdministeringMedicine; }
            set
            {
                _personResponsibleForAdministeringMedicine = value;
                OnPropertyChanged(nameof(PersonResponsibleForAdministeringMedicine));
            }
        }

        /// <summary>
        /// AgencyStaffName is not cleared when this turns false, so an earlier name persists until
        /// assigned again.
        /// </summary>
        private bool? _isAgencyStaffSelected;
        public bool? IsAgencyStaffSelected
        {
            get { return _isAgencyStaffSelected; }
            set
            {
                _isAgencyStaffSelected = value;
                OnPropertyChanged(nameof(IsAgencyStaffSelected));
            }
        }

        private string _agencyStaffName;

        public string AgencyStaffName
        {
            get { return _agencyStaffName; }
            set
            {
                _agencyStaffName = value;
                OnPropertyChanged(nameof(AgencyStaffName));
            }
        }

        /// <summary>
        /// Stored as a string; this class does not restrict which options may appear in it.
        /// </summary>
        private string _psychologicalOptionSelected;

        public string PsychologicalOptionSelected
        {
            get { return _psychologicalOptionSelected; }
            set
            {
                _psychologicalOptionSelected = value;
                OnPropertyChanged(nameof(PsychologicalOptionSelected));
            }
        }

        private int? _durationInMinutes;

        //Abuse Details
        private string _settingEventDetails;
        /// <summary>
        /// The abuse-detail backing fields come in four triples (setting event, antecedent,
        /// behaviour, intervention): a details string, an other-details string and a description.
        /// Their properties are declared further down.
        /// </summary>
        private string _settingEventOtherDetails;
        private string _descriptionOfSettingEvent;
        private string _antecedentDetails;
        private string _antecedentOtherDetails;
        private string _descriptionOfAntecedent;
        private string _behaviourDetails;
        private string _behaviourOtherDetails;
        private string _descriptionOfBehaviour;
        private string _interventionDetails;
        private string _interventionOtherDetails;
        private string _descriptionOfIntervention;

        //Restraint Details
        private bool? _hasEnvironmentalRestrictionRequired;
        /// <summary>
        /// Duration is split into three nullable parts that are never combined or normalised here.
        /// Entering 0 hours and 90 minutes stays as entered instead of becoming 1 hour 30 minutes.
        /// </summary>
        private int? _durationHours;
        private int? _durationMinutes;
        private int? _durationSeconds;
        private int? _environmentalRestrictionOnOrOffSite;
        private string _environmentalRestrictionLocationDetails;
        private string _descriptionOfEnvironmentalRestriction;

        //Body Map
        private string _rightArmStaffMembers;
        /// <summary>
        /// One string per body region naming staff members. The format inside each string is not
        /// defined or parsed by this class.
        /// </summary>
        private string _leftArmStaffMembers;
        private string _rightLegStaffMembers;
        private string _leftLegStaffMembers;
        private string _headStaffMembers;
        private string _chestStaffMembers;

        //Page 2 / Abuse Details
        private string _moniteredStaffDetails;
        /// <summary>
        /// Nullable so that an unanswered count (null) differs from an answer of 0.
        /// </summary>
        private int? _numberOfPeopleRecordsAffected;

        //Page 2 / confidentiality Breach Details
        private string _sensitivityFactor;
        /// <summary>
        /// The property exposing this field keeps the same spelling, so bindings must use that
        /// exact name.
        /// </summary>
        private string _sensitivityFactorDesription;


        //Page 2/ Fall
        private int? _typeOfFall;
        /// <summary>
        /// PPE answer and its description are independent fields, like the other flag/description
        /// pairs.
        /// </summary>
        private bool? _wasPPEWorn;
        private string _wasPPEWornDescription;
        /// <summary>
        /// Injury types are kept as one string of ids, not a list. Splitting or validating them
        /// happens outside this class.
        /// </summary>
        private string _injuryTypeIds;
        private string _otherInjuryTypeName;

        //Page 3
        private bool? _areMediaAware;
        /// <summary>
        /// Media, police and next-of-kin answers are separate flags, while a single description
        /// field further down is shared by media and police.
        /// </summary>
        private bool? _arePoliceAware;
        private bool? _wasKinInformed;
        private string _areMediaOrPoliceAwareDescription;
        private string _riddorReportableDescription;

        //Page 4 / Lessons
        private bool? _isLessonsLearnedForServiceUser;
        private string _lessonsLearnedForServiceUserDescription;
        private bool? _isLessonsLearnedForWholeService;
        private string _lessonsLearnedForWholeServiceDescription;
        /// <summary>
        /// Each lessons-learned audience keeps its ids in one string field; nothing here ensures
        /// the ids exist or are distinct.
        /// </summary>
        private string _lessonsLearnedServiceUserIds;
        private string _lessonsLearnedStaffIds;
        private string _lessonsLearnedOtherProfessionalIds;
        private string _lessonsLearnedFamilyFriendsIds;
        private string _lessonsLearnedVisitorIds;

        //Page 4 / Professional Observations
        private bool? _wereVisibleInjuriesForServiceUser;
        /// <summary>
        /// Each professional observation is a nullable flag paired with a description string, held
        /// without any clearing logic.
        /// </summary>
        private string _visibleInjuriesForServiceUserDescription;
        private bool? _didServiceUserExpressHowFelt;
        private string _serviceUserExpressHowFeltDescription;
        private bool? _isAnyNewRisk;
        private string _anyNewRiskDescription;

        //Page 4 / Further analysis of this fall
        private bool? _doesFallOutsideTrainingOfStaffMember;
        /// <summary>
        /// Fall-analysis flags and descriptions, stored the same way as the observation pairs
        /// above.
        /// </summary>
        private string _fallOutsideTrainingOfStaffMemberDescription;
        private bool? _doesFallOutsideBSP;
        private string _fallOutsideBSPDescription;

        /// <summary>
        /// The abuse-detail properties start here. Each exposes one of the backing fields declared
        /// above, with the usual store-then-notify setter.
        /// </summary>
        public string SettingEventDetails
        {
            get { return _settingEventDetails; }
            set
            {
                _settingEventDetails = value;
                OnPropertyChanged(nameof(SettingEventDetails));
            }
        }

        public string SettingEventOtherDetails
        {
            get { return _settingEventOtherDetails; }
            set
            {
                _settingEventOtherDetails = value;
                OnPropertyChanged(nameof(SettingEventOtherDetails));
            }
        }

        public string DescriptionOfSettingEvent
        {
            get { return _descriptionOfSettingEvent; }
            set
            {
                _descriptionOfSettingEvent = value;
                OnPropertyChanged(nameof(DescriptionOfSettingEvent));
            }
        }

        public string AntecedentDetails
        {
            get { return _antecedentDetails; }
            set
            {
                _antecedentDetails = value;
                OnPropertyChanged(nameof(AntecedentDetails));
            }
        }

        public string AntecedentOtherDetails
        {
            get { return _antecedentOtherDetails; }
            set
            {
                _antecedentOtherDetails = value;
                OnPropertyChanged(nameof(AntecedentOtherDetails));
            }
        }

        public string DescriptionOfAntecedent
        {
            get { return _descriptionOfAntecedent; }
            set
            {
                _descriptionOfAntecedent = value;
                OnPropertyChanged(nameof(DescriptionOfAntecedent));
            }
        }

        public string BehaviourDetails
        {
            get { return _behaviourDetails; }
            set
            {
                _behaviourDetails = value;
                OnPropertyChanged(nameof(BehaviourDetails));
            }
        }

        public string BehaviourOtherDetails
        {
            get { return _behaviourOtherDetails; }
            set
            {
                _behaviourOtherDetails = value;
                OnPropertyChanged(nameof(BehaviourOtherDetails));
            }
        }

        public string DescriptionOfBehaviour
        {
            get { return _descriptionOfBehaviour; }
            set
            {
                _descriptionOfBehaviour = value;
                OnPropertyChanged(nameof(DescriptionOfBehaviour));
            }
        }

        public string InterventionDetails
        {
            get { return _interventionDetails; }
            set
            {
                _interventionDetails = value;
                OnPropertyChanged(nameof(InterventionDetails));
            }
        }

        public string InterventionOtherDetails
        {
            get { return _interventionOtherDetails; }
            set
            {
                _interventionOtherDetails = value;
                OnPropertyChanged(nameof(InterventionOtherDetails));
            }
        }

        public string DescriptionOfIntervention
        {
            get { return _descriptionOfIntervention; }
            set
            {
                _descriptionOfIntervention = value;
                OnPropertyChanged(nameof(DescriptionOfIntervention));
            }
        }

        /// <summary>
        /// Restraint-details group. This flag does not gate the duration or location fields that
        /// follow; they can hold values while it is false or null.
        /// </summary>
        public bool? HasEnvironmentalRestrictionRequired
        {
            get { return _hasEnvironmentalRestrictionRequired; }
            set
            {
                _hasEnvironmentalRestrictionRequired = value;
                OnPropertyChanged(nameof(HasEnvironmentalRestrictionRequired));
            }
        }

        /// <summary>
        /// Each of the three duration parts notifies only under its own name. A view showing a
        /// combined duration must listen to all three.
        /// </summary>
        public int? DurationHours
        {
            get { return _durationHours; }
            set
            {
                _durationHours = value;
                OnPropertyChanged(nameof(DurationHours));
            }
        }

        public int? DurationMinutes
        {
            get { return _durationMinutes; }
            set
            {
                _durationMinutes = value;
                OnPropertyChanged(nameof(DurationMinutes));
            }
        }

        public int? DurationSeconds
        {
            get { return _durationSeconds; }
            set
            {
                _durationSeconds = value;
                OnPropertyChanged(nameof(DurationSeconds));
            }
        }

        /// <summary>
        /// Unlike OnOrOffSite near the top, this is nullable, so a fresh model reports null here
        /// rather than 0.
        /// </summary>
        public int? EnvironmentalRestrictionOnOrOffSite
        {
            get { return _environmentalRestrictionOnOrOffSite; }
            set
            {
                _environmentalRestrictionOnOrOffSite = value;
                OnPropertyChanged(nameof(EnvironmentalRestrictionOnOrOffSite));
            }
        }

        public string EnvironmentalRestrictionLocationDetails
        {
            get { return _environmentalRestrictionLocationDetails; }
            set
            {
                _environmentalRestrictionLocationDetails = value;
                OnPropertyChanged(nameof(EnvironmentalRestrictionLocationDetails));
            }
        }

        public string DescriptionOfEnvironmentalRestriction
        {
            get { return _descriptionOfEnvironmentalRestriction; }
            set
            {
                _descriptionOfEnvironmentalRestriction = value;
                OnPropertyChanged(nameof(DescriptionOfEnvironmentalRestriction));
            }
        }

        /// <summary>
        /// Body-map staff properties, one per region. Each raises only its own notification, so a
        /// view summarising all regions must watch all six names.
        /// </summary>
        public string RightArmStaffMembers
        {
            get { return _rightArmStaffMembers; }
            set
            {
                _rightArmStaffMembers = value;
                OnPropertyChanged(nameof(RightArmStaffMembers));
            }
        }

        public string LeftArmStaffMembers
        {
            get { return _leftArmStaffMembers; }
            set
            {
                _leftArmStaffMembers = value;
                OnPropertyChanged(nameof(LeftArmStaffMembers));
            }
        }

        public string RightLegStaffMembers
        {
            get { return _rightLegStaffMembers; }
            set
            {
                _rightLegStaffMembers = value;
                OnPropertyChanged(nameof(RightLegStaffMembers));
            }
        }

        public string LeftLegStaffMembers
        {
            get { return _leftLegStaffMembers; }
            set
            {
                _leftLegStaffMembers = value;
                OnPropertyChanged(nameof(LeftLegStaffMembers));
            }
        }

        public string HeadStaffMembers
        {
            get { return _headStaffMembers; }
            set
            {
                _headStaffMembers = value;
                OnPropertyChanged(nameof(HeadStaffMembers));
            }
        }

        public string ChestStaffMembers
        {
            get { return _chestStaffMembers; }
            set
            {
                _chestStaffMembers = value;
                OnPropertyChanged(nameof(ChestStaffMembers));
            }
        }

        /// <summary>
        /// The property name keeps the field's spelling, which is the name bindings must use.
        /// </summary>
        public string MoniteredStaffDetails
        {
            get { return _moniteredStaffDetails; }
            set
            {
                _moniteredStaffDetails = value;
                OnPropertyChanged(nameof(MoniteredStaffDetails));
            }
        }

        /// <summary>
        /// Accepts any integer, including negative values; null stays distinct from 0.
        /// </summary>
        public int? NumberOfPeopleRecordsAffected
        {
            get { return _numberOfPeopleRecordsAffected; }
            set
            {
                _numberOfPeopleRecordsAffected = value;
                OnPropertyChanged(nameof(NumberOfPeopleRecordsAffected));
            }
        }

        public string SensitivityFactor
        {
            get { return _sensitivityFactor; }
            set
            {
                _sensitivityFactor = value;
                OnPropertyChanged(nameof(SensitivityFactor));
            }
        }

        /// <summary>
        /// Exposes the field under the same spelling. A binding using a corrected spelling would
        /// find no matching property.
        /// </summary>
        public string SensitivityFactorDesription
        {
            get { return _sensitivityFactorDesription; }
            set
            {
                _sensitivityFactorDesription = value;
                OnPropertyChanged(nameof(SensitivityFactorDesription));
            }
        }

        /// <summary>
        /// Fall type stored as a nullable int; nothing here requires TypeOfIncident to match a fall
        /// category first.
        /// </summary>
        public int? TypeOfFall
        {
            get { return _typeOfFall; }
            set
            {
                _typeOfFall = value;
                OnPropertyChanged(nameof(TypeOfFall));
            }
        }

        public bool? WasPPEWorn
        {
            get { return _wasPPEWorn; }
            set
            {
                _wasPPEWorn = value;
                OnPropertyChanged(nameof(WasPPEWorn));
            }
        }

        public string WasPPEWornDescription
        {
            get { return _wasPPEWornDescription; }
            set
            {
                _wasPPEWornDescription = value;
                OnPropertyChanged(nameof(WasPPEWornDescription));
            }
        }

        /// <summary>
        /// Only the string is stored. Adding an id means rebuilding the whole string and assigning
        /// it, which raises one notification for the new value.
        /// </summary>
        public string InjuryTypeIds
        {
            get { return _injuryTypeIds; }
            set
            {
                _injuryTypeIds = value;
                OnPropertyChanged(nameof(InjuryTypeIds));
            }
        }

        public string OtherInjuryTypeName
        {
            get { return _otherInjuryTypeName; }
            set
            {
                _otherInjuryTypeName = value;
                OnPropertyChanged(nameof(OtherInjuryTypeName));
            }
        }

        /// <summary>
        /// Media and police awareness share AreMediaOrPoliceAwareDescription, so one text covers
        /// either or both flags being true.
        /// </summary>
        public bool? AreMediaAware
        {
            get { return _areMediaAware; }
            set
            {
                _areMediaAware = value;
                OnPropertyChanged(nameof(AreMediaAware));
            }
        }

        public bool? ArePoliceAware
        {
            get { return _arePoliceAware; }
            set
            {
                _arePoliceAware = value;
                OnPropertyChanged(nameof(ArePoliceAware));
            }
        }

        public bool? WasKinInformed
        {
            get { return _wasKinInformed; }
            set
            {
                _wasKinInformed = value;
                OnPropertyChanged(nameof(WasKinInformed));
            }
        }

        public string AreMediaOrPoliceAwareDescription
        {
            get { return _areMediaOrPoliceAwareDescription; }
            set
            {
                _areMediaOrPoliceAwareDescription = value;
                OnPropertyChanged(nameof(AreMediaOrPoliceAwareDescription));
            }
        }

        /// <summary>
        /// Text kept apart from IsRiddorReview; neither value is set from the other.
        /// </summary>
        public string RiddorReportableDescription
        {
            get { return _riddorReportableDescription; }
            set
            {
                _riddorReportableDescription = value;
                OnPropertyChanged(nameof(RiddorReportableDescription));
            }
        }

        /// <summary>
        /// Lessons for the service user and for the whole service each pair a flag with a
        /// description, set independently.
        /// </summary>
        public bool? IsLessonsLearnedForServiceUser
        {
            get { return _isLessonsLearnedForServiceUser; }
            set
            {
                _isLessonsLearnedForServiceUser = value;
                OnPropertyChanged(nameof(IsLessonsLearnedForServiceUser));
            }
        }

        public string LessonsLearnedForServiceUserDescription
        {
            get { return _lessonsLearnedForServiceUserDescription; }
            set
            {
                _lessonsLearnedForServiceUserDescription = value;
                OnPropertyChanged(nameof(LessonsLearnedForServiceUserDescription));
            }
        }

        public bool? IsLessonsLearnedForWholeService
        {
            get { return _isLessonsLearnedForWholeService; }
            set
            {
                _isLessonsLearnedForWholeService = value;
                OnPropertyChanged(nameof(IsLessonsLearnedForWholeService));
            }
        }

        public string LessonsLearnedForWholeServiceDescription
        {
            get { return _lessonsLearnedForWholeServiceDescription; }
            set
            {
                _lessonsLearnedForWholeServiceDescription = value;
                OnPropertyChanged(nameof(LessonsLearnedForWholeServiceDescription));
            }
        }

        /// <summary>
        /// Id strings for each audience, held whole like InjuryTypeIds, with no parsing or
        /// de-duplication here.
        /// </summary>
        public string LessonsLearnedServiceUserIds
        {
            get { return _lessonsLearnedServiceUserIds; }
            set
            {
                _lessonsLearnedServiceUserIds = value;
                OnPropertyChanged(nameof(LessonsLearnedServiceUserIds));
            }
        }

        public string LessonsLearnedStaffIds
        {
            get { return _lessonsLearnedStaffIds; }
            set
            {
                _lessonsLearnedStaffIds = value;
                OnPropertyChanged(nameof(LessonsLearnedStaffIds));
            }
        }

        public string LessonsLearnedOtherProfessionalIds
        {
            get { return _lessonsLearnedOtherProfessionalIds; }
            set
            {
                _lessonsLearnedOtherProfessionalIds = value;
                OnPropertyChanged(nameof(LessonsLearnedOtherProfessionalIds));
            }
        }

        public string LessonsLearnedFamilyFriendsIds
        {
            get { return _lessonsLearnedFamilyFriendsIds; }
            set
            {
                _lessonsLearnedFamilyFriendsIds = value;
                OnPropertyChanged(nameof(LessonsLearnedFamilyFriendsIds));
            }
        }

        public string LessonsLearnedVisitorIds
        {
            get { return _lessonsLearnedVisitorIds; }
            set
            {
                _lessonsLearnedVisitorIds = value;
                OnPropertyChanged(nameof(LessonsLearnedVisitorIds));
            }
        }

        /// <summary>
        /// Observation properties expose the page-four backing fields; their setters affect nothing
        /// beyond their own value.
        /// </summary>
        public bool? WereVisibleInjuriesForServiceUser
        {
            get { return _wereVisibleInjuriesForServiceUser; }
            set
            {
                _wereVisibleInjuriesForServiceUser = value;
                OnPropertyChanged(nameof(WereVisibleInjuriesForServiceUser));
            }
        }

        public string VisibleInjuriesForServiceUserDescription
        {
            get { return _visibleInjuriesForServiceUserDescription; }
            set
            {
                _visibleInjuriesForServiceUserDescription = value;
                OnPropertyChanged(nameof(VisibleInjuriesForServiceUserDescription));
            }
        }

        public bool? DidServiceUserExpressHowFelt
        {
            get { return _didServiceUserExpressHowFelt; }
            set
            {
                _didServiceUserExpressHowFelt = value;
                OnPropertyChanged(nameof(DidServiceUserExpressHowFelt));
            }
        }

        public string ServiceUserExpressHowFeltDescription
        {
            get { return _serviceUserExpressHowFeltDescription; }
            set
            {
                _serviceUserExpressHowFeltDescription = value;
                OnPropertyChanged(nameof(ServiceUserExpressHowFeltDescription));
            }
        }

        public bool? IsAnyNewRisk
        {
            get { return _isAnyNewRisk; }
            set
            {
                _isAnyNewRisk = value;
                OnPropertyChanged(nameof(IsAnyNewRisk));
            }
        }

        public string AnyNewRiskDescription
        {
            get { return _anyNewRiskDescription; }
            set
            {
                _anyNewRiskDescription = value;
                OnPropertyChanged(nameof(AnyNewRiskDescription));
            }
        }

        /// <summary>
        /// Fall-analysis properties, backed by the last group of fields declared above.
        /// </summary>
        public bool? DoesFallOutsideTrainingOfStaffMember
        {
            get { return _doesFallOutsideTrainingOfStaffMember; }
            set
            {
                _doesFallOutsideTrainingOfStaffMember = value;
                OnPropertyChanged(nameof(DoesFallOutsideTrainingOfStaffMember));
            }
        }

        public string FallOutsideTrainingOfStaffMemberDescription
        {
            get { return _fallOutsideTrainingOfStaffMemberDescription; }
            set
            {
                _fallOutsideTrainingOfStaffMemberDescription = value;
                OnPropertyChanged(nameof(FallOutsideTrainingOfStaffMemberDescription));
            }
        }

        public bool? DoesFallOutsideBSP
        {
            get { return _doesFallOutsideBSP; }
            set
            {
                _doesFallOutsideBSP = value;
                OnPropertyChanged(nameof(DoesFallOutsideBSP));
            }
        }

        public string FallOutsideBSPDescription
        {
            get { return _fallOutsideBSPDescription; }
            set
            {
                _fallOutsideBSPDescription = value;
                OnPropertyChanged(nameof(FallOutsideBSPDescription));
            }
        }

        /// <summary>
        /// Non-nullable, so it reads 0 until assigned; the model does not fill in the creator
        /// itself.
        /// </summary>
        private int _createdById;
        public int CreatedById
        {
            get { return _createdById; }
            set
            {
                _createdById = value;
                OnPropertyChanged(nameof(CreatedById));
            }
        }
        /// <summary>
        /// The constructor does not set this, so a fresh model carries the default DateTimeOffset
        /// value, not the current time.
        /// </summary>
        private DateTimeOffset _createdAt;
        public DateTimeOffset CreatedAt
        {
            get { return _createdAt; }
            set
            {
                _createdAt = value;
                OnPropertyChanged(nameof(CreatedAt));
            }
        }
        /// <summary>
        /// Nullable update stamps. Null means no update was recorded, and nothing here keeps them
        /// in order with CreatedAt.
        /// </summary>
        private int? _updatedById;
        public int? UpdatedById
        {
            get { return _updatedById; }
            set
            {
                _updatedById = value;
                OnPropertyChanged(nameof(UpdatedById));
            }
        }
        private DateTimeOffset? _updatedAt;
        public DateTimeOffset? UpdatedAt
        {
            get { return _updatedAt; }
            set
            {
                _updatedAt = value;
                OnPropertyChanged(nameof(UpdatedAt));
            }
        }

        /// <summary>
        /// Separate from the non-nullable IsSubmitted above; the two can disagree.
        /// </summary>
        private bool? _isSubmittedStepChecked;
        public bool? IsSubmittedStepChecked
        {
            get { return _isSubmittedStepChecked; }
            set
            {
                _isSubmittedStepChecked = value;
                OnPropertyChanged(nameof(IsSubmittedStepChecked));
            }
        }


        /// <summary>
        /// The timed check flags (24 hour, 60 hour, 72 hour, five days) are independent. Completing
        /// a later one does not mark the earlier ones, and order is not enforced here.
        /// </summary>
        private bool? _isTwentyFourhourCheckIsCompleted;
        public bool? IsTwentyFourhourCheckIsCompleted
        {
            get { return _isTwentyFourhourCheckIsCompleted; }
            set
            {
                _isTwentyFourhourCheckIsCompleted = value;
                OnPropertyChanged(nameof(IsTwentyFourhourCheckIsCompleted));
            }
        }


        private bool? _isSixtyHourCheckIsCompleted;
        public bool? IsSixtyHourCheckIsCompleted
        {
            get { return _isSixtyHourCheckIsCompleted; }
            set
            {
                _isSixtyHourCheckIsCompleted = value;
                OnPropertyChanged(nameof(IsSixtyHourCheckIsCompleted));
            }
        }


        private bool? _isSeventyTwoHourCheckIsCompleted;
        public bool? IsSeventyTwoHourCheckIsCompleted
        {
            get { return _isSeventyTwoHourCheckIsCompleted; }
            set
            {
                _isSeventyTwoHourCheckIsCompleted = value;
                OnPropertyChanged(nameof(IsSeventyTwoHourCheckIsCompleted));
            }
        }


        private bool? _isFiveDaysCheckIsCompleted;
        public bool? IsFiveDaysCheckIsCompleted
        {
            get { return _isFiveDaysCheckIsCompleted; }
            set
            {
                _isFiveDaysCheckIsCompleted = value;
                OnPropertyChanged(nameof(IsFiveDaysCheckIsCompleted));
            }
        }


        /// <summary>
        /// CanEdit and CanView are separate flags. Setting CanEdit true does not make CanView true,
        /// and both start false.
        /// </summary>
        private bool _canEdit;
        public bool CanEdit
        {
            get { return _canEdit; }
            set
            {
                _canEdit = value;
                OnPropertyChanged(nameof(CanEdit));
            }
        }
        private bool _canView;
        public bool CanView
        {
            get { return _canView; }
            set
            {
                _canView = value;
                OnPropertyChanged(nameof(CanView));
            }
        }

        /// <summary>
        /// Goes with WasRpiUsed near the top, but is declared and set on its own.
        /// </summary>
        private string _rpiUsedDescription;
        public string RpiUsedDescription
        {
            get { return _rpiUsedDescription; }
            set
            {
                _rpiUsedDescription = value;
                OnPropertyChanged(nameof(RpiUsedDescription));
            }
        }

        /// <summary>
        /// These three auto-properties have no backing-field setter, so assigning them raises no
        /// property-changed notification and bound views are not told.
        /// </summary>
        public string ValvodexIncidentAccidentGuid { get; set; }
        /// <summary>
        /// Plain false/true flag with no notification and no link to UpdatedAt or UpdatedById.
        /// </summary>
        public bool IsUpdatedInLocal { get; set; }
        public string ActionGuid { get; set; }

        /// <summary>
        /// Assigns nothing, so every field keeps its type default and no notification is raised at
        /// construction. Values given through an object initializer do pass through the setters and
        /// notify one by one.
        /// </summary>
        public ValvodexIncidentAccidentModel()
        {

        }
    }
}
