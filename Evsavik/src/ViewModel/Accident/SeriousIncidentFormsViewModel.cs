/*
 * Backs a serious-incident form. It loads one incident record into bindable fields, switches
 * between a details, a workflow and a download tab, and saves each radio choice as soon as it is
 * tapped. The constructor wires the commands and sets the default tab and radio images, then
 * starts InitializeData on a worker task. InitializeData copies the record and, for serious
 * incidents with a DTO, runs the view's refresh callback on the main thread. Radio and tab state
 * is held as image file names and visibility flags, not booleans. Each radio tap switches both
 * images of its pair and passes a one-field SeriousIncident to SaveCommandHandler, which sends it
 * keyed by the record's Id and then shows a toast.
 */
using Evsavik.Dtos;
using Evsavik.Helpers;
using Evsavik.Models;
using Evsavik.Services;
using Evsavik.ViewModel.Base;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Xamarin.Forms;
using Evsavik.Common.Enum;

using Plugin.Toasts;
using System.Linq;

namespace Evsavik.ViewModel.Accident
{
    public class SeriousIncidentFormsViewModel : ViewModelBase
    {
        #region Private Fields        

        /// <summary>
        /// Source record for the form. InitializeData reads it, and its Id keys every save and
        /// every reviewer and workflow query. It is not null-checked, so a null record makes saving
        /// or opening the workflow tab throw inside their try blocks, where the error is only
        /// logged.
        /// </summary>
        private readonly IncidentModel _incidentModel;
        /// <summary>
        /// Callback from the creator, stored without a null check. It is invoked through
        /// Device.BeginInvokeOnMainThread after InitializeData sets the date and time strings, and
        /// only for serious-incident records that have a DTO.
        /// </summary>
        private readonly Action _refreshDateAndTime;

        private string _user;
        private string _village;
        private string _room;
        private string _years;
        private string _dateOfBirth;
        private string _beganDate;
        private string _houseHold;
        private string _createdBy;
        /// <summary>
        /// The six radio fields hold image names, "checkradio.png" or "uncheckradio.png", not
        /// flags. The shown handlers keep at most one side of each pair checked: actual/not actual,
        /// near miss/not, same as user/not.
        /// </summary>
        private string _isActualncidentRadio;      
        private string _isNotActualncidentRadio;
        private string _isNearMissRadio;
        private string _isNotNearMissRadio;
        private string _isSameAsUserRadio;
        private string _isNotSameAsUserRadio;
        /// <summary>
        /// Tab icon names for the three tabs; RefreshImages and SetDefaultValues switch them.
        /// </summary>
        private string _imageOne;
        private string _imageTwo;
        private string _imageThree;
        private string _location;
        private string _incidentDescription;
        private string _actions;
        private string _underlyingCauses;
        private string _changes;
        private string _personName;
        private string _personJob;
        private string _contactNumber;
        private string _email;
        private string _nameOfPremises;
        /// <summary>
        /// After either details command, NameVisible is the inverse of UserDetailsVisibility and
        /// IsCreatedByVisible.
        /// </summary>
        private bool _nameVisible;
        private bool _isIncidentDetailsVisible;
        private bool _userDetailsVisibility;
        private bool _isCreatedByVisible;
        private bool _isWorkflowVisible;
        private bool _isDownloadVisible;
        private bool _isPersonReportingVisible;
        /// <summary>
        /// Date strings come from DateTimeOffset values via DateTime.ToString(), so their format
        /// follows the current culture.
        /// </summary>
        private string _dateOfIncident;
        private string _dateOfCompletion;
        private string _dateDiscussed;
        private string _time;
        /// <summary>
        /// Reviewer display names. The list stays null until the workflow tab is first opened, and
        /// a null or empty list is what makes that tab fetch reviewers.
        /// </summary>
        private List<string> _reviewers;
        private List<WorkflowModel> _workflows;
        /// <summary>
        /// Set once per workflow entry from that entry's status, so the last entry in the fetched
        /// list decides the final value.
        /// </summary>
        private bool _sendReviewVisible;
        #endregion

        #region Constructor
        /// <summary>
        /// The record may be null; the fields then stay empty and UserName becomes "N/A".
        /// </summary>
        public SeriousIncidentFormsViewModel(IncidentModel incidentModel, Action refreshDateAndTime)
        {
            _incidentModel = incidentModel;
            _refreshDateAndTime = refreshDateAndTime;
            IsActualncidentCommand = new RelayCommand(IsActualncidentCommandHandler);
            IsNotActualncidentCommand = new RelayCommand(IsNotActualncidentCommandHandler);
            IsNearMissCommand = new RelayCommand(IsNearMissCommandHandler);
            IsNotNearMissCommand = new RelayCommand(IsNotNearMissCommandHandler);
            IsSameAsUserCommand = new RelayCommand(IsSameAsUserCommandHandler);
            IsNotSameAsUserCommand = new RelayCommand(IsNotSameAsUserCommandHandler);
            ShowDetailsCommand = new RelayCommand(ShowDetailsCommandHandler);
            HideDetailsCommand = new RelayCommand(HideDetailsCommandHandler);
            ImageOneCommand = new RelayCommand(ImageOneCommandHanlder);
            ImageTwoCommand = new RelayCommand(ImageTwoCommandHandler);
            ImageThreeCommand = new RelayCommand(ImageThreeCommandHandler);
            // Runs before the load so the stored radio choices overwrite these unchecked defaults;
            // running it afterwards would clear them again.
            SetDefaultValues();
            // Fire-and-forget on a thread-pool thread. The constructor returns before the fields
            // are filled, the property setters run off the UI thread, and an exception rethrown by
            // InitializeData ends the task without reaching the caller.
            Task.Run(async () => await InitializeData());
           
        }
             
        #endregion

        #region Public Properties

       
        public RelayCommand IsActualncidentCommand { get; set; }

        public RelayCommand IsNotActualncidentCommand { get; set; }

        public RelayCommand IsNearMissCommand { get; set; }

        public RelayCommand IsNotNearMissCommand { get; set; }

        public RelayCommand IsSameAsUserCommand { get; set; }

        public RelayCommand IsNotSameAsUserCommand { get; set; }

        public RelayCommand ShowDetailsCommand { get; set; }

        public RelayCommand HideDetailsCommand { get; set; }

        public RelayCommand ImageOneCommand { get; set; }

        public RelayCommand ImageTwoCommand { get; set; }

        public RelayCommand ImageThreeCommand { get; set; }

        /// <summary>
        /// Full reviewer objects from the service, assigned together with Reviewers so both lists
        /// line up index for index. Assigning it raises no change notification.
        /// </summary>
        public List<Reviewer> ReviewersList { get; set; } 

        public string UserName
        {
            get
            {
                return _user;
            }

            set
            {
                _user = value;
                OnPropertyChanged(nameof(UserName));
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
                OnPropertyChanged(nameof(Village));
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
                OnPropertyChanged(nameof(Household));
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
                OnPropertyChanged(nameof(Room));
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
                OnPropertyChanged(nameof(Years));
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
                OnPropertyChanged(nameof(DateOfBirth));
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
                OnPropertyChanged(nameof(BeganDate));
            }
        }

        /// <summary>
        /// Shown as the record supplies it; no formatting is applied here.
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
                OnPropertyChanged(nameof(CreatedByWithDate));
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
                OnPropertyChanged(nameof(Location));
            }
        }

        public string Actions
        {
            get
            {
                return _actions;
            }

            set
            {
                _actions = value;
                OnPropertyChanged(nameof(Actions));
            }
        }

        public string UnderlyingCauses
        {
            get
            {
                return _underlyingCauses;
            }

            set
            {
                _underlyingCauses = value;
                OnPropertyChanged(nameof(UnderlyingCauses));
            }
        }

        public string Changes
        {
            get
            {
                return _changes;
            }

            set
            {
                _changes = value;
                OnPropertyChanged(nameof(Changes));
            }
        }

        public string PersonName
        {
            get
            {
                return _personName;
            }

            set
            {
                _personName = value;
                OnPropertyChanged(nameof(PersonName));
            }
        }

        public string PersonJob
        {
            get
            {
                return _personJob;
            }

            set
            {
                _personJob = value;
                OnPropertyChanged(nameof(PersonJob));
            }
        }

        public string ContactNumber
        {
            get
            {
                return _contactNumber;
            }

            set
            {
                _contactNumber = value;
                OnPropertyChanged(nameof(ContactNumber));
            }
        }

        public string Email
        {
            get
            {
                return _email;
            }

            set
            {
                _email = value;
                OnPropertyChanged(nameof(Email));
            }
        }

        public string NameOfPremises
        {
            get
            {
                return _nameOfPremises;
            }

            set
            {
                _nameOfPremises = value;
                OnPropertyChanged(nameof(NameOfPremises));
            }
        }

        public string IncidentDescription
        {
            get
            {
                return _incidentDescription;
            }

            set
            {
                _incidentDescription = value;
                OnPropertyChanged(nameof(IncidentDescription));
            }
        }

        public bool NameVisible
        {
            get
            {
                return _nameVisible;
            }

            set
            {
                _nameVisible = value;
                OnPropertyChanged(nameof(NameVisible));
            }
        }

        public bool UserDetailsVisibility
        {
            get
            {
                return _userDetailsVisibility;
            }

            set
            {
                _userDetailsVisibility = value;
                OnPropertyChanged(nameof(UserDetailsVisibility));
            }
        }

        public bool IsCreatedByVisible
        {
            get
            {
                return _isCreatedByVisible;
            }

            set
            {
                _isCreatedByVisible = value;
                OnPropertyChanged(nameof(IsCreatedByVisible));
            }
        }

        public string IsActualncidentRadio
        {
            get
            {
                return _isActualncidentRadio;
            }

            set
            {
                _isActualncidentRadio = value;
                OnPropertyChanged(nameof(IsActualncidentRadio));
            }
        }

        public string IsNotActualncidentRadio
        {
            get
            {
                return _isNotActualncidentRadio;
            }

            set
            {
                _isNotActualncidentRadio = value;
                OnPropertyChanged(nameof(IsNotActualncidentRadio));
            }
        }

        public string IsNearMissRadio
        {
            get
            {
                return _isNearMissRadio;
            }

            set
            {
                _isNearMissRadio = value;
                OnPropertyChanged(nameof(IsNearMissRadio));
            }
        }

        public string IsNotNearMissRadio
        {
            get
            {
                return _isNotNearMissRadio;
            }

            set
            {
                _isNotNearMissRadio = value;
                OnPropertyChanged(nameof(IsNotNearMissRadio));
            }
        }

        public string IsSameAsUserRadio
        {
            get
            {
                return _isSameAsUserRadio;
            }

            set
            {
                _isSameAsUserRadio = value;
                OnPropertyChanged(nameof(IsSameAsUserRadio));
            }
        }

        public string IsNotSameAsUserRadio
        {
            get
            {
                return _isNotSameAsUserRadio;
            }

            set
            {
                _isNotSameAsUserRadio = value;
                OnPropertyChanged(nameof(IsNotSameAsUserRadio));
            }
        }

        public string ImageOne
        {
            get
            {
                return _imageOne;
            }

            set
            {
                _imageOne = value;
                OnPropertyChanged(nameof(ImageOne));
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
                OnPropertyChanged(nameof(ImageTwo));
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
                OnPropertyChanged(nameof(ImageThree));
            }
        }

        public bool IsIncidentDetailsVisible
        {
            get
            {
                return _isIncidentDetailsVisible;
            }

            set
            {
                _isIncidentDetailsVisible = value;
                OnPropertyChanged(nameof(IsIncidentDetailsVisible));
            }
        }

        public bool IsWorkFlowVisible
        {
            get
            {
                return _isWorkflowVisible;
            }

            set
            {
                _isWorkflowVisible = value;
                OnPropertyChanged(nameof(IsWorkFlowVisible));
            }
        }

        public bool IsDownloadVisible
        {
            get
            {
                return _isDownloadVisible;
            }

            set
            {
                _isDownloadVisible = value;
                OnPropertyChanged(nameof(IsDownloadVisible));
            }
        }

        public bool IsPersonReportingVisible
        {
            get
            {
                return _isPersonReportingVisible;
            }

            set
            {
                _isPersonReportingVisible = value;
                OnPropertyChanged(nameof(IsPersonReportingVisible));
            }
        }

        public string DateOfIncident
        {
            get
            {
                return _dateOfIncident;
            }

            set
            {
                _dateOfIncident = value;
                OnPropertyChanged(nameof(DateOfIncident));
            }
        }

        public string DateDiscussed
        {
            get
            {
                return _dateDiscussed;
            }

            set
            {
                _dateDiscussed = value;
                OnPropertyChanged(nameof(DateDiscussed));
            }
        }

        public string DateOfCompletion
        {
            get
            {
                return _dateOfCompletion;
            }

            set
            {
                _dateOfCompletion = value;
                OnPropertyChanged(nameof(DateOfCompletion));
            }
        }

        /// <summary>
        /// Built from the DTO's hour and minute with no zero padding, so hour 9 and minute 5 give
        /// "9:5".
        /// </summary>
        public string Time
        {
            get
            {
                return _time;
            }

            set
            {
                _time = value;
                OnPropertyChanged(nameof(Time));
            }
        }

        public List<string> Reviewers
        {
            get
            {
                return _reviewers;
            }

            set
            {
                _reviewers = value;
                OnPropertyChanged(nameof(Reviewers));
            }
        }

        public List<WorkflowModel> Workflows
        {
            get
            {
                return _workflows;
            }

            set
            {
                _workflows = value;
                OnPropertyChanged(nameof(Workflows));
            }
        }

        /// <summary>
        /// Only the workflow tab handler sets this flag; it is left unchanged when no workflow
        /// entries come back.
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
                OnPropertyChanged(nameof(IsSendReviewVisible));
            }
        }
        #endregion

        #region Public Methods       

        /// <summary>
        /// Every read of the record uses ?., so a null record leaves the fields null instead of
        /// throwing. The DTO fields are copied only for serious-incident records whose DTO is set.
        /// </summary>
        public override async Task InitializeData()
        {
            try
            {
                Village = _incidentModel?.HomeName;
                Room = _incidentModel?.RoomNumber;
                DateOfBirth = _incidentModel?.DateOfBirth;
                BeganDate = _incidentModel?.BeganDate;
                Years = _incidentModel?.Years;
                Household = _incidentModel?.HouseholdName;
                // With a non-empty FirstName and RoomNumber "12", the result is the first name
                // followed by " (12)". A null room still gives " ()", and an empty or null
                // FirstName gives "N/A".
                UserName = !string.IsNullOrEmpty(_incidentModel?.FirstName) ? _incidentModel?.FirstName + " (" + _incidentModel?.RoomNumber + ")" : "N/A";
                CreatedByWithDate = _incidentModel?.CreatedByWithDate;           
                // A null record makes the first comparison false, so evaluation stops before the
                // DTO property is dereferenced.
                if (_incidentModel?.IncidentDashboardEnum == IncidentDashboardEnum.SeriousIncidents && _incidentModel.SeriousIncidentAccidentDto != null)
                {
                    var accident = _incidentModel.SeriousIncidentAccidentDto;
                    // Each ?. leaves the property null when the DTO date is missing; a present
                    // value is formatted in the current culture.
                    DateOfIncident = accident.DateOfSeriousIncident?.DateTime.ToString();
                    DateOfCompletion = accident.DateOfCompletion?.DateTime.ToString();
                    PersonName = accident.PersonReportingName;
                    Location = accident.Location;
                    NameOfPremises = accident.PersonReportingLocation;
                    IncidentDescription = accident.Description;                   
                    Actions = accident.Actions;
                    UnderlyingCauses = accident.Details;
                    Changes = accident.Changes;
                    PersonJob = accident.PersonReportingJob;
                    ContactNumber = accident.PersonReportingPhone;
                    Email = accident.PersonReportingEmail;
                    DateDiscussed = accident.PersonReportingDate?.DateTime.ToString();
                    Time = accident.HourOfSeriousIncident.ToString() + ":" + accident.MinuteOfSeriousIncident.ToString();
                    // Marshalled to the main thread because this method runs on the constructor's
                    // worker task. It is queued, not awaited, so the callback may run after the
                    // radio images below are already set.
                    Device.BeginInvokeOnMainThread(() =>
                    {
                        _refreshDateAndTime.Invoke();                        
                    });
                    // Each nullable flag is compared with true and then with false. A null value
                    // therefore checks neither image and keeps the defaults from SetDefaultValues.
                    // Only the checked side is written, so the other side relies on those
                    // defaults.
                    if (accident.ActualIncident == true)
                    {
                        IsActualncidentRadio = "checkradio.png";
                    }
                    else if (accident.ActualIncident == false)
                    {
                        IsNotActualncidentRadio = "checkradio.png";
                    }
                    if (accident.NearMiss == true)
                    {
                        IsNearMissRadio = "checkradio.png";
                    }
                    else if (accident.NearMiss == false)
                    {
                        IsNotNearMissRadio = "checkradio.png";
                    }
                    if (accident.PersonReportingSameAsUser == true)
                    {
                        IsSameAsUserRadio = "checkradio.png";
                    }
                    else if(accident.PersonReportingSameAsUser == false)
                    {
                        IsNotSameAsUserRadio = "checkradio.png";
                        // The person-reporting section is shown only when someone other than the
                        // user reported the incident.
                        IsPersonReportingVisible = true;
                    }
                }

            }
            catch (System.Exception ex)
            {
                // Logged, then rethrown to the task started in the constructor.
                LoggingManager.Error(ex);
                throw;
            }
        }

        /// <summary>
        /// Sends a partial update: a new SeriousIncident carrying only the record's Id and one
        /// field copied from the argument. Because it is async void, the radio handlers cannot
        /// await it, and their images stay switched whatever the outcome. A null argument or record
        /// throws on first use. Every exception is logged and swallowed, and no toast is shown.
        /// </summary>
        public async void SaveCommandHandler(SeriousIncident seriousIncident)
        {
            try
            {
                var serious = new SeriousIncident()
                {
                    Id = _incidentModel.Id
                };

                // The else-if chain copies only the first non-null field in this order. An
                // argument with both Location and Changes set sends only Location; an argument
                // with no field set sends just the Id.
                if (seriousIncident.DateOfSeriousIncident!=null)
                {
                    serious.DateOfSeriousIncident = seriousIncident.DateOfSeriousIncident;
                }
                else if (seriousIncident.HourOfSeriousIncident!=null)
                {
                    serious.HourOfSeriousIncident = seriousIncident.HourOfSeriousIncident;
                }
                else if (seriousIncident.MinuteOfSeriousIncident != null)
                {
                    serious.MinuteOfSeriousIncident = seriousIncident.MinuteOfSeriousIncident;
                }
                else if (seriousIncident.DateOfCompletion != null)
                {
                    serious.DateOfCompletion = seriousIncident.DateOfCompletion;
                }
                else if (seriousIncident.Location != null)
                {
                    serious.Location = seriousIncident.Location;
                }
               
                else if (seriousIncident.ActualIncident != null)
                {
                    serious.ActualIncident = seriousIncident.ActualIncident;
                }
                else if (seriousIncident.NearMiss != null)
                {
                    serious.NearMiss = seriousIncident.NearMiss;
                }
                else if (seriousIncident.Changes != null)
                {
                    serious.Changes = seriousIncident.Changes;
                }
                else if (seriousIncident.Details != null)
                {
                    serious.Details = seriousIncident.Details;
                }
                else if (seriousIncident.Actions!=null)
                {
                    serious.Actions = seriousIncident.Actions;
                }
                else if (seriousIncident.Description != null)
                {
                    serious.Description = seriousIncident.Description;
                }
                else if (seriousIncident.PersonReportingSameAsUser != null)
                {
                    serious.PersonReportingSameAsUser = seriousIncident.PersonReportingSameAsUser;
                }
                else if (seriousIncident.PersonReportingName != null)
                {
                    serious.PersonReportingName = seriousIncident.PersonReportingName;
                }
                else if (seriousIncident.PersonReportingJob != null)
                {
                    serious.PersonReportingJob = seriousIncident.PersonReportingJob;
                }
                else if (seriousIncident.PersonReportingLocation != null)
                {
                    serious.PersonReportingLocation = seriousIncident.PersonReportingLocation;
                }
                else if (seriousIncident.PersonReportingDate != null)
                {
                    serious.PersonReportingDate = seriousIncident.PersonReportingDate;
                }
                else if (seriousIncident.PersonReportingPhone != null)
                {
                    serious.PersonReportingPhone = seriousIncident.PersonReportingPhone;
                }
                else if (seriousIncident.PersonReportingEmail != null)
                {
                    serious.PersonReportingEmail = seriousIncident.PersonReportingEmail;
                }
                // The toast is reached only when the service call returns without throwing.
                await IncidentManagementService.Instance.CreateNewSeriousIncident(serious);
                await ShowToaster();
            }
            catch (Exception ex)
            {
                LoggingManager.Error(ex);
            }
        }
        #endregion

        #region Private Methods
        /// <summary>
        /// Shows a success notification through the toast plugin resolved from DependencyService,
        /// with DelayUntil one second from now. Its own errors are logged and swallowed, so a toast
        /// failure never reaches SaveCommandHandler's catch.
        /// </summary>
        private async Task ShowToaster()
        {
            try
            {
                var notificator = DependencyService.Get<IToastNotificator>();
                await notificator.Notify(new NotificationOptions
                {
                    Title = "Success",
                    Description = "Serious incident report updated !",
                    DelayUntil = DateTime.Now.AddSeconds(1)
                });

            }
            catch (Exception ex)
            {
                LoggingManager.Error(ex);
            }

        }
        /// <summary>
        /// Each radio handler sets both images of its pair first and then saves the single field.
        /// The save runs unawaited, so the new choice shows at once, even before the service
        /// replies.
        /// </summary>
        private void IsNotSameAsUserCommandHandler()
        {
            IsNotSameAsUserRadio = "checkradio.png";
            IsSameAsUserRadio = "uncheckradio.png";
            // Choosing a different reporter reveals the person-reporting fields, and
            // IsSameAsUserCommandHandler hides them again.
            IsPersonReportingVisible = true;
            SaveCommandHandler(new SeriousIncident() { PersonReportingSameAsUser = false });
        }

        private void IsSameAsUserCommandHandler()
        {
            IsNotSameAsUserRadio = "uncheckradio.png";
            IsSameAsUserRadio = "checkradio.png";
            IsPersonReportingVisible = false;
            SaveCommandHandler(new SeriousIncident() { PersonReportingSameAsUser = true });
        }

        /// <summary>
        /// Near-miss and actual-incident handlers follow the same pattern but change no section
        /// visibility.
        /// </summary>
        private void IsNotNearMissCommandHandler()
        {
            IsNotNearMissRadio = "checkradio.png";
            IsNearMissRadio = "uncheckradio.png";
            SaveCommandHandler(new SeriousIncident() { NearMiss = false });          
        }

        private void IsNearMissCommandHandler()
        {
            IsNotNearMissRadio = "uncheckradio.png";
            IsNearMissRadio = "checkradio.png";
            SaveCommandHandler(new SeriousIncident() { NearMiss = true });         
        }
        private void IsNotActualncidentCommandHandler()
        {
            IsNotActualncidentRadio = "checkradio.png";
            IsActualncidentRadio = "uncheckradio.png";
            SaveCommandHandler(new SeriousIncident() { ActualIncident = false }); 
        }

        private void IsActualncidentCommandHandler()
        {
            IsNotActualncidentRadio = "uncheckradio.png";
            IsActualncidentRadio = "checkradio.png";
            SaveCommandHandler(new SeriousIncident() { ActualIncident = true });           
        }

        /// <summary>
        /// Shows the user details and creator line in place of the name line;
        /// HideDetailsCommandHandler restores the reverse state.
        /// </summary>
        private void ShowDetailsCommandHandler()
        {
            NameVisible = false;
            UserDetailsVisibility = true;
            IsCreatedByVisible = true;
        }

        private void HideDetailsCommandHandler()
        {
            UserDetailsVisibility = false;
            IsCreatedByVisible = false;
            NameVisible = true;
        }

        /// <summary>
        /// Only switches the tab icons and panels; no data is loaded for the download tab here.
        /// </summary>
        private void ImageThreeCommandHandler()
        {            
            RefreshImages(IncidentTabsEnum.Download);
        }

        /// <summary>
        /// Switches to the workflow tab. Reviewers are fetched only while the list is null or
        /// empty, so later visits reuse them, but the workflow history is fetched again on every
        /// visit. Failures are logged and the tab keeps whatever it showed before.
        /// </summary>
        private async void ImageTwoCommandHandler()
        {
            try
            {
                // The tab switches before any awaited call, so it changes even when the fetches
                // below fail.
                RefreshImages(IncidentTabsEnum.WorkFlow);
                if(Reviewers==null || Reviewers.Count <= 0)
                {
                    // A null result throws in the foreach and is logged. Reviewers then stays
                    // unset, so the next visit tries again.
                    var reviews = await IncidentManagementService.Instance.GetReviewes(_incidentModel.Id);
                    var reviewerNames = new List<string>();
                    foreach (var review in reviews)
                    {
                        // Names are kept in service order so they match ReviewersList by index.
                        reviewerNames.Add(review.FullName);
                    }
                    Reviewers = reviewerNames;
                    ReviewersList = reviews;                    
                }
                // Fetched with a fixed form name and the record's Id; the resulting list replaces
                // Workflows on each successful visit.
                var getworkflows = await IncidentManagementService.Instance.GetWorkFlow("Incident/Accident Form", _incidentModel.Id);
                var workflows = new List<WorkflowModel>();
                foreach (var flow in getworkflows)
                {
                    // A missing creator gives a title starting with " created". A missing state
                    // leaves Status null and makes the colour orange. A null or empty comment
                    // shows "No comments".
                    var workflow = new WorkflowModel()
                    {
                        Title = flow.CreatedBy?.FirstName + " created " + flow.FormName,
                        Status = flow.State?.Name,
                        Color = GetColor(flow.State?.Color),
                        Date = GetFormattedDate(flow.CreatedAt),
                        Comments = !string.IsNullOrEmpty(flow.Comment) ? flow.Comment : "No comments"
                    };
                    // Only "Under review" hides the send-review control; every other status, null
                    // included, shows it. Because the flag is set per entry, the last entry wins.
                    if (workflow.Status == "Submitted")
                    {
                        IsSendReviewVisible = true;
                    }
                    else if (workflow.Status == "Under review")
                    {
                        IsSendReviewVisible = false;
                    }
                    else
                    {
                        IsSendReviewVisible = true;
                    }
                    workflows.Add(workflow);
                }
                Workflows = workflows;
            }
            catch (Exception ex)
            {
                LoggingManager.Error(ex);              
            }
        }

        private void ImageOneCommandHanlder()
        {            
            // Returns to the details tab; nothing is reloaded.
            RefreshImages(IncidentTabsEnum.Admission);
        }

        /// <summary>
        /// Maps a state colour name to a Xamarin.Forms colour by exact, case-sensitive matching.
        /// "green" becomes ForestGreen, while "Blue", null, empty and any unknown name all fall
        /// back to orange.
        /// </summary>
        private Color GetColor(string color)
        {
            if (string.IsNullOrEmpty(color))
            {
                return Color.Orange;
            }
            if (color == "blue")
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
        /// Formats with "d MMM yyyy": the day without a leading zero, the abbreviated month name in
        /// the current culture, and a four-digit year. A null date gives "Not provided"; an
        /// exception is logged and yields null.
        /// </summary>
        private string GetFormattedDate(DateTimeOffset? date)
        {
            try
            {
                var formattedDate = "d MMM yyyy";
                return date?.ToString(formattedDate) ?? "Not provided";
            }
            catch (Exception ex)
            {
                LoggingManager.Error(ex);
                return null;
            }
        }

        /// <summary>
        /// Selects one of the three tabs: its icon switches to the selected image, and only its
        /// panel flag is true. Any other enum value leaves every icon and flag unchanged.
        /// </summary>
        private void RefreshImages(IncidentTabsEnum incidentTabsenum)
        {
            if (incidentTabsenum == IncidentTabsEnum.Admission)
            {
                ImageOne = "selectedhospital.png";
                ImageTwo = "unselectedworkflow.png";
                ImageThree = "unselecetddownload.png";
                IsIncidentDetailsVisible = true;
                IsWorkFlowVisible = false;
                IsDownloadVisible = false;
            }
            else if (incidentTabsenum == IncidentTabsEnum.WorkFlow)
            {
                ImageOne = "unselectedhospital.png";
                ImageTwo = "selectedworkflow.png";
                ImageThree = "unselecetddownload.png";
                IsIncidentDetailsVisible = false;
                IsWorkFlowVisible = true;
                IsDownloadVisible = false;
            }
            else if (incidentTabsenum == IncidentTabsEnum.Download)
            {
                ImageOne = "unselectedhospital.png";
                ImageTwo = "unselectedworkflow.png";
                ImageThree = "selecetddownload.png";
                IsIncidentDetailsVisible = false;
                IsWorkFlowVisible = false;
                IsDownloadVisible = true;
            }
        }
        /// <summary>
        /// Puts the form into the same tab state that RefreshImages(Admission) gives, hides the
        /// person-reporting section and shows every radio unchecked. InitializeData can then check
        /// the stored choices on top of this state.
        /// </summary>
        private void SetDefaultValues()
        {
            IsIncidentDetailsVisible = true;
            IsPersonReportingVisible = false;
            IsWorkFlowVisible = false;
            IsDownloadVisible = false;

            NameVisible = true;
            IsActualncidentRadio = "uncheckradio.png";
            IsNotActualncidentRadio = "uncheckradio.png";
            IsNearMissRadio = "uncheckradio.png";
            IsNotNearMissRadio = "uncheckradio.png";
            IsSameAsUserRadio = "uncheckradio.png";
            IsNotSameAsUserRadio = "uncheckradio.png";
            ImageOne = "selectedhospital.png";
            ImageTwo = "unselectedworkflow.png";
            ImageThree = "unselecetddownload.png";
        }
        #endregion
    }
}
