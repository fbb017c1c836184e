/*
 * Holds the state of a screen that creates a hospital admission record for a resident and then
 * saves its answers one at a time. The constructor wires a RelayCommand for each radio button, tab
 * image and button, sets every radio image to unchecked, and starts InitializeData on a background
 * task; that task fills the picker sources with names from the ApplicationContext lists. The view
 * narrows villages to households to users through LoadHouseholdsBasedOnVillage and
 * LoadUsersBasedOnHousehold, and ShowUserDetails then picks the resident by position.
 * CreateNewIncidentCommandHandler posts a new admission and keeps the returned id in IncidentId.
 * After that, each radio handler swaps a pair of images and calls SaveCommandHandler, which sends
 * IncidentId plus one answered field. Tab images switch panels through RefreshImages, and the
 * workflow tab also loads reviewers and workflow entries for IncidentId.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using Evsavik.Common.Enum;
using Evsavik.Dtos;
using Evsavik.Helpers;
using Evsavik.Models;
using Evsavik.Services;
using Evsavik.ViewModel.Base;
using Plugin.Toasts;
using Xamarin.Essentials;
using Xamarin.Forms;

// ReSharper disable ArrangeMethodOrOperatorBody
// ReSharper disable UseNullPropagation
// ReSharper disable ClassNeverInstantiated.Global

namespace Evsavik.ViewModel.Accident
{
    /// <summary>
    /// The steps run in a fixed order: choose the resident, create the record, then answer the
    /// questions. IncidentId ties every later save and the workflow tab to the created record.
    /// InitializeData overrides a ViewModelBase member, and the constructor also starts it.
    /// </summary>
    public class AddAdmissionToHospitalViewModel : ViewModelBase
    {
        #region Private fields

        /// <summary>
        /// Each question has a yes/no pair of these fields holding image file names, checkradio.png
        /// or uncheckradio.png. Every handler and SetDefaultValues write both fields of a pair
        /// together, so a pair is either both unchecked or has exactly one checked.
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
        /// <summary>
        /// Display strings for the chosen resident, filled by ShowUserDetails from the matching
        /// entry in ApplicationContext.Users.
        /// </summary>
        private string _user;
        private string _village;
        private string _room;
        private string _years;
        private string _dateOfBirth;
        private string _beganDate;
        private string _houseHold;
        /// <summary>
        /// Backs CreatedByWithDate, the caption shown once the record exists.
        /// </summary>
        private string _createdBy;
        /// <summary>
        /// File names of the three tab icons, swapped together by RefreshImages.
        /// </summary>
        private string _imageOne;
        private string _imageTwo;
        private string _imageThree;
        /// <summary>
        /// Panel visibility flags. The constructor, ShowUserDetails, the show/hide handlers and
        /// CreateNewIncidentCommandHandler set several of these at once to move between the
        /// pick-a-resident, resident-details and admission-details states.
        /// </summary>
        private bool _nameVisible;
        private bool _userDetailsVisibility;
        private bool _isCreatedByVisible;
        private bool _sendReviewVisible;
        private bool _isCreateButtonVisible;
        private bool _isAdmissionDetailsVisible;
        private bool _addUserVisibility;
        private bool _medicalVisibility;
        private bool _workFlowVisibility;
        private bool _downloadVisibility;

        /// <summary>
        /// Name lists bound to pickers. For places, reasons, decisions and treatments the names
        /// keep the order of the matching DTO list, so a picker position also indexes that list.
        /// </summary>
        private List<string> _reasonsItems;
        private List<string> _placesItems;
        private List<string> _decisionsItems;
        private List<string> _treatmentsItemSource;
        private List<string> _villages;
        private List<string> _users;
        private List<string> _houseHolds;
        /// <summary>
        /// Reviewer full names, loaded the first time the workflow tab is opened.
        /// </summary>
        private List<string> _reviewers;
        /// <summary>
        /// Rows for the workflow tab, rebuilt on every visit to it.
        /// </summary>
        private List<WorkflowModel> _workflows;
        #endregion

        #region public properties

        /// <summary>
        /// Commands are created before SetDefaultValues and before data loading starts, so the view
        /// can bind to them at once. Every radio, tab and button command uses a parameterless
        /// handler.
        /// </summary>
        public AddAdmissionToHospitalViewModel()
        {
            // Starts in the pick-a-resident state: only the add-user panel is visible, and the
            // create button waits until ShowUserDetails has a resident.
            UserDetailsVisibility = false;
            IsCreateButtonVisible = false;
            IsCreatedByVisible = false;
            AddUserVisibility = true;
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
            ShowDetailsCommand = new RelayCommand(ShowDetailsCommandHandler);
            HideDetailsCommand = new RelayCommand(HideDetailsCommandHandler);
            CreateNewIncidentCommand = new RelayCommand(CreateNewIncidentCommandHandler);
            ImageOneCommand = new RelayCommand(ImageOneCommandHanlder);
            ImageTwoCommand = new RelayCommand(ImageTwoCommandHandler);
            ImageThreeCommand = new RelayCommand(ImageThreeCommandHandler);

            // default assignment
            SetDefaultValues();
            // InitializeData runs on a thread-pool thread and is not awaited, so the constructor
            // returns with the picker lists still null. The lists reach the view later through the
            // change notifications their setters raise. InitializeData catches and logs its own
            // exceptions, so the discarded task carries none.
            Task.Run(InitializeData);
        }
        /// <summary>
        /// Command when IsToWard Radio Button Clicked
        /// </summary>
        public RelayCommand IsToWardCommand { get; set; }
        /// <summary>
        /// Command when IsNotToWard Radio Button Clicked
        /// </summary>
        public RelayCommand IsNotToWardCommand { get; set; }
        /// <summary>
        /// Command when IsFamilyInformed Radio Button Clicked
        /// </summary>
        public RelayCommand IsFamilyInformedCommand { get; set; }
        /// <summary>
        /// Command when IsNotFamilyInformed Radio Button Clicked
        /// </summary>
        public RelayCommand IsNotFamilyInformedCommand { get; set; }
        /// <summary>
        /// Command when IsStaffescort Radio Button Clicked
        /// </summary>
        public RelayCommand IsStaffescortCommand { get; set; }
        /// <summary>
        /// Command when IsNotStaffescort Radio Button Clicked
        /// </summary>
        public RelayCommand IsNotStaffescortCommand { get; set; }
        /// <summary>
        /// Command when IsDols Radio Button Clicked
        /// </summary>
        public RelayCommand IsDolsCommand { get; set; }
        /// <summary>
        /// Command when IsNotDols Radio Button Clicked
        /// </summary>
        public RelayCommand IsNotDolsCommand { get; set; }
        /// <summary>
        /// Command when IsFormCompleted Radio Button Clicked
        /// </summary>
        public RelayCommand IsFormCompletedCommand { get; set; }
        /// <summary>
        /// Command when IsNotFormCompleted Radio Button Clicked
        /// </summary>
        public RelayCommand IsNotFormCompletedCommand { get; set; }
        /// <summary>
        /// Command when IsDnar Radio Button Clicked
        /// </summary>
        public RelayCommand IsDnarCommand { get; set; }
        /// <summary>
        /// Command when IsNotDnar Radio Button Clicked
        /// </summary>
        public RelayCommand IsNotDnarCommand { get; set; }
        /// <summary>
        /// Command when Is999Called Radio Button Clicked
        /// </summary>
        public RelayCommand Is999CalledCommand { get; set; }
        /// <summary>
        /// Command when Is999NotCalled Radio Button Clicked
        /// </summary>
        public RelayCommand Is999NotCalledCommand { get; set; }
        /// <summary>
        /// Command when IsInformedManager Radio Button Clicked
        /// </summary>
        public RelayCommand IsInformedManagerCommand { get; set; }
        /// <summary>
        /// Command when IsNotInformedManager Radio Button Clicked
        /// </summary>
        public RelayCommand IsNotInformedManagerCommand { get; set; }
        /// <summary>
        /// Command when Show details button Clicked
        /// </summary>
        public RelayCommand ShowDetailsCommand { get; set; }
        /// <summary>
        /// Command when Hide details button Clicked
        /// </summary>
        public RelayCommand HideDetailsCommand { get; set; }
        /// <summary>
        /// Command when ceate new incident button Clicked
        /// </summary>
        public RelayCommand CreateNewIncidentCommand { get; set; }
        /// <summary>
        /// Command when Admission Image Clicked
        /// </summary>
        public RelayCommand ImageOneCommand { get; set; }
        /// <summary>
        /// Command when Workflow Image Clicked
        /// </summary>
        public RelayCommand ImageTwoCommand { get; set; }
        /// <summary>
        /// Command when Download Image Clicked
        /// </summary>
        public RelayCommand ImageThreeCommand { get; set; }
        /// <summary>
        /// get set reasons list
        /// </summary>
        public List<ReasonForAdmission> ReasonsList { get; set; }
        /// <summary>
        /// get set places list
        /// </summary>
        public List<PlaceOfCare> PlacesList { get; set; }
        /// <summary>
        /// get set decisions list
        /// </summary>
        public List<DiscusionSendToHospital> DecisionsList { get; set; }
        /// <summary>
        /// get set Treatments list
        /// </summary>
        public List<TreatmentReceived> TreatmentsList { get; set; }
        /// <summary>
        /// get set Reviewers list
        /// </summary>
        public List<Reviewer> ReviewersList { get; set; }
        /// <summary>
        /// gets or sets Incident Id
        /// </summary>
        public int IncidentId { get; set; }
        /// <summary>
        /// gets or sets service user id
        /// </summary>
        public int ServiceUserId { get; set; }

        /// <summary>
        /// Village names for the first picker. This setter and the next two raise the change with a
        /// string literal rather than nameof, so renaming the property means changing the literal
        /// too.
        /// </summary>
        public List<string> Villages
        {
            get => _villages;
            set
            {
                _villages = value;
                OnPropertyChanged("Villages");
            }
        }

        /// <summary>
        /// Holds first names only. At start it lists every user; LoadUsersBasedOnHousehold narrows
        /// it. ShowUserDetails maps a picked position back to a user by rebuilding the same
        /// filtered order.
        /// </summary>
        public List<string> Users
        {
            get => _users;
            set
            {
                _users = value;
                OnPropertyChanged("Users");
            }
        }

        /// <summary>
        /// Replaced whole by LoadHouseholdsBasedOnVillage, so a binding sees a new list rather than
        /// edits to the old one.
        /// </summary>
        public List<string> Households
        {
            get => _houseHolds;
            set
            {
                _houseHolds = value;
                OnPropertyChanged("Households");
            }
        }

        /// <summary>
        /// Holds the "first last(identifier)" text or N/A, as built in ShowUserDetails.
        /// </summary>
        public string UserName
        {
            get => _user;
            set
            {
                _user = value;
                this.OnPropertyChanged("UserName");
            }
        }

        /// <summary>
        /// Comes from the user record's Home, not from the village picker.
        /// </summary>
        public string Village
        {
            get => _village;
            set
            {
                _village = value;
                this.OnPropertyChanged(nameof(Village));
            }
        }

        public string Household
        {
            get => _houseHold;
            set
            {
                _houseHold = value;
                this.OnPropertyChanged(nameof(Household));
            }
        }

        /// <summary>
        /// The room number exactly as stored on the user.
        /// </summary>
        public string Room
        {
            get => _room;
            set
            {
                _room = value;
                this.OnPropertyChanged(nameof(Room));
            }
        }
        /// <summary>
        /// Age in whole years as text, from GetAge; null when the date of birth is missing.
        /// </summary>
        public string Years
        {
            get => _years;
            set
            {
                _years = value;
                this.OnPropertyChanged(nameof(Years));
            }
        }
        /// <summary>
        /// Both date properties hold text from GetFormattedDate, so a missing date reads Not
        /// provided.
        /// </summary>
        public string DateOfBirth
        {
            get => _dateOfBirth;
            set
            {
                _dateOfBirth = value;
                this.OnPropertyChanged(nameof(DateOfBirth));
            }
        }
        public string BeganDate
        {
            get => _beganDate;
            set
            {
                _beganDate = value;
                this.OnPropertyChanged(nameof(BeganDate));
            }
        }

        /// <summary>
        /// Tab icon file name. RefreshImages sets all three icons together, so only one shows the
        /// selected image.
        /// </summary>
        public string ImageOne
        {
            get => _imageOne;
            set
            {
                _imageOne = value;
                this.OnPropertyChanged(nameof(ImageOne));
            }
        }

        public string ImageTwo
        {
            get => _imageTwo;
            set
            {
                _imageTwo = value;
                this.OnPropertyChanged(nameof(ImageTwo));
            }
        }

        public string ImageThree
        {
            get => _imageThree;
            set
            {
                _imageThree = value;
                this.OnPropertyChanged(nameof(ImageThree));
            }
        }


        /// <summary>
        /// The show/hide handlers set NameVisible and UserDetailsVisibility opposite to each other,
        /// so either the short name line or the full details show.
        /// </summary>
        public bool NameVisible
        {
            get => _nameVisible;
            set
            {
                _nameVisible = value;
                this.OnPropertyChanged(nameof(NameVisible));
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

        /// <summary>
        /// Shown by ShowDetailsCommandHandler and after a successful create; hidden by
        /// HideDetailsCommandHandler.
        /// </summary>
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
        /// CreateNewIncidentCommandHandler sets this twice: first with Not provided as the date,
        /// then with the incident date when a summary exists.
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
        /// <summary>
        /// radio button property
        /// </summary>
        public string IsToWardRadio
        {
            // The value is an image name, not a boolean. Only IsToWardCommandHandler,
            // IsNotToWardCommandHandler and SetDefaultValues write it.
            get => _isToWardRadio;
            set
            {
                _isToWardRadio = value;
                OnPropertyChanged(nameof(IsToWardRadio));
            }
        }
        /// <summary>
        /// radio button property
        /// </summary>
        public string IsNotToWardRadio
        {
            get => _isNotToWardRadio;
            set
            {
                _isNotToWardRadio = value;
                OnPropertyChanged(nameof(IsNotToWardRadio));
            }
        }
        /// <summary>
        /// radio button property
        /// </summary>
        public string IsFamilyInformedRadio
        {
            // Written by the family-informed pair of handlers; starts as uncheckradio.png from
            // SetDefaultValues.
            get => _isFamilyInformedRadio;
            set
            {
                _isFamilyInformedRadio = value;
                OnPropertyChanged(nameof(IsFamilyInformedRadio));
            }
        }
        /// <summary>
        /// radio button property
        /// </summary>
        public string IsNotFamilyInformedRadio
        {
            get => _isNotFamilyInformedRadio;
            set
            {
                _isNotFamilyInformedRadio = value;
                OnPropertyChanged(nameof(IsNotFamilyInformedRadio));
            }
        }
        /// <summary>
        /// radio button property
        /// </summary>
        public string IsStaffescortRadio
        {
            // Written by the staff escort pair of handlers, which store StaffEscortCustomer.
            get => _isStaffescortRadio;
            set
            {
                _isStaffescortRadio = value;
                OnPropertyChanged(nameof(IsStaffescortRadio));
            }
        }
        /// <summary>
        /// radio button property
        /// </summary>
        public string IsNotStaffescortRadio
        {
            get => _isNotStaffescortRadio;
            set
            {
                _isNotStaffescortRadio = value;
                OnPropertyChanged(nameof(IsNotStaffescortRadio));
            }
        }
        /// <summary>
        /// radio button property
        /// </summary>
        public string IsDolsRadio
        {
            // Written by the DOLS pair of handlers, which store CunstomerUnderDOLS.
            get => _isDolsRadio;
            set
            {
                _isDolsRadio = value;
                OnPropertyChanged(nameof(IsDolsRadio));
            }
        }
        /// <summary>
        /// radio button property
        /// </summary>
        public string IsNotDolsRadio
        {
            get => _isNotDolsRadio;
            set
            {
                _isNotDolsRadio = value;
                OnPropertyChanged(nameof(IsNotDolsRadio));
            }
        }
        /// <summary>
        /// radio button property
        /// </summary>
        public string IsFormCompletedRadio
        {
            // Written by the form-completed pair of handlers, which store
            // IncidentAccidentCompleted.
            get => _isFormCompletedRadio;
            set
            {
                _isFormCompletedRadio = value;
                OnPropertyChanged(nameof(IsFormCompletedRadio));
            }
        }
        /// <summary>
        /// radio button property
        /// </summary>
        public string IsNotFormCompletedRadio
        {
            get => _isNotFormCompletedRadio;
            set
            {
                _isNotFormCompletedRadio = value;
                OnPropertyChanged(nameof(IsNotFormCompletedRadio));
            }
        }
        /// <summary>
        /// radio button property
        /// </summary>
        public string IsDnarRadio
        {
            // Written by the DNAR pair of handlers, which store DNARInPlace.
            get => _isDnarRadio;
            set
            {
                _isDnarRadio = value;
                OnPropertyChanged(nameof(IsDnarRadio));
            }
        }
        /// <summary>
        /// radio button property
        /// </summary>
        public string IsNotDnarRadio
        {
            get => _isNotDnarRadio;
            set
            {
                _isNotDnarRadio = value;
                OnPropertyChanged(nameof(IsNotDnarRadio));
            }
        }
        /// <summary>
        /// radio button property
        /// </summary>
        public string Is999CalledRadio
        {
            // Written by the 999 pair of handlers, which store Called999.
            get => _is999CalledRadio;
            set
            {
                _is999CalledRadio = value;
                OnPropertyChanged(nameof(Is999CalledRadio));
            }
        }
        /// <summary>
        /// radio button property
        /// </summary>
        public string Is999NotCalledRadio
        {
            get => _is999NotCalledRadio;
            set
            {
                _is999NotCalledRadio = value;
                OnPropertyChanged(nameof(Is999NotCalledRadio));
            }
        }
        /// <summary>
        /// radio button property
        /// </summary>
        public string IsInformedManagerRadio
        {
            // Written by the manager pair of handlers, which store LineManagerInformed.
            get => _isInformedManagerRadio;
            set
            {
                _isInformedManagerRadio = value;
                OnPropertyChanged(nameof(IsInformedManagerRadio));
            }
        }
        /// <summary>
        /// radio button property
        /// </summary>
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
        /// property for reasons
        /// </summary>
        public List<string> ReasonsItemSource
        {
            // Built in InitializeData from ApplicationContext.ReasonsList in its order.
            // ReasonsList holds that same list, so index i in each refers to the same reason.
            get => _reasonsItems;
            set
            {
                _reasonsItems = value;
                OnPropertyChanged(nameof(ReasonsItemSource));
            }
        }
        /// <summary>
        /// property for decisions
        /// </summary>
        public List<string> DecisionsItemSource
        {
            // Same order as DecisionsList, built the same way in InitializeData.
            get => _decisionsItems;
            set
            {
                _decisionsItems = value;
                OnPropertyChanged(nameof(DecisionsItemSource));
            }
        }
        /// <summary>
        /// property for places
        /// </summary>
        public List<string> PlacesItemSource
        {
            // Same order as PlacesList, built the same way in InitializeData.
            get => _placesItems;
            set
            {
                _placesItems = value;
                OnPropertyChanged(nameof(PlacesItemSource));
            }
        }
        /// <summary>
        /// property for treatments
        /// </summary>
        public List<string> TreatmentsItemSource
        {
            // Same order as TreatmentsList, built the same way in InitializeData.
            get => _treatmentsItemSource;
            set
            {
                _treatmentsItemSource = value;
                OnPropertyChanged(nameof(TreatmentsItemSource));
            }
        }
        /// <summary>
        /// property for visibility of create button
        /// </summary>
        public bool IsCreateButtonVisible
        {
            // Becomes true once ShowUserDetails runs. It goes false again only after the create
            // call returns a usable id, so after a failed create the button stays for another try.
            get => _isCreateButtonVisible;
            set
            {
                _isCreateButtonVisible = value;
                OnPropertyChanged(nameof(IsCreateButtonVisible));
            }
        }
        /// <summary>
        /// property for visibility of admission details
        /// </summary>
        public bool IsAdmissionDetailsVisible
        {
            // Only CreateNewIncidentCommandHandler sets this to true, after a usable id comes
            // back, so the admission questions appear only once IncidentId is set.
            get => _isAdmissionDetailsVisible;
            set
            {
                _isAdmissionDetailsVisible = value;
                OnPropertyChanged(nameof(IsAdmissionDetailsVisible));
            }
        }
        /// <summary>
        /// property to show/hide add user
        /// </summary>
        public bool AddUserVisibility
        {
            // True from the constructor; ShowUserDetails turns it off once a resident is picked.
            get => _addUserVisibility;
            set
            {
                _addUserVisibility = value;
                OnPropertyChanged(nameof(AddUserVisibility));
            }
        }
        /// <summary>
        /// property to set IsMedicalDetailsVisible
        /// </summary>
        public bool IsMedicalDetailsVisible
        {
            // After RefreshImages runs, exactly one of this flag, IsWorkflowVisible and
            // IsDownloadVisible is true. Before any tab click, all three keep their false default.
            get => _medicalVisibility;
            set
            {
                _medicalVisibility = value;
                OnPropertyChanged(nameof(IsMedicalDetailsVisible));
            }
        }
        /// <summary>
        /// property to set IsWorkflowVisible
        /// </summary>
        public bool IsWorkflowVisible
        {
            get => _workFlowVisibility;
            set
            {
                _workFlowVisibility = value;
                OnPropertyChanged(nameof(IsWorkflowVisible));
            }
        }
        /// <summary>
        /// property to set IsDownloadVisible
        /// </summary>
        public bool IsDownloadVisible
        {
            get => _downloadVisibility;
            set
            {
                _downloadVisibility = value;
                OnPropertyChanged(nameof(IsDownloadVisible));
            }
        }
        /// <summary>
        /// property for reviewers
        /// </summary>
        public List<string> Reviewers
        {
            // Stays null until the workflow tab is first opened. ImageTwoCommandHandler fills it
            // only while it is null or empty.
            get => _reviewers;
            set
            {
                _reviewers = value;
                OnPropertyChanged(nameof(Reviewers));
            }
        }
        /// <summary>
        /// property for send review button to be visible
        /// </summary>
        public bool IsSendReviewVisible
        {
            // Takes its value from the status of the last workflow entry processed in
            // ImageTwoCommandHandler.
            get => _sendReviewVisible;
            set
            {
                _sendReviewVisible = value;
                OnPropertyChanged(nameof(IsSendReviewVisible));
            }
        }
        /// <summary>
        /// property for workflows
        /// </summary>
        public List<WorkflowModel> Workflows
        {
            // Replaced on every workflow tab visit, never edited in place.
            get => _workflows;
            set
            {
                _workflows = value;
                OnPropertyChanged(nameof(Workflows));
            }
        }
        #endregion
        #region Public methods
        
        /// <summary>
        /// Copies names out of the ApplicationContext lists into the picker sources, in the order
        /// villages, users, households, places, reasons, decisions, treatments. If any step throws,
        /// for example because one of those lists is null, the error is logged and every later list
        /// in that order stays unset.
        /// </summary>
        public  override async Task InitializeData()
        {
            try
            {
                // get all the Villages
                var listVillages = new List<string>();
                // Village names in ApplicationContext order; repeated names are kept as they are.
                foreach (var item in ApplicationContext.Villages)
                {
                    listVillages.Add(item.Name);
                }

                Villages = listVillages;

                // get all the Users
                var listUsers = new List<string>();
                foreach (var item in ApplicationContext.Users)
                {
                    // Only first names are listed; ShowUserDetails tells users apart by position,
                    // not by this text.
                    listUsers.Add(item.FirstName);
                }

                Users = listUsers;
                

                // get all the Households
                var listHouseholds = new List<string>();
                foreach (var item in ApplicationContext.Households)
                {
                    listHouseholds.Add(item.Name);
                }

                Households = listHouseholds;
                // The four lookup lists below share one pattern: a name list for the picker, plus
                // the DTO list itself kept in the matching property.
                var reasons = new List<string>();
                var decisions = new List<string>();
                var placesList = new List<string>();
                var treatmentList = new List<string>();
                foreach (var item in ApplicationContext.PlacesList)
                {
                    placesList.Add(item.Name);
                }

                PlacesItemSource = placesList;
                // PlacesList is set to the same list object as ApplicationContext.PlacesList, not
                // a copy, so changes through either reference show in both. The same holds for the
                // three lists below.
                PlacesList = ApplicationContext.PlacesList;
                foreach (var item in ApplicationContext.ReasonsList)
                {
                    reasons.Add(item.Name);
                }

                ReasonsItemSource = reasons;
                ReasonsList = ApplicationContext.ReasonsList;
                foreach (var item in ApplicationContext.DecisionsList)
                {
                    decisions.Add(item.Name);
                }

                DecisionsItemSource = decisions;
                DecisionsList = ApplicationContext.DecisionsList;
                foreach (var item in ApplicationContext.TreatmentsList)
                {
                    treatmentList.Add(item.Name);
                }

                TreatmentsItemSource = treatmentList;
                TreatmentsList = ApplicationContext.TreatmentsList;
            }
            catch (Exception exception)
            {
                // Logged only. The constructor discards the task, so nothing else would report the
                // error.
                LoggingManager.Error(exception);
            }
        }
        /// <summary>
        /// load households based on health village.
        /// </summary>
        /// <param name="villageName">village name.</param>
        public void LoadHouseholdsBasedOnVillage(string villageName)
        {
            try
            {
                var households = new List<string>();
                // Matches the village by exact, case-sensitive name and takes the first one with
                // that name. Villages is null-checked here, which gives a null entity when the
                // list is null or nothing matches.
                var villageentity = ApplicationContext.Villages?.FirstOrDefault(x => x.Name == villageName);
                // Keeps the households whose HomeId equals the village Id, in ApplicationContext
                // order.
                var listHouseholds = ApplicationContext.Households.Where(x => x.HomeId == villageentity?.Id).ToList();
                foreach (var item in listHouseholds)
                {
                    households.Add(item.Name);
                }

                // Replacing Households does not clear Household or Users; the user list changes
                // only when LoadUsersBasedOnHousehold runs.
                Households = households;
            }
            catch (Exception exception)
            {
                // On failure, Households keeps its previous list.
                LoggingManager.Error(exception);
            }
        }
        /// <summary>
        /// load users based on household.
        /// </summary>
        /// <param name="household">household name.</param>
        public void LoadUsersBasedOnHousehold(string household)
        {
            try
            {
                var userByHousehold = new List<string>();
                // Filters by household name, not id. Through ?., a user with no household, or with
                // an unnamed one, yields a null name. Those users match only when household itself
                // is null, so passing null lists exactly them.
                var listUsersByHouseholds = ApplicationContext.Users.Where(x => x.Household?.Name == household).ToList();
                foreach (var item in listUsersByHouseholds)
                {
                    userByHousehold.Add(item.FirstName);
                }

                // Keeps the ApplicationContext order, which ShowUserDetails relies on when it maps
                // a position back to a user.
                Users = userByHousehold;
            }
            catch (Exception exception)
            {
                LoggingManager.Error(exception);
            }
        }
        /// <summary>
        /// to show user details 
        /// </summary>
        /// <param name="household">household whose users the user picker lists.</param>
        /// <param name="index">index picked in that list.</param>
        public void ShowUserDetails(string household, int index)
        {
            try
            {
                // The panels switch before the lookup, so the details panel and create button show
                // even when no user exists at the index; the fields then keep their earlier
                // values.
                UserDetailsVisibility = true;
                AddUserVisibility = false;
                IsCreateButtonVisible = true;
                NameVisible = false;
                // The picker lists first names only, so the user is taken by the picked index
                // from the household's users, the list LoadUsersBasedOnHousehold built.
                var userDetails = ApplicationContext.Users.Where(x => x.Household?.Name == household).ElementAtOrDefault(index);
                // ElementAtOrDefault gives null for an index outside the list, such as -1, and
                // then nothing below is set. Example: if household H has users Ann, Bob and Cy in
                // that order, index 1 picks Bob. For FirstName Ann, LastName Lee and
                // UniqueIdentifier U7, UserName becomes "Ann Lee(U7)", with no space before the
                // bracket.
                if (userDetails != null)
                {
                    // The text "N/A" is used only when the first name is empty.
                    UserName = !string.IsNullOrEmpty(userDetails.FirstName) ? userDetails.FirstName + " " + userDetails.LastName +
                        "(" + userDetails.UniqueIdentifier + ")": "N/A";
                    // Village and Household come from the user record, not from the pickers, so
                    // they show the user's own values.
                    Village = userDetails.Home?.Name;
                    // Like Home above, Household is read with a null check, so a resident with
                    // no household shows no household name and the rest of the details are set.
                    Household = userDetails.Household?.Name;
                    Room = userDetails.RoomNumber;
                    // A missing date shows as Not provided; a present one as day, short month name
                    // and four-digit year.
                    DateOfBirth = GetFormattedDate(userDetails.DateOfBirth);
                    BeganDate = GetFormattedDate(userDetails.DateBeganUsingService);
                    // GetAge rethrows on failure, so an error here skips ServiceUserId and lands
                    // in the catch below.
                    Years = GetAge(userDetails.DateOfBirth);
                    // This is the id CreateNewIncidentCommandHandler sends, so the record is
                    // created for the user shown here.
                    ServiceUserId = userDetails.Id;
                }
            }
            catch (Exception exception)
            {
                // Failures are logged; the visibility flags set above stay as they are.
                LoggingManager.Error(exception);
            }
        }
        /// <summary>
        /// on Save button command handler
        /// </summary>
        /// <param name="admissionToHospitalDto">admissionToHospitalDto response</param>
        public async void SaveCommandHandler(AdmissionToHospital admissionToHospitalDto)
        {
            // Being async void, this runs unawaited from the radio handlers, so two quick clicks
            // send two independent requests with no ordering between them. A null argument throws
            // on the first property read and is only logged.
            try
            {
                // The request always carries Id = IncidentId, the record made by
                // CreateNewIncidentCommandHandler; before that succeeds, IncidentId is still 0.
                var admissionsDetailsDto = new AdmissionToHospital { Id = IncidentId };
                // IncidentAccidentId is copied on its own test, apart from the chain that follows.
                if (admissionToHospitalDto.IncidentAccidentId is not null)
                {
                    admissionsDetailsDto.IncidentAccidentId = admissionToHospitalDto.IncidentAccidentId;
                }
                // Only the first non-null field in this else-if chain is copied, so each save
                // sends one answer. Example: {FamilyInformed = true} finds every earlier field
                // null and reaches the FamilyInformed branch. If a caller set both PlaceOfCareId
                // and FamilyInformed, only PlaceOfCareId would be copied. The radio handlers set a
                // single field each.
                if (admissionToHospitalDto.ReasonForAdmissionId is not null)
                {
                    admissionsDetailsDto.ReasonForAdmissionId = admissionToHospitalDto.ReasonForAdmissionId;
                }
                else if(admissionToHospitalDto.DiscusionSendToHospitalId is not null)
                {
                    admissionsDetailsDto.DiscusionSendToHospitalId = admissionToHospitalDto.DiscusionSendToHospitalId;
                }
                else if(admissionToHospitalDto.PlaceOfCareId is not null)
                {
                    admissionsDetailsDto.PlaceOfCareId = admissionToHospitalDto.PlaceOfCareId;
                }
                else if (admissionToHospitalDto.TreatmentReceivedId is not null)
                {
                    admissionsDetailsDto.TreatmentReceivedId = admissionToHospitalDto.TreatmentReceivedId;
                }
                else if (admissionToHospitalDto.DateOfDischarge is not null)
                {
                    admissionsDetailsDto.DateOfDischarge = admissionToHospitalDto.DateOfDischarge;
                }
                else if (admissionToHospitalDto.DateTransferedToHospital is not null)
                {
                    admissionsDetailsDto.DateTransferedToHospital = admissionToHospitalDto.DateTransferedToHospital;
                }
                else if (admissionToHospitalDto.HospitalAdmissionToWard is not null)
                {
                    admissionsDetailsDto.HospitalAdmissionToWard = admissionToHospitalDto.HospitalAdmissionToWard;
                }
                else if (admissionToHospitalDto.FamilyInformed is not null)
                {
                    admissionsDetailsDto.FamilyInformed = admissionToHospitalDto.FamilyInformed;
                }
                else if (admissionToHospitalDto.StaffEscortCustomer is not null)
                {
                    admissionsDetailsDto.StaffEscortCustomer = admissionToHospitalDto.StaffEscortCustomer;
                }
                else if (admissionToHospitalDto.CunstomerUnderDOLS is not null)
                {
                    admissionsDetailsDto.CunstomerUnderDOLS = admissionToHospitalDto.CunstomerUnderDOLS;
                }
                else if (admissionToHospitalDto.IncidentAccidentCompleted is not null)
                {
                    admissionsDetailsDto.IncidentAccidentCompleted = admissionToHospitalDto.IncidentAccidentCompleted;
                }
                else if (admissionToHospitalDto.DNARInPlace is not null)
                {
                    admissionsDetailsDto.DNARInPlace = admissionToHospitalDto.DNARInPlace;
                }
                else if (admissionToHospitalDto.Called999 is not null)
                {
                    admissionsDetailsDto.Called999 = admissionToHospitalDto.Called999;
                }
                else if (admissionToHospitalDto.LineManagerInformed is not null)
                {
                    admissionsDetailsDto.LineManagerInformed = admissionToHospitalDto.LineManagerInformed;
                }
                else if (admissionToHospitalDto.WhoInformedLineManager is not null)
                {
                    admissionsDetailsDto.WhoInformedLineManager = admissionToHospitalDto.WhoInformedLineManager;
                }
                else if (admissionToHospitalDto.LineManagerComment is not null)
                {
                    admissionsDetailsDto.LineManagerComment = admissionToHospitalDto.LineManagerComment;
                }
                
                // The same CreateNewAdmission call is used for creation. Here it gets the copied
                // field plus Id, and its return value is not used.
                await IncidentManagementService.Instance.CreateNewAdmission(admissionsDetailsDto);
                // The toast runs only after the call returns without throwing; any failure skips
                // it and is logged below.
                await ShowToaster();
            }
            catch (Exception exception)
            {
                // Nothing awaits this method, so the error is logged and goes no further.
                LoggingManager.Error(exception);
            }
        }
        /// <summary>
        /// to show toaster message.
        /// </summary>
        async Task ShowToaster()
        {
            // Resolves the platform's IToastNotificator through DependencyService. Any failure
            // here, including a missing implementation, is logged and not passed on, so a save or
            // create is never treated as failed because its toast failed.
            try
            {
                // DelayUntil asks for delivery about one second from now.
                await DependencyService.Get<IToastNotificator>().Notify(new NotificationOptions
                {
                    Title =  "Success",
                    Description = "Admission report updated !",
                    DelayUntil = DateTime.Now.AddSeconds(1)
                });
            }
            catch (Exception exception)
            {
                LoggingManager.Error(exception);
            }
        }
        #endregion
        #region Private methods
        /// <summary>
        /// handles the show user details command
        /// </summary>
        private void ShowDetailsCommandHandler()
        {
            // The reverse of HideDetailsCommandHandler: the full details and the created-by line
            // show, and the short name hides.
            NameVisible = false;
            UserDetailsVisibility = true;
            IsCreatedByVisible = true;
        }

        /// <summary>
        /// handles the hide user details command
        /// </summary>
        private void HideDetailsCommandHandler()
        {
            // Hides the created-by line together with the details, leaving only the short name
            // line.
            UserDetailsVisibility = false;
            IsCreatedByVisible = false;
            NameVisible = true;
        }

        ////<summary>
        /// IsToWard Radio Button Click Command.
        /// </summary>
        private void IsToWardCommandHandler()
        {
            // The images change at once, before the save finishes. A failed save is only logged,
            // so the images still show the new choice.
            IsToWardRadio = "checkradio.png";
            IsNotToWardRadio = "uncheckradio.png";
            SaveCommandHandler(new AdmissionToHospital { HospitalAdmissionToWard = true });
        }
        ////<summary>
        /// IsNotToWard Radio Button Click Command.
        /// </summary>
        private void IsNotToWardCommandHandler()
        {
            // Stores HospitalAdmissionToWard = false. SaveCommandHandler still copies it, because
            // false is a value, not null.
            IsToWardRadio = "uncheckradio.png";
            IsNotToWardRadio = "checkradio.png";
            SaveCommandHandler(new AdmissionToHospital { HospitalAdmissionToWard = false });
        }
        ////<summary>
        /// IsFamilyInformed Radio Button Click Command.
        /// </summary>
        private void IsFamilyInformedCommandHandler()
        {
            // Like every radio handler, this sends exactly one field, so it reaches its own branch
            // in SaveCommandHandler's chain.
            IsFamilyInformedRadio = "checkradio.png";
            IsNotFamilyInformedRadio = "uncheckradio.png";
            SaveCommandHandler(new AdmissionToHospital { FamilyInformed = true });
        }
        ////<summary>
        /// IsNotFamilyInformed Radio Button Click Command.
        /// </summary>
        private void IsNotFamilyInformedCommandHandler()
        {
            // The no button of the family pair; false is saved the same way as true.
            IsFamilyInformedRadio = "uncheckradio.png";
            IsNotFamilyInformedRadio = "checkradio.png";
            SaveCommandHandler(new AdmissionToHospital { FamilyInformed = false });
        }
        ////<summary>
        /// IsStaffescort Radio Button Click Command.
        /// </summary>
        private void IsStaffescortCommandHandler()
        {
            // Saves StaffEscortCustomer = true through SaveCommandHandler's StaffEscortCustomer
            // branch.
            IsStaffescortRadio = "checkradio.png";
            IsNotStaffescortRadio = "uncheckradio.png";
            SaveCommandHandler(new AdmissionToHospital { StaffEscortCustomer = true });
        }
        ////<summary>
        /// IsNotStaffescort Radio Button Click Command.
        /// </summary>
        private void IsNotStaffescortCommandHandler()
        {
            // Saves StaffEscortCustomer = false after showing the no image.
            IsStaffescortRadio = "uncheckradio.png";
            IsNotStaffescortRadio = "checkradio.png";
            SaveCommandHandler(new AdmissionToHospital { StaffEscortCustomer = false });
        }
        ////<summary>
        /// IsDols Radio Button Click Command.
        /// </summary>
        private void IsDolsCommandHandler()
        {
            // The field keeps its spelling CunstomerUnderDOLS, which SaveCommandHandler copies
            // under the same name.
            IsDolsRadio = "checkradio.png";
            IsNotDolsRadio = "uncheckradio.png";
            SaveCommandHandler(new AdmissionToHospital { CunstomerUnderDOLS = true });
        }
        ////<summary>
        /// IsNotDols Radio Button Click Command.
        /// </summary>
        private void IsNotDolsCommandHandler()
        {
            // Saves CunstomerUnderDOLS = false after showing the no image.
            IsDolsRadio = "uncheckradio.png";
            IsNotDolsRadio = "checkradio.png";
            SaveCommandHandler(new AdmissionToHospital { CunstomerUnderDOLS = false });
        }
        ////<summary>
        /// IsFormCompleted Radio Button Click Command.
        /// </summary>
        private void IsFormCompletedCommandHandler()
        {
            // This question is stored as IncidentAccidentCompleted.
            IsFormCompletedRadio = "checkradio.png";
            IsNotFormCompletedRadio = "uncheckradio.png";
            SaveCommandHandler(new AdmissionToHospital { IncidentAccidentCompleted = true });
        }
        ////<summary>
        /// IsNotFormCompleted Radio Button Click Command.
        /// </summary>
        private void IsNotFormCompletedCommandHandler()
        {
            // Saves IncidentAccidentCompleted = false after showing the no image.
            IsFormCompletedRadio = "uncheckradio.png";
            IsNotFormCompletedRadio = "checkradio.png";
            SaveCommandHandler(new AdmissionToHospital { IncidentAccidentCompleted = false });
        }
        ////<summary>
        /// IsDnar Radio Button Click Command.
        /// </summary>
        private void IsDnarCommandHandler()
        {
            // Saves DNARInPlace = true after showing the yes image.
            IsDnarRadio = "checkradio.png";
            IsNotDnarRadio = "uncheckradio.png";
            SaveCommandHandler(new AdmissionToHospital { DNARInPlace = true });
        }
        ////<summary>
        /// IsNotDnar Radio Button Click Command.
        /// </summary>
        private void IsNotDnarCommandHandler()
        {
            // Saves DNARInPlace = false after showing the no image.
            IsDnarRadio = "uncheckradio.png";
            IsNotDnarRadio = "checkradio.png";
            SaveCommandHandler(new AdmissionToHospital { DNARInPlace = false });
        }
        ////<summary>
        /// Is999Called Radio Button Click Command.
        /// </summary>
        private void Is999CalledCommandHandler()
        {
            // Saves Called999 = true after showing the yes image.
            Is999CalledRadio = "checkradio.png";
            Is999NotCalledRadio = "uncheckradio.png";
            SaveCommandHandler(new AdmissionToHospital { Called999 = true });
        }
        ////<summary>
        /// Is999NotCalled Radio Button Click Command.
        /// </summary>
        private void Is999NotCalledCommandHandler()
        {
            // Saves Called999 = false after showing the no image.
            Is999CalledRadio = "uncheckradio.png";
            Is999NotCalledRadio = "checkradio.png";
            SaveCommandHandler(new AdmissionToHospital { Called999 = false });
        }
        ////<summary>
        /// IsInformedManager Radio Button Click Command.
        /// </summary>
        private void IsInformedManagerCommandHandler()
        {
            // Saves LineManagerInformed = true after showing the yes image.
            IsInformedManagerRadio = "checkradio.png";
            IsNotInformedManagerRadio = "uncheckradio.png";
            SaveCommandHandler(new AdmissionToHospital { LineManagerInformed = true });
        }
        ////<summary>
        /// IsNotInformedManager Radio Button Click Command.
        /// </summary>
        private void IsNotInformedManagerCommandHandler()
        {
            // Saves LineManagerInformed = false after showing the no image.
            IsInformedManagerRadio = "uncheckradio.png";
            IsNotInformedManagerRadio = "checkradio.png";
            SaveCommandHandler(new AdmissionToHospital { LineManagerInformed = false });
        }
        /// <summary>
        /// handles the image three command.
        /// </summary>
        private void ImageThreeCommandHandler()
        {
            // The download tab only swaps icons and panels; nothing is loaded.
            RefreshImages(IncidentTabsEnum.Download);
        }
        /// <summary>
        /// handles the image two command.
        /// </summary>
        private async void ImageTwoCommandHandler()
        {
            try
            {
                // The tab switches first, so the workflow panel shows even if the loading below
                // fails.
                RefreshImages(IncidentTabsEnum.WorkFlow);
                // Reviewers are fetched once per view model and reused on later visits, while the
                // workflow rows below are fetched every time.
                if (Reviewers == null || Reviewers.Count <= 0)
                {
                    // get the reviewers
                    var reviewerList = await IncidentManagementService.Instance.GetReviewes(IncidentId);
                    var list = new List<string>();
                    // If GetReviewes returned null, this loop would throw and the handler would
                    // jump to the catch, leaving Workflows unchanged.
                    foreach (var item in reviewerList)
                    {
                        list.Add(item.FullName);
                    }

                    Reviewers = list;
                    // set dto to global variable
                    ReviewersList = reviewerList;

                }
                // The form name is passed as a fixed text together with IncidentId.
                var workflow = await IncidentManagementService.Instance.GetWorkFlow("Incident/Accident Form", IncidentId);
                var workflowList = new List<WorkflowModel>();
                foreach (var each in workflow)
                {
                    // In Title, ?. gives null for an entry with no creator, and concatenation
                    // treats null as empty. Such a title starts with " created " followed by the
                    // form name.
                    var workflowModel = new WorkflowModel
                    {
                        Title = each.CreatedBy?.FirstName + " created " + each.FormName,
                        Status = each.State?.Name,
                        Color = this.GetColor(each.State?.Color),
                        Date = GetFormattedDate(each.CreatedAt),
                        Comments = !string.IsNullOrEmpty(each.Comment) ? each.Comment : "No comments"
                    };
                    // The flag is overwritten on each entry, so the last entry decides. Statuses
                    // Submitted then Under review give false; Under review then Approved give
                    // true. An empty workflow leaves the flag as it was, and the match is exact
                    // and case-sensitive.
                    switch (workflowModel.Status)
                    {
                        case "Under review":
                            IsSendReviewVisible = false;
                            break;
                        default:
                            IsSendReviewVisible = true;
                            break;
                    }

                    workflowList.Add(workflowModel);
                }

                // A new list is assigned, so the view receives one change notification after all
                // rows are built.
                Workflows = workflowList;
            }
            catch (Exception exception)
            {
                LoggingManager.Error(exception);
                // The error is logged and not rethrown, since nothing awaits this async void
                // method.
            }
        }

        /// <summary>
        /// handles the image one command.
        /// </summary>
        private void ImageOneCommandHanlder()
        {
            // The admission tab shows the medical details panel and hides the other two.
            RefreshImages(IncidentTabsEnum.Admission);
        }

        /// <summary>
        /// method to refresh images.
        /// </summary>
        /// <param name="incidentTabsenum">selected tab.</param>
        private void RefreshImages( IncidentTabsEnum incidentTabsenum)
        {
            // Each case sets all six properties, so after any of these three values exactly one
            // icon is selected and one panel is visible. Any other enum value changes nothing.
            switch (incidentTabsenum)
            {
                case IncidentTabsEnum.Admission:
                    ImageOne = "selectedhospital.png";
                    ImageTwo = "unselectedworkflow.png";
                    ImageThree = "unselecetddownload.png";
                    IsMedicalDetailsVisible = true;
                    IsWorkflowVisible = false;
                    IsDownloadVisible = false;
                    break;
                case IncidentTabsEnum.WorkFlow:
                    ImageOne = "unselectedhospital.png";
                    ImageTwo = "selectedworkflow.png";
                    ImageThree = "unselecetddownload.png";
                    IsMedicalDetailsVisible = false;
                    IsWorkflowVisible = true;
                    IsDownloadVisible = false;
                    break;
                case IncidentTabsEnum.Download:
                    ImageOne = "unselectedhospital.png";
                    ImageTwo = "unselectedworkflow.png";
                    ImageThree = "selecetddownload.png";
                    IsMedicalDetailsVisible = false;
                    IsWorkflowVisible = false;
                    IsDownloadVisible = true;
                    break;
            }
        }

        /// <summary>
        /// handles the create new incident command.
        /// </summary>
        private async void CreateNewIncidentCommandHandler()
        {
            try
            {
                // A new record carries only the resident and the logged-in user; ServiceUserId is
                // 0 unless ShowUserDetails found a user.
                AdmissionToHospital admissionToHospitalDto = new AdmissionToHospital
                {
                    ServiceUserId = ServiceUserId,
                    CreatedById = ApplicationContext.CurrentLoggedInUsedId
                };
                var id = await IncidentManagementService.Instance.CreateNewAdmission(admissionToHospitalDto);
                // Both -1 and 0 mean no record. Any other value, such as 15, becomes IncidentId,
                // and the form switches to the admission-details state. On failure nothing
                // changes, so the create button stays visible.
                if(id != -1 && id != 0)
                {
                    IncidentId = id;
                    // Switches to the admission-details state: the create button and full details
                    // hide, and the short name and created-by line show.
                    IsCreateButtonVisible = false;
                    IsCreatedByVisible = true;
                    IsAdmissionDetailsVisible = true;
                    UserDetailsVisibility = false;
                    NameVisible = true;
                    // The resident's summary supplies the incident date for the caption; a null or
                    // empty list leaves summary null.
                    var summaryList = await HomeService.Instance.GetSummaryData(ServiceUserId);
                    var summary = summaryList == null ? null : summaryList.FirstOrDefault();
                    // The caption is set with Not provided before the toast, and replaced after it
                    // only when a summary exists. Example: user name Sam and a summary with a date
                    // give "Created by Sam " followed by the formatted date.
                    CreatedByWithDate = "Created by " + ApplicationContext.CurrentLoggedUserName + " Not provided";
                    await ShowToaster();
                    if (summary is not null)
                    {
                        CreatedByWithDate = "Created by " + ApplicationContext.CurrentLoggedUserName + " " +
                                            GetFormattedDate(summary.DateOfIncident);
                    }
                }
            }
            catch (Exception exception)
            {
                // After a failure, IncidentId and the visibility flags keep whatever they held
                // when the error was thrown.
                LoggingManager.Error(exception);
                // The error is logged and not rethrown, since nothing awaits this async void
                // handler.
            }
        }

        /// <summary>
        ///  get age
        /// </summary>
        /// <param name="date">date of birth.</param>
        /// <returns>age in years.</returns>
        private string GetAge(DateTimeOffset? date)
        {
            // Returns the age as text, or null when no date is given. Unlike GetFormattedDate, it
            // rethrows after logging, so a failure reaches ShowUserDetails' catch.
            try
            {
                if (!date.HasValue)
                {
                    return null;
                }

                // This counts calendar years and takes one off when the birthday in the current
                // year has not come yet.
                var age = DateTime.Today.Year - date.Value.Date.Year;
                // Example: someone born 30 years before this year whose birthday is still ahead.
                // Age starts at 30; today moved back 30 years falls before the birth date, so the
                // result is 29. On the birthday itself the two dates are equal, and 30 stays.
                if (date.Value.Date > DateTime.Today.AddYears(-age))
                {
                    age--;
                }
                return age.ToString();
            }
            catch(Exception exception)
            {
                LoggingManager.Error(exception);
                throw;
            }
        }
        /// <summary>
        /// gets color for the workflow.
        /// </summary>
        /// <param name="color">color name.</param>
        /// <returns>color for the workflow state.</returns>
        private Color GetColor(string color)
        {
            // Names are compared exactly and case-sensitively, so "Blue", an unknown name, null or
            // empty all give orange. Green maps to ForestGreen rather than Color.Green.
            if (string.IsNullOrEmpty(color))
            {
                return Color.Orange;
            }
            else if (color == "blue")
            {
                return Color.Blue;
            }
            else if (color == "green")
            {
                return Color.ForestGreen;
            }
            else if (color == "purple")
            {
                return Color.Purple;
            }
            else if (color == "orange")
            {
                return Color.Orange;
            }

            return Color.Orange;
        }

        /// <summary>
        /// method to get correct formatted date.
        /// </summary>
        /// <param name="date">date to be converted.</param>
        /// <returns>formatted date.</returns>
        private string GetFormattedDate(DateTimeOffset? date)
        {
            try
            {
                // Day without a leading zero, abbreviated month name in the current culture, and a
                // four-digit year.
                var dateString = ("d MMM yyyy");
                // A null date gives Not provided instead of an empty text.
                return date?.ToString(dateString) ?? "Not provided";
            }
            catch (Exception exception)
            {
                LoggingManager.Error(exception);
                // Returns null on a formatting failure, so the bound text shows nothing.
                return null;
            }
        }

        /// <summary>
        /// method to set default values.
        /// </summary>
        private void SetDefaultValues()
        {
            // All sixteen radio images start unchecked, so neither answer of a question looks
            // chosen until clicked; nothing is saved here.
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
            // The icons match the admission tab, but only the images are set: the three panel
            // flags keep false until RefreshImages runs.
            ImageOne = "selectedhospital.png";
            ImageTwo = "unselectedworkflow.png";
            ImageThree = "unselecetddownload.png";
        }
        #endregion
    }
}
