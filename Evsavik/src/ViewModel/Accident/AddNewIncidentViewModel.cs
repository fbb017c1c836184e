using Evsavik.Common.Enum;
using Evsavik.Controls;
using Evsavik.Dtos;
using Evsavik.Helpers;
using Evsavik.Models;
using Evsavik.Services;
using Evsavik.Services.Local;
using Evsavik.ViewModel.Base;
using Evsavik.Views.Accident;
using Plugin.Toasts;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace Evsavik.ViewModel.Accident
{
    public class AddNewIncidentViewModel : ViewModelBase
    {
        #region Private variables

        private string _yesRadio;
        private string _noRadio;
        private string _contactYesRadio;
        private string _contactNoRadio;
        private string _recurrenceYesRadio;
        private string _recurrenceRadio;
        private string _timeYesRadio;
        private string _timeNoRadio;
        private string _typeYesRadio;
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
        private string _notificationYesRadio;
        private string _notificationNoRadio;
        private string _notificationNRadio;
        private string _ccgYesRadio;
        private string _ccgNoRadio;
        private string _ccgNRadio;

        private string _imageOne;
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

        private string _dateOfPersonContacted;
        private string _personContacted;
        private string _phoneNumber;
        private string _dateOfTransferedToHospital;
        private string _witnessName;
        private string _dateOfIncident;

        private string _createdBy;
        private string _details;
        private string _outcome;
        private string _comment;

        private int? _causeOfInjuryId;
        private int? _incidentWayId;
        private int? _incidentLocationId;
        private int? _hoursPersonContacted;
        private int? _minPersonContacted;
        private int? _hoursOfIncident;
        private int? _minuteOfIncident;
        private int? _hoursMedicalActionCreated;
        private int? _minuteMedicalActionCreated;
        private int? _medicalInterventionId;
        private int? _hoursTransferedToHospital;
        private int? _minuteTransferedToHospital;

        private bool? _isSomeOneContacted;
        private bool? _recurrenceInLocation;
        private bool? _recurrenceInType;
        private bool? _recurrenceInTime;
        private int? _actionTakenId;
        private bool? _isAdmissionToHospitalCreated;
        private bool? _isBelongToHome;
        private bool? _isBelongCoordinatorAdvised;
        private bool? _riskAssessment;
        private bool? _isCarePlanReviewed;
        private bool? _isIncidentWitnessed;

        private bool _contactedDetails;
        private bool _witnessNameVisibility;
        private bool _sendReviewVisible;
        private bool _userDetailsVisibility;
        private bool _addUserVisibility;
        private bool _isCreateButtonVisible;
        private bool _isCreatedByVisible;
        private bool _isInjuryDetailsVisible;
        private bool _isPersonsInformedVisible;
        private bool _isAdmissionVisible;
        private bool _isMedicalVisible;
        private bool _isNotificationVisible;
        private bool _nameVisible;

        private List<string> _injuryItems;
        private List<string> _injuryResults;
        private List<string> _locations;
        private List<string> _actions;
        private List<string> _medicalInterventions;
        private List<string> _villages;
        private List<string> _users;
        private List<string> _reviewers;
        private List<WorkflowModel> _workflows;
        private int _reviewer;
        #endregion
        public AddNewIncidentViewModel()
        {
           
                                 
            UserDetailsVisibility = false;
            IsCreateButtonVisible = false;
            IsCreatedByVisible = false;
            AddUserVisibility = true;
            CreateNewReportCommand = new RelayCommand(CreateNewReportCommandHandler);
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
            NotificationYesCommand = new RelayCommand(NotificationYesCommandHandler);
            NotificationNoCommand = new RelayCommand(NotificationNoCommandHandler);
            NotificationCommand = new RelayCommand(NotificationCommandHandler);
            CcgYesCommand = new RelayCommand(CcgYesCommandHandler);
            CcgNoCommand = new RelayCommand(CcgNoCommandHandler);
            CcgNCommand = new RelayCommand(CcgNCommandHandler);
            SendForReviewCommand = new RelayCommand(SendForReviewCommandHandler);

            SetDefaultValues();
             // Defaults are set synchronously first so the radio and tab images bind before the
             // lists arrive. InitializeData then runs in the background without being awaited.
             Task.Run(InitializeData);
        }

        #region Command declaration
        public RelayCommand CreateNewReportCommand { get; set; }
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
        public RelayCommand ImageOneCommand { get; set; }
        public RelayCommand ImageTwoCommand { get; set; }
        public RelayCommand ImageThreeCommand { get; set; }
        public RelayCommand ImageFourCommand { get; set; }
        public RelayCommand ImageFiveCommand { get; set; }
        public RelayCommand ShowDetailsCommand { get; set; }
        public RelayCommand HideDetailsCommand { get; set; }
        public RelayCommand NotificationYesCommand { get; set; }
        public RelayCommand NotificationNoCommand { get; set; }
        public RelayCommand NotificationCommand { get; set; }
        public RelayCommand CcgYesCommand { get; set; }
        public RelayCommand CcgNoCommand { get; set; }
        public RelayCommand CcgNCommand { get; set; }
        public RelayCommand SendForReviewCommand { get; set; }
        #endregion


        public int IncidentId { get; set; }
        public string IncidentIdGuid { get; set; }
        public AddNewIncidentView AddNewIncidentView { get; set; }
        public List<Reviewer> ReviewersList { get; set; }
        public int Reviewer
        {
            get => _reviewer;
            set
            {
                _reviewer = value;
                OnPropertyChanged();
            }
        }

        public List<string> Villages
        {
            get => _villages;
            set
            {
                _villages = value;
                OnPropertyChanged();
            }
        }
        public List<string> Users
        {
            get => _users;
            set
            {
                _users = value;
                OnPropertyChanged();
            }
        }
        public int? CauseOfInjuryId
        {
            get => _causeOfInjuryId;
            set
            {
                _causeOfInjuryId = value;
                OnPropertyChanged();
            }
        }
        public int? IncidentWayId
        {
            get => _incidentWayId;
            set
            {
                _incidentWayId = value;
                OnPropertyChanged();
            }
        }
        public int? LocationId
        {
            get => _incidentLocationId;
            set
            {
                _incidentLocationId = value;
                OnPropertyChanged();
            }
        }

        public int? ActionTakenId
        {
            get => _actionTakenId;
            set
            {
                _actionTakenId = value;
                OnPropertyChanged();
            }
        }
       
        public bool? IsIncidentWitnessed
        {
            get => _isIncidentWitnessed;
            set
            {
                _isIncidentWitnessed = value;
                OnPropertyChanged();
            }
        }
        public bool? IsSomeOneContacted
        {
            get => _isSomeOneContacted;
            set
            {
                _isSomeOneContacted = value;
                OnPropertyChanged();
            }
        }
        public bool? RecurrenceInTime
        {
            get => _recurrenceInTime;
            set
            {
                _recurrenceInTime = value;
                OnPropertyChanged();
            }
        }
        public bool? RecurrenceInType
        {
            get => _recurrenceInType;
            set
            {
                _recurrenceInType = value;
                OnPropertyChanged();
            }
        }
        public bool? RecurrenceInLocation
        {
            get => _recurrenceInLocation;
            set
            {
                _recurrenceInLocation = value;
                OnPropertyChanged();
            }
        }
        public bool? IsBelongtoHome
        {
            get => _isBelongToHome;
            set
            {
                _isBelongToHome = value;
                OnPropertyChanged();
            }
        }
        public bool? IsBelongCoordinatorAdvised
        {
            get => _isBelongCoordinatorAdvised;
            set
            {
                _isBelongCoordinatorAdvised = value;
                OnPropertyChanged();
            }
        }
        public bool? RiskAssessment
        {
            get => _riskAssessment;
            set
            {
                _riskAssessment = value;
                OnPropertyChanged();
            }
        }
        public bool? IsCarePlanReviewed
        {
            get => _isCarePlanReviewed;
            set
            {
                _isCarePlanReviewed = value;
                OnPropertyChanged();
            }
        }
        public bool? IsAdmissionToHospitalCreated
        {
            get => _isAdmissionToHospitalCreated;
            set
            {
                _isAdmissionToHospitalCreated = value;
                OnPropertyChanged();
            }
        }
        public bool ContactedDetailsVisibility
        {
            get => _contactedDetails;
            set
            {
                _contactedDetails = value;
                OnPropertyChanged();
            }
        }
        public bool WitnessNameVisible
        {
            get => _witnessNameVisibility;
            set
            {
                _witnessNameVisibility = value;
                OnPropertyChanged();
            }
        }
        public string WitnessName
        {
            get => _witnessName;
            set
            {
                _witnessName = value;
                OnPropertyChanged();
            }
        }
        public string PersonContacted
        {
            get => _personContacted;
            set
            {
                _personContacted = value;
                OnPropertyChanged();
            }
        }
        public string PhoneNumber
        {
            get => _phoneNumber;
            set
            {
                _phoneNumber = value;
                OnPropertyChanged();
            }
        }
        public string DatePersonContacted
        {
            get => _dateOfPersonContacted;
            set
            {
                _dateOfPersonContacted = value;
                OnPropertyChanged();
            }
        }
        public string DateTransferedToHospital
        {
            get => _dateOfTransferedToHospital;
            set
            {
                _dateOfTransferedToHospital = value;
                OnPropertyChanged();
            }
        }
        public int? HoursOfPersonContacted
        {
            get => _hoursPersonContacted;
            set
            {
                _hoursPersonContacted = value;
                OnPropertyChanged();
            }
        }
        public int? MinOfPersonContacted
        {
            get => _minPersonContacted;
            set
            {
                _minPersonContacted = value;
                OnPropertyChanged();
            }
        }

        public string DateOfIncident
        {
            get => _dateOfIncident;
            set
            {
                _dateOfIncident = value;
                OnPropertyChanged();
            }
        }
        public int? HoursOfMedicalActionCreated
        {
            get => _hoursMedicalActionCreated;
            set
            {
                _hoursMedicalActionCreated = value;
                OnPropertyChanged();
            }
        }
        public int? MinutesOfMedicalActionCreated
        {
            get => _minuteMedicalActionCreated;
            set
            {
                _minuteMedicalActionCreated = value;
                OnPropertyChanged();
            }
        }
        public int? HoursOfTransferedToHospital
        {
            get => _hoursTransferedToHospital;
            set
            {
                _hoursTransferedToHospital = value;
                OnPropertyChanged();
            }
        }
        public int? MinutesOfTransferedToHospital
        {
            get => _minuteTransferedToHospital;
            set
            {
                _minuteTransferedToHospital = value;
                OnPropertyChanged();
            }
        }
        public int? HoursOfIncident
        {
            get => _hoursOfIncident;
            set
            {
                _hoursOfIncident = value;
                OnPropertyChanged();
            }
        }
        public int? MinutesOfIncident
        {
            get => _minuteOfIncident;
            set
            {
                _minuteOfIncident = value;
                OnPropertyChanged();
            }
        }
        public int? MedicalInterventionId
        {
            get => _medicalInterventionId;
            set
            {
                _medicalInterventionId = value;
                OnPropertyChanged();
            }
        }

        public List<HurtType> IncidentWays { get; set; }
        public List<AccidentLocation> AccidentLocations { get; set; }
        public List<AbuseActionTaken> Actions { get; set; }
        public List<IncidentWay> IncidentResultOf { get; set; }
        public List<MedicalIntervention> MedicalInterventionsList { get; set; }
        public int ServiceUserId { get; set; }
        public int HomeId { get; set; }
        public List<string> InjuryItemSource
        {
            get => _injuryItems;
            set
            {
                _injuryItems = value;
                OnPropertyChanged();
            }
        }
        public List<string> InjuryResultItemSource
        {
            get => _injuryResults;
            set
            {
                _injuryResults = value;
                OnPropertyChanged();
            }
        }
        public List<string> MedicalInterventions
        {
            get => _medicalInterventions;
            set
            {
                _medicalInterventions = value;
                OnPropertyChanged();
            }
        }
        public List<string> LocationItemSource
        {
            get => _locations;
            set
            {
                _locations = value;
                OnPropertyChanged();
            }
        }
        public List<string> ActionTakenItemSource
        {
            get => _actions;
            set
            {
                _actions = value;
                OnPropertyChanged();
            }
        }

        public bool NameVisible
        {
            get => _nameVisible;
            set
            {
                _nameVisible = value;
                OnPropertyChanged();
            }
        }
        public bool IsInjuryDetailsVisible
        {
            get => _isInjuryDetailsVisible;
            set
            {
                _isInjuryDetailsVisible = value;
                OnPropertyChanged();
            }
        }
        public bool IsPersonsInformedVisible
        {
            get => _isPersonsInformedVisible;
            set
            {
                _isPersonsInformedVisible = value;
                OnPropertyChanged();
            }
        }
        public bool IsAdmissionVisible
        {
            get => _isAdmissionVisible;
            set
            {
                _isAdmissionVisible = value;
                OnPropertyChanged();
            }
        }
        public bool IsMedicalVisible
        {
            get => _isMedicalVisible;
            set
            {
                _isMedicalVisible = value;
                OnPropertyChanged();
            }
        }
        public bool IsNotificationVisible
        {
            get => _isNotificationVisible;
            set
            {
                _isNotificationVisible = value;
                OnPropertyChanged();
            }
        }
        public bool UserDetailsVisibility
        {
            get => _userDetailsVisibility;
            set
            {
                _userDetailsVisibility = value;
                OnPropertyChanged();
            }
        }
        public bool AddUserVisibility
        {
            get => _addUserVisibility;
            set
            {
                _addUserVisibility = value;
                OnPropertyChanged();
            }
        }
        public bool IsCreateButtonVisible
        {
            get => _isCreateButtonVisible;
            set
            {
                _isCreateButtonVisible = value;
                OnPropertyChanged();
            }
        }
        public bool IsCreatedByVisible
        {
            get => _isCreatedByVisible;
            set
            {
                _isCreatedByVisible = value;
                OnPropertyChanged();
            }
        }
        public string YesRadioButton
        {
            get => _yesRadio;
            set
            {
                _yesRadio = value;
                OnPropertyChanged();
            }
        }
        public string DetailsOfInjury
        {
            get => _details;
            set
            {
                _details = value;
                OnPropertyChanged();
            }
        }
        public string OutCome
        {
            get => _outcome;
            set
            {
                _outcome = value;
                OnPropertyChanged();
            }
        }
        public string NoRadioButton
        {
            get => _noRadio;
            set
            {
                _noRadio = value;
                OnPropertyChanged();
            }
        }
        public string NotificationYesRadio
        {
            get => _notificationYesRadio;
            set
            {
                _notificationYesRadio = value;
                OnPropertyChanged();
            }
        }

        public string NotificationNoRadio
        {
            get => _notificationNoRadio;
            set
            {
                _notificationNoRadio = value;
                OnPropertyChanged();
            }
        }
        public string NotificationNRadio
        {
            get => _notificationNRadio;
            set
            {
                _notificationNRadio = value;
                OnPropertyChanged();
            }
        }
        public string CcgYesRadio
        {
            get => _ccgYesRadio;
            set
            {
                _ccgYesRadio = value;
                OnPropertyChanged();
            }
        }

        public string CcgNoRadio
        {
            get => _ccgNoRadio;
            set
            {
                _ccgNoRadio = value;
                OnPropertyChanged();
            }
        }
        public string CcgNRadio
        {
            get => _ccgNRadio;
            set
            {
                _ccgNRadio = value;
                OnPropertyChanged();
            }
        }
        public string AdmissionYesRadio
        {
            get => _admissionYesRadio;
            set
            {
                _admissionYesRadio = value;
                OnPropertyChanged();
            }
        }
        public string AdmissionNoRadio
        {
            get => _admissionNoRadio;
            set
            {
                _admissionNoRadio = value;
                OnPropertyChanged();
            }
        }
        public string ContactedYesRadio
        {
            get => _contactYesRadio;
            set
            {
                _contactYesRadio = value;
                OnPropertyChanged();
            }
        }
        public string ContactedNoRadio
        {
            get => _contactNoRadio;
            set
            {
                _contactNoRadio = value;
                OnPropertyChanged();
            }
        }
        public string RecurrenceLocationYesRadio
        {
            get => _recurrenceYesRadio;
            set
            {
                _recurrenceYesRadio = value;
                OnPropertyChanged();
            }
        }
        public string RecurrenceLocationNoRadio
        {
            get => _recurrenceRadio;
            set
            {
                _recurrenceRadio = value;
                OnPropertyChanged();
            }
        }
        public string RecurrenceTimeYesRadio
        {
            get => _timeYesRadio;
            set
            {
                _timeYesRadio = value;
                OnPropertyChanged();
            }
        }
        public string RecurrenceTimeNoRadio
        {
            get => _timeNoRadio;
            set
            {
                _timeNoRadio = value;
                OnPropertyChanged();
            }
        }
        public string RecurrenceTypeYesRadio
        {
            get => _typeYesRadio;
            set
            {
                _typeYesRadio = value;
                OnPropertyChanged();
            }
        }
        public string RecurrenceTypeNoRadio
        {
            get => _typeNoRadio;
            set
            {
                _typeNoRadio = value;
                OnPropertyChanged();
            }
        }
        public string ImageOne
        {
            get => _imageOne;
            set
            {
                _imageOne = value;
                OnPropertyChanged();
            }
        }
        public string ImageTwo
        {
            get => _imageTwo;
            set
            {
                _imageTwo = value;
                OnPropertyChanged();
            }
        }
        public string ImageThree
        {
            get => _imageThree;
            set
            {
                _imageThree = value;
                OnPropertyChanged();
            }
        }
        public string ImageFour
        {
            get => _imageFour;
            set
            {
                _imageFour = value;
                OnPropertyChanged();
            }
        }
        public string ImageFive
        {
            get => _imageFive;
            set
            {
                _imageFive = value;
                OnPropertyChanged();
            }
        }
        public string CompletedYesRadio
        {
            get => _completedYesRadio;
            set
            {
                _completedYesRadio = value;
                OnPropertyChanged();
            }
        }
        public string CompletedNoRadio
        {
            get => _completedNoRadio;
            set
            {
                _completedNoRadio = value;
                OnPropertyChanged();
            }
        }
        public string BelongToHomeYesRadio
        {
            get => _belongToHomeYesRadio;
            set
            {
                _belongToHomeYesRadio = value;
                OnPropertyChanged();
            }
        }
        public string BelongToHomeNoRadio
        {
            get => _belongToHomeNoRadio;
            set
            {
                _belongToHomeNoRadio = value;
                OnPropertyChanged();
            }
        }
        public string AdvisedYesRadio
        {
            get => _advisedYesRadio;
            set
            {
                _advisedYesRadio = value;
                OnPropertyChanged();
            }
        }
        public string AdvisedNoRadio
        {
            get => _advisedNoRadio;
            set
            {
                _advisedNoRadio = value;
                OnPropertyChanged();
            }
        }
        public string ReviewdYesRadio
        {
            get => _reviewdYesRadio;
            set
            {
                _reviewdYesRadio = value;
                OnPropertyChanged();
            }
        }
        public string ReviewdNoRadio
        {
            get => _reviewdNoRadio;
            set
            {
                _reviewdNoRadio = value;
                OnPropertyChanged();
            }
        }
        public string UserName
        {
            get => _user;
            set
            {
                _user = value;
                OnPropertyChanged();
            }
        }
        public string Village
        {
            get => _village;
            set
            {
                _village = value;
                OnPropertyChanged();
            }
        }
        public string Household
        {
            get => _houseHold;
            set
            {
                _houseHold = value;
                OnPropertyChanged();
            }
        }
        public string Room
        {
            get => _room;
            set
            {
                _room = value;
                OnPropertyChanged();
            }
        }
        public string Years
        {
            get => _years;
            set
            {
                _years = value;
                OnPropertyChanged();
            }
        }
        public string DateOfBirth
        {
            get => _dateOfBirth;
            set
            {
                _dateOfBirth = value;
                OnPropertyChanged();
            }
        }
        public string BeganDate
        {
            get => _beganDate;
            set
            {
                _beganDate = value;
                OnPropertyChanged();
            }
        }
        public string CreatedByWithDate
        {
            get => _createdBy;
            set
            {
                _createdBy = value;
                OnPropertyChanged();
            }
        }
        public string Comment
        {
            get => _comment;
            set
            {
                _comment = value;
                OnPropertyChanged();
            }
        }
        public List<string> Reviewers
        {
            get => _reviewers;
            set
            {
                _reviewers = value;
                OnPropertyChanged();
            }
        }
        public List<WorkflowModel> Workflows
        {
            get => _workflows;
            set
            {
                _workflows = value;
                OnPropertyChanged();
            }
        }
        public bool IsSendReviewVisible
        {
            get => _sendReviewVisible;
            set
            {
                _sendReviewVisible = value;
                OnPropertyChanged();
            }
        }
       
        #region Async Task
        /// <summary>
        /// Initialize the data required for add new incident
        /// </summary>
        /// <returns></returns>
        public override async Task InitializeData()
        {
            try
            {
                #region Load villages
                var villages = new List<string>();
                foreach (var village in ApplicationContext.Villages)
                {
                    villages.Add(village.Name);
                }
                Villages = villages;
                #endregion

                #region Load users
                var users = new List<string>();
                foreach (var user in ApplicationContext.Users)
                {
                    users.Add(user.FirstName);
                }
                Users = users;
                #endregion

                #region Load Accident Locations
                var locations = new List<string>();
                var accidentLocations = ApplicationContext.AccidentLocations;
                foreach (var loction in accidentLocations)
                {
                    locations.Add(loction.LocationName);
                }
                LocationItemSource = locations;
                AccidentLocations = accidentLocations;
                #endregion

                #region Load actions
                var actions = new List<string>();
                var actionTaken = ApplicationContext.Actions;
                foreach (var action in actionTaken)
                {
                    actions.Add(action.Name);
                }
                ActionTakenItemSource = actions;
                Actions = actionTaken;
                #endregion

                #region Incident ways
                var incidentWays = new List<string>();
                var hurtData = ApplicationContext.IncidentWays;
                foreach (var hurt in hurtData)
                {
                    incidentWays.Add(hurt.Name);
                }

                // InjuryItemSource is built from IncidentWays, and InjuryResultItemSource from
                // IncidentResultOf. Keep each pair built from the same source.
                InjuryItemSource = incidentWays;
                IncidentWays = hurtData;
                #endregion

                #region Injury type
                var injuryTypes = new List<string>();
                var incidentResults = ApplicationContext.IncidentResultOf;
                foreach (var result in incidentResults)
                {
                    injuryTypes.Add(result.Name);
                }
                InjuryResultItemSource = injuryTypes;
                IncidentResultOf = incidentResults;
                #endregion

                #region Medical interventions
                var interventions = new List<string>();
                var medicalInterventions = ApplicationContext.MedicalInterventionsList;
                foreach (var intervention in medicalInterventions)
                {
                    interventions.Add(intervention.Name);
                }
                MedicalInterventions = interventions;
                MedicalInterventionsList = medicalInterventions;
                #endregion

            }
            catch (Exception ex)
            {
                LoggingManager.Error(ex);
                throw;
            }
        }

        #endregion


        #region COmmands 
        /// <summary>
        /// Show Service User details
        /// </summary>
        /// <param name="villageName">the village whose users the user picker lists</param>
        /// <param name="index">the index picked in that list</param>
        public void ShowUserDetails(string villageName, int index)
        {
            try
            {
                UserDetailsVisibility = true;
                AddUserVisibility = false;
                IsCreateButtonVisible = true;
                NameVisible = false;

                var selectedUser = ApplicationContext.Users.Where(x => x.Home?.Name == villageName).ElementAtOrDefault(index);
                if (selectedUser != null)
                {
                    // An empty first name shows "N/A". Otherwise the display is first name, last
                    // name and the unique identifier in brackets, with no space before the
                    // bracket.
                    UserName = !string.IsNullOrEmpty(selectedUser.FirstName) ? selectedUser.FirstName + " " + selectedUser.LastName +
                        "(" + selectedUser.UniqueIdentifier + ")" : "N/A";
                    Village = selectedUser?.Home?.Name;
                    // A resident with no household shows no household name, and the rest of the
                    // details are still set.
                    Household = selectedUser.Household?.Name;
                    Room = selectedUser.RoomNumber;
                    DateOfBirth = GetFormattedDate(selectedUser.DateOfBirth);
                    BeganDate = GetFormattedDate(selectedUser.DateBeganUsingService);
                    Years = GetAge(selectedUser.DateOfBirth);
                    ServiceUserId = selectedUser.Id;
                    // HomeId must have a value. Casting a null int? to int throws, and the
                    // exception is logged and rethrown.
                    HomeId = (int)selectedUser?.HomeId;
                }
            }
            catch (Exception ex)
            {
                LoggingManager.Error(ex);
                throw;
            }
        }
        /// <summary>
        /// Load users based on village selected
        /// </summary>
        /// <param name="villageName"></param>
        public void LoadUsersBasedOnVillage(string villageName)
        {
            try
            {

                var users = new List<string>();
                foreach (var user in ApplicationContext.Users.Where(x => x.Home?.Name == villageName).ToList())
                {
                    users.Add(user.FirstName);
                }
                Users = users;
            }
            catch (Exception ex)
            {
                LoggingManager.Error(ex);
                throw;
            }
        }


        /// <summary>
        /// Saving the the data
        /// </summary>
        /// <param name="incidentAccidentDto">Incident and Accident Dto</param>
        /// <returns></returns>
        public async void SaveCommandHandler(IncidentAccidentDto incidentAccidentDto)
        
        {
            try
            {
                // Only Id, IdGuid and one copied answer are set here. Every other field stays at
                // its default, so the service receives a partial update for a single question.
                var saveModel = new IncidentAccidentDto()
                {
                    Id = IncidentId,
                    IdGuid = IncidentIdGuid
                };
                // Order matters. When a DTO has more than one non-null field, the field checked
                // first wins and the rest are dropped.
                if (incidentAccidentDto.CauseOfInjuryId != null)
                {
                    saveModel.CauseOfInjuryId = incidentAccidentDto.CauseOfInjuryId;
                }
                else if (incidentAccidentDto.IncidentWayId != null)
                {
                    saveModel.IncidentWayId = incidentAccidentDto.IncidentWayId;
                }
                else if (incidentAccidentDto.IncidentLocationId != null)
                {
                    saveModel.IncidentLocationId = incidentAccidentDto.IncidentLocationId;
                }
                else if (incidentAccidentDto.IsIncidentWitnessed != null)
                {
                    saveModel.IsIncidentWitnessed = incidentAccidentDto.IsIncidentWitnessed;
                }
                else if (incidentAccidentDto.WitnessName != null)
                {
                    saveModel.WitnessName = incidentAccidentDto.WitnessName;
                }
                else if (incidentAccidentDto.DateOfIncident != null)
                {
                    saveModel.DateOfIncident = incidentAccidentDto.DateOfIncident;
                }
                else if (incidentAccidentDto.HourOfIncident != null)
                {
                    saveModel.HourOfIncident = incidentAccidentDto.HourOfIncident;
                }
                else if (incidentAccidentDto.MinuteOfIncident != null)
                {
                    saveModel.MinuteOfIncident = incidentAccidentDto.MinuteOfIncident;
                }
                else if (incidentAccidentDto.IsSomeoneContacted != null)
                {
                    saveModel.IsSomeoneContacted = incidentAccidentDto.IsSomeoneContacted;
                }
                else if (incidentAccidentDto.ContactedName != null)
                {
                    saveModel.ContactedName = incidentAccidentDto.ContactedName;
                }
                else if (incidentAccidentDto.ContactedPhone != null)
                {
                    saveModel.ContactedPhone = incidentAccidentDto.ContactedPhone;
                }
                else if (incidentAccidentDto.ContactedDate != null)
                {
                    saveModel.ContactedDate = incidentAccidentDto.ContactedDate;
                }
                else if (incidentAccidentDto.HourContactedTime != null)
                {
                    saveModel.HourContactedTime = incidentAccidentDto.HourContactedTime;
                }
                else if (incidentAccidentDto.MinuteContactedTime != null)
                {
                    saveModel.MinuteContactedTime = incidentAccidentDto.MinuteContactedTime;
                }
                else if (incidentAccidentDto.RecurrenceInLocation != null)
                {
                    saveModel.RecurrenceInLocation = incidentAccidentDto.RecurrenceInLocation;
                }
                else if (incidentAccidentDto.RecurrenceInTime != null)
                {
                    saveModel.RecurrenceInTime = incidentAccidentDto.RecurrenceInTime;
                }

                else if (incidentAccidentDto.RecurrenceInType != null)
                {
                    saveModel.RecurrenceInType = incidentAccidentDto.RecurrenceInType;
                }
                else if (incidentAccidentDto.ActionTakenId != null)
                {
                    saveModel.ActionTakenId = incidentAccidentDto.ActionTakenId;
                }
                else if (incidentAccidentDto.Details != null)
                {
                    saveModel.Details = incidentAccidentDto.Details;
                }
                else if (incidentAccidentDto.IncidentOutcome != null)
                {
                    saveModel.IncidentOutcome = incidentAccidentDto.IncidentOutcome;
                }
                else if (incidentAccidentDto.IsNotificationRequired != null)
                {
                    saveModel.IsNotificationRequired = incidentAccidentDto.IsNotificationRequired;
                }
                else if (incidentAccidentDto.IsCCGNotificationRequired != null)
                {
                    saveModel.IsCCGNotificationRequired = incidentAccidentDto.IsCCGNotificationRequired;
                }
                else if (incidentAccidentDto.IsAdmissionToHospitalCreated != null)
                {
                    saveModel.IsAdmissionToHospitalCreated = incidentAccidentDto.IsAdmissionToHospitalCreated;
                }
                else if (incidentAccidentDto.HourWhenMedicalActionRequested != null)
                {
                    saveModel.HourWhenMedicalActionRequested = incidentAccidentDto.HourWhenMedicalActionRequested;
                }
                else if (incidentAccidentDto.MinuteWhenMedicalActionRequested != null)
                {
                    saveModel.MinuteWhenMedicalActionRequested = incidentAccidentDto.MinuteWhenMedicalActionRequested;
                }
                else if (incidentAccidentDto.MedicalIntervention != null)
                {
                    saveModel.MedicalIntervention = incidentAccidentDto.MedicalIntervention;
                }
                else if (incidentAccidentDto.DateTransferedToHospital != null)
                {
                    saveModel.DateTransferedToHospital = incidentAccidentDto.DateTransferedToHospital;
                }
                else if (incidentAccidentDto.HourTransferedToHospital != null)
                {
                    saveModel.HourTransferedToHospital = incidentAccidentDto.HourTransferedToHospital;
                }
                else if (incidentAccidentDto.MinuteTransferedToHospital != null)
                {
                    saveModel.MinuteTransferedToHospital = incidentAccidentDto.MinuteTransferedToHospital;
                }
                else if (incidentAccidentDto.IsBelongUsedAtHome != null)
                {
                    saveModel.IsBelongUsedAtHome = incidentAccidentDto.IsBelongUsedAtHome;
                }
                else if (incidentAccidentDto.IsBelongCoordinatorAdvised != null)
                {
                    saveModel.IsBelongCoordinatorAdvised = incidentAccidentDto.IsBelongCoordinatorAdvised;
                }
                else if (incidentAccidentDto.RiskAssessmentCompleted != null)
                {
                    saveModel.RiskAssessmentCompleted = incidentAccidentDto.RiskAssessmentCompleted;
                }
                else if (incidentAccidentDto.IsCarePlanReviewed != null)
                {
                    saveModel.IsCarePlanReviewed = incidentAccidentDto.IsCarePlanReviewed;
                }
                // The toast runs only after AddOrUpdateIncidentAccident completes without
                // throwing. A failed save shows no toast and is only logged.
                await IncidentAccidentService.Instance.AddOrUpdateIncidentAccident(saveModel);
                await ShowToasterForDataSave();
            }
            catch(Exception ex)
            {
                LoggingManager.Error(ex);
            }
        }

        
        /// <summary>
        /// Show User Details
        /// </summary>
        private void ShowDetailsCommandHandler()
        {
            NameVisible = false;
            UserDetailsVisibility = true;
        }

        /// <summary>
        /// Hide User Details
        /// </summary>
        private void HideDetailsCommandHandler()
        {
            UserDetailsVisibility = false;
            NameVisible = true;
        }
        /// <summary>
        /// Create Incident/ Accident report
        /// </summary>
        private async void CreateNewReportCommandHandler()
        {
            try
            {
                var incidentModel = new IncidentAccidentDto
                {
                    ServiceUserId = ServiceUserId,
                    HomeId = HomeId,
                    CreatedById = ApplicationContext.CurrentLoggedInUsedId
                };
                if (NetworkConnectionIdentifier.NetworkConnectionStatus())
                {
                    var isCreated = await IncidentManagementService.Instance.CreateNewIncident(incidentModel);
                    // The server result is treated as an id only when it is neither -1 nor 0.
                    // Either of those leaves the form in its pre-create state with the create
                    // button still shown.
                    if (isCreated != -1 && isCreated != 0)
                    {
                        IncidentId = isCreated;
                        IsCreateButtonVisible = false;
                        IsCreatedByVisible = true;
                        IsInjuryDetailsVisible = true;
                        UserDetailsVisibility = false;
                        NameVisible = true;
                        var summaryDetails = await HomeService.Instance.GetSummaryData(ServiceUserId);
                        var summary = summaryDetails != null ? summaryDetails.FirstOrDefault() : null;
                        // A placeholder ending in "Not provided" is shown first. It is replaced
                        // only if a summary row exists for the resident.
                        CreatedByWithDate = "Created by " + ApplicationContext.CurrentLoggedUserName + " Not provided";
                        await ShowToaster();
                        // The summary is the first row GetSummaryData returns for ServiceUserId.
                        // Its DateOfIncident is what appears after "Created by".
                        if (summary != null)
                            CreatedByWithDate = "Created by " + ApplicationContext.CurrentLoggedUserName + " " + GetFormattedDate(summary.DateOfIncident);
                    }
                }
                else
                {
                    // The offline path has no numeric id, so IncidentId stays 0. That keeps the
                    // workflow tab from loading and makes send-for-review ask the user to sync
                    // first.
                    var guid = await IncidentAccidentService.Instance.AddIncidentForms(incidentModel);
                    // A null or empty guid counts as a failed local create, and the form stays
                    // unchanged.
                    if (!string.IsNullOrEmpty(guid))
                    {
                        IncidentIdGuid = guid;
                        IsCreateButtonVisible = false;
                        IsCreatedByVisible = true;
                        IsInjuryDetailsVisible = true;
                        UserDetailsVisibility = false;
                        NameVisible = true;
                        var summaryDetails = await HomeService.Instance.GetSummaryData(ServiceUserId);
                        var summary = summaryDetails != null ? summaryDetails.FirstOrDefault() : null;
                        CreatedByWithDate = "Created by " + ApplicationContext.CurrentLoggedUserName + " Not provided";
                        await ShowToaster();
                        if (summary != null)
                        {
                            CreatedByWithDate = "Created by " + ApplicationContext.CurrentLoggedUserName + " " + GetFormattedDate(summary.DateOfIncident);
                        }
                    }
                }
              
            }
            catch (Exception ex)
            {
                LoggingManager.Error(ex);
                throw;
            }
        }
        /// <summary>
        /// Seetting to false if the witness to incident is false
        /// </summary>
        private void NoCommandHandler()
        {
            NoRadioButton = "checkradio.png";
            YesRadioButton = "uncheckradio.png";
            WitnessNameVisible = false;
            SaveCommandHandler(new IncidentAccidentDto() { IsIncidentWitnessed = false });
            IsIncidentWitnessed = false;
        }

        /// <summary>
        /// Setting to true is witness to incident is true
        /// </summary>
        private void YesCommandHandler()
        {
            NoRadioButton = "uncheckradio.png";
            YesRadioButton = "checkradio.png";
            // The witness name field is shown only for a yes answer. A no answer hides it but does
            // not clear a name already typed.
            WitnessNameVisible = true;
            SaveCommandHandler(new IncidentAccidentDto() { IsIncidentWitnessed = true });
            IsIncidentWitnessed = true;
        }
        /// <summary>
        /// Download tab event handler
        /// </summary>
        private void ImageFiveCommandHandler()
        {
            RefreshImages(IncidentTabsEnum.Download);
        }
        /// <summary>
        /// Workflow tab event handler
        /// </summary>
        private async void ImageFourCommandHandler()
        {
            try
            {
               
                RefreshImages(IncidentTabsEnum.WorkFlow);
                if (Reviewers == null || Reviewers.Count <= 0)
                {
                    // IncidentId is above 0 only after an online create. Offline-created reports
                    // skip both the reviewer and workflow loads.
                    if (IncidentId > 0)
                    {
                        var reviewers = await IncidentManagementService.Instance.GetReviewes(HomeId);
                        var reviewerList = new List<string>();
                        foreach (var dto in reviewers)
                        {
                            reviewerList.Add(dto.FullName);
                        }
                        Reviewers = reviewerList;
                        // Reviewers holds the display names and ReviewersList the matching
                        // objects, in the same order, so a picker index into one also indexes the
                        // other.
                        ReviewersList = reviewers;
                    }

            }
                if (IncidentId > 0)
                {
                    // The form name must match the FormName used in SendForReviewCommandHandler,
                    // or the entries written there will not be returned here.
                    var workflowData = await IncidentManagementService.Instance.GetWorkFlow("Incident/Accident Form", IncidentId);
                    var workflowsData = new List<WorkflowModel>();
                    foreach (var data in workflowData)
                    {
                        var model = new WorkflowModel
                        {
                            Title = data.CreatedBy?.FirstName + " created " + data.FormName,
                            Status = data.State?.Name,
                            Color = GetColor(data.State?.Color),
                            Date = GetFormattedDate(data.CreatedAt),
                            Comments = !string.IsNullOrEmpty(data.Comment) ? data.Comment : "No comments"
                        };
                        // This runs for every entry, so IsSendReviewVisible ends up reflecting
                        // only the last entry in the list. It is false only when that entry's
                        // status is "Under review", and true otherwise, including when no entry
                        // matches.
                        if (model.Status != "Submitted" && model.Status == "Under review")
                        {
                            IsSendReviewVisible = false;
                        }
                        else
                        {
                            IsSendReviewVisible = true;
                        }
                       
                        workflowsData.Add(model);
                    }
                    Workflows = workflowsData;
                }
               
            }
            catch (Exception ex)
            {
                LoggingManager.Error(ex);
                throw;
            }
        }
        /// <summary>
        /// Get the color based on ceation or review of reports
        /// </summary>
        /// <param name="color"></param>
        /// <returns></returns>
        private Color GetColor(string color)
        {
            if(string.IsNullOrEmpty(color))
            {
                return Color.Orange;
            }
            else
            {
                if(color == "blue")
                {
                    return Color.Blue;
                } 
                else if(color == "green")
                {
                    return Color.ForestGreen;
                } 
                else if(color == "purple")
                {
                    return Color.Purple;
                }
                else if(color == "orange")
                {
                    return Color.Orange;
                }
            }
            return Color.Orange;
        }

        /// <summary>
        /// Admission tab selected
        /// </summary>
        private void ImageThreeCommandHandler()
        {
            RefreshImages(IncidentTabsEnum.Admission);
        }
        /// <summary>
        /// Persons informed tab selected
        /// </summary>
        private void ImageTwoCommandHandler()
        {
            RefreshImages(IncidentTabsEnum.PersonsInformed);
        }
        /// <summary>
        /// Injury details tab selected
        /// </summary>
        private void ImageOneCommandHanlder()
        {
            RefreshImages(IncidentTabsEnum.InjuryDetails);
        }
        /// <summary>
        /// Recurance type true
        /// </summary>
        private void RecurrenceTypeYesCommandHandler()
        {
            RecurrenceTypeNoRadio = "uncheckradio.png";
            RecurrenceTypeYesRadio = "checkradio.png";
            SaveCommandHandler(new IncidentAccidentDto() { RecurrenceInType = true });
            RecurrenceInType = true;
        }
        /// <summary>
        /// Recurance type false
        /// </summary>
        private void RecurrenceTypeNoCommandHandler()
        {
            RecurrenceTypeNoRadio = "checkradio.png";
            RecurrenceTypeYesRadio = "uncheckradio.png";
            SaveCommandHandler(new IncidentAccidentDto() { RecurrenceInType = false });
            RecurrenceInType = false;
        }
        /// <summary>
        /// Record of similar type of incident at the same time true
        /// </summary>
        private void RecurrenceTimeYesCommandHandler()
        {
            RecurrenceTimeNoRadio = "uncheckradio.png";
            RecurrenceTimeYesRadio = "checkradio.png";
            SaveCommandHandler(new IncidentAccidentDto() { RecurrenceInTime = true });
            RecurrenceInTime = true;
        }
        /// <summary>
        /// Record of similar type of incident in the same time false
        /// </summary>
        private void RecurrenceTimeNoCommandHandler()
        {
            RecurrenceTimeNoRadio = "checkradio.png";
            RecurrenceTimeYesRadio = "uncheckradio.png";
            SaveCommandHandler(new IncidentAccidentDto() { RecurrenceInTime = false });
            RecurrenceInTime = false;
        }
        /// <summary>
        /// Record of similar type of incident in the same location true
        /// </summary>
        private void RecurrenceLocationYesCommandHandler()
        {
            RecurrenceLocationNoRadio = "uncheckradio.png";
            RecurrenceLocationYesRadio = "checkradio.png";
            SaveCommandHandler(new IncidentAccidentDto() { RecurrenceInLocation = true });
            RecurrenceInLocation = true;
        }
        /// <summary>
        /// Record of similar type of incident in the same location false
        /// </summary>
        private void RecurrenceLocationNoCommandHandler()
        {
            RecurrenceLocationNoRadio = "checkradio.png";
            RecurrenceLocationYesRadio = "uncheckradio.png";
            SaveCommandHandler(new IncidentAccidentDto() { RecurrenceInLocation = false });
            RecurrenceInLocation = false;
        }
        /// <summary>
        /// Person contacted true
        /// </summary>
        private void ContactedYesCommandHandler()
        {
            ContactedYesRadio = "checkradio.png";
            ContactedNoRadio = "uncheckradio.png";
            // The contact detail fields are shown only when someone was contacted.
            ContactedDetailsVisibility = true;
            SaveCommandHandler(new IncidentAccidentDto() { IsSomeoneContacted = true});
            IsSomeOneContacted = true;
        }
        /// <summary>
        /// Pesrson  contacted fasle
        /// </summary>
        private void ContactedNoCommandHandler()
        {
            ContactedYesRadio = "uncheckradio.png";
            ContactedNoRadio = "checkradio.png";
            ContactedDetailsVisibility = false;
            SaveCommandHandler(new IncidentAccidentDto() { IsSomeoneContacted = false });
            IsSomeOneContacted = false;
        }
        /// <summary>
        /// Admission to hospital false
        /// </summary>
        private void AdmissionNoCommandHandler()
        {
            AdmissionYesRadio = "uncheckradio.png";
            AdmissionNoRadio = "checkradio.png";
            SaveCommandHandler(new IncidentAccidentDto() { IsAdmissionToHospitalCreated = false });
            IsAdmissionToHospitalCreated = false; 
        }
        /// <summary>
        /// Admission to hospital true
        /// </summary>
        private void AdmissionYesCommandHandler()
        {
            AdmissionYesRadio = "checkradio.png";
            AdmissionNoRadio = "uncheckradio.png";
            SaveCommandHandler(new IncidentAccidentDto() { IsAdmissionToHospitalCreated = true });
            IsAdmissionToHospitalCreated = true;
        }
        /// <summary>
        /// Care plan reviewed false
        /// </summary>
        private void ReviewdNoCommandHandler()
        {
            ReviewdYesRadio = "uncheckradio.png";
            ReviewdNoRadio = "checkradio.png";
            SaveCommandHandler(new IncidentAccidentDto() { IsCarePlanReviewed = false });
            IsCarePlanReviewed = false;
        }
        /// <summary>
        /// Care plan reviewed true
        /// </summary>
        private void ReviewdYesCommandHandler()
        {
            ReviewdYesRadio = "checkradio.png";
            ReviewdNoRadio = "uncheckradio.png";
            SaveCommandHandler(new IncidentAccidentDto() { IsCarePlanReviewed = true});
            IsCarePlanReviewed = true;
        }
        /// <summary>
        /// BEing at home knew the how same was used true
        /// </summary>
        private void AdvisedYesCommandHandler()
        {
            AdvisedYesRadio = "checkradio.png";
            AdvisedNoRadio = "uncheckradio.png";
            SaveCommandHandler(new IncidentAccidentDto() { IsBelongCoordinatorAdvised = true });
            IsBelongCoordinatorAdvised = true;
        }
        /// <summary>
        /// BEing at home knew the how same was used false
        /// </summary>
        private void AdvisedNoCommandHandler()
        {
            AdvisedYesRadio = "uncheckradio.png";
            AdvisedNoRadio = "checkradio.png";
            SaveCommandHandler(new IncidentAccidentDto() { IsBelongCoordinatorAdvised = false });
            IsBelongCoordinatorAdvised = false;
        }
        /// <summary>
        /// Belongings same was used at home true
        /// </summary>
        private void BelongToHomeYesCommandHanlder()
        {
            BelongToHomeNoRadio = "uncheckradio.png";
            BelongToHomeYesRadio = "checkradio.png";
            SaveCommandHandler(new IncidentAccidentDto() { IsBelongUsedAtHome = true });
            IsBelongtoHome = true;
        }
        /// <summary>
        /// Belongings same was used at home false
        /// </summary>
        private void BelongToHomeNoCommandHandler()
        {
            BelongToHomeNoRadio = "checkradio.png";
            BelongToHomeYesRadio = "uncheckradio.png";
            SaveCommandHandler(new IncidentAccidentDto() { IsBelongUsedAtHome = false });
            IsBelongtoHome = false;
        }
        /// <summary>
        /// Risk sssessment completed true
        /// </summary>
        private void CompletedYesCommandHandler()
        {
            CompletedYesRadio = "checkradio.png";
            CompletedNoRadio = "uncheckradio.png";
            SaveCommandHandler(new IncidentAccidentDto() { RiskAssessmentCompleted = true });
            RiskAssessment = true;
        }
        /// <summary>
        /// Risk assessment completed false
        /// </summary>
        private void CompletedNoCommandHandler()
        {
            CompletedNoRadio = "checkradio.png";
            CompletedYesRadio = "uncheckradio.png";
            SaveCommandHandler(new IncidentAccidentDto() { RiskAssessmentCompleted = false });
            RiskAssessment = false;
        }
        /// <summary>
        /// Ccg notification not required
        /// </summary>
        private void CcgNCommandHandler()
        {
            CcgNRadio = "checkradio.png";
            CcgYesRadio = "uncheckradio.png";
            CcgNoRadio = "uncheckradio.png";
            SaveCommandHandler(new IncidentAccidentDto() { IsCCGNotificationRequired = 3 });
        }
        /// <summary>
        /// Ccg notification false
        /// </summary>
        private void CcgNoCommandHandler()
        {
            CcgNRadio = "uncheckradio.png";
            CcgYesRadio = "uncheckradio.png";
            CcgNoRadio = "checkradio.png";
            SaveCommandHandler(new IncidentAccidentDto() { IsCCGNotificationRequired = 2 });
        }
        /// <summary>
        /// Ccg notification true
        /// </summary>
        private void CcgYesCommandHandler()
        {
            CcgNRadio = "uncheckradio.png";
            CcgYesRadio = "checkradio.png";
            CcgNoRadio = "uncheckradio.png";
            SaveCommandHandler(new IncidentAccidentDto() { IsCCGNotificationRequired = 1 });
        }
        /// <summary>
        /// Notification notification not required
        /// </summary>
        private void NotificationCommandHandler()
        {
            NotificationNRadio = "checkradio.png";
            NotificationYesRadio = "uncheckradio.png";
            NotificationNoRadio = "uncheckradio.png";
            SaveCommandHandler(new IncidentAccidentDto() { IsNotificationRequired = 3 });
        }
        /// <summary>
        /// Notification notification false
        /// </summary>
        private void NotificationNoCommandHandler()
        {
            NotificationNoRadio = "checkradio.png";
            NotificationYesRadio = "uncheckradio.png";
            NotificationNRadio = "uncheckradio.png";
            SaveCommandHandler(new IncidentAccidentDto() { IsNotificationRequired = 2 });
        }
        /// <summary>
        /// Notification notification true
        /// </summary>
        private void NotificationYesCommandHandler()
        {
            NotificationYesRadio = "checkradio.png";
            NotificationNRadio = "uncheckradio.png";
            NotificationNoRadio = "uncheckradio.png";
            SaveCommandHandler(new IncidentAccidentDto() { IsNotificationRequired = 1 });
        }
        /// <summary>
        /// Send for review click event
        /// </summary>
        private async void SendForReviewCommandHandler()
        {
            try
            {
                if (Reviewer != -1)
                {
                    // An IncidentId of 0 means the report exists only locally, so the user is told
                    // to sync first.
                    if (IncidentId > 0)
                    {
                        var model = new IncidentManagementWorkflow
                        {
                            PersonId = Reviewer,
                            Comment = Comment,
                            CreatedAt = DateTimeOffset.Now,
                            FormId = IncidentId,
                            FormName = "Incident/Accident Form",
                            StateId = 2
                        };
                        var workFlowData = await IncidentManagementService.Instance.ChangeWorkflowState(model);
                        var workflowsData = new List<WorkflowModel>();
                        foreach (var data in workFlowData)
                        {
                            var workflowModel = new WorkflowModel
                            {
                                Title = data.CreatedBy?.FirstName + " created " + data.FormName,
                                Status = data.State?.Name,
                                Color = GetColor(data.State?.Color),
                                Date = GetFormattedDate(data.CreatedAt),
                                Comments = !string.IsNullOrEmpty(data.Comment) ? data.Comment : "No comments"
                            };
                            // The same last-entry rule as the workflow tab applies: the button
                            // stays hidden only when the final entry's status is "Under review".
                            if (workflowModel.Status != "Submitted" && workflowModel.Status == "Under review")
                            {
                                IsSendReviewVisible = false;
                            }
                            else
                            {
                                IsSendReviewVisible = true;
                            }
                                workflowsData.Add(workflowModel);
                        }
                        Workflows = workflowsData;
                    }
                    else
                    {
                        await Helper.InformUser("This is new form, please sync before submitting for review.");
                    }

                }
            }
            catch(Exception ex)
            {
                LoggingManager.Error(ex);
                throw;
            }
        }


        #endregion
        /// <summary>
        /// Refreshing the tab images when user selects any tab
        /// </summary>
        /// <param name="incidentTabsenum"></param>
        private void RefreshImages(IncidentTabsEnum incidentTabsenum)
        {
            if (incidentTabsenum == IncidentTabsEnum.InjuryDetails)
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
            }
            else if (incidentTabsenum == IncidentTabsEnum.PersonsInformed)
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
            }
            else if (incidentTabsenum == IncidentTabsEnum.Admission)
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
            }
            else if (incidentTabsenum == IncidentTabsEnum.WorkFlow)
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
            }
            else if (incidentTabsenum == IncidentTabsEnum.Download)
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
            }
        }

        /// <summary>
        /// Setting the default values for the button
        /// </summary>
        private void SetDefaultValues()
        {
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
            NotificationNRadio = "uncheckradio.png";
            NotificationYesRadio = "uncheckradio.png";
            NotificationNoRadio = "uncheckradio.png";
            CcgNRadio = "uncheckradio.png";
            CcgYesRadio = "uncheckradio.png";
            CcgNoRadio = "uncheckradio.png";
            ImageOne = "selectedinjury.png";
            ImageTwo = "unselectedperson.png";
            ImageThree = "unselectedhospital.png";
            ImageFour = "unselectedworkflow.png";
            ImageFive = "unselecetddownload.png";
        }
        /// <summary>
        /// Getting fromatted age
        /// </summary>
        /// <param name="date">Selected date</param>
        /// <returns></returns>
        private string GetAge(DateTimeOffset? date)
        {
            try
            {
                if (date == null)
                {
                    return null;
                }
             
                else
                {
                    int age = DateTime.Today.Year - date.Value.Date.Year;
                    return age.ToString();
                }
              
            }
            catch(Exception ex)
            {
                LoggingManager.Error(ex);
                throw;
            }
        }
        /// <summary>
        /// Get the formatted date
        /// </summary>
        /// <param name="date"></param>
        /// <returns></returns>
        private string GetFormattedDate(DateTimeOffset? date)
        {
            try
            {
                var format = "d MMM yyyy";
                var returnValue = (date?.ToString(format)) ?? "Not provided";
                return returnValue;
            }
            catch (Exception ex)
            {
                LoggingManager.Error(ex);
                return null;
            }
        }

        /// <summary>
        /// Showing Toaster after creation
        /// </summary>
        /// <returns></returns>
        private async Task ShowToaster()
        {
            try
            {
                await DependencyService.Get<IToastNotificator>().Notify(new NotificationOptions
                {
                    DelayUntil = DateTime.Now.AddSeconds(1),
                    Title = "Success",
                    Description = "Incident / Accident form created."
                });
            }
            catch (Exception ex)
            {
                LoggingManager.Error(ex);
            }
        }
        /// <summary>
        /// Showing toaster after saving
        /// </summary>
        /// <returns></returns>
        private async Task ShowToasterForDataSave()
        {
            try
            {
                await DependencyService.Get<IToastNotificator>().Notify(new NotificationOptions
                {
                    DelayUntil = DateTime.Now.AddSeconds(1),
                    Title = "Success",
                    Description = "Incident report updated."
                });
            }
            catch (Exception ex)
            {
                LoggingManager.Error(ex);
            }
        }
    }
}
