/*
 * Backs an admission-to-hospital incident screen. It fills read-only labels and picker lists from
 * the incident model and shared lookup lists, shows each yes/no answer as a pair of radio image
 * names, and saves each change at once through IncidentManagementService. The constructor builds
 * the commands, sets every radio pair to unchecked, then starts InitializeData on a background
 * task. For admission incidents, InitializeData also marks the stored answers. Each radio command
 * swaps its pair's images and calls SaveCommandHandler with one field set, which posts a record
 * keyed by the incident Id and shows a toast. Three tab commands switch images and panels through
 * RefreshImages, and the workflow tab also loads reviewers and workflow history.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Evsavik.Common.Enum;
using Evsavik.Dtos;
using Evsavik.Helpers;
using Evsavik.Models;
using Evsavik.Services;
using Evsavik.ViewModel.Base;
using Plugin.Toasts;
using Xamarin.Forms;

namespace Evsavik.ViewModel.Accident
{
    public class AdmissionToHospitalViewModel : ViewModelBase
    {
        /// <summary>
        /// Source of the labels, the stored admission answers and the Id sent with every save and
        /// service call. InitializeData reads it with null-conditional access, but
        /// SaveCommandHandler and ImageTwoCommandHandler dereference it directly.
        /// </summary>
        readonly IncidentModel _incidentModel;
        /// <summary>
        /// Callback supplied by the owner. It is queued on the main thread after the stored dates
        /// have been loaded into DateTransfered and DateOfDischarge.
        /// </summary>
        readonly Action _refreshDateTime;

        #region Labels

        /// <summary>
        /// Each Is/IsNot pair below holds the image file name for the yes and no radio of one
        /// question, either "checkradio.png" or "uncheckradio.png", rather than a boolean.
        /// SetDefaultValues starts both unchecked, and loading and the handlers leave at most one
        /// of a pair checked.
        /// </summary>
        private string _isToWardRadio;

        private string _isNotToWardRadio;

        private string _isFamilyInformedRadio;

        private string _isNotFamilyInformedRadio;

        private string _isStaffescortRadio;

        private string _isNotStaffescortRadio;

        private string _isDolsRadio;

        private string _isNotDolsRadio;

        private string _isFormCompletedRadio;

        private string _isNotFormCompletedRadio;

        private string _isDnarRadio;

        private string _isNotDnarRadio;

        private string _is999CalledRadio;

        private string _is999NotCalledRadio;

        private string _isInformedManagerRadio;

        private string _isNotInformedManagerRadio;

        private string _user;

        private string _village;

        private string _room;

        private string _years;

        private string _dateOfBirth;

        private string _beganDate;

        private string _houseHold;

        private string _createdBy;

        private string _reason;

        private string _decision;

        private string _place;

        private string _treatment;

        private string _comments;

        private string _personName;

        private string _dateTrasfered;

        private string _dateOfDischarge;

        private string _imageOne;

        private string _imageTwo;

        private string _imageThree;

        /// <summary>
        /// ShowDetailsCommandHandler and HideDetailsCommandHandler always set _nameVisible opposite
        /// to _userDetailsVisibility, so the short name line and the detail block are not shown
        /// together.
        /// </summary>
        private bool _nameVisible;

        private bool _userDetailsVisibility;

        private bool _isCreatedByVisible;

        /// <summary>
        /// After SetDefaultValues or any RefreshImages call with one of the three tab values,
        /// exactly one of these three panel flags is true: medical details, workflow or download.
        /// </summary>
        private bool _medicalVisibility;

        private bool _workFlowVisibility;

        private bool _downloadVisibility;
        /// <summary>
        /// Set once per workflow entry in ImageTwoCommandHandler. It stays false until the workflow
        /// tab has loaded at least one entry.
        /// </summary>
        private bool _sendReviewVisible;

        /// <summary>
        /// Picker sources of plain names. Each is built from the matching ApplicationContext list
        /// in the same order, so index i in a picker maps to element i of ReasonsList, PlacesList,
        /// DecisionsList or TreatmentsList.
        /// </summary>
        private List<string> _reasonsItems;
        private List<string> _placesItems;
        private List<string> _decisionsItems;
        private List<string> _treatmentsItemSource;

        /// <summary>
        /// Reviewer display names, paired with the objects in ReviewersList. Both are filled on the
        /// first workflow-tab visit that finds this list null or empty.
        /// </summary>
        private List<string> _reviewers;
        /// <summary>
        /// Rebuilt from the service on every visit to the workflow tab and replaced as a whole
        /// list.
        /// </summary>
        private List<WorkflowModel> _workflows;

        #endregion

        /// <summary>
        /// Commands are created first. SetDefaultValues then runs before InitializeData starts, so
        /// the unchecked radio images are in place before loading marks the stored answers. If
        /// defaults ran afterwards, they would overwrite the loaded state.
        /// </summary>
        public AdmissionToHospitalViewModel(IncidentModel incidentModel, Action refreshDateTime)
        {
            _incidentModel = incidentModel;
            _refreshDateTime = refreshDateTime;

            IsToWardCommand = new RelayCommand(IsToWardCommandHandler);
            IsNotToWardCommand = new RelayCommand(IsNotToWardCommandHandler);

            IsFamilyInformedCommand = new RelayCommand(IsFamilyInformedCommandHandler);
            IsNotFamilyInformedCommand = new RelayCommand(IsNotFamilyInformedCommandHandler);

            IsStaffescortCommand = new RelayCommand(IsStaffescortCommandHandler);
            IsNotStaffescortCommand = new RelayCommand(IsNotStaffescortCommandHandler);

            IsDolsCommand = new RelayCommand(IsDolsCommandHandler);
            IsNotDolsCommand = new RelayCommand(IsNotDolsCommandHandler);

            IsFormCompletedCommand = new RelayCommand(IsFormCompletedCommandHandler);
            IsNotFormCompletedCommand = new RelayCommand(IsNotFormCompletedCommandHandler);

            IsDnarCommand = new RelayCommand(IsDnarCommandHandler);
            IsNotDnarCommand = new RelayCommand(IsNotDnarCommandHandler);

            Is999CalledCommand = new RelayCommand(Is999CalledCommandHandler);
            Is999NotCalledCommand = new RelayCommand(Is999NotCalledCommandHandler);

            IsInformedManagerCommand = new RelayCommand(IsInformedManagerCommandHandler);
            IsNotInformedManagerCommand = new RelayCommand(IsNotInformedManagerCommandHandler);

            // The two detail commands toggle the name and detail areas. The three image commands
            // are the tab buttons, and each one goes through RefreshImages.
            ShowDetailsCommand = new RelayCommand(ShowDetailsCommandHandler);
            HideDetailsCommand = new RelayCommand(HideDetailsCommandHandler);
            ImageOneCommand = new RelayCommand(ImageOneCommandHanlder);
            ImageTwoCommand = new RelayCommand(ImageTwoCommandHandler);
            ImageThreeCommand = new RelayCommand(ImageThreeCommandHandler);

            SetDefaultValues();

            // The task is not awaited. The constructor returns while InitializeData runs on the
            // thread pool, and the view picks up labels and lists through the change notifications
            // raised by each setter.
            Task.Run(InitializeData);
        }

        /// <summary>
        /// Sixteen radio commands, a yes and a no for each of eight questions. Running any of them
        /// saves that answer immediately.
        /// </summary>
        public RelayCommand IsToWardCommand { get; set; }

        public RelayCommand IsNotToWardCommand { get; set; }

        public RelayCommand IsFamilyInformedCommand { get; set; }

        public RelayCommand IsNotFamilyInformedCommand { get; set; }

        public RelayCommand IsStaffescortCommand { get; set; }

        public RelayCommand IsNotStaffescortCommand { get; set; }

        public RelayCommand IsDolsCommand { get; set; }

        public RelayCommand IsNotDolsCommand { get; set; }

        public RelayCommand IsFormCompletedCommand { get; set; }

        public RelayCommand IsNotFormCompletedCommand { get; set; }

        public RelayCommand IsDnarCommand { get; set; }

        public RelayCommand IsNotDnarCommand { get; set; }

        public RelayCommand Is999CalledCommand { get; set; }

        public RelayCommand Is999NotCalledCommand { get; set; }

        public RelayCommand IsInformedManagerCommand { get; set; }

        public RelayCommand IsNotInformedManagerCommand { get; set; }

        public RelayCommand ShowDetailsCommand { get; set; }

        public RelayCommand HideDetailsCommand { get; set; }

        public RelayCommand ImageOneCommand { get; set; }

        public RelayCommand ImageTwoCommand { get; set; }

        public RelayCommand ImageThreeCommand { get; set; }

        /// <summary>
        /// Object lists with no change notification. After InitializeData, the four lookup lists
        /// are the same instances as in ApplicationContext and are used to turn stored Ids into
        /// names.
        /// </summary>
        public List<Reviewer> ReviewersList { get; set; }

        public List<PlaceOfCare> PlacesList { get; set; }

        public List<DiscusionSendToHospital> DecisionsList { get; set; }

        public List<TreatmentReceived> TreatmentsList { get; set; }

        public List<ReasonForAdmission> ReasonsList { get; set; }

        /// <summary>
        /// Set in InitializeData to the first name followed by the room number in brackets, or to
        /// "N/A".
        /// </summary>
        public string UserName
        {
            get => _user;

            set
            {
                _user = value;
                OnPropertyChanged(nameof(UserName));
            }
        }
        public string Village
        {
            get => _village;

            set
            {
                _village = value;
                OnPropertyChanged(nameof(Village));
            }
        }

        public string Household
        {
            get => _houseHold;

            set
            {
                _houseHold = value;
                OnPropertyChanged(nameof(Household));
            }
        }

        public string Room
        {
            get => _room;

            set
            {
                _room = value;
                OnPropertyChanged(nameof(Room));
            }
        }

        public string Years
        {
            get => _years;

            set
            {
                _years = value;
                OnPropertyChanged(nameof(Years));
            }
        }

        public string DateOfBirth
        {
            get => _dateOfBirth;

            set
            {
                _dateOfBirth = value;
                OnPropertyChanged(nameof(DateOfBirth));
            }
        }

        public string BeganDate
        {
            get => _beganDate;

            set
            {
                _beganDate = value;
                OnPropertyChanged(nameof(BeganDate));
            }
        }

        public bool NameVisible
        {
            get => _nameVisible;

            set
            {
                _nameVisible = value;
                OnPropertyChanged(nameof(NameVisible));
            }
        }

        public string ImageOne
        {
            get => _imageOne;

            set
            {
                _imageOne = value;
                OnPropertyChanged(nameof(ImageOne));
            }
        }

        public string ImageTwo
        {
            get => _imageTwo;

            set
            {
                _imageTwo = value;
                OnPropertyChanged(nameof(ImageTwo));
            }
        }

        public string ImageThree
        {
            get => _imageThree;

            set
            {
                _imageThree = value;
                OnPropertyChanged(nameof(ImageThree));
            }
        }

        public bool UserDetailsVisibility
        {
            get => _userDetailsVisibility;

            set
            {
                _userDetailsVisibility = value;
                OnPropertyChanged(nameof(UserDetailsVisibility));
            }
        }

        public bool IsCreatedByVisible
        {
            get => _isCreatedByVisible;

            set
            {
                _isCreatedByVisible = value;
                OnPropertyChanged(nameof(IsCreatedByVisible));
            }
        }

        /// <summary>
        /// Copied as-is from the incident model. It is shown with the detail block whenever
        /// IsCreatedByVisible is true.
        /// </summary>
        public string CreatedByWithDate
        {
            get => _createdBy;

            set
            {
                _createdBy = value;
                OnPropertyChanged(nameof(CreatedByWithDate));
            }
        }

        public string IsToWardRadio
        {
            get => _isToWardRadio;

            set
            {
                _isToWardRadio = value;
                OnPropertyChanged(nameof(IsToWardRadio));
            }
        }

        public string IsNotToWardRadio
        {
            get => _isNotToWardRadio;

            set
            {
                _isNotToWardRadio = value;
                OnPropertyChanged(nameof(IsNotToWardRadio));
            }
        }

        public string IsFamilyInformedRadio
        {
            get => _isFamilyInformedRadio;

            set
            {
                _isFamilyInformedRadio = value;
                OnPropertyChanged(nameof(IsFamilyInformedRadio));
            }
        }

        public string IsNotFamilyInformedRadio
        {
            get => _isNotFamilyInformedRadio;

            set
            {
                _isNotFamilyInformedRadio = value;
                OnPropertyChanged(nameof(IsNotFamilyInformedRadio));
            }
        }

        public string IsStaffescortRadio
        {
            get => _isStaffescortRadio;

            set
            {
                _isStaffescortRadio = value;
                OnPropertyChanged(nameof(IsStaffescortRadio));
            }
        }

        public string IsNotStaffescortRadio
        {
            get => _isNotStaffescortRadio;

            set
            {
                _isNotStaffescortRadio = value;
                OnPropertyChanged(nameof(IsNotStaffescortRadio));
            }
        }

        public string IsDolsRadio
        {
            get => _isDolsRadio;

            set
            {
                _isDolsRadio = value;
                OnPropertyChanged(nameof(IsDolsRadio));
            }
        }

        public string IsNotDolsRadio
        {
            get => _isNotDolsRadio;

            set
            {
                _isNotDolsRadio = value;
                OnPropertyChanged(nameof(IsNotDolsRadio));
            }
        }

        public string IsFormCompletedRadio
        {
            get => _isFormCompletedRadio;

            set
            {
                _isFormCompletedRadio = value;
                OnPropertyChanged(nameof(IsFormCompletedRadio));
            }
        }

        public string IsNotFormCompletedRadio
        {
            get => _isNotFormCompletedRadio;

            set
            {
                _isNotFormCompletedRadio = value;
                OnPropertyChanged(nameof(IsNotFormCompletedRadio));
            }
        }

        public string IsDnarRadio
        {
            get => _isDnarRadio;

            set
            {
                _isDnarRadio = value;
                OnPropertyChanged(nameof(IsDnarRadio));
            }
        }

        public string IsNotDnarRadio
        {
            get => _isNotDnarRadio;

            set
            {
                _isNotDnarRadio = value;
                OnPropertyChanged(nameof(IsNotDnarRadio));
            }
        }

        public string Is999CalledRadio
        {
            get => _is999CalledRadio;

            set
            {
                _is999CalledRadio = value;
                OnPropertyChanged(nameof(Is999CalledRadio));
            }
        }

        public string Is999NotCalledRadio
        {
            get => _is999NotCalledRadio;

            set
            {
                _is999NotCalledRadio = value;
                OnPropertyChanged(nameof(Is999NotCalledRadio));
            }
        }

        public string IsInformedManagerRadio
        {
            get => _isInformedManagerRadio;

            set
            {
                _isInformedManagerRadio = value;
                OnPropertyChanged(nameof(IsInformedManagerRadio));
            }
        }

        public string IsNotInformedManagerRadio
        {
            get => _isNotInformedManagerRadio;

            set
            {
                _isNotInformedManagerRadio = value;
                OnPropertyChanged(nameof(IsNotInformedManagerRadio));
            }
        }

        /// <summary>
        /// Holds the stored transfer date as text from DateTime.ToString(), so it takes the current
        /// culture's default format. It is null when no date is stored.
        /// </summary>
        public string DateTransfered
        {
            get => _dateTrasfered;

            set
            {
                _dateTrasfered = value;
                OnPropertyChanged(nameof(DateTransfered));
            }
        }

        public string DateOfDischarge
        {
            get => _dateOfDischarge;

            set
            {
                _dateOfDischarge = value;
                OnPropertyChanged(nameof(DateOfDischarge));
            }
        }

        /// <summary>
        /// Reason, Decision, Place and Treatment hold the names of stored selections, found by Id
        /// in InitializeData. Each is null when the stored Id is missing or matches no lookup
        /// entry.
        /// </summary>
        public string Reason
        {
            get => _reason;

            set
            {
                _reason = value;
                OnPropertyChanged(nameof(Reason));
            }
        }

        public string Decision
        {
            get => _decision;

            set
            {
                _decision = value;
                OnPropertyChanged(nameof(Decision));
            }
        }

        public string Place
        {
            get => _place;

            set
            {
                _place = value;
                OnPropertyChanged(nameof(Place));
            }
        }

        public string Treatment
        {
            get => _treatment;

            set
            {
                _treatment = value;
                OnPropertyChanged(nameof(Treatment));
            }
        }

        public string PersonName
        {
            get => _personName;

            set
            {
                _personName = value;
                OnPropertyChanged(nameof(PersonName));
            }
        }

        public string Comments
        {
            get => _comments;

            set
            {
                _comments = value;
                OnPropertyChanged(nameof(Comments));
            }
        }

        public List<string> ReasonsItemSource
        {
            get => _reasonsItems;
            set
            {
                _reasonsItems = value;
                OnPropertyChanged(nameof(ReasonsItemSource));
            }
        }

        public List<string> DecisionsItemSource
        {
            get => _decisionsItems;
            set
            {
                _decisionsItems = value;
                OnPropertyChanged(nameof(DecisionsItemSource));
            }
        }

        public List<string> PlacesItemSource
        {
            get => _placesItems;
            set
            {
                _placesItems = value;
                OnPropertyChanged(nameof(PlacesItemSource));
            }
        }

        public List<string> TreatmentsItemSource
        {
            get => _treatmentsItemSource;
            set
            {
                _treatmentsItemSource = value;
                OnPropertyChanged(nameof(TreatmentsItemSource));
            }
        }

        public bool IsMedicalDetailsVisible
        {
            get => _medicalVisibility;

            set
            {
                _medicalVisibility = value;
                OnPropertyChanged(nameof(IsMedicalDetailsVisible));
            }
        }

        public bool IsWorkflowVisible
        {
            get => _workFlowVisibility;

            set
            {
                _workFlowVisibility = value;
                OnPropertyChanged(nameof(IsWorkflowVisible));
            }
        }

        public bool IsDownloadVisible
        {
            get => _downloadVisibility;

            set
            {
                _downloadVisibility = value;
                OnPropertyChanged(nameof(IsDownloadVisible));
            }
        }

        public List<string> Reviewers
        {
            get => _reviewers;

            set
            {
                _reviewers = value;
                OnPropertyChanged(nameof(Reviewers));
            }
        }

        public List<WorkflowModel> Workflows
        {
            get => _workflows;

            set
            {
                _workflows = value;
                OnPropertyChanged(nameof(Workflows));
            }
        }

        /// <summary>
        /// Only the status "Under review" sets this to false. ImageTwoCommandHandler sets it once
        /// per workflow entry, so the last entry returned decides the final value.
        /// </summary>
        public bool IsSendReviewVisible
        {
            get => _sendReviewVisible;

            set
            {
                _sendReviewVisible = value;
                OnPropertyChanged(nameof(IsSendReviewVisible));
            }
        }

        /// <summary>
        /// Runs from the constructor through Task.Run. It fills the labels and builds the picker
        /// lists. For incidents opened as AdmissionToHospital that have a stored dto, it also maps
        /// stored Ids to names and marks the radio images. Errors inside the try block are logged,
        /// and everything set before the error keeps its value.
        /// </summary>
        public override async Task InitializeData()
        {
            #region Labels

            // With null-conditional access, a null incident model leaves these labels null instead
            // of throwing.
            Village = _incidentModel?.HomeName;

            Room = _incidentModel?.RoomNumber;

            DateOfBirth = _incidentModel?.DateOfBirth;

            BeganDate = _incidentModel?.BeganDate;

            Years = _incidentModel?.Years;

            Household = _incidentModel?.HouseholdName;

            // Example: FirstName "Alex" with RoomNumber "12" gives "Alex (12)". A null RoomNumber
            // concatenates as empty, giving "Alex ()". An empty or null first name, or a null
            // model, gives "N/A".
            UserName = !string.IsNullOrEmpty(_incidentModel?.FirstName)
                ? _incidentModel?.FirstName + " (" + _incidentModel?.RoomNumber + ")"
                : "N/A";

            CreatedByWithDate = _incidentModel?.CreatedByWithDate;

            #endregion

            // These loops sit outside the try block, so every ApplicationContext lookup list must
            // be non-null when this runs. Names are added in source order, which keeps picker
            // indexes aligned with the object lists.
            List<string> placeItems = new List<string>();
            List<string> reasonItems = new List<string>();
            List<string> decisionItems = new List<string>();
            List<string> treatmentItems = new List<string>();

            foreach (PlaceOfCare place in ApplicationContext.PlacesList)
                placeItems.Add(place.Name);

            foreach (ReasonForAdmission reason in ApplicationContext.ReasonsList)
                reasonItems.Add(reason.Name);

            foreach (DiscusionSendToHospital decision in ApplicationContext.DecisionsList)
                decisionItems.Add(decision.Name);

            foreach (TreatmentReceived treatment in ApplicationContext.TreatmentsList)
                treatmentItems.Add(treatment.Name);

            // Setting the ItemSource properties raises change notifications so the pickers
            // refresh. The object lists are plain auto-properties, read only by the Id lookups
            // below.
            PlacesItemSource = placeItems;
            PlacesList = ApplicationContext.PlacesList;

            ReasonsItemSource = reasonItems;
            ReasonsList = ApplicationContext.ReasonsList;

            DecisionsItemSource = decisionItems;
            DecisionsList = ApplicationContext.DecisionsList;

            TreatmentsItemSource = treatmentItems;
            TreatmentsList = ApplicationContext.TreatmentsList;

            try
            {
                // Stored answers are loaded only when the incident was opened as
                // AdmissionToHospital. For any other dashboard value, the form keeps its defaults
                // and empty fields.
                if (_incidentModel?.IncidentDashboardEnum == IncidentDashboardEnum.AdmissionToHospital)
                {
                    var dto = _incidentModel.AdmissionToHospitalDto;
                    if (_incidentModel.AdmissionToHospitalDto != null)
                    {
                        // DateTime drops the offset and keeps the clock time. A null stored date
                        // leaves the label null.
                        DateTransfered = dto.DateTransferedToHospital?.DateTime.ToString();
                        DateOfDischarge = dto.DateOfDischarge?.DateTime.ToString();
                        PersonName = dto.WhoInformedLineManager;
                        Comments = dto.LineManagerComment;
                        // Each lookup matches the stored Id against the object lists assigned
                        // above. FirstOrDefault returns null when nothing matches, so the label
                        // becomes null rather than throwing.
                        Reason = ReasonsList?.FirstOrDefault(x => x.Id == dto.ReasonForAdmissionId)?.Name;
                        Place = PlacesList?.FirstOrDefault(x => x.Id == dto.PlaceOfCareId)?.Name;
                        Decision = DecisionsList?.FirstOrDefault(x => x.Id == dto.DiscusionSendToHospitalId)?.Name;
                        Treatment = TreatmentsList?.FirstOrDefault(x => x.Id == dto.TreatmentReceivedId)?.Name;

                        // Queued with Device.BeginInvokeOnMainThread, so the callback runs on the
                        // UI thread even though this method runs on a thread-pool task.
                        Device.BeginInvokeOnMainThread(() => _refreshDateTime.Invoke());

                        #region

                        // For each nullable answer, true checks the yes image and false checks the
                        // no image. Null leaves both unchecked from SetDefaultValues. The other
                        // image of the pair is not touched here, so it keeps its unchecked
                        // default.
                        if (dto.HospitalAdmissionToWard != null)
                        {
                            if (dto.HospitalAdmissionToWard == true)
                                IsToWardRadio = "checkradio.png";
                            else if (dto.HospitalAdmissionToWard == false)
                                IsNotToWardRadio = "checkradio.png";
                        }

                        if (dto.FamilyInformed != null)
                        {
                            if (dto.FamilyInformed == true)
                                IsFamilyInformedRadio = "checkradio.png";
                            else if (dto.FamilyInformed == false)
                                IsNotFamilyInformedRadio = "checkradio.png";
                        }

                        if (dto.StaffEscortCustomer != null)
                        {
                            if (dto.StaffEscortCustomer == true)
                                IsStaffescortRadio = "checkradio.png";
                            else if (dto.StaffEscortCustomer == false)
                                IsNotStaffescortRadio = "checkradio.png";
                        }

                        if (dto.CunstomerUnderDOLS != null)
                        {
                            if (dto.CunstomerUnderDOLS == true)
                                IsDolsRadio = "checkradio.png";
                            else if (dto.CunstomerUnderDOLS == false)
                                IsNotDolsRadio = "checkradio.png";
                        }

                        if (dto.IncidentAccidentCompleted != null)
                        {
                            if (dto.IncidentAccidentCompleted == true)
                                IsFormCompletedRadio = "checkradio.png";
                            else if (dto.IncidentAccidentCompleted == false)
                                IsNotFormCompletedRadio = "checkradio.png";
                        }

                        if (dto.DNARInPlace != null)
                        {
                            if (dto.DNARInPlace == true)
                                IsDnarRadio = "checkradio.png";
                            else if (dto.DNARInPlace == false)
                                IsNotDnarRadio = "checkradio.png";
                        }

                        if (dto.Called999 != null)
                        {
                            if (dto.Called999 == true)
                                Is999CalledRadio = "checkradio.png";
                            else if (dto.Called999 == false)
                                Is999NotCalledRadio = "checkradio.png";
                        }

                        if (dto.LineManagerInformed != null)
                        {
                            if (dto.LineManagerInformed == true)
                                IsInformedManagerRadio = "checkradio.png";
                            else if (dto.LineManagerInformed == false)
                                IsNotInformedManagerRadio = "checkradio.png";
                        }

                        #endregion
                    }
                }
            }
            catch (Exception ex)
            {
                // Logged only. Labels, lists and radios set before the failure keep their values.
                LoggingManager.Error(ex);
            }
        }

        /// <summary>
        /// Builds a new record carrying the incident Id, the optional IncidentAccidentId, and the
        /// first populated field of the argument in the order of the chain below. It sends the
        /// record with CreateNewAdmission and then shows a toast. Being async void, callers cannot
        /// await it, and any exception is caught and logged here.
        /// </summary>
        public async void SaveCommandHandler(AdmissionToHospital admissionToHospitalDto)
        {
            try
            {
                // The record's Id is taken from the incident model, not from the stored admission
                // dto.
                var dto = new AdmissionToHospital
                {
                    Id = _incidentModel.Id
                };
                // Copied independently of the chain below, so it travels alongside whichever
                // single field is chosen.
                if (admissionToHospitalDto.IncidentAccidentId.HasValue)
                    dto.IncidentAccidentId = admissionToHospitalDto.IncidentAccidentId;

                // Only the first field with a value is copied, and later fields are dropped.
                // Example: an argument with ReasonForAdmissionId and DateOfDischarge both set
                // sends only ReasonForAdmissionId. Each radio handler here sets exactly one
                // boolean, so, for example, DNARInPlace = true passes every earlier check and is
                // copied. With no field set, only the Id (and IncidentAccidentId if present) is
                // sent.
                if (admissionToHospitalDto.ReasonForAdmissionId.HasValue)
                {
                    dto.ReasonForAdmissionId = admissionToHospitalDto.ReasonForAdmissionId;
                }
                else if (admissionToHospitalDto.DiscusionSendToHospitalId.HasValue)
                {
                    dto.DiscusionSendToHospitalId = admissionToHospitalDto.DiscusionSendToHospitalId;
                }
                else if (admissionToHospitalDto.PlaceOfCareId.HasValue)
                {
                    dto.PlaceOfCareId = admissionToHospitalDto.PlaceOfCareId;
                }
                else if (admissionToHospitalDto.TreatmentReceivedId.HasValue)
                {
                    dto.TreatmentReceivedId = admissionToHospitalDto.TreatmentReceivedId;
                }
                else if (admissionToHospitalDto.DateOfDischarge.HasValue)
                {
                    dto.DateOfDischarge = admissionToHospitalDto.DateOfDischarge;
                }
                else if (admissionToHospitalDto.DateTransferedToHospital.HasValue)
                {
                    dto.DateTransferedToHospital = admissionToHospitalDto.DateTransferedToHospital;
                }
                else if (admissionToHospitalDto.HospitalAdmissionToWard.HasValue)
                {
                    dto.HospitalAdmissionToWard = admissionToHospitalDto.HospitalAdmissionToWard;
                }
                else if (admissionToHospitalDto.FamilyInformed.HasValue)
                {
                    dto.FamilyInformed = admissionToHospitalDto.FamilyInformed;
                }
                else if (admissionToHospitalDto.StaffEscortCustomer.HasValue)
                {
                    dto.StaffEscortCustomer = admissionToHospitalDto.StaffEscortCustomer;
                }
                else if (admissionToHospitalDto.CunstomerUnderDOLS.HasValue)
                {
                    dto.CunstomerUnderDOLS = admissionToHospitalDto.CunstomerUnderDOLS;
                }
                else if (admissionToHospitalDto.IncidentAccidentCompleted.HasValue)
                {
                    dto.IncidentAccidentCompleted = admissionToHospitalDto.IncidentAccidentCompleted;
                }
                else if (admissionToHospitalDto.DNARInPlace.HasValue)
                {
                    dto.DNARInPlace = admissionToHospitalDto.DNARInPlace;
                }
                else if (admissionToHospitalDto.Called999.HasValue)
                {
                    dto.Called999 = admissionToHospitalDto.Called999;
                }
                else if (admissionToHospitalDto.LineManagerInformed.HasValue)
                {
                    dto.LineManagerInformed = admissionToHospitalDto.LineManagerInformed;
                }
                else if (admissionToHospitalDto.WhoInformedLineManager != null)
                {
                    dto.WhoInformedLineManager = admissionToHospitalDto.WhoInformedLineManager;
                }
                else if (admissionToHospitalDto.LineManagerComment != null)
                {
                    dto.LineManagerComment = admissionToHospitalDto.LineManagerComment;
                }

                // The toast is shown only after the service call returns. If CreateNewAdmission
                // throws, control jumps to the catch and no toast appears.
                await IncidentManagementService.Instance.CreateNewAdmission(dto);
                await ShowToaster();
            }
            catch (Exception ex)
            {
                LoggingManager.Error(ex);
            }
        }

        /// <summary>
        /// Resolves the platform toast service through DependencyService and shows a fixed success
        /// message, with DelayUntil set one second after now. Its own failures are logged and not
        /// rethrown, so they never reach SaveCommandHandler's catch.
        /// </summary>
        async Task ShowToaster()
        {
            try
            {
                var toast = Xamarin.Forms.DependencyService.Get<IToastNotificator>();
                await toast.Notify(new NotificationOptions
                {
                    Title = "Success",
                    Description = "Admission report updated !",
                    DelayUntil = DateTime.Now.AddSeconds(1)
                });
            }
            catch (Exception ex)
            {
                LoggingManager.Error(ex);
            }
        }

        /// <summary>
        /// Replaces the compact name line with the full user details and the creator line.
        /// HideDetailsCommandHandler reverses all three flags.
        /// </summary>
        void ShowDetailsCommandHandler()
        {
            NameVisible = false;
            UserDetailsVisibility = true;
            IsCreatedByVisible = true;
        }

        void HideDetailsCommandHandler()
        {
            UserDetailsVisibility = false;
            IsCreatedByVisible = false;
            NameVisible = true;
        }

        /// <summary>
        /// Each radio handler sets its pair's images first and then saves one boolean. The images
        /// stay changed even if the save fails, because SaveCommandHandler only logs errors. The
        /// handler returns without waiting for the async void save.
        /// </summary>
        void IsToWardCommandHandler()
        {
            IsToWardRadio = "checkradio.png";
            IsNotToWardRadio = "uncheckradio.png";
            SaveCommandHandler(new AdmissionToHospital
            {
                HospitalAdmissionToWard = true
            });
        }

        void IsNotToWardCommandHandler()
        {
            IsToWardRadio = "uncheckradio.png";
            IsNotToWardRadio = "checkradio.png";
            SaveCommandHandler(new AdmissionToHospital
            {
                HospitalAdmissionToWard = false
            });
        }

        void IsFamilyInformedCommandHandler()
        {
            IsFamilyInformedRadio = "checkradio.png";
            IsNotFamilyInformedRadio = "uncheckradio.png";
            SaveCommandHandler(new AdmissionToHospital
            {
                FamilyInformed = true
            });
        }

        void IsNotFamilyInformedCommandHandler()
        {
            IsFamilyInformedRadio = "uncheckradio.png";
            IsNotFamilyInformedRadio = "checkradio.png";
            SaveCommandHandler(new AdmissionToHospital
            {
                FamilyInformed = false
            });
        }

        void IsStaffescortCommandHandler()
        {
            IsStaffescortRadio = "checkradio.png";
            IsNotStaffescortRadio = "uncheckradio.png";
            SaveCommandHandler(new AdmissionToHospital
            {
                StaffEscortCustomer = true
            });
        }

        void IsNotStaffescortCommandHandler()
        {
            IsStaffescortRadio = "uncheckradio.png";
            IsNotStaffescortRadio = "checkradio.png";
            SaveCommandHandler(new AdmissionToHospital
            {
                StaffEscortCustomer = false
            });
        }

        void IsDolsCommandHandler()
        {
            IsDolsRadio = "checkradio.png";
            IsNotDolsRadio = "uncheckradio.png";
            SaveCommandHandler(new AdmissionToHospital
            {
                CunstomerUnderDOLS = true
            });
        }

        void IsNotDolsCommandHandler()
        {
            IsDolsRadio = "uncheckradio.png";
            IsNotDolsRadio = "checkradio.png";
            SaveCommandHandler(new AdmissionToHospital
            {
                CunstomerUnderDOLS = false
            });
        }

        /// <summary>
        /// IncidentAccidentCompleted sits late in SaveCommandHandler's chain. It is still reached
        /// because this argument leaves every earlier field unset.
        /// </summary>
        void IsFormCompletedCommandHandler()
        {
            IsFormCompletedRadio = "checkradio.png";
            IsNotFormCompletedRadio = "uncheckradio.png";
            SaveCommandHandler(new AdmissionToHospital
            {
                IncidentAccidentCompleted = true
            });
        }

        void IsNotFormCompletedCommandHandler()
        {
            IsFormCompletedRadio = "uncheckradio.png";
            IsNotFormCompletedRadio = "checkradio.png";
            SaveCommandHandler(new AdmissionToHospital
            {
                IncidentAccidentCompleted = false
            });
        }

        void IsDnarCommandHandler()
        {
            IsDnarRadio = "checkradio.png";
            IsNotDnarRadio = "uncheckradio.png";
            SaveCommandHandler(new AdmissionToHospital
            {
                DNARInPlace = true
            });
        }

        void IsNotDnarCommandHandler()
        {
            IsDnarRadio = "uncheckradio.png";
            IsNotDnarRadio = "checkradio.png";
            SaveCommandHandler(new AdmissionToHospital
            {
                DNARInPlace = false
            });
        }

        void Is999CalledCommandHandler()
        {
            Is999CalledRadio = "checkradio.png";
            Is999NotCalledRadio = "uncheckradio.png";
            SaveCommandHandler(new AdmissionToHospital
            {
                Called999 = true
            });
        }

        void Is999NotCalledCommandHandler()
        {
            Is999CalledRadio = "uncheckradio.png";
            Is999NotCalledRadio = "checkradio.png";
            SaveCommandHandler(new AdmissionToHospital
            {
                Called999 = false
            });
        }

        void IsInformedManagerCommandHandler()
        {
            IsInformedManagerRadio = "checkradio.png";
            IsNotInformedManagerRadio = "uncheckradio.png";
            SaveCommandHandler(new AdmissionToHospital
            {
                LineManagerInformed = true
            });
        }

        /// <summary>
        /// Same pattern as the other radio handlers. LineManagerInformed is near the end of
        /// SaveCommandHandler's chain and is reached because no earlier field is set.
        /// </summary>
        void IsNotInformedManagerCommandHandler()
        {
            IsInformedManagerRadio = "uncheckradio.png";
            IsNotInformedManagerRadio = "checkradio.png";
            SaveCommandHandler(new AdmissionToHospital
            {
                LineManagerInformed = false
            });
        }

        /// <summary>
        /// Download tab: only switches images and panel visibility, and loads no data.
        /// </summary>
        void ImageThreeCommandHandler()
        {
            RefreshImages(IncidentTabsEnum.Download);
        }

        /// <summary>
        /// Switches to the workflow tab before any network call, so the tab changes at once. It
        /// loads reviewers only when none are held and loads the workflow history on every visit.
        /// Exceptions from either service call are caught and logged, leaving the earlier Reviewers
        /// and Workflows in place.
        /// </summary>
        async void ImageTwoCommandHandler()
        {
            try
            {
                RefreshImages(IncidentTabsEnum.WorkFlow);

                // Fetched only while the name list is null or empty. An empty result leaves Count
                // at zero, so the fetch repeats on the next visit.
                if (Reviewers == null || Reviewers.Count <= 0)
                {
                    var people = await IncidentManagementService.Instance.GetReviewes(_incidentModel.Id);
                    List<string> reviewers = new List<string>();
                    // A null result from GetReviewes would throw here. The catch block logs it.
                    foreach (var reviewer in people)
                    {
                        // Names are added in service order, so Reviewers[i] matches
                        // ReviewersList[i].
                        reviewers.Add(reviewer.FullName);
                    }

                    Reviewers = reviewers;
                    ReviewersList = people;
                }

                // Fetched on every visit using the fixed form name "Incident/Accident Form" and
                // the incident Id.
                var workflows =
                    await IncidentManagementService.Instance.GetWorkFlow("Incident/Accident Form", _incidentModel.Id);
                var workFlowModels = new List<WorkflowModel>();
                foreach (var workflow in workflows)
                {
                    // A null CreatedBy gives a title that begins " created ". A null State gives a
                    // null Status and an orange color through GetColor. A null or empty comment is
                    // shown as "No comments".
                    var workFlow = new WorkflowModel
                    {
                        Title = workflow.CreatedBy?.FirstName + " created " + workflow.FormName,
                        Status = workflow.State?.Name,
                        Color = GetColor(workflow.State?.Color),
                        Date = GetFormattedDate(workflow.CreatedAt),
                        Comments = !string.IsNullOrEmpty(workflow.Comment) ? workflow.Comment : "No comments"
                    };
                    // Example: statuses Submitted then Under review end with IsSendReviewVisible
                    // false, while the reverse order ends with true. An empty workflow list leaves
                    // the flag unchanged.
                    if (workFlow.Status == "Submitted")
                        IsSendReviewVisible = true;
                    else if (workFlow.Status == "Under review")
                        IsSendReviewVisible = false;
                    else IsSendReviewVisible = true;

                    workFlowModels.Add(workFlow);
                }

                // Assigned after the loop, so the view gets one change notification for the whole
                // list.
                Workflows = workFlowModels;
            }
            catch (Exception exception)
            {
                LoggingManager.Error(exception);
            }
        }

        /// <summary>
        /// Admission tab: shows the medical details panel again without reloading any data.
        /// </summary>
        void ImageOneCommandHanlder()
        {
            RefreshImages(IncidentTabsEnum.Admission);
        }

        /// <summary>
        /// Maps a state color name to a Xamarin.Forms Color by exact, case-sensitive comparison,
        /// with "green" becoming ForestGreen. Null, empty or any other text, such as "Blue" or
        /// "red", falls back to Orange.
        /// </summary>
        Color GetColor(string color)
        {
            if (string.IsNullOrEmpty(color)) return Color.Orange;

            if (color == "blue") return Color.Blue;
            if (color == "green") return Color.ForestGreen;
            if (color == "purple") return Color.Purple;
            if (color == "orange") return Color.Orange;

            return Color.Orange;
        }

        /// <summary>
        /// Formats with "d MMM yyyy": the day without a leading zero, the current culture's
        /// abbreviated month name and a four-digit year. A null date gives "Not provided". If
        /// formatting throws, the error is logged and null is returned, so the workflow Date is
        /// null.
        /// </summary>
        string GetFormattedDate(DateTimeOffset? date)
        {
            try
            {
                string newDateFormat = @"d MMM yyyy";

                var newDate = date?.ToString(newDateFormat) ?? "Not provided";

                return newDate;
            }
            catch (Exception e)
            {
                LoggingManager.Error(e);
                return null;
            }
        }

        /// <summary>
        /// Each of the three tab values selects one tab image and shows one panel, unselecting the
        /// other two. Any other enum value changes nothing. The Admission branch matches the state
        /// set at construction.
        /// </summary>
        void RefreshImages(IncidentTabsEnum incidentTabsenum)
        {
            if (incidentTabsenum == IncidentTabsEnum.Admission)
            {
                ImageOne = "selectedhospital.png";
                ImageTwo = "unselectedworkflow.png";
                ImageThree = "unselecetddownload.png";

                IsMedicalDetailsVisible = true;
                IsWorkflowVisible = false;
                IsDownloadVisible = false;
            }
            else if (incidentTabsenum == IncidentTabsEnum.WorkFlow)
            {
                ImageOne = "unselectedhospital.png";
                ImageTwo = "selectedworkflow.png";
                ImageThree = "unselecetddownload.png";

                IsMedicalDetailsVisible = false;
                IsWorkflowVisible = true;
                IsDownloadVisible = false;
            }
            else if (incidentTabsenum == IncidentTabsEnum.Download)
            {
                ImageOne = "unselectedhospital.png";
                ImageTwo = "unselectedworkflow.png";
                ImageThree = "selecetddownload.png";

                IsMedicalDetailsVisible = false;
                IsWorkflowVisible = false;
                IsDownloadVisible = true;
            }
        }

        /// <summary>
        /// Sets the starting state before InitializeData runs: the medical tab selected and
        /// visible, the short name line shown, and both images of every radio pair unchecked. An
        /// unanswered question therefore shows neither option checked.
        /// </summary>
        void SetDefaultValues()
        {
            IsMedicalDetailsVisible = true;

            NameVisible = true;

            IsToWardRadio = "uncheckradio.png";

            IsNotToWardRadio = "uncheckradio.png";

            IsFamilyInformedRadio = "uncheckradio.png";

            IsNotFamilyInformedRadio = "uncheckradio.png";

            IsStaffescortRadio = "uncheckradio.png";

            IsNotStaffescortRadio = "uncheckradio.png";

            IsDolsRadio = "uncheckradio.png";

            IsNotDolsRadio = "uncheckradio.png";

            IsFormCompletedRadio = "uncheckradio.png";

            IsNotFormCompletedRadio = "uncheckradio.png";

            IsDnarRadio = "uncheckradio.png";

            IsNotDnarRadio = "uncheckradio.png";

            Is999CalledRadio = "uncheckradio.png";

            Is999NotCalledRadio = "uncheckradio.png";

            IsInformedManagerRadio = "uncheckradio.png";

            IsNotInformedManagerRadio = "uncheckradio.png";

            // The same tab images as the Admission branch of RefreshImages, so the first tab
            // starts selected.
            ImageOne = "selectedhospital.png";
            ImageTwo = "unselectedworkflow.png";
            ImageThree = "unselecetddownload.png";
        }
    }
}
