/*
 * Shows one incident or accident record read-only, turning an IncidentModel and the lookup tables
 * held in ApplicationContext into display strings for a view with five tabs. The constructor wires
 * the commands, selects the first tab through SetDefaultValues and then starts InitializeData on a
 * background task without waiting for it. InitializeData copies the resident fields and builds
 * name lists from the lookup tables. When the model is an accident record with its DTO present, it
 * also maps every DTO field to text, using "Not provided" for missing values. Each tab command
 * calls RefreshImages, which swaps icon file names and leaves exactly one section flag true; the
 * fourth tab also loads workflow entries from IncidentManagementService.
 */
using Evsavik.Common.Enum;
using Evsavik.Dtos;
using Evsavik.Helpers;
using Evsavik.Models;
using Evsavik.Services;
using Evsavik.ViewModel.Base;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace Evsavik.ViewModel.Accident
{
    /// <summary>
    /// View model behind the incident/accident detail page; all its state lives in bindable
    /// properties that raise OnPropertyChanged.
    /// </summary>
    public class ViewIncidentAccidentViewModel : ViewModelBase
    {
        /// <summary>
        /// Record supplied at construction and read by InitializeData and ImageFourCommandHandler;
        /// it is never replaced afterwards.
        /// </summary>
        private readonly IncidentModel _incidentModel;
        #region --Image Commands--
        /// <summary>
        /// Each image command selects one tab through RefreshImages; the fifth differs only in that
        /// the fourth also fetches workflow data.
        /// </summary>
        public RelayCommand ImageOneCommand { get; set; }
        public RelayCommand ImageTwoCommand { get; set; }
        public RelayCommand ImageThreeCommand { get; set; }
        public RelayCommand ImageFourCommand { get; set; }
        public RelayCommand ImageFiveCommand { get; set; }

        /// <summary>
        /// These two commands flip NameVisible and UserDetailsVisibility together, so the compact
        /// name line and the full resident details are never both shown by them.
        /// </summary>
        public RelayCommand ShowDetailsCommand { get; set; }
        public RelayCommand HideDetailsCommand { get; set; }

        #endregion
        /// <summary>
        /// Backing fields for the tab icon file names bound to the tab bar.
        /// </summary>
        private string _imageOne, _imageTwo, _imageThree, _imageFour, _imageFive;
        /// <summary>
        /// Backing fields for the display texts; InitializeData fills them with formatted values or
        /// "Not provided" rather than raw data.
        /// </summary>
        private string _user, _village, _room, _years, _dateOfBirth, _beganDate, _houseHold, _createdBy, _dateOfInjury, _timeOfInjury,
    _personHurt, _injuryResult, _location, _actionTaken, _detailsOfInjury, _outcome, _medicaltime, _medicalIntervention, _dateTransferedToHospital,
    _timeTransferedToHospital, _dateOfPersonContacted, _personContacted, _phoneNumber, _contactedTime;
        /// <summary>
        /// RefreshImages keeps exactly one of the five section flags true per tab; NameVisible and
        /// UserDetailsVisibility are a separate pair toggled by the show/hide commands.
        /// </summary>
        private bool _isInjuryDetailsVisible, _isPersonsInformedVisible, _isAdmissionVisible, _isMedicalVisible, _isNotificationVisible, _nameVisible, _userDetailsVisibility;
        /// <summary>
        /// Name-only lists projected from the lookup tables, in the same order as the source lists.
        /// </summary>
        private List<string> _injuryItems, _injuryResults, _locations, _actions, _medicalInterventions;
        private List<WorkflowModel> _workflows;
        /// <summary>
        /// Lookup tables kept alongside the name lists so ids stored in the DTO can be resolved to
        /// display names.
        /// </summary>
        public List<HurtType> IncidentWays { get; set; }
        public List<AccidentLocation> AccidentLocations { get; set; }
        public List<AbuseActionTaken> Actions { get; set; }
        /// <summary>
        /// Used to resolve the DTO's IncidentWayId into InjuryResult, not IncidentWays.
        /// </summary>
        public List<IncidentWay> IncidentResultOf { get; set; }
        public List<MedicalIntervention> MedicalInterventionsList { get; set; }
        /// <summary>
        /// Every setter stores the value and raises OnPropertyChanged with the property's own name,
        /// with no equality check, so each assignment notifies bound views even if the value is
        /// unchanged.
        /// </summary>
        public string ImageOne { get { return _imageOne; } set { _imageOne = value; OnPropertyChanged("ImageOne"); } }
        public string ImageTwo { get { return _imageTwo; } set { _imageTwo = value; OnPropertyChanged("ImageTwo"); } }
        public string ImageThree { get { return _imageThree; } set { _imageThree = value; OnPropertyChanged("ImageThree"); } }
        public string ImageFour { get { return _imageFour; } set { _imageFour = value; OnPropertyChanged("ImageFour"); } }
        public string ImageFive { get { return _imageFive; } set { _imageFive = value; OnPropertyChanged("ImageFive"); } }
        public List<string> InjuryItemSource { get { return _injuryItems; } set { _injuryItems = value; OnPropertyChanged("InjuryItemSource"); } }
        public List<WorkflowModel> Workflows { get { return _workflows; } set { _workflows = value; OnPropertyChanged("Workflows"); } }
        public List<string> InjuryResultItemSource { get { return _injuryResults; } set { _injuryResults = value; OnPropertyChanged("InjuryResultItemSource"); } }
        public List<string> MedicalInterventions { get { return _medicalInterventions; } set { _medicalInterventions = value; OnPropertyChanged("MedicalInterventions"); } }
        public List<string> LocationItemSource { get { return _locations; } set { _locations = value; OnPropertyChanged("LocationItemSource"); } }
        public List<string> ActionTakenItemSource { get { return _actions; } set { _actions = value; OnPropertyChanged("ActionTakenItemSource"); } }
        public bool IsInjuryDetailsVisible { get { return _isInjuryDetailsVisible; } set { _isInjuryDetailsVisible = value; OnPropertyChanged("IsInjuryDetailsVisible"); } }
        public bool IsPersonsInformedVisible { get { return _isPersonsInformedVisible; } set { _isPersonsInformedVisible = value; OnPropertyChanged("IsPersonsInformedVisible"); } }
        public bool NameVisible { get { return _nameVisible; } set { _nameVisible = value; OnPropertyChanged("NameVisible"); } }
        public bool IsAdmissionVisible { get { return _isAdmissionVisible; } set { _isAdmissionVisible = value; OnPropertyChanged("IsAdmissionVisible"); } }
        public bool IsMedicalVisible { get { return _isMedicalVisible; } set { _isMedicalVisible = value; OnPropertyChanged("IsMedicalVisible"); } }
        public bool IsNotificationVisible { get { return _isNotificationVisible; } set { _isNotificationVisible = value; OnPropertyChanged("IsNotificationVisible"); } }
        public bool UserDetailsVisibility { get { return _userDetailsVisibility; } set { _userDetailsVisibility = value; OnPropertyChanged("UserDetailsVisibility"); } }
        public string UserName { get { return _user; } set { _user = value; OnPropertyChanged("UserName"); } }
        public string Village { get { return _village; } set { _village = value; OnPropertyChanged("Village"); } }
        public string Household { get { return _houseHold; } set { _houseHold = value; OnPropertyChanged("Household"); } }

        /// <summary>
        /// DateOfTransfered notifies under its own name although its field is
        /// _dateTransferedToHospital; views must bind to the property name.
        /// </summary>
        public string DateOfInjury { get { return _dateOfInjury; } set { _dateOfInjury = value; OnPropertyChanged("DateOfInjury"); } }
        public string DateOfTransfered { get { return _dateTransferedToHospital; } set { _dateTransferedToHospital = value; OnPropertyChanged("DateOfTransfered"); } }
        public string TimeOfInjury { get { return _timeOfInjury; } set { _timeOfInjury = value; OnPropertyChanged("TimeOfInjury"); } }
        public string PersonHurt { get { return _personHurt; } set { _personHurt = value; OnPropertyChanged("PersonHurt"); } }
        public string InjuryResult { get { return _injuryResult; } set { _injuryResult = value; OnPropertyChanged("InjuryResult"); } }
        public string Location { get { return _location; } set { _location = value; OnPropertyChanged("Location"); } }
        public string ActionTaken { get { return _actionTaken; } set { _actionTaken = value; OnPropertyChanged("ActionTaken"); } }
        public string DetailsOfInjury { get { return _detailsOfInjury; } set { _detailsOfInjury = value; OnPropertyChanged("DetailsOfInjury"); } }
        public string OutCome { get { return _outcome; } set { _outcome = value; OnPropertyChanged("OutCome"); } }

        /// <summary>
        /// Time texts like MedicalTime are built by colon-joining hour and minute in
        /// InitializeData, not from a DateTime.
        /// </summary>
        public string MedicalTime { get { return _medicaltime; } set { _medicaltime = value; OnPropertyChanged("MedicalTime"); } }
        public string MedicalIntervention { get { return _medicalIntervention; } set { _medicalIntervention = value; OnPropertyChanged("MedicalIntervention"); } }
        public string Room { get { return _room; } set { _room = value; OnPropertyChanged("Room"); } }
        public string Years { get { return _years; } set { _years = value; OnPropertyChanged("Years"); } }
        public string DateOfBirth { get { return _dateOfBirth; } set { _dateOfBirth = value; OnPropertyChanged("DateOfBirth"); } }
        public string BeganDate { get { return _beganDate; } set { _beganDate = value; OnPropertyChanged("BeganDate"); } }

        public string TimeTransferedToHospital { get { return _timeTransferedToHospital; } set { _timeTransferedToHospital = value; OnPropertyChanged("TimeTransferedToHospital"); } }
        /// <summary>
        /// Holds the creator text exactly as the model supplies it, without further formatting.
        /// </summary>
        public string CreatedByWithDate { get { return _createdBy; } set { _createdBy = value; OnPropertyChanged("CreatedByWithDate"); } }

        public string DatePersonContacted { get { return _dateOfPersonContacted; } set { _dateOfPersonContacted = value; OnPropertyChanged("DatePersonContacted"); } }
        public string PersonContacted { get { return _personContacted; } set { _personContacted = value; OnPropertyChanged("PersonContacted"); } }
        public string PhoneNumber { get { return _phoneNumber; } set { _phoneNumber = value; OnPropertyChanged("PhoneNumber"); } }
        public string ContactedTime { get { return _contactedTime; } set { _contactedTime = value; OnPropertyChanged("ContactedTime"); } }

        /// <summary>
        /// Backing fields for the three-state answers, each ending up as "Yes", "No" or "Not
        /// provided".
        /// </summary>
        private string _isWitness, _nameOfWitness, _isContacted, _nameOfPerson, _recurrenceLocation, _recurrenceTime, _recurrenceType, _risk, _belongToHome, _isAdvised, _created, _reviewed;

        public string IsWitnessed
        {
            get { return _isWitness; }
            set { _isWitness = value; OnPropertyChanged("IsWitnessed"); }
        }

        public string NameOfWitness
        {
            get { return _nameOfWitness; }
            set { _nameOfWitness = value; OnPropertyChanged("NameOfWitness"); }
        }
        public string IsContacted
        {
            get { return _isContacted; }
            set { _isContacted = value; OnPropertyChanged("IsContacted"); }
        }
        public string NameOfPerson
        {
            get { return _nameOfPerson; }
            set { _nameOfPerson = value; OnPropertyChanged("NameOfPerson"); }
        }

        public string RecurrenceLocation
        {
            get { return _recurrenceLocation; }
            set { _recurrenceLocation = value; OnPropertyChanged("RecurrenceLocation"); }
        }

        public string RecurrenceTime
        {
            get { return _recurrenceTime; }
            set { _recurrenceTime = value; OnPropertyChanged("RecurrenceTime"); }
        }

        public string RecurrenceInType
        {
            get { return _recurrenceType; }
            set { _recurrenceType = value; OnPropertyChanged("RecurrenceInType"); }
        }

        public string Risk
        {
            get { return _risk; }
            set { _risk = value; OnPropertyChanged("Risk"); }
        }

        public string IsBelongToHome
        {
            get { return _belongToHome; }
            set { _belongToHome = value; OnPropertyChanged("IsBelongToHome"); }
        }

        public string IsAdvised
        {
            get { return _isAdvised; }
            set { _isAdvised = value; OnPropertyChanged("IsAdvised"); }
        }
        /// <summary>
        /// Stored in _created; reports whether a hospital admission record exists, from
        /// IsAdmissionToHospitalCreated.
        /// </summary>
        public string AdmissionCreated
        {
            get { return _created; }
            set { _created = value; OnPropertyChanged("AdmissionCreated"); }
        }

        public string Reviewed
        {
            get { return _reviewed; }
            set { _reviewed = value; OnPropertyChanged("Reviewed"); }
        }
        /// <summary>
        /// Commands and defaults are set before the load starts so the first tab is already
        /// selected when the page binds; InitializeData then runs on the thread pool and its
        /// property changes are raised from that thread.
        /// </summary>
        public ViewIncidentAccidentViewModel(IncidentModel incidentModel)
        {
            _incidentModel = incidentModel;
            ImageOneCommand = new RelayCommand(ImageOneCommandHanlder);
            ImageTwoCommand = new RelayCommand(ImageTwoCommandHandler);
            ImageThreeCommand = new RelayCommand(ImageThreeCommandHandler);
            ImageFourCommand = new RelayCommand(ImageFourCommandHandler);
            ImageFiveCommand = new RelayCommand(ImageFiveCommandHandler);
            ShowDetailsCommand = new RelayCommand(ShowDetailsCommandHandler);
            HideDetailsCommand = new RelayCommand(HideDetailsCommandHandler);
            SetDefaultValues();
            // The returned task is not awaited or stored; InitializeData catches and logs its own
            // exceptions so nothing escapes unobserved.
            Task.Run(InitializeData);
        }

        /// <summary>
        /// Fills the resident fields, builds the picker lists and, for accident records, maps each
        /// DTO field to a display string.
        /// </summary>
        public override async Task InitializeData()
        {
            try
            {
                // Marks the view as busy; both the success path and the catch block subtract one,
                // so the counter returns to its prior value either way.
                BusyCounter += 1;
                Village = _incidentModel?.HomeName;
                Room = _incidentModel?.RoomNumber;
                DateOfBirth = _incidentModel?.DateOfBirth;
                BeganDate = _incidentModel?.BeganDate;
                Years = _incidentModel?.Years;
                Household = _incidentModel?.HouseholdName;
                // With FirstName "Ann" and RoomNumber "12" this yields "Ann (12)"; a null model or
                // empty first name gives "N/A".
                UserName = !string.IsNullOrEmpty(_incidentModel?.FirstName) ? $"{_incidentModel?.FirstName} ({_incidentModel?.RoomNumber})" : "N/A";
                CreatedByWithDate = _incidentModel?.CreatedByWithDate;

                // Name lists for the pickers; each is filled from the matching ApplicationContext
                // table below.
                var locations = new List<string>();
                var actions = new List<string>();
                var incidentWays = new List<string>();
                var results = new List<string>();
                // If any ApplicationContext list is null, its foreach throws, the catch logs it
                // and every field after that point stays unset.
                var accidentLocations = Helpers.ApplicationContext.AccidentLocations;
                foreach (var item in accidentLocations) { locations.Add(item.LocationName); }
                LocationItemSource = locations;
                AccidentLocations = accidentLocations;
                var actionsTaken = Helpers.ApplicationContext.Actions;
                foreach (var item in actionsTaken) { actions.Add(item.Name); }
                ActionTakenItemSource = actions;
                Actions = actionsTaken;
                var injuryWays = Helpers.ApplicationContext.IncidentWays;
                foreach (var item in injuryWays) { incidentWays.Add(item.Name); }
                InjuryItemSource = incidentWays;
                IncidentWays = injuryWays;
                var resultWays = Helpers.ApplicationContext.IncidentResultOf;
                foreach (var item in resultWays) { results.Add(item.Name); }
                InjuryResultItemSource = results;
                IncidentResultOf = resultWays;
                var medicalInterventions = new List<string>();
                var medicalInterventionList = Helpers.ApplicationContext.MedicalInterventionsList;
                foreach (var intervention in medicalInterventionList)
                {
                    medicalInterventions.Add(intervention.Name);
                }
                MedicalInterventions = medicalInterventions;
                MedicalInterventionsList = medicalInterventionList;
                // Only accident records with a DTO fill the detail fields; for any other dashboard
                // type they keep their initial null values.
                if (_incidentModel?.IncidentDashboardEnum == IncidentDashboardEnum.IncidentAccident && _incidentModel.IncidentAccidentDto != null)
                {
                    var dto = _incidentModel.IncidentAccidentDto;
                    DateOfInjury = GetFormattedDate(dto.DateOfIncident);
                    // Hour and minute are joined as they are with a colon, so hour 9 and minute 5
                    // give "9:5" with no padding; only the hour is null-checked, so a null minute
                    // leaves a trailing colon.
                    TimeOfInjury = dto.HourOfIncident != null ? dto.HourOfIncident + ":" + dto.MinuteOfIncident : "Not provided";
                    PersonHurt = dto.CauseOfInjury?.Cause ?? "Not provided";
                    // Ids are resolved with FirstOrDefault against the stored lookup list; an
                    // unknown id or a missing list gives null and so "Not provided".
                    ActionTaken = Actions?.FirstOrDefault(x => x.Id == dto.ActionTakenId)?.Name ?? "Not provided";
                    InjuryResult = IncidentResultOf?.FirstOrDefault(x => x.Id == dto.IncidentWayId)?.Name ?? "Not provided";
                    Location = AccidentLocations?.FirstOrDefault(x => x.Id == dto.IncidentLocationId)?.LocationName ?? "Not provided";
                    DetailsOfInjury = dto.Details ?? "Not provided";
                    MedicalTime = dto.HourWhenMedicalActionRequested != null ?
                        dto.HourWhenMedicalActionRequested + ":" + dto.MinuteWhenMedicalActionRequested : "Not provided";
                    // The DTO's MedicalIntervention value is treated as an id into
                    // MedicalInterventionsList.
                    MedicalIntervention = MedicalInterventionsList?.FirstOrDefault(x => x.Id == dto.MedicalIntervention)?.Name ?? "Not provided";
                    DateOfTransfered = GetFormattedDate(dto.DateTransferedToHospital);
                    TimeTransferedToHospital = dto.HourTransferedToHospital != null ?
                        dto.HourTransferedToHospital + ":" + dto.MinuteTransferedToHospital : "Not provided";
                    OutCome = dto.IncidentOutcome ?? "Not provided";
                    DatePersonContacted = GetFormattedDate(dto.ContactedDate);
                    ContactedTime = dto.HourContactedTime != null ? dto.HourContactedTime + ":" + dto.MinuteContactedTime : "Not provided";
                    PersonContacted = dto.ContactedName ?? "Not provided";
                    PhoneNumber = dto.ContactedPhone ?? "Not provided";
                    // Three-way mapping of a nullable bool: true gives "Yes", false gives "No",
                    // null gives "Not provided"; the fields below follow the same rule.
                    IsWitnessed = dto.IsIncidentWitnessed != null ? (dto.IsIncidentWitnessed == true ? "Yes" : "No") : "Not provided";
                    NameOfWitness = dto.WitnessName ?? "Not provided";
                    IsContacted = dto.IsSomeoneContacted != null ? (dto.IsSomeoneContacted == true ? "Yes" : "No") : "Not provided";
                    // Reads the same ContactedName as PersonContacted, so both properties always
                    // show the same text.
                    NameOfPerson = dto.ContactedName ?? "Not provided";
                    RecurrenceLocation = dto.RecurrenceInLocation != null ? (dto.RecurrenceInLocation == true ? "Yes" : "No") : "Not provided";
                    RecurrenceInType = dto.RecurrenceInType != null ? (dto.RecurrenceInType == true ? "Yes" : "No") : "Not provided";
                    RecurrenceTime = dto.RecurrenceInTime != null ? (dto.RecurrenceInTime == true ? "Yes" : "No") : "Not provided";
                    Risk = dto.RiskAssessmentCompleted != null ? (dto.RiskAssessmentCompleted == true ? "Yes" : "No") : "Not provided";
                    IsBelongToHome = dto.IsBelongUsedAtHome != null ? (dto.IsBelongUsedAtHome == true ? "Yes" : "No") : "Not provided";
                    IsAdvised = dto.IsBelongCoordinatorAdvised != null ? (dto.IsBelongCoordinatorAdvised == true ? "Yes" : "No") : "Not provided";
                    AdmissionCreated = dto.IsAdmissionToHospitalCreated != null ? (dto.IsAdmissionToHospitalCreated == true ? "Yes" : "No") : "Not provided";
                    Reviewed = dto.IsCarePlanReviewed != null ? (dto.IsCarePlanReviewed == true ? "Yes" : "No") : "Not provided";
                }
                // Reached only when no exception occurred; the catch block does its own decrement.
                BusyCounter -= 1;
            }
            catch (Exception e)
            {
                LoggingManager.Error(e);
                BusyCounter -= 1;
            }
        }

        /// <summary>
        /// The image handlers map each tab icon to its IncidentTabsEnum value; only the fourth does
        /// more than switch tabs.
        /// </summary>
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
        /// async void so it can serve as a RelayCommand action; the tab switches first, then the
        /// workflow list loads, and any failure is logged inside.
        /// </summary>
        private async void ImageFourCommandHandler()
        {
            try
            {
                RefreshImages(IncidentTabsEnum.WorkFlow);
                // Fetches workflow entries for this incident by the form name and the model's Id;
                // the loop below assumes a non-null response.
                var response = await IncidentManagementService.Instance.GetWorkFlow("Incident/Accident Form", _incidentModel.Id);
                var workflowList = new List<WorkflowModel>();
                foreach (var item in response)
                {
                    // For creator "Sam" and form name "X" the title is "Sam created X"; a missing
                    // creator yields " created X" because null concatenates as empty.
                    var workflow = new WorkflowModel
                    {
                        Title = item.CreatedBy?.FirstName + " created " + item.FormName,
                        Status = item.State?.Name,
                        Color = GetColor(item.State?.Color),
                        Date = GetFormattedDate(item.CreatedAt),
                        Comments = !string.IsNullOrEmpty(item.Comment) ? item.Comment : "No comments",
                    };
                    workflowList.Add(workflow);
                }
                // The list is assigned once after it is fully built, so the view receives a single
                // change notification instead of one per entry.
                Workflows = workflowList;
            }
            catch (Exception e)
            {
                // On failure the tab has already switched and Workflows keeps whatever list it
                // held before.
                LoggingManager.Error(e);
            }
        }

        /// <summary>
        /// This method is using for show Incident Details
        /// </summary>
        private void ShowDetailsCommandHandler()
        {
            NameVisible = false; UserDetailsVisibility = true;
        }

        /// <summary>
        /// This method is using for hide Incident Details
        /// </summary>
        private void HideDetailsCommandHandler()
        {
            UserDetailsVisibility = false; NameVisible = true;
        }

        private void ImageFiveCommandHandler()
        {
            RefreshImages(IncidentTabsEnum.Download);
        }

        /// <summary>
        /// Sets all five icons and all five section flags in every branch, so the previous tab's
        /// state never carries over; a value matching no branch changes nothing.
        /// </summary>
        private void RefreshImages(IncidentTabsEnum incidentTabsenum)
        {
            if (incidentTabsenum == IncidentTabsEnum.InjuryDetails)
            {
                ImageOne = "selectedinjury.png"; ImageTwo = "unselectedperson.png";
                // Icon file names are used exactly as written here and must match the bundled
                // image resources character for character.
                ImageThree = "unselectedhospital.png"; ImageFour = "unselectedworkflow.png"; ImageFive = "unselecetddownload.png";
                IsInjuryDetailsVisible = true; IsPersonsInformedVisible = false; IsAdmissionVisible = false; IsMedicalVisible = false;
                IsNotificationVisible = false;
            }
            else if (incidentTabsenum == IncidentTabsEnum.PersonsInformed)
            {
                ImageOne = "unselectedinjury.png"; ImageTwo = "selecetdperson.png";
                ImageThree = "unselectedhospital.png"; ImageFour = "unselectedworkflow.png"; ImageFive = "unselecetddownload.png";
                IsInjuryDetailsVisible = false; IsPersonsInformedVisible = true; IsAdmissionVisible = false; IsMedicalVisible = false;
                IsNotificationVisible = false;
            }
            else if (incidentTabsenum == IncidentTabsEnum.Admission)
            {
                ImageOne = "unselectedinjury.png"; ImageTwo = "unselectedperson.png";
                ImageThree = "selectedhospital.png"; ImageFour = "unselectedworkflow.png"; ImageFive = "unselecetddownload.png";
                IsInjuryDetailsVisible = false; IsPersonsInformedVisible = false; IsAdmissionVisible = true; IsMedicalVisible = false;
                IsNotificationVisible = false;
            }
            else if (incidentTabsenum == IncidentTabsEnum.WorkFlow)
            {
                ImageOne = "unselectedinjury.png"; ImageTwo = "unselectedperson.png";
                ImageThree = "unselectedhospital.png"; ImageFour = "selectedworkflow.png"; ImageFive = "unselecetddownload.png";
                // The workflow tab reveals the section bound to IsMedicalVisible.
                IsInjuryDetailsVisible = false; IsPersonsInformedVisible = false; IsAdmissionVisible = false; IsMedicalVisible = true;
                IsNotificationVisible = false;
            }
            else if (incidentTabsenum == IncidentTabsEnum.Download)
            {
                ImageOne = "unselectedinjury.png"; ImageTwo = "unselectedperson.png";
                ImageThree = "unselectedhospital.png"; ImageFour = "unselectedworkflow.png"; ImageFive = "selecetddownload.png";
                IsInjuryDetailsVisible = false; IsPersonsInformedVisible = false; IsAdmissionVisible = false; IsMedicalVisible = false;
                // The download tab reveals the section bound to IsNotificationVisible.
                IsNotificationVisible = true;
            }
        }
        /// <summary>
        /// Formats with "d MMM yyyy" in the current culture: day without a leading zero,
        /// abbreviated month name and four-digit year. Null gives "Not provided"; an exception is
        /// logged and null is returned.
        /// </summary>
        private string GetFormattedDate(DateTimeOffset? date)
        {
            try { return date?.ToString("d MMM yyyy") ?? "Not provided"; }
            catch (Exception e)
            {
                LoggingManager.Error(e);
                return null;
            }
        }
        /// <summary>
        /// Maps a workflow state colour name to a Xamarin.Forms Color; the comparison is
        /// case-sensitive, so "Blue" falls through to Orange, as do null, empty and unknown names.
        /// </summary>
        private Color GetColor(string color)
        {
            try
            {
                if (string.IsNullOrEmpty(color))
                    return Color.Orange;
                else if (color == "blue")
                    return Color.Blue;
                else if (color == "green")
                    return Color.ForestGreen;
                else if (color == "purple")
                    return Color.Purple;
                else if (color == "orange")
                    return Color.Orange;
                else
                    return Color.Orange;
            }
            catch (Exception e)
            {
                LoggingManager.Error(e);
                // Rethrows after logging, so a failure here propagates into
                // ImageFourCommandHandler's own catch.
                throw;
            }
        }
        /// <summary>
        /// Matches the InjuryDetails branch of RefreshImages for icons, relying on the other
        /// section flags defaulting to false; NameVisible starts true so the full details begin
        /// hidden.
        /// </summary>
        private void SetDefaultValues()
        {
            IsInjuryDetailsVisible = true; NameVisible = true;
            ImageOne = "selectedinjury.png"; ImageTwo = "unselectedperson.png"; ImageThree = "unselectedhospital.png"; ImageFour = "unselectedworkflow.png";
            ImageFive = "unselecetddownload.png";
        }
    }
}
