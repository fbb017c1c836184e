using Evsavik.Common.Enum;
using Evsavik.Controls;
using Evsavik.Dtos;
using Evsavik.Helpers;
using Evsavik.Models;
using Evsavik.Services;
using Evsavik.Services.Local;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace Evsavik.ViewModel.Accident
{
    /// <summary>
    /// View model bound by the edit screen. It holds no copy of the incident DTO: loaded values
    /// become display strings and radio image names, and every edit goes out at once as a partial
    /// DTO built from _incidentModel's Id and IdGuid.
    /// </summary>
    public class EditIncidentReportViewModel : Base.ViewModelBase
    {
        /// <summary>
        /// The incident being shown; it supplies the header values, the IncidentAccidentDto read in
        /// InitializeData, and the Id, IdGuid and HomeId that every save, reviewer load and
        /// workflow call uses. The constructor stores it unchecked: InitializeData reads it
        /// null-safely, but the command handlers dereference it directly.
        /// </summary>
        private readonly IncidentModel _incidentModel;
        /// <summary>
        /// Optional callback from the owner of this view model, invoked on the main thread once
        /// InitializeData has written the incident's date and time strings; it may be null, and the
        /// call uses ?.Invoke.
        /// </summary>
        private readonly Action _refreshIncidentDateAndTime;
        /// <summary>
        /// Optional callback like the one above, invoked on the main thread after the hospital
        /// transfer date and time strings are set.
        /// </summary>
        private readonly Action _refreshTransferedDateAndTime;
        #region Properties

        #region Commands

        /// <summary>
        /// Each Yes/No command pair drives one tri-state question: the Yes handler checks its own
        /// image, unchecks the No image and saves true; the No handler does the reverse and saves
        /// false.
        /// </summary>
        public RelayCommand YesCommand { get; set; }
        public RelayCommand NoCommand { get; set; }
        public RelayCommand ContactedYesCommand { get; set; }
        public RelayCommand ContactedNoCommand { get; set; }
        public RelayCommand RecurrenceLocationYesCommand { get; set; }
        public RelayCommand RecurrenceLocationNoCommand { get; set; }
        public RelayCommand RecurrenceTimeYesCommand { get; set; }
        public RelayCommand RecurrenceTimeNoCommand { get; set; }
        public RelayCommand RecurrenceTypeYesCommand { get; set; }
        public RelayCommand RecurrenceTypeNoCommand { get; set; }
        public RelayCommand AdmissionYesCommand { get; set; }
        public RelayCommand AdmissionNoCommand { get; set; }
        public RelayCommand CompletedYesCommand { get; set; }
        public RelayCommand CompletedNoCommand { get; set; }
        public RelayCommand BelongToHomeYesCommand { get; set; }
        public RelayCommand BelongToHomeNoCommand { get; set; }
        public RelayCommand AdvisedYesCommand { get; set; }
        public RelayCommand AdvisedNoCommand { get; set; }
        public RelayCommand ReviewdYesCommand { get; set; }
        public RelayCommand ReviewdNoCommand { get; set; }
        /// <summary>
        /// The five image commands select the screen's tabs, in order: injury details, persons
        /// informed, admission, workflow and download. Only the fourth does more than switch images
        /// and section visibility.
        /// </summary>
        public RelayCommand ImageOneCommand { get; set; }
        public RelayCommand ImageTwoCommand { get; set; }
        public RelayCommand ImageThreeCommand { get; set; }
        public RelayCommand ImageFourCommand { get; set; }
        public RelayCommand ImageFiveCommand { get; set; }
        /// <summary>
        /// Show and Hide toggle between the short name line (NameVisible) and the expanded user
        /// details (UserDetailsVisibility), keeping exactly one of the two on.
        /// </summary>
        public RelayCommand ShowDetailsCommand { get; set; }
        public RelayCommand HideDetailsCommand { get; set; }
        /// <summary>
        /// Sends the form to the chosen Reviewer with Comment; it does nothing while Reviewer is
        /// still -1.
        /// </summary>
        public RelayCommand SendForReviewCommand { get; set; }
        #endregion Commands
        #region Null Property

        /// <summary>
        /// Full lookup objects kept beside the name lists shown in the pickers. Each name list is
        /// built by walking its lookup list in order, so picker index i refers to element i here,
        /// and id lookups in InitializeData search these lists.
        /// </summary>
        public List<HurtType> IncidentWays { get; set; }
        public List<AccidentLocation> AccidentLocations { get; set; }
        public List<AbuseActionTaken> Actions { get; set; }
        public List<IncidentWay> IncidentResultOf { get; set; }
        public List<MedicalIntervention> MedicalInterventionsList { get; set; }
        /// <summary>
        /// Reviewer objects from the last reviewer load on the workflow tab; Reviewers holds their
        /// FullName values in the same order.
        /// </summary>
        public List<Reviewer> ReviewersList { get; set; }

        /// <summary>
        /// Selected ids and time parts raise PropertyChanged only; their setters save nothing, so
        /// an edit here reaches storage only if other code passes the value to SaveCommandHandler.
        /// </summary>
        public int? CauseOfInjuryId
        {
            get
            {
                return _causeOfInjuryId;
            }
            set
            {
                _causeOfInjuryId = value;
                OnPropertyChanged("CauseOfInjuryId");
            }
        }

        public int? IncidentWayId
        {
            get
            {
                return _incidentWayId;
            }
            set
            {
                _incidentWayId = value;
                OnPropertyChanged("IncidentWayId");
            }
        }

        public int? LocationId
        {
            get
            {
                return _incidentLocationId;
            }
            set
            {
                _incidentLocationId = value;
                OnPropertyChanged("LocationId");
            }
        }

        public int? ActionTakenId
        {
            get
            {
                return _actionTakenId;
            }
            set
            {
                _actionTakenId = value;
                OnPropertyChanged("ActionTakenId");
            }
        }

        /// <summary>
        /// Set by the witness Yes/No handlers after their save starts. InitializeData does not set
        /// this property; it only checks the radio images from the stored value, so it stays null
        /// until the user answers.
        /// </summary>
        public bool? IsIncidentWitnessed
        {
            get
            {
                return _isIncidentWitnessed;
            }
            set
            {
                _isIncidentWitnessed = value;
                OnPropertyChanged("IsIncidentWitnessed");
            }
        }

        public bool? RecurrenceInTime
        {
            get
            {
                return _recurrenceInTime;
            }
            set
            {
                _recurrenceInTime = value;
                OnPropertyChanged("RecurrenceInTime");
            }
        }
        public bool? RecurrenceInType
        {
            get
            {
                return _recurrenceInType;
            }
            set
            {
                _recurrenceInType = value;
                OnPropertyChanged("RecurrenceInType");
            }
        }
        public bool? RecurrenceInLocation
        {
            get
            {
                return _recurrenceInLocation;
            }
            set
            {
                _recurrenceInLocation = value;
                OnPropertyChanged("RecurrenceInLocation");
            }
        }

        /// <summary>
        /// Mirrors the last belong-to-home answer chosen in this session; the value saved for it
        /// goes out as IsBelongUsedAtHome.
        /// </summary>
        public bool? IsBelongtoHome
        {
            get
            {
                return _isBelongToHome;
            }
            set
            {
                _isBelongToHome = value;
                OnPropertyChanged("IsBelongtoHome");
            }
        }

        public bool? IsBelongCoordinatorAdvised
        {
            get
            {
                return _isBelongCoordinatorAdvised;
            }
            set
            {
                _isBelongCoordinatorAdvised = value;
                OnPropertyChanged("IsBelongCoordinatorAdvised");
            }
        }

        /// <summary>
        /// Mirrors the last answer from the Completed Yes/No pair; it is saved under the DTO field
        /// RiskAssessmentCompleted.
        /// </summary>
        public bool? RiskAssessment
        {
            get
            {
                return _riskAssessment;
            }
            set
            {
                _riskAssessment = value;
                OnPropertyChanged("RiskAssessment");
            }
        }

        public bool? IsCarePlanReviewed
        {
            get
            {
                return _isCarePlanReviewed;
            }
            set
            {
                _isCarePlanReviewed = value;
                OnPropertyChanged("IsCarePlanReviewed");
            }
        }

        public bool? IsAdmissionToHospitalCreated
        {
            get
            {
                return _isAdmissionToHospitalCreated;
            }
            set
            {
                _isAdmissionToHospitalCreated = value;
                OnPropertyChanged("IsAdmissionToHospitalCreated");
            }
        }
        public string WitnessName
        {
            get
            {
                return _witnessName;
            }
            set
            {
                _witnessName = value;
                OnPropertyChanged("WitnessName");
            }
        }

        public string Comment
        {
            get
            {
                return _comment;
            }
            set
            {
                _comment = value;
                OnPropertyChanged("Comment");
            }
        }

        /// <summary>
        /// Selected reviewer id sent as PersonId in SendForReviewCommandHandler. It starts at -1
        /// from its backing field, and the send handler treats -1 as no selection.
        /// </summary>
        public int Reviewer
        {
            get
            {
                return _reviewer;
            }
            set
            {
                _reviewer = value;
                OnPropertyChanged("Reviewer");
            }
        }
        public string PersonContacted
        {
            get
            {
                return _personContacted;
            }
            set
            {
                _personContacted = value;
                OnPropertyChanged("PersonContacted");
            }
        }
        public string PhoneNumber
        {
            get
            {
                return _phoneNumber;
            }
            set
            {
                _phoneNumber = value;
                OnPropertyChanged("PhoneNumber");
            }
        }

        /// <summary>
        /// Date and contacted-date strings here are not filled by InitializeData, which writes
        /// DateOfInjury, DatePersonContacted and DateOfTransfered instead; this one stays null
        /// unless set from outside.
        /// </summary>
        public string DateOfIncident
        {
            get
            {
                return _dateOfIncident;
            }
            set
            {
                _dateOfIncident = value;
                OnPropertyChanged("DateOfIncident");
            }
        }
        public string DatePersonContacted
        {
            get
            {
                return _dateOfPersonContacted;
            }
            set
            {
                _dateOfPersonContacted = value;
                OnPropertyChanged("DatePersonContacted");
            }
        }

        /// <summary>
        /// Hour and minute parts are held apart as int? because the DTO stores them as separate
        /// nullable fields, each saved by its own branch in SaveCommandHandler.
        /// </summary>
        public int? HoursOfMedicalActionCreated
        {
            get
            {
                return _hoursMedicalActionCreated;
            }
            set
            {
                _hoursMedicalActionCreated = value;
                OnPropertyChanged("HoursOfMedicalActionCreated");
            }
        }
        public int? MinutesOfMedicalActionCreated
        {
            get
            {
                return _minuteMedicalActionCreated;
            }
            set
            {
                _minuteMedicalActionCreated = value;
                OnPropertyChanged("MinutesOfMedicalActionCreated");
            }
        }
        public int? HoursOfPersonContacted
        {
            get
            {
                return _hoursPersonContacted;
            }
            set
            {
                _hoursPersonContacted = value;
                OnPropertyChanged("HoursOfPersonContacted");
            }
        }
        public int? MinOfPersonContacted
        {
            get
            {
                return _minPersonContacted;
            }
            set
            {
                _minPersonContacted = value;
                OnPropertyChanged("MinOfPersonContacted");
            }
        }
        public int? HoursOfTransferedToHospital
        {
            get
            {
                return _hoursTransferedToHospital;
            }
            set
            {
                _hoursTransferedToHospital = value;
                OnPropertyChanged("HoursOfTransferedToHospital");
            }
        }
        public int? MinutesOfTransferedToHospital
        {
            get
            {
                return _minuteTransferedToHospital;
            }
            set
            {
                _minuteTransferedToHospital = value;
                OnPropertyChanged("MinutesOfTransferedToHospital");
            }
        }
        public int? HoursOfIncident
        {
            get
            {
                return _hoursOfIncident;
            }
            set
            {
                _hoursOfIncident = value;
                OnPropertyChanged("HoursOfIncident");
            }
        }
        public int? MinutesOfIncident
        {
            get
            {
                return _minuteOfIncident;
            }
            set
            {
                _minuteOfIncident = value;
                OnPropertyChanged("MinutesOfIncident");
            }
        }
        public int? MedicalInterventionId
        {
            get
            {
                return _medicalInterventionId;
            }
            set
            {
                _medicalInterventionId = value;
                OnPropertyChanged("MedicalInterventionId");
            }
        }

        /// <summary>
        /// Names from ApplicationContext.IncidentWays (HurtType items), in list order, so the
        /// picker index matches IncidentWays.
        /// </summary>
        public List<string> InjuryItemSource
        {
            get
            {
                return _injuryItems;
            }
            set
            {
                _injuryItems = value;
                OnPropertyChanged("InjuryItemSource");
            }
        }

        /// <summary>
        /// Reviewer full names for the reviewer picker. It stays null until the workflow tab is
        /// first opened; a null value is what triggers the reviewer load there.
        /// </summary>
        public List<string> Reviewers
        {
            get
            {
                return _reviewers;
            }
            set
            {
                _reviewers = value;
                OnPropertyChanged("Reviewers");
            }
        }

        /// <summary>
        /// Rows shown in the workflow history. The list is replaced as a whole, never changed in
        /// place, so the setter's PropertyChanged is what refreshes the view.
        /// </summary>
        public List<WorkflowModel> Workflows
        {
            get
            {
                return _workflows;
            }
            set
            {
                _workflows = value;
                OnPropertyChanged("Workflows");
            }
        }

        /// <summary>
        /// Names from ApplicationContext.IncidentResultOf (IncidentWay items), in the same order as
        /// IncidentResultOf.
        /// </summary>
        public List<string> InjuryResultItemSource
        {
            get
            {
                return _injuryResults;
            }
            set
            {
                _injuryResults = value;
                OnPropertyChanged("InjuryResultItemSource");
            }
        }

        public List<string> MedicalInterventions
        {
            get
            {
                return _medicalInterventions;
            }
            set
            {
                _medicalInterventions = value;
                OnPropertyChanged("MedicalInterventions");
            }
        }

        /// <summary>
        /// Location names, in the same order as AccidentLocations; InitializeData builds them
        /// through a local list named injuryItemList.
        /// </summary>
        public List<string> LocationItemSource
        {
            get
            {
                return _locations;
            }
            set
            {
                _locations = value;
                OnPropertyChanged("LocationItemSource");
            }
        }
        public List<string> ActionTakenItemSource
        { 
            get
            {
                return _actions;
            }
            set
            {
                _actions = value;
                OnPropertyChanged("ActionTakenItemSource");
            }
        }


        /// <summary>
        /// The five section flags below are set together by RefreshImages, which turns exactly one
        /// of them on for each tab it handles. SetDefaultValues turns on only this one, so the
        /// injury section shows first.
        /// </summary>
        public bool IsInjuryDetailsVisible
        {
            get
            {
                return _isInjuryDetailsVisible;
            }
            set
            {
                _isInjuryDetailsVisible = value;
                OnPropertyChanged("IsInjuryDetailsVisible");
            }
        }
        public bool IsPersonsInformedVisible
        {
            get
            {
                return _isPersonsInformedVisible;
            }
            set
            {
                _isPersonsInformedVisible = value;
                OnPropertyChanged("IsPersonsInformedVisible");
            }
        }
        /// <summary>
        /// Starts true in SetDefaultValues; the Show and Hide details handlers keep it opposite to
        /// UserDetailsVisibility.
        /// </summary>
        public bool NameVisible
        {
            get
            {
                return _nameVisible;
            }
            set
            {
                _nameVisible = value;
                OnPropertyChanged("NameVisible");
            }
        }
        public bool IsAdmissionVisible
        {
            get
            {
                return _isAdmissionVisible;
            }
            set
            {
                _isAdmissionVisible = value;
                OnPropertyChanged("IsAdmissionVisible");
            }
        }
        /// <summary>
        /// Turned on by the workflow tab (IncidentTabsEnum.WorkFlow) in RefreshImages, not by a
        /// medical tab.
        /// </summary>
        public bool IsMedicalVisible
        {
            get
            {
                return _isMedicalVisible;
            }
            set
            {
                _isMedicalVisible = value;
                OnPropertyChanged("IsMedicalVisible");
            }
        }
        /// <summary>
        /// Turned on by the download tab (IncidentTabsEnum.Download) in RefreshImages.
        /// </summary>
        public bool IsNotificationVisible
        {
            get
            {
                return _isNotificationVisible;
            }
            set
            {
                _isNotificationVisible = value;
                OnPropertyChanged("IsNotificationVisible");
            }
        }
        public bool UserDetailsVisibility {
            get
            {
                return _userDetailsVisibility;
            }
            set
            {
                _userDetailsVisibility = value;
                OnPropertyChanged("UserDetailsVisibility");
            }
        }

        /// <summary>
        /// True only after a Yes for the witness question, either loaded in InitializeData or
        /// chosen by the user; No hides it, and an unanswered question leaves it false.
        /// </summary>
        public bool WitnessNameVisible { 

            get
            {
                return _witnessNameVisibility;
            }
            set
            {
                _witnessNameVisibility = value;
                OnPropertyChanged("WitnessNameVisible");
            }
        }

        /// <summary>
        /// Shows the contact name, phone, date and time fields; it follows the Contacted Yes/No
        /// answer in the same way WitnessNameVisible follows the witness answer.
        /// </summary>
        public bool ContactedDetailsVisibility
        {
            get
            {
                return _contactedDetails;
            }
            set
            {
                _contactedDetails = value;
                OnPropertyChanged("ContactedDetailsVisibility");
            }
        }

        /// <summary>
        /// Header line built in InitializeData: the first name with the room number in parentheses,
        /// for example "&lt;first name&gt; (12)" for room 12, or "N/A" when the first name is null
        /// or empty.
        /// </summary>
        public string UserName
        {
            get
            {
                return _user;
            }
            set
            {
                _user = value;
                OnPropertyChanged("UserName");
            }
        }
        public string Village
        {
            get
            {
                return _village;
            }
            set
            {
                _village = value;
                OnPropertyChanged("Village");
            }
        }
        public string Household
        {
            get
            {
                return _houseHold;
            }
            set
            {
                _houseHold = value;
                OnPropertyChanged("Household");
            }
        }

        public string DateOfInjury
        {
            get
            {
                return _dateOfInjury;
            }
            set
            {
                _dateOfInjury = value;
                OnPropertyChanged("DateOfInjury");
            }
        }

        public string DateOfTransfered
        {
            get
            {
                return _dateTransferedToHospital;
            }
            set
            {
                _dateTransferedToHospital = value;
                OnPropertyChanged("DateOfTransfered");
            }
        }
        /// <summary>
        /// Time strings such as this one are joined as hour + ":" + minute with no zero padding, so
        /// hour 9 and minute 5 give "9:5". A null part of the nullable value converts to an empty
        /// string, so a missing hour and minute give ":".
        /// </summary>
        public string TimeOfInjury
        {
            get
            {
                return _timeOfInjury;
            }
            set
            {
                _timeOfInjury = value;
                OnPropertyChanged("TimeOfInjury");
            }
        }
        public string PersonHurt
        {
            get
            {
                return _personHurt;
            }
            set
            {
                _personHurt = value;
                OnPropertyChanged("PersonHurt");
            }
        }
        public string InjuryResult
        {
            get
            {
                return _injuryResult;
            }
            set
            {
                _injuryResult = value;
                OnPropertyChanged("InjuryResult");
            }
        }
        public string Location
        {
            get
            {
                return _location;
            }
            set
            {
                _location = value;
                OnPropertyChanged("Location");
            }
        }
        public string ActionTaken
        {
            get
            {
                return _actionTaken;
            }
            set
            {
                _actionTaken = value;
                OnPropertyChanged("ActionTaken");
            }
        }
        public string DetailsOfInjury
        {
            get
            {
                return _detailsOfInjury;
            }
            set
            {
                _detailsOfInjury = value;
                OnPropertyChanged("DetailsOfInjury");
            }
        }
        public string OutCome
        {
            get
            {
                return _outcome;
            }
            set
            {
                _outcome = value;
                OnPropertyChanged("OutCome");
            }
        }
        /// <summary>
        /// Medical action time, built from the DTO's HourWhenMedicalActionRequested and
        /// MinuteWhenMedicalActionRequested in the same unpadded hour:minute form.
        /// </summary>
        public string MedicalTime
        {
            get
            {
                return _medicaltime;
            }
            set
            {
                _medicaltime = value;
                OnPropertyChanged("MedicalTime");
            }
        }
        public string MedicalIntervention
        {
            get
            {
                return _medicalIntervention;
            }
            set
            {
                _medicalIntervention = value;
                OnPropertyChanged("MedicalIntervention");
            }
        }

        public string Room
        {
            get
            {
                return _room;
            }
            set
            {
                _room = value;
                OnPropertyChanged("Room");
            }
        }

        public string Years
        {
            get
            {
                return _years;
            }
            set
            {
                _years = value;
                OnPropertyChanged("Years");
            }
        }

        public string DateOfBirth
        {
            get
            {
                return _dateOfBirth;
            }
            set
            {
                _dateOfBirth = value;
                OnPropertyChanged("DateOfBirth");
            }
        }

        public string BeganDate
        {
            get
            {
                return _beganDate;
            }
            set
            {
                _beganDate = value;
                OnPropertyChanged("BeganDate");
            }
        }

        public string TimeTransferedToHospital
        {
            get
            {
                return _timeTransferedToHospital;
            }
            set
            {
                _timeTransferedToHospital = value;
                OnPropertyChanged("TimeTransferedToHospital");
            }
        }

        /// <summary>
        /// Radio state is carried as image file names: "checkradio.png" for the chosen answer and
        /// "uncheckradio.png" otherwise. The view binds images to these strings, so the file names
        /// must match the app's image assets.
        /// </summary>
        public string YesRadioButton
        {
            get
            {
                return _yesRadio;
            }
            set
            {
                _yesRadio = value;
                OnPropertyChanged("YesRadioButton");
            }
        }

        public string NoRadioButton
        {
            get
            {
                return _noRadio;
            }
            set
            {
                _noRadio = value;
                OnPropertyChanged("NoRadioButton");
            }
        }
        public string AdmissionYesRadio
        {
            get
            {
                return _admissionYesRadio;
            }
            set
            {
                _admissionYesRadio = value;
                OnPropertyChanged("AdmissionYesRadio");
            }
        }

        public string AdmissionNoRadio
        {
            get
            {
                return _admissionNoRadio;
            }
            set
            {
                _admissionNoRadio = value;
                OnPropertyChanged("AdmissionNoRadio");
            }
        }
        public string ContactedYesRadio
        {
            get
            {
                return _contactYesRadio;
            }
            set
            {
                _contactYesRadio = value;
                OnPropertyChanged("ContactedYesRadio");
            }
        }

        public string ContactedNoRadio
        {
            get
            {
                return _contactNoRadio;
            }
            set
            {
                _contactNoRadio = value;
                OnPropertyChanged("ContactedNoRadio");
            }
        }
        public string RecurrenceLocationYesRadio
        {
            get
            {
                return _recurrenceYesRadio;
            }
            set
            {
                _recurrenceYesRadio = value;
                OnPropertyChanged("RecurrenceLocationYesRadio");
            }
        }

        /// <summary>
        /// Backed by the field _recurrenceRadio, not by a field named for No.
        /// </summary>
        public string RecurrenceLocationNoRadio
        {
            get
            {
                return _recurrenceRadio;
            }
            set
            {
                _recurrenceRadio = value;
                OnPropertyChanged("RecurrenceLocationNoRadio");
            }
        }
        public string RecurrenceTimeYesRadio
        {
            get
            {
                return _timeYesRadio;
            }
            set
            {
                _timeYesRadio = value;
                OnPropertyChanged("RecurrenceTimeYesRadio");
            }
        }

        public string RecurrenceTimeNoRadio
        {
            get
            {
                return _timeNoRadio;
            }
            set
            {
                _timeNoRadio = value;
                OnPropertyChanged("RecurrenceTimeNoRadio");
            }
        }
        public string RecurrenceTypeYesRadio
        {
            get
            {
                return _typeYesRadio;
            }
            set
            {
                _typeYesRadio = value;
                OnPropertyChanged("RecurrenceTypeYesRadio");
            }
        }

        public string RecurrenceTypeNoRadio
        {
            get
            {
                return _typeNoRadio;
            }
            set
            {
                _typeNoRadio = value;
                OnPropertyChanged("RecurrenceTypeNoRadio");
            }
        }
        /// <summary>
        /// Tab images; RefreshImages gives the selected tab the "selected" file name and the other
        /// four the "unselected" one. The file names are used exactly as spelled.
        /// </summary>
        public string ImageOne
        {
            get
            {
                return _imageOne;
            }
            set
            {
                _imageOne = value;
                OnPropertyChanged("ImageOne");
            }
        }
        public string ImageTwo
        {
            get
            {
                return _imageTwo;
            }
            set
            {
                _imageTwo = value;
                OnPropertyChanged("ImageTwo");
            }
        }
        public string ImageThree
        {
            get
            {
                return _imageThree;
            }
            set
            {
                _imageThree = value;
                OnPropertyChanged("ImageThree");
            }
        }
        public string ImageFour
        {
            get
            {
                return _imageFour;
            }
            set
            {
                _imageFour = value;
                OnPropertyChanged("ImageFour");
            }
        }
        public string ImageFive
        {
            get
            {
                return _imageFive;
            }
            set
            {
                _imageFive = value;
                OnPropertyChanged("ImageFive");
            }
        }

        public string CompletedYesRadio
        {
            get
            {
                return _completedYesRadio;
            }
            set
            {
                _completedYesRadio = value;
                OnPropertyChanged("CompletedYesRadio");
            }
        }
        public string CompletedNoRadio
        {
            get
            {
                return _completedNoRadio;
            }
            set
            {
                _completedNoRadio = value;
                OnPropertyChanged("CompletedNoRadio");
            }
        }
        public string BelongToHomeYesRadio
        {
            get
            {
                return _belongToHomeYesRadio;
            }
            set
            {
                _belongToHomeYesRadio = value;
                OnPropertyChanged("BelongToHomeYesRadio");
            }
        }

        public string BelongToHomeNoRadio
        {
            get
            {
                return _belongToHomeNoRadio;
            }
            set
            {
                _belongToHomeNoRadio = value;
                OnPropertyChanged("BelongToHomeNoRadio");
            }
        }
        public string AdvisedYesRadio
        {
            get
            {
                return _advisedYesRadio;
            }
            set
            {
                _advisedYesRadio = value;
                OnPropertyChanged("AdvisedYesRadio");
            }
        }

        public string AdvisedNoRadio
        {
            get
            {
                return _advisedNoRadio;
            }
            set
            {
                _advisedNoRadio = value;
                OnPropertyChanged("AdvisedNoRadio");
            }
        }
        public string ReviewdYesRadio
        {
            get
            {
                return _reviewdYesRadio;
            }
            set
            {
                _reviewdYesRadio = value;
                OnPropertyChanged("ReviewdYesRadio");
            }
        }

        public string ReviewdNoRadio
        {
            get
            {
                return _reviewdNoRadio;
            }
            set
            {
                _reviewdNoRadio = value;
                OnPropertyChanged("ReviewdNoRadio");
            }
        }

        /// <summary>
        /// Copied straight from IncidentModel.CreatedByWithDate; this class does no formatting on
        /// it.
        /// </summary>
        public string CreatedByWithDate
        {
            get
            {
                return _createdBy;
            }
            set
            {
                _createdBy = value;
                OnPropertyChanged("CreatedByWithDate");
            }
        }
        /// <summary>
        /// Contact time built from HourContactedTime and MinuteContactedTime in the same unpadded
        /// hour:minute form.
        /// </summary>
        public string ContactedTime
        {
            get
            {
                return _contactedTime;
            }
            set
            {
                _contactedTime = value;
                OnPropertyChanged("ContactedTime");
            }
        }
        /// <summary>
        /// Set while workflow rows are built; each row overwrites it, so the last row's status
        /// decides. Only a status of exactly "Under review" hides the send button, and an empty
        /// workflow list leaves it unchanged, false by default.
        /// </summary>
        public bool IsSendReviewVisible
        {
            get
            {
                return _sendReviewVisible;
            }
            set
            {
                _sendReviewVisible = value;
                OnPropertyChanged("IsSendReviewVisible");
            }
        }
        #endregion Null Class
        #endregion Properties

        /// <summary>
        /// Wires the commands, then SetDefaultValues, then starts InitializeData. The defaults must
        /// be in place first because InitializeData only sets the checked images, so any unanswered
        /// question relies on both of its radios already showing unchecked.
        /// </summary>
        public EditIncidentReportViewModel(IncidentModel incidentModel,Action refreshIncidentDateAndTime = null,Action refreshTransferedDateAndTime = null) 
        {
            _refreshTransferedDateAndTime = refreshTransferedDateAndTime;
            _refreshIncidentDateAndTime = refreshIncidentDateAndTime;

            _incidentModel = incidentModel;
            #region Commands

            // Each RelayCommand wraps a parameterless handler; the handlers run on whatever thread
            // the bound control raises the command on.
            YesCommand = new RelayCommand(YesCommandHandler);
            NoCommand = new RelayCommand(NoCommandHandler);
            ImageOneCommand = new RelayCommand(ImageOneCommandHanlder);
            ImageTwoCommand = new RelayCommand(ImageTwoCommandHandler);
            ImageThreeCommand = new RelayCommand(ImageThreeCommandHandler);
            ImageFourCommand = new RelayCommand(ImageFourCommandHandler);
            ImageFiveCommand = new RelayCommand(ImageFiveCommandHandler);
            ContactedNoCommand = new RelayCommand(ContactedNoCommandHandler);
            ContactedYesCommand = new RelayCommand(ContactedYesCommandHandler);
            RecurrenceLocationNoCommand = new RelayCommand(RecurrenceLocationNoCommandHandler);
            RecurrenceLocationYesCommand = new RelayCommand(RecurrenceLocationYesCommandHandler);
            RecurrenceTimeNoCommand = new RelayCommand(RecurrenceTimeNoCommandHandler);
            RecurrenceTimeYesCommand = new RelayCommand(RecurrenceTimeYesCommandHandler);
            RecurrenceTypeNoCommand = new RelayCommand(RecurrenceTypeNoCommandHandler);
            RecurrenceTypeYesCommand = new RelayCommand(RecurrenceTypeYesCommandHandler);
            AdmissionYesCommand = new RelayCommand(AdmissionYesCommandHandler);
            AdmissionNoCommand = new RelayCommand(AdmissionNoCommandHandler);
            CompletedNoCommand = new RelayCommand(CompletedNoCommandHandler);
            CompletedYesCommand = new RelayCommand(CompletedYesCommandHandler);
            BelongToHomeNoCommand = new RelayCommand(BelongToHomeNoCommandHandler);
            BelongToHomeYesCommand = new RelayCommand(BelongToHomeYesCommandHanlder);
            AdvisedNoCommand = new RelayCommand(AdvisedNoCommandHandler);
            AdvisedYesCommand = new RelayCommand(AdvisedYesCommandHandler);
            ReviewdYesCommand = new RelayCommand(ReviewdYesCommandHandler);
            ReviewdNoCommand = new RelayCommand(ReviewdNoCommandHandler);
            ShowDetailsCommand = new RelayCommand(ShowDetailsCommandHandler);
            HideDetailsCommand = new RelayCommand(HideDetailsCommandHandler);
            SendForReviewCommand = new RelayCommand(SendForReviewCommandHandler);

            #endregion Commands
            // Sets unchecked radios and the first tab synchronously, so the view shows a
            // consistent starting state before the background load writes anything.
            SetDefaultValues();
            // Fire-and-forget: the constructor returns before loading ends, and the task is not
            // awaited or stored. Property setters then raise PropertyChanged from a pool thread,
            // while the two refresh callbacks are posted to the main thread explicitly.
            Task.Run(InitializeData);
        }
        /// <summary>
        /// Copies header fields, builds the four lookup name lists and the intervention list, and
        /// for an accident incident formats the stored answers. Any exception, including one from a
        /// null lookup list in ApplicationContext, stops the load where it occurs: fields already
        /// set keep their values, the rest stay at their defaults.
        /// </summary>
        public override async Task InitializeData()
        {
            try
            {
                // BusyCounter goes up once here and down once on both the success path and the
                // catch path, so a failed load still leaves the counter balanced.
                BusyCounter++;
                Village = _incidentModel?.HomeName;
                Room = _incidentModel?.RoomNumber;
                DateOfBirth = _incidentModel?.DateOfBirth;
                BeganDate = _incidentModel?.BeganDate;
                Years = _incidentModel?.Years;
                Household = _incidentModel?.HouseholdName;
                // The test uses string.IsNullOrEmpty, so an empty first name also yields "N/A";
                // the room number in the parentheses may be null, which gives "<first name> ()".
                UserName = !string.IsNullOrEmpty(_incidentModel?.FirstName) ? $"{_incidentModel?.FirstName} ({_incidentModel?.RoomNumber})" : "N/A";
                CreatedByWithDate = _incidentModel?.CreatedByWithDate;

                var injuryItemList = new List<string>();
                var actionTakenItemList = new List<string>();
                var incidentWaysItemList = new List<string>();
                var incidentResultItemList = new List<string>();

                // The foreach loops here throw on a null list, which sends control to the catch
                // below; an empty list yields an empty picker.
                var locationList = ApplicationContext.AccidentLocations;
                foreach (var location in locationList)
                    injuryItemList.Add(location.LocationName);
                LocationItemSource = injuryItemList;
                AccidentLocations = locationList;

                var actionTakenLsit = ApplicationContext.Actions;
                foreach (var action in actionTakenLsit)
                    actionTakenItemList.Add(action.Name);
                ActionTakenItemSource = actionTakenItemList;
                Actions = actionTakenLsit;

                // Incident way names fill InjuryItemSource rather than a list named after incident
                // ways; the view binds to that property name.
                var incidentWays = ApplicationContext.IncidentWays;
                foreach (var incidentWay in incidentWays)
                    incidentWaysItemList.Add(incidentWay.Name);
                InjuryItemSource = incidentWaysItemList;
                IncidentWays = incidentWays;

                // results is kept in a local as well as in IncidentResultOf; the InjuryResult
                // lookup below uses the local.
                var results = ApplicationContext.IncidentResultOf;
                foreach (var result in results)
                    incidentResultItemList.Add(result.Name);
                InjuryResultItemSource = incidentResultItemList;
                IncidentResultOf = results;

                var interventions = new List<string>();
                var medicalInterventions = ApplicationContext.MedicalInterventionsList;
                foreach (var intervention in medicalInterventions)
                    interventions.Add(intervention.Name);
                MedicalInterventions = interventions;
                MedicalInterventionsList = medicalInterventions;

                // Detail fields and radio images load only for an IncidentAccident incident with a
                // non-null DTO. A null _incidentModel makes the ?. comparison false, which
                // short-circuits before IncidentAccidentDto is read; any other kind leaves every
                // detail null and every radio unchecked.
                if (_incidentModel?.IncidentDashboardEnum == IncidentDashboardEnum.IncidentAccident && _incidentModel.IncidentAccidentDto != null)
                {
                    var localIncident = _incidentModel.IncidentAccidentDto;
                    // .Date drops the time part, and ToString() uses the current culture's default
                    // format, so the string still carries a midnight time. A null date gives a
                    // null string.
                    DateOfInjury = localIncident.DateOfIncident?.Date.ToString();
                    TimeOfInjury = localIncident.HourOfIncident.ToString() + ":" + localIncident.MinuteOfIncident.ToString();
                    PersonHurt = localIncident.CauseOfInjury?.Cause;
                    // Ids are resolved to names by a linear search of the lookup lists; an id with
                    // no match, or a null id, gives a null name.
                    ActionTaken = Actions?.FirstOrDefault(x => x.Id == localIncident.ActionTakenId)?.Name;
                    // Matches IncidentWayId against the IncidentResultOf list, not against
                    // IncidentWays.
                    InjuryResult = results != null ? results.FirstOrDefault(x => x.Id == localIncident.IncidentWayId)?.Name : null;
                    Location = AccidentLocations?.FirstOrDefault(x => x.Id == localIncident.IncidentLocationId)?.LocationName;
                    DetailsOfInjury = localIncident.Details;
                    MedicalTime = localIncident.HourWhenMedicalActionRequested.ToString() + ":" + localIncident.MinuteWhenMedicalActionRequested.ToString();
                    MedicalIntervention = medicalInterventions != null ? medicalInterventions.FirstOrDefault(x => x.Id == localIncident.MedicalIntervention)?.Name : null;
                    DateOfTransfered = localIncident.DateTransferedToHospital?.Date.ToString();
                    TimeTransferedToHospital = localIncident.HourTransferedToHospital.ToString() + ":" + localIncident.MinuteTransferedToHospital.ToString();
                    OutCome = localIncident.IncidentOutcome;
                    DatePersonContacted = localIncident.ContactedDate?.Date.ToString();
                    ContactedTime = localIncident.HourContactedTime.ToString() + ":" + localIncident.MinuteContactedTime.ToString();
                    PersonContacted = localIncident.ContactedName;
                    PhoneNumber = localIncident.ContactedPhone;
                    WitnessName = localIncident.WitnessName;
                    // Posted to the main thread because this method runs on a pool thread and the
                    // callbacks may touch views. Both calls only queue work; they run after the
                    // values above are already set.
                    Device.BeginInvokeOnMainThread(() => { _refreshIncidentDateAndTime?.Invoke(); });
                    Device.BeginInvokeOnMainThread(() => { _refreshTransferedDateAndTime?.Invoke(); });

                    // Each stored answer is tri-state. true checks the Yes image, false checks the
                    // No image, and null matches neither branch, so both images keep the unchecked
                    // defaults. Only the witness and contacted answers also set a visibility flag.
                    if (localIncident.IsIncidentWitnessed  is  bool localIsWitnessed && localIsWitnessed == true)
                    {
                        YesRadioButton = "checkradio.png";
                        WitnessNameVisible = true;
                    }
                    else if (localIncident.IsIncidentWitnessed  is  bool localIsNotWitnessed && localIsNotWitnessed == false)
                    {
                        NoRadioButton = "checkradio.png";
                        WitnessNameVisible = false;
                    }

                    if (localIncident.IsSomeoneContacted  is  bool localIsSomeoneContacted && localIsSomeoneContacted == true)
                    {
                        ContactedYesRadio = "checkradio.png";
                        ContactedDetailsVisibility = true;
                    }
                    else if (localIncident.IsSomeoneContacted  is  bool localIsSomeoneNotContacted && localIsSomeoneNotContacted == false)
                    {
                        ContactedNoRadio = "checkradio.png";
                        ContactedDetailsVisibility = false;
                    }

                    if (localIncident.RecurrenceInLocation  is  bool localLocationYesRadio && localLocationYesRadio==true)
                        RecurrenceLocationYesRadio = "checkradio.png";
                    else if (localIncident.RecurrenceInLocation  is  bool localLocationNoRadio && localLocationNoRadio == false)
                        RecurrenceLocationNoRadio = "checkradio.png";

                    if (localIncident.RecurrenceInTime  is  bool localTimeYesRadio && localTimeYesRadio == true)
                        RecurrenceTimeYesRadio = "checkradio.png";
                    else if (localIncident.RecurrenceInTime  is  bool localTimeNoRadio && localTimeNoRadio == false)
                        RecurrenceTimeNoRadio = "checkradio.png";

                    if (localIncident.RecurrenceInType  is  bool localTypeYesRadio && localTypeYesRadio == true)
                        RecurrenceTypeYesRadio = "checkradio.png";
                    else if (localIncident.RecurrenceInType  is  bool localTypeNoRadio && localTypeNoRadio == false)
                        RecurrenceTypeNoRadio = "checkradio.png";

                    if (localIncident.RiskAssessmentCompleted  is  bool localCompletedYesRadio && localCompletedYesRadio == true)
                        CompletedYesRadio = "checkradio.png";
                    else if (localIncident.RiskAssessmentCompleted   is  bool localCompletedNoRadio && localCompletedNoRadio == false)
                        CompletedNoRadio = "checkradio.png";

                    if (localIncident.IsBelongUsedAtHome  is  bool localBelongToHomeYesRadio && localBelongToHomeYesRadio == true)
                        BelongToHomeYesRadio = "checkradio.png";
                    else if (localIncident.IsBelongUsedAtHome  is  bool localBelongToHomeNoRadio && localBelongToHomeNoRadio == false)
                        BelongToHomeNoRadio = "checkradio.png";

                    if (localIncident.IsBelongCoordinatorAdvised  is  bool localAdvisedYesRadio && localAdvisedYesRadio == true)
                        AdvisedYesRadio = "checkradio.png";
                    else if (localIncident.IsBelongCoordinatorAdvised  is  bool localAdvisedNoRadio && localAdvisedNoRadio == false)
                        AdvisedNoRadio = "checkradio.png";

                    if (localIncident.IsCarePlanReviewed  is  bool localReviewedYesRadio && localReviewedYesRadio == true)
                        ReviewdYesRadio = "checkradio.png";
                    else if (localIncident.IsCarePlanReviewed  is  bool localReviewedNoRadio && localReviewedNoRadio == false)
                        ReviewdNoRadio = "checkradio.png";

                    if (localIncident.IsAdmissionToHospitalCreated  is  bool localAdmissionYesRadio && localAdmissionYesRadio == true)
                        AdmissionYesRadio = "checkradio.png";
                    else if (localIncident.IsAdmissionToHospitalCreated  is  bool localAdmissionNoRadio && localAdmissionNoRadio == false)
                        AdmissionNoRadio = "checkradio.png";

                }
                // Reached only if every step above succeeded; the catch below does the matching
                // decrement otherwise.
                BusyCounter--;
            }
            catch (Exception e)
            {
                // Logged and swallowed; the caller started this task with Task.Run and never
                // awaits it, so an exception would not reach any caller.
                LoggingManager.Error(e);
                BusyCounter--;
            }
        }

        #region Commands Handler
        /// <summary>
        /// Updates the images and hides the witness name field first, so the screen changes at
        /// once. The save is async void and returns at its first await, so IsIncidentWitnessed is
        /// set before the write completes and whether the save succeeds or fails.
        /// </summary>
        private void NoCommandHandler()
        {
            NoRadioButton = "checkradio.png";
            YesRadioButton = "uncheckradio.png";
            WitnessNameVisible = false;
            // Only IsIncidentWitnessed is set in this DTO, so it reaches the IsIncidentWitnessed
            // branch of SaveCommandHandler's chain; every earlier branch tests a null or unset
            // field.
            SaveCommandHandler(new IncidentAccidentDto()
            {
                IsIncidentWitnessed = false,
            });
            IsIncidentWitnessed = false;
        }
        /// <summary>
        /// Switches from the one-line name to the full user details.
        /// </summary>
        private void ShowDetailsCommandHandler()
        {
            NameVisible = false;
            UserDetailsVisibility = true;
        }

        private void HideDetailsCommandHandler()
        {
            UserDetailsVisibility = false;
            NameVisible = true;
        }

        /// <summary>
        /// Same steps as NoCommandHandler with the values reversed: checks Yes, shows the witness
        /// name field, saves true, then sets IsIncidentWitnessed.
        /// </summary>
        private void YesCommandHandler()
        {
            NoRadioButton = "uncheckradio.png";
            YesRadioButton = "checkradio.png";
            WitnessNameVisible = true;
            SaveCommandHandler(new IncidentAccidentDto()
            {
                IsIncidentWitnessed = true,
            });
            IsIncidentWitnessed = true;
        }
        /// <summary>
        /// Shows the download section, which is tied to IsNotificationVisible.
        /// </summary>
        private void ImageFiveCommandHandler()
        {
            RefreshImages(IncidentTabsEnum.Download);
        }
        /// <summary>
        /// Switches to the workflow tab at once, then loads reviewers and workflow history. async
        /// void is needed by the parameterless command; errors are logged and the tab stays
        /// selected with whatever lists were loaded before the failure.
        /// </summary>
        private async void ImageFourCommandHandler()
        {
            try
            {
                RefreshImages(IncidentTabsEnum.WorkFlow);
                // Reviewers load when the list is null, which is the case on the first visit, or
                // when the list is empty and the record has a positive Id; a non-empty list is
                // reused on later visits.
                if (Reviewers == null || (Reviewers.Count <= 0 && _incidentModel.Id > 0))
                {
                    // A null or empty reply still assigns an empty name list, so Reviewers becomes
                    // non-null and the next visit only reloads it when the Id is positive.
                    var reviewersList = await IncidentManagementService.Instance.GetReviewes(_incidentModel.HomeId);
                    var reviewers = new List<string>();
                    if (reviewersList != null && reviewersList.Count > 0)
                    {
                        foreach (var reviewer in reviewersList)
                        {
                            reviewers.Add(reviewer.FullName);
                        }
                    }
                    Reviewers = reviewers;
                    ReviewersList = reviewersList;
                }
                List<IncidentManagementWorkflow> workflowList;
                // Workflow history comes from IncidentManagementService only when the network
                // check passes and the record has a positive Id; otherwise it is read from
                // GetWorkFlowFromLocal by Id and IdGuid.
                if (NetworkConnectionIdentifier.NetworkConnectionStatus() && _incidentModel.Id > 0)
                {
                    workflowList = await IncidentManagementService.Instance.GetWorkFlow("Incident/Accident Form",
                    _incidentModel.Id);
                }
                else
                {
                    // The local lookup is given both Id and IdGuid, so records that have no
                    // positive Id can still be matched.
                    workflowList =
                        await IncidentAccidentService.Instance.GetWorkFlowFromLocal("Incident/Accident Form", _incidentModel.Id, _incidentModel.IdGuid);
                }
                var workFlows = new List<WorkflowModel>();
                // A null workflowList throws here and is caught below, leaving Workflows
                // unchanged.
                foreach (var workflowModel in workflowList)
                {
                    var workflow = new WorkflowModel
                    {
                        Title = workflowModel.CreatedBy?.FirstName + " created " + workflowModel.FormName,
                        Status = workflowModel.State?.Name,
                        Color = GetColor(workflowModel.State?.Color),
                        Date = GetFormattedDate(workflowModel.CreatedAt),
                        Comments = !string.IsNullOrEmpty(workflowModel.Comment) ? workflowModel.Comment : "No comments"
                    };
                    // The first test is implied by the second, so this hides the send button only
                    // when the status is exactly "Under review". For example, statuses "Submitted"
                    // then "Under review" end hidden, but "Under review" then "Submitted" end
                    // visible.
                    if (workflow.Status != "Submitted" && workflow.Status == "Under review")
                    {
                        IsSendReviewVisible = false;
                    }
                    else
                    {
                        IsSendReviewVisible = true;
                    }
                    workFlows.Add(workflow);
                }

                // Replaced in one assignment after all rows are built, so the view never sees a
                // partly filled list.
                Workflows = workFlows;
            }
            catch (Exception exception)
            {
                LoggingManager.Error(exception);
            }
        }

        /// <summary>
        /// Formats a workflow date as day without leading zero, abbreviated month name and
        /// four-digit year, using the current culture's month names. A null date gives "Not
        /// provided".
        /// </summary>
        private string GetFormattedDate(DateTimeOffset? date)
        {
            try
            {
                return date?.ToString("d MMM yyyy") ?? "Not provided";
            }
            catch (Exception e)
            {
                LoggingManager.Error(e);
                // On a formatting exception the row's Date becomes null instead of text, and the
                // error is logged.
                return null;
            }
        }

        /// <summary>
        /// Maps a workflow state colour name to a Xamarin.Forms Color. The comparison is exact and
        /// case-sensitive, so "Blue" or "BLUE" falls through to orange, as do null, empty and
        /// unknown names. "green" gives ForestGreen, not Color.Green.
        /// </summary>
        private Color GetColor(string color)
        {
           if(string.IsNullOrEmpty(color))
               return Color.Orange;
           if (color == "blue")
               return Color.Blue;
           if (color == "green")
               return Color.ForestGreen;
           if (color == "purple")
               return Color.Purple;
           if (color == "orange")
               return Color.Orange;
           return Color.Orange;
        }

        private void ImageThreeCommandHandler()
        {
            RefreshImages(IncidentTabsEnum.Admission);
        }
        private void ImageTwoCommandHandler()
        {
            RefreshImages(IncidentTabsEnum.PersonsInformed);
        }
        private void ImageOneCommandHanlder()
        {
            RefreshImages(IncidentTabsEnum.InjuryDetails);
        }
        /// <summary>
        /// The six handler pairs below have the same shape as the witness pair: swap the two
        /// images, save the single answer, then store it in the matching bool? property while the
        /// save is still running.
        /// </summary>
        private void RecurrenceTypeYesCommandHandler()
        {
            RecurrenceTypeNoRadio = "uncheckradio.png";
            RecurrenceTypeYesRadio = "checkradio.png";
            SaveCommandHandler(new IncidentAccidentDto()
            {
                RecurrenceInType = true,
            });
            RecurrenceInType = true;
        }

        private void RecurrenceTypeNoCommandHandler()
        {
            RecurrenceTypeNoRadio = "checkradio.png";
            RecurrenceTypeYesRadio = "uncheckradio.png";
            SaveCommandHandler(new IncidentAccidentDto()
            {
                RecurrenceInType = false,
            });

            RecurrenceInType = false;
        }
        private void RecurrenceTimeYesCommandHandler()
        {
            RecurrenceTimeNoRadio = "uncheckradio.png";
            RecurrenceTimeYesRadio = "checkradio.png";
            SaveCommandHandler(new IncidentAccidentDto()
            {
                RecurrenceInTime = true,
            });

            RecurrenceInTime = true;

        }

        private void RecurrenceTimeNoCommandHandler()
        {
            RecurrenceTimeNoRadio = "checkradio.png";
            RecurrenceTimeYesRadio = "uncheckradio.png";
            SaveCommandHandler(new IncidentAccidentDto()
            {
                RecurrenceInTime = false,
            });

            RecurrenceInTime = false;
        }
        private void RecurrenceLocationYesCommandHandler()
        {
            RecurrenceLocationNoRadio = "uncheckradio.png";
            RecurrenceLocationYesRadio = "checkradio.png";
            SaveCommandHandler(new IncidentAccidentDto()
            {
                RecurrenceInLocation = true,
            });

            RecurrenceInLocation = true;

        }
        private void RecurrenceLocationNoCommandHandler()
        {
            RecurrenceLocationNoRadio = "checkradio.png";
            RecurrenceLocationYesRadio = "uncheckradio.png";
            SaveCommandHandler(new IncidentAccidentDto()
            {
                RecurrenceInLocation = false,
            });

            RecurrenceInLocation = false;
        }

        /// <summary>
        /// The contacted pair changes the images and the contact details visibility and saves
        /// IsSomeoneContacted; no bool? property in this class is set from this answer.
        /// </summary>
        private void ContactedYesCommandHandler()
        {
            ContactedYesRadio = "checkradio.png";
            ContactedNoRadio = "uncheckradio.png";
            ContactedDetailsVisibility = true;
            SaveCommandHandler(new IncidentAccidentDto()
            {
                IsSomeoneContacted = true,
            });
        }
        private void ContactedNoCommandHandler()
        {
            ContactedYesRadio = "uncheckradio.png";
            ContactedNoRadio = "checkradio.png";
            ContactedDetailsVisibility = false;
            SaveCommandHandler(new IncidentAccidentDto()
            {
                IsSomeoneContacted = false,
            });
        }

        private void AdmissionNoCommandHandler()
        {
            AdmissionYesRadio = "uncheckradio.png";
            AdmissionNoRadio = "checkradio.png";
            SaveCommandHandler(new IncidentAccidentDto()
            {
                IsAdmissionToHospitalCreated = false,
            });
            IsAdmissionToHospitalCreated = false;
        }

        private void AdmissionYesCommandHandler()
        {
            AdmissionYesRadio = "checkradio.png";
            AdmissionNoRadio = "uncheckradio.png";
            SaveCommandHandler(new IncidentAccidentDto()
            {
                IsAdmissionToHospitalCreated = true
            });

            IsAdmissionToHospitalCreated = true;
        }

        private void ReviewdNoCommandHandler()
        {
            ReviewdYesRadio = "uncheckradio.png";
            ReviewdNoRadio = "checkradio.png";
            SaveCommandHandler(new IncidentAccidentDto()
            {
                IsCarePlanReviewed = false
            });

            IsCarePlanReviewed = false;
        }

        private void ReviewdYesCommandHandler()
        {
            ReviewdYesRadio = "checkradio.png";
            ReviewdNoRadio = "uncheckradio.png";
            SaveCommandHandler(new IncidentAccidentDto()
            {
                IsCarePlanReviewed = true
            });

            IsCarePlanReviewed = true;
        }

       

        private void AdvisedYesCommandHandler()
        {
            AdvisedYesRadio = "checkradio.png";
            AdvisedNoRadio = "uncheckradio.png";
            SaveCommandHandler(new IncidentAccidentDto()
            {
                IsBelongCoordinatorAdvised = true
            });

            IsBelongCoordinatorAdvised = true;

        }

        private void AdvisedNoCommandHandler()
        {
            AdvisedYesRadio = "uncheckradio.png";
            AdvisedNoRadio = "checkradio.png";
            SaveCommandHandler(new IncidentAccidentDto()
            {
                IsBelongCoordinatorAdvised = false
            });

            IsBelongCoordinatorAdvised = false;

        }

        /// <summary>
        /// The saved field is IsBelongUsedAtHome, while the property set afterwards is
        /// IsBelongtoHome.
        /// </summary>
        private void BelongToHomeYesCommandHanlder()
        {
            BelongToHomeNoRadio = "uncheckradio.png";
            BelongToHomeYesRadio = "checkradio.png";
            SaveCommandHandler(new IncidentAccidentDto()
            {
                IsBelongUsedAtHome = true
            });

            IsBelongtoHome = true;
        }

        private void BelongToHomeNoCommandHandler()
        {
            BelongToHomeNoRadio = "checkradio.png";
            BelongToHomeYesRadio = "uncheckradio.png";
            SaveCommandHandler(new IncidentAccidentDto()
            {
                IsBelongUsedAtHome = false
            });

            IsBelongtoHome = false;
        }

        /// <summary>
        /// The saved field is RiskAssessmentCompleted, while the property set afterwards is
        /// RiskAssessment.
        /// </summary>
        private void CompletedYesCommandHandler()
        {
            CompletedYesRadio = "checkradio.png";
            CompletedNoRadio = "uncheckradio.png";
            SaveCommandHandler(new IncidentAccidentDto()
            {
                RiskAssessmentCompleted = true
            });

            RiskAssessment = true;
        }

        private void CompletedNoCommandHandler()
        {
            CompletedNoRadio = "checkradio.png";
            CompletedYesRadio = "uncheckradio.png";
            SaveCommandHandler(new IncidentAccidentDto()
            {
                RiskAssessmentCompleted = false
            });

           RiskAssessment = false;

        }

        /// <summary>
        /// Saves one field of the incident. It starts from a DTO carrying only Id and IdGuid and
        /// copies across the first field of the argument that is set, testing the fields in the
        /// order below, then calls AddOrUpdateIncidentAccident and shows a toast. async void:
        /// callers cannot await it or see its errors.
        /// </summary>
        public async void SaveCommandHandler(IncidentAccidentDto incidentAccidentDto)
        {
            try
            {
                // Id and IdGuid identify which record AddOrUpdateIncidentAccident updates;
                // everything else starts null, so the service gets a DTO with exactly one answer
                // set at most.
                var dto = new IncidentAccidentDto
                {
                    Id = _incidentModel.Id,
                    IdGuid = _incidentModel.IdGuid
                };
                // An else-if chain, so only one field is copied. If the argument sets both
                // CauseOfInjuryId and WitnessName, only CauseOfInjuryId is sent; if it sets none
                // of these fields, the DTO goes out with just Id and IdGuid. Strings count as set
                // when not null, so an empty string is sent.
                if (incidentAccidentDto.CauseOfInjuryId.HasValue)
                {
                    dto.CauseOfInjuryId = incidentAccidentDto.CauseOfInjuryId;
                }
                else if (incidentAccidentDto.IncidentWayId.HasValue)
                {
                    dto.IncidentWayId = incidentAccidentDto.IncidentWayId;
                }
                else if (incidentAccidentDto.IncidentLocationId.HasValue)
                {
                    dto.IncidentLocationId = incidentAccidentDto.IncidentLocationId;
                }
                else if (incidentAccidentDto.IsIncidentWitnessed.HasValue)
                {
                    dto.IsIncidentWitnessed = incidentAccidentDto.IsIncidentWitnessed;
                }
                else if (incidentAccidentDto.WitnessName != null)
                {
                    dto.WitnessName = incidentAccidentDto.WitnessName;
                }
                else if (incidentAccidentDto.DateOfIncident.HasValue)
                {
                    dto.DateOfIncident = incidentAccidentDto.DateOfIncident;
                }
                else if (incidentAccidentDto.HourOfIncident.HasValue)
                {
                    dto.HourOfIncident = incidentAccidentDto.HourOfIncident;
                }
                else if (incidentAccidentDto.MinuteOfIncident.HasValue)
                {
                    dto.MinuteOfIncident = incidentAccidentDto.MinuteOfIncident;
                }
                else if (incidentAccidentDto.IsSomeoneContacted.HasValue)
                {
                    dto.IsSomeoneContacted = incidentAccidentDto.IsSomeoneContacted;
                }
                else if (incidentAccidentDto.ContactedName != null)
                {
                    dto.ContactedName = incidentAccidentDto.ContactedName;
                }
                else if (incidentAccidentDto.ContactedPhone != null)
                {
                    dto.ContactedPhone = incidentAccidentDto.ContactedPhone;
                }
                else if (incidentAccidentDto.ContactedDate.HasValue)
                {
                    dto.ContactedDate = incidentAccidentDto.ContactedDate;
                }
                else if (incidentAccidentDto.HourContactedTime.HasValue)
                {
                    dto.HourContactedTime = incidentAccidentDto.HourContactedTime;
                }
                else if (incidentAccidentDto.MinuteContactedTime.HasValue)
                {
                    dto.MinuteContactedTime = incidentAccidentDto.MinuteContactedTime;
                }
                else if (incidentAccidentDto.RecurrenceInLocation.HasValue)
                {
                    dto.RecurrenceInLocation = incidentAccidentDto.RecurrenceInLocation;
                }
                else if (incidentAccidentDto.RecurrenceInTime.HasValue)
                {
                    dto.RecurrenceInTime = incidentAccidentDto.RecurrenceInTime;
                }
                else if (incidentAccidentDto.RecurrenceInType.HasValue)
                {
                    dto.RecurrenceInType = incidentAccidentDto.RecurrenceInType;
                }
                else if (incidentAccidentDto.ActionTakenId.HasValue)
                {
                    dto.ActionTakenId = incidentAccidentDto.ActionTakenId;
                }
                else if (incidentAccidentDto.Details != null)
                {
                    dto.Details = incidentAccidentDto.Details;
                }
                else if (incidentAccidentDto.IncidentOutcome != null)
                {
                    dto.IncidentOutcome = incidentAccidentDto.IncidentOutcome;
                }
                else if (incidentAccidentDto.IsNotificationRequired.HasValue)
                {
                    dto.IsNotificationRequired = incidentAccidentDto.IsNotificationRequired;
                }
                else if (incidentAccidentDto.IsCCGNotificationRequired.HasValue)
                {
                    dto.IsCCGNotificationRequired = incidentAccidentDto.IsCCGNotificationRequired;
                }
                else if (incidentAccidentDto.IsAdmissionToHospitalCreated.HasValue)
                {
                    dto.IsAdmissionToHospitalCreated = incidentAccidentDto.IsAdmissionToHospitalCreated;
                }
                else if (incidentAccidentDto.HourWhenMedicalActionRequested.HasValue)
                {
                    dto.HourWhenMedicalActionRequested = incidentAccidentDto.HourWhenMedicalActionRequested;
                }
                else if (incidentAccidentDto.MinuteWhenMedicalActionRequested.HasValue)
                {
                    dto.MinuteWhenMedicalActionRequested = incidentAccidentDto.MinuteWhenMedicalActionRequested;
                }
                else if (incidentAccidentDto.MedicalIntervention.HasValue)
                {
                    dto.MedicalIntervention = incidentAccidentDto.MedicalIntervention;
                }
                else if (incidentAccidentDto.DateTransferedToHospital.HasValue)
                {
                    dto.DateTransferedToHospital = incidentAccidentDto.DateTransferedToHospital;
                }
                else if (incidentAccidentDto.HourTransferedToHospital.HasValue)
                {
                    dto.HourTransferedToHospital = incidentAccidentDto.HourTransferedToHospital;
                }
                else if (incidentAccidentDto.MinuteTransferedToHospital.HasValue)
                {
                    dto.MinuteTransferedToHospital = incidentAccidentDto.MinuteTransferedToHospital;
                }
                else if (incidentAccidentDto.IsBelongUsedAtHome.HasValue)
                {
                    dto.IsBelongUsedAtHome = incidentAccidentDto.IsBelongUsedAtHome;
                }
                else if (incidentAccidentDto.IsBelongCoordinatorAdvised.HasValue)
                {
                    dto.IsBelongCoordinatorAdvised = incidentAccidentDto.IsBelongCoordinatorAdvised;
                }
                else if (incidentAccidentDto.RiskAssessmentCompleted.HasValue)
                {
                    dto.RiskAssessmentCompleted = incidentAccidentDto.RiskAssessmentCompleted;
                }
                else if (incidentAccidentDto.IsCarePlanReviewed.HasValue)
                {
                    dto.IsCarePlanReviewed = incidentAccidentDto.IsCarePlanReviewed;
                }
                // A throw from the save skips the toast and is logged below, so the toast appears
                // only after a save returns without error.
                await
                    IncidentAccidentService.Instance.AddOrUpdateIncidentAccident(dto);
                // Awaited after the save, so the toast follows the write.
                await ShowToaster();
            }
            catch (Exception ex)
            {
                // The exception is logged and not rethrown, and the radio images already changed
                // by the calling handler stay as the user set them.
                LoggingManager.Error(ex);
            }
        }
    
        /// <summary>
        /// Submits the form for review and shows the updated history. Records without a positive Id
        /// only get a message asking the user to sync, because the workflow is keyed by FormId,
        /// which needs a real record id.
        /// </summary>
        private async void SendForReviewCommandHandler()
        {
            try
            {
                // -1 is treated as "no reviewer chosen", and nothing happens in that case. The
                // field starts at -1.
                if (Reviewer != -1)
                {
                    // A positive Id is taken to mean the record exists with an id that the
                    // workflow change can reference; 0 or a negative value takes the else branch.
                    if (_incidentModel.Id > 0)
                    {
                        // CreatedAt uses the device's local time with its offset; FormName must
                        // match the name GetWorkFlow is called with in ImageFourCommandHandler, or
                        // the history would not include this entry.
                        var workflow = new IncidentManagementWorkflow()
                        {
                            PersonId = Reviewer,
                            Comment = Comment,
                            CreatedAt = DateTimeOffset.Now,
                            FormId = _incidentModel.Id,
                            FormName = "Incident/Accident Form",
                            StateId = 2
                        };
                        // Returns the form's workflow list, which replaces Workflows; a null reply
                        // throws in the loop and is logged, leaving the earlier list in place.
                        var workFlowList = await IncidentManagementService.Instance.ChangeWorkflowState(workflow);
                        var workFlows = new List<WorkflowModel>();
                        foreach (var workflowModel in workFlowList)
                        {
                            var workflowItem = new WorkflowModel
                            {
                                Title = workflowModel.CreatedBy?.FirstName + " created " + workflowModel.FormName,
                                Status = workflowModel.State?.Name,
                                Color = GetColor(workflowModel.State?.Color),
                                Date = GetFormattedDate(workflowModel.CreatedAt),
                                Comments = !string.IsNullOrEmpty(workflowModel.Comment) ? workflowModel.Comment : "No comments"
                            };
                            // Same rule as in ImageFourCommandHandler: the last row decides, and
                            // only an exact "Under review" status hides the button.
                            if (workflowItem.Status != "Submitted" && workflowItem.Status == "Under review")
                            {
                                IsSendReviewVisible = false;
                            }
                            else
                            {
                                IsSendReviewVisible = true;
                            }
                            workFlows.Add(workflowItem);
                        }

                        Workflows = workFlows;
                    }
                    else
                    {
                        // Shown on the non-positive Id path; no workflow call is made and the
                        // lists stay unchanged.
                        await Helper.InformUser("This is new form, please sync before submitting for review.");
                    }
                }
              

            }
            catch (Exception e)
            {
                LoggingManager.Error(e);
                // The exception is logged and not rethrown. Because this is an async void handler,
                // a rethrow would surface on the synchronisation context rather than to a caller.
            }
        }
        #endregion
        /// <summary>
        /// Shows a short success toast through the platform IToastNotificator from
        /// DependencyService. If the service is not registered or Notify throws, the error is
        /// logged and the save is still treated as done.
        /// </summary>
        private async Task ShowToaster()
        {
            try
            {
                // DelayUntil puts the notification one second after the call.
                await DependencyService.Get<Plugin.Toasts.IToastNotificator>().Notify(new Plugin.Toasts.NotificationOptions
                {
                    Title = "Success",
                    Description = "Incident report updated !",
                    DelayUntil = DateTime.Now.AddSeconds(1)
                });
            }
            catch (Exception exception)
            {
                LoggingManager.Error(exception);
            }
        }

        #region Private Methods
        /// <summary>
        /// Sets all five tab images and all five section flags for the chosen tab, so switching
        /// tabs leaves no earlier selection behind. An enum value without a case changes nothing.
        /// </summary>
        private void RefreshImages(IncidentTabsEnum incidentTabsenum)
        {
            switch (incidentTabsenum)
            {
                // Only this case mirrors the startup state from SetDefaultValues plus the section
                // flags.
                case IncidentTabsEnum.InjuryDetails:
                {
                    ImageOne = "selectedinjury.png";
                    ImageTwo = "unselectedperson.png";
                    ImageThree = "unselectedhospital.png";
                    ImageFour = "unselectedworkflow.png";
                    ImageFive = "unselecetddownload.png";
                    IsInjuryDetailsVisible = true;
                    IsPersonsInformedVisible = false;
                    IsAdmissionVisible = false;
                    IsMedicalVisible = false;
                    IsNotificationVisible = false;
                    break;
                }
                case IncidentTabsEnum.PersonsInformed:
                {
                    ImageOne = "unselectedinjury.png";
                    ImageTwo = "selecetdperson.png";
                    ImageThree = "unselectedhospital.png";
                    ImageFour = "unselectedworkflow.png";
                    ImageFive = "unselecetddownload.png";
                    IsInjuryDetailsVisible = false;
                    IsPersonsInformedVisible = true;
                    IsAdmissionVisible = false;
                    IsMedicalVisible = false;
                    IsNotificationVisible = false;
                    break;
                }
                case IncidentTabsEnum.Admission:
                {
                    ImageOne = "unselectedinjury.png";
                    ImageTwo = "unselectedperson.png";
                    ImageThree = "selectedhospital.png";
                    ImageFour = "unselectedworkflow.png";
                    ImageFive = "unselecetddownload.png";
                    IsInjuryDetailsVisible = false;
                    IsPersonsInformedVisible = false;
                    IsAdmissionVisible = true;
                    IsMedicalVisible = false;
                    IsNotificationVisible = false;
                    break;
                }
                // The workflow tab turns on IsMedicalVisible; the history and reviewer controls
                // are bound to that flag.
                case IncidentTabsEnum.WorkFlow:
                {
                    ImageOne = "unselectedinjury.png";
                    ImageTwo = "unselectedperson.png";
                    ImageThree = "unselectedhospital.png";
                    ImageFour = "selectedworkflow.png";
                    ImageFive = "unselecetddownload.png";
                    IsInjuryDetailsVisible = false;
                    IsPersonsInformedVisible = false;
                    IsAdmissionVisible = false;
                    IsMedicalVisible = true;
                    IsNotificationVisible = false;
                    break;
                }
                // The download tab turns on IsNotificationVisible.
                case IncidentTabsEnum.Download:
                {
                    ImageOne = "unselectedinjury.png";
                    ImageTwo = "unselectedperson.png";
                    ImageThree = "unselectedhospital.png";
                    ImageFour = "unselectedworkflow.png";
                    ImageFive = "selecetddownload.png";
                    IsInjuryDetailsVisible = false;
                    IsPersonsInformedVisible = false;
                    IsAdmissionVisible = false;
                    IsMedicalVisible = false;
                    IsNotificationVisible = true;
                    break;
                }
            }
        }

        /// <summary>
        /// Starting state before any data arrives: all twenty radio images unchecked, the first tab
        /// image selected, the injury section and short name line shown. InitializeData then only
        /// checks images for answers that are true or false.
        /// </summary>
        private void SetDefaultValues()
        {
            IsInjuryDetailsVisible = true;
            NameVisible = true;
            YesRadioButton = "uncheckradio.png";
            NoRadioButton = "uncheckradio.png";
            ContactedYesRadio = "uncheckradio.png";
            ContactedNoRadio = "uncheckradio.png";
            RecurrenceLocationNoRadio = "uncheckradio.png";
            RecurrenceLocationYesRadio = "uncheckradio.png";
            RecurrenceTimeNoRadio = "uncheckradio.png";
            RecurrenceTimeYesRadio = "uncheckradio.png";
            RecurrenceTypeNoRadio = "uncheckradio.png";
            RecurrenceTypeYesRadio = "uncheckradio.png";
            AdmissionNoRadio = "uncheckradio.png";
            AdmissionYesRadio = "uncheckradio.png";
            ReviewdYesRadio = "uncheckradio.png";
            ReviewdNoRadio = "uncheckradio.png";
            AdvisedYesRadio = "uncheckradio.png";
            AdvisedNoRadio = "uncheckradio.png";
            BelongToHomeNoRadio = "uncheckradio.png";
            BelongToHomeYesRadio = "uncheckradio.png";
            CompletedYesRadio = "uncheckradio.png";
            CompletedNoRadio = "uncheckradio.png";
            ImageOne = "selectedinjury.png";
            ImageTwo = "unselectedperson.png";
            ImageThree = "unselectedhospital.png";
            ImageFour = "unselectedworkflow.png";
            ImageFive = "unselecetddownload.png";
        }
        #endregion
        #region Fields
        /// <summary>
        /// Backing fields for the bindable properties above; each setter writes its field and
        /// raises PropertyChanged with the property's name as a literal string, so renaming a
        /// property also needs that string updated.
        /// </summary>
        private string _yesRadio;
        private string _noRadio;
        private string _contactYesRadio;
        private string _contactNoRadio;
        private string _recurrenceYesRadio;
        /// <summary>
        /// Backs RecurrenceLocationNoRadio; _recurrenceYesRadio backs RecurrenceLocationYesRadio.
        /// </summary>
        private string _recurrenceRadio;
        private string _timeYesRadio;
        private string _timeNoRadio;
        private string  _typeYesRadio;
        private string _typeNoRadio;
        private string _admissionYesRadio;
        private string _admissionNoRadio;
        private string _completedYesRadio;
        private string _completedNoRadio;
        private string _belongToHomeYesRadio;
        private string _belongToHomeNoRadio;
        private string _advisedYesRadio;
        private string _advisedNoRadio;
        private string _reviewdYesRadio;
        private string _reviewdNoRadio;
        private string _imageOne ;
        private string _imageTwo;
        private string _imageThree;
        private string _imageFour;
        private string _imageFive;
        private string _user;
        private string _village;
        private string _room;
        private string _years;
        private string _dateOfBirth;
        private string _beganDate;
        private string _houseHold;
        private string _createdBy;
        private string _dateOfInjury;
        private string _timeOfInjury;
        private string _personHurt;
        private string _injuryResult;
        private string _location;
        private string _actionTaken;
        private string _detailsOfInjury;
        private string _outcome;
        private string _medicaltime;
        private string _medicalIntervention;
        private string _dateTransferedToHospital;
        private string _timeTransferedToHospital;
        private string _witnessName;
        private string _dateOfIncident;
        private string _dateOfPersonContacted;
        private string _personContacted;
        private string _phoneNumber;
        private string _contactedTime;
        private string _comment;
        private bool _isInjuryDetailsVisible;
        private bool _isPersonsInformedVisible;
        private bool _isAdmissionVisible;
        private bool _isMedicalVisible;
        private bool _isNotificationVisible;
        private bool _nameVisible;
        private bool _userDetailsVisibility;
        private bool _witnessNameVisibility;
        private bool? _isIncidentWitnessed;
        private bool? _recurrenceInLocation;
        private bool? _recurrenceInType;
        private bool? _recurrenceInTime;
        private bool? _isAdmissionToHospitalCreated;
        private bool? _isBelongToHome;
        private bool? _isBelongCoordinatorAdvised;
        private bool? _riskAssessment;
        private bool? _isCarePlanReviewed;
        private bool _contactedDetails;
        private bool _sendReviewVisible;
        private int? _causeOfInjuryId;
        private int? _incidentWayId;
        private int? _incidentLocationId;
        private int? _hoursOfIncident;
        private int? _minuteOfIncident;
        private int? _actionTakenId;
        private int? _hoursMedicalActionCreated;
        private int? _minuteMedicalActionCreated;
        private int? _medicalInterventionId;
        private int? _hoursPersonContacted;
        private int? _minPersonContacted;
        private int? _hoursTransferedToHospital;
        private int? _minuteTransferedToHospital;
        private List<string> _injuryItems;
        private List<string> _injuryResults;
        private List<string> _locations;
        private List<string> _actions;
        private List<string> _medicalInterventions;
        private List<string>  _reviewers;
        private List<WorkflowModel> _workflows;
        /// <summary>
        /// -1 marks that no reviewer has been chosen; SendForReviewCommandHandler does nothing
        /// while Reviewer holds this value.
        /// </summary>
        private int _reviewer = -1;
    }
    #endregion
}
