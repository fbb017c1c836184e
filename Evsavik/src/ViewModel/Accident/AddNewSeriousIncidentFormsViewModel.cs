/*
 * Drives a form for reporting a serious incident about one service user, bound by the view through
 * change-notifying properties and RelayCommands. Picker lists come from ApplicationContext as
 * village names, household names and user first names, narrowed by LoadHouseholdsBasedOnVillage
 * and LoadUsersBasedOnHousehold. ShowUserDetails uses the same household filter to turn a picked
 * index into a user and set ServiceUserId. The create command sends a new incident for that user
 * to IncidentManagementService and keeps the returned id in IncidentId. After that, each radio
 * command sends IncidentId plus one answer through SaveCommandHandler, and the three image
 * commands switch between the injury, workflow and download panels, the workflow one loading
 * reviewers and workflow history for IncidentId.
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
using Plugin.Connectivity;
using Plugin.Toasts;
using Xamarin.Forms;

namespace Evsavik.ViewModel.Accident
{
    /// <summary>
    /// Every service used here is reached through a static Instance, DependencyService or
    /// ApplicationContext, so the view model is built with no arguments and gets all shared data
    /// from those static members.
    /// </summary>
    public class AddNewSeriousIncidentFormsViewModel : ViewModelBase
    {
        #region Private Members
        /// <summary>
        /// Holds the display text ShowUserDetails builds for the picked user, not a user object or
        /// id.
        /// </summary>
        private string _user;
        private string _village;
        private string _room;
        /// <summary>
        /// Age in whole years as text, produced by GetAge, or null when the user has no date of
        /// birth.
        /// </summary>
        private string _years;
        /// <summary>
        /// This and _beganDate hold text already formatted by GetFormattedDate, so they can read
        /// "Not provided" instead of a date.
        /// </summary>
        private string _dateOfBirth;
        private string _beganDate;
        private string _houseHold;
        /// <summary>
        /// Backs CreatedByWithDate, the label set after a successful create.
        /// </summary>
        private string _createdBy;
        /// <summary>
        /// The six radio fields hold image file names, "checkradio.png" or "uncheckradio.png"; each
        /// command handler sets one of a pair checked and the other unchecked.
        /// </summary>
        private string _isActualncidentRadio;
        private string _isNotActualncidentRadio;
        private string _isNearMissRadio;
        private string _isNotNearMissRadio;
        private string _isSameAsUserRadio;
        private string _isNotSameAsUserRadio;
        /// <summary>
        /// The three tab image names are switched together by RefreshImages so exactly one tab
        /// looks selected.
        /// </summary>
        private string _imageOne;
        private string _imageTwo;
        private string _imageThree;
        private string _personName;
        private string _personJob;
        private string _contactNumber;
        private string _email;
        private string _nameOfPremises;
        private string _changes;
        private string _underlyingCause;
        private string _actions;
        private string _description;
        private string _location;
        /// <summary>
        /// The visibility flags below are toggled in groups by ShowUserDetails,
        /// CreateNewIncidentCommandHandler and RefreshImages.
        /// </summary>
        private bool _nameVisible;
        private bool _userDetailsVisibility;
        private bool _isCreatedByVisible;
        private bool _addUserVisibility;
        private bool _isCreateButtonVisible;
        private bool _medicalVisibility;
        private bool _workFlowVisibility;
        private bool _downloadVisibility;
        private bool _isPersonReportingVisible;
        private bool _sendReviewVisible;
        /// <summary>
        /// Reviewer full names for the picker; the matching Reviewer objects are in ReviewersList.
        /// </summary>
        private List<string> _reviewers;
        private List<WorkflowModel> _workflows;
        private List<string> _villages;
        private List<string> _users;
        private List<string> _houseHolds;
        #endregion
        /// <summary>
        ///     Constructor.
        /// </summary>
        public AddNewSeriousIncidentFormsViewModel()
        {
            // Each RelayCommand wraps a parameterless handler; the six radio handlers also save
            // their answer at once through SaveCommandHandler.
            IsActualncidentCommand = new RelayCommand(IsActualncidentCommandHandler);
            IsNotActualncidentCommand = new RelayCommand(IsNotActualncidentCommandHandler);
            IsNearMissCommand = new RelayCommand(IsNearMissCommandHandler);
            IsNotNearMissCommand = new RelayCommand(IsNotNearMissCommandHandler);
            IsSameAsUserCommand = new RelayCommand(IsSameAsUserCommandHandler);
            IsNotSameAsUserCommand = new RelayCommand(IsNotSameAsUserCommandHandler);
            ImageOneCommand = new RelayCommand(ImageOneCommandHanlder);
            ImageTwoCommand = new RelayCommand(ImageTwoCommandHandler);
            ImageThreeCommand = new RelayCommand(ImageThreeCommandHandler);
            // Sends the new incident for ServiceUserId and, on success, stores its id in
            // IncidentId for all later saves.
            CreateNewIncidentCommand = new RelayCommand(CreateNewIncidentCommandHandler);
            // Default settings
            UserDetailsVisibility = false;
            // Before a user is picked, only the add-user area is shown; ShowUserDetails reverses
            // these flags.
            IsCreateButtonVisible = false;
            IsCreatedByVisible = false;
            AddUserVisibility = true;
            // These images mark the injury tab as selected, but IsMedicalDetailsVisible,
            // IsWorkflowVisible and IsDownloadVisible keep their false defaults until an image
            // command calls RefreshImages.
            ImageOne = "selectedinjury.png";
            ImageTwo = "unselectedworkflow.png";
            ImageThree = "unselecetddownload.png";
        }

        #region Public Members
        /// <summary>
        ///     Actualncident commad.
        /// </summary>
        public RelayCommand IsActualncidentCommand { get; set; }
        /// <summary>
        ///     Not Actualncident commad.
        /// </summary>
        public RelayCommand IsNotActualncidentCommand { get; set; }
        /// <summary>
        ///     NearMiss Commad.
        /// </summary>
        public RelayCommand IsNearMissCommand { get; set; }
        /// <summary>
        ///     Not NearMiss Commad.
        /// </summary>
        public RelayCommand IsNotNearMissCommand { get; set; }
        /// <summary>
        ///     SameAsUser Command.
        /// </summary>
        public RelayCommand IsSameAsUserCommand { get; set; }
        /// <summary>
        ///     Not SameAsUser Command.
        /// </summary>
        public RelayCommand IsNotSameAsUserCommand { get; set; }
        /// <summary>
        ///     ImageOne Command.
        /// </summary>
        public RelayCommand ImageOneCommand { get; set; }
        /// <summary>
        ///     ImageTwo Command.
        /// </summary>
        public RelayCommand ImageTwoCommand { get; set; }
        /// <summary>
        ///     ImageThree Command.
        /// </summary>
        public RelayCommand ImageThreeCommand { get; set; }
        /// <summary>
        ///     Create new Incident Command.
        /// </summary>
        public RelayCommand CreateNewIncidentCommand { get; set; }

        /// <summary>
        /// Stays 0 until CreateNewIncidentCommandHandler stores the id returned by the service;
        /// SaveCommandHandler and the workflow tab send whatever value it holds at that moment.
        /// </summary>
        public int IncidentId { get; set; }
        /// <summary>
        /// Set by ShowUserDetails only when a matching user is found, and read by
        /// CreateNewIncidentCommandHandler.
        /// </summary>
        public int ServiceUserId { get; set; }
        /// <summary>
        /// Holds the Reviewer objects in the same order as the names in Reviewers, because
        /// ImageTwoCommandHandler fills both from the same fetched list.
        /// </summary>
        public List<Reviewer> ReviewersList { get; set; }

        /// <summary>
        ///     Villages List.
        /// </summary>
        public List<string> Villages
        {
            get => _villages;
            set
            {
                // The setter stores and notifies without comparing old and new values, so every
                // assignment notifies the bindings; every property below follows the same pattern.
                _villages = value;
                OnPropertyChanged(nameof(Villages));
            }
        }
        /// <summary>
        ///     Users List.
        /// </summary>
        public List<string> Users
        {
            get => _users;
            set
            {
                _users = value;
                OnPropertyChanged(nameof(Users));
            }
        }
        /// <summary>
        ///     Households List.
        /// </summary>
        public List<string> Households
        {
            get => _houseHolds;
            set
            {
                _houseHolds = value;
                OnPropertyChanged(nameof(Households));
            }
        }
        /// <summary>
        ///     User name.
        /// </summary>
        public string UserName
        {
            // Holds text such as first name, space, last name and the unique identifier in
            // parentheses, or "N/A" when the first name is empty.
            get => _user;
            set
            {
                _user = value;
                OnPropertyChanged(nameof(UserName));
            }
        }
        /// <summary>
        ///     Village.
        /// </summary>
        public string Village
        {
            get => _village;
            set
            {
                _village = value;
                OnPropertyChanged(nameof(Village));
            }
        }
        /// <summary>
        ///     Household.
        /// </summary>
        public string Household
        {
            get => _houseHold;
            set
            {
                _houseHold = value;
                OnPropertyChanged(nameof(Household));
            }
        }
        /// <summary>
        ///     Room.
        /// </summary>
        public string Room
        {
            get => _room;
            set
            {
                _room = value;
                OnPropertyChanged(nameof(Room));
            }
        }
        /// <summary>
        ///     Years.
        /// </summary>
        public string Years
        {
            get => _years;
            set
            {
                _years = value;
                OnPropertyChanged(nameof(Years));
            }
        }
        /// <summary>
        ///     DateOfBirth.
        /// </summary>
        public string DateOfBirth
        {
            get => _dateOfBirth;
            set
            {
                _dateOfBirth = value;
                OnPropertyChanged(nameof(DateOfBirth));
            }
        }
        /// <summary>
        ///     BeganDate.
        /// </summary>
        public string BeganDate
        {
            get => _beganDate;
            set
            {
                _beganDate = value;
                OnPropertyChanged(nameof(BeganDate));
            }
        }
        /// <summary>
        ///     IsActualncidentRadio.
        /// </summary>
        public string IsActualncidentRadio
        {
            // Holds an image file name, not a boolean; the view shows it as the state of the radio
            // button.
            get => _isActualncidentRadio;
            set
            {
                _isActualncidentRadio = value;
                OnPropertyChanged(nameof(IsActualncidentRadio));
            }
        }

        /// <summary>
        ///     IsNotActualncidentRadio.
        /// </summary>
        public string IsNotActualncidentRadio
        {
            get => _isNotActualncidentRadio;
            set
            {
                _isNotActualncidentRadio = value;
                OnPropertyChanged(nameof(IsNotActualncidentRadio));
            }
        }

        /// <summary>
        ///     IsNearMissRadio.
        /// </summary>
        public string IsNearMissRadio
        {
            get => _isNearMissRadio;
            set
            {
                _isNearMissRadio = value;
                OnPropertyChanged(nameof(IsNearMissRadio));
            }
        }

        /// <summary>
        ///     IsNotNearMissRadio.
        /// </summary>
        public string IsNotNearMissRadio
        {
            get => _isNotNearMissRadio;
            set
            {
                _isNotNearMissRadio = value;
                OnPropertyChanged(nameof(IsNotNearMissRadio));
            }
        }

        /// <summary>
        ///     IsSameAsUserRadio.
        /// </summary>
        public string IsSameAsUserRadio
        {
            get => _isSameAsUserRadio;
            set
            {
                _isSameAsUserRadio = value;
                OnPropertyChanged(nameof(IsSameAsUserRadio));
            }
        }

        /// <summary>
        ///     IsNotSameAsUserRadio.
        /// </summary>
        public string IsNotSameAsUserRadio
        {
            get => _isNotSameAsUserRadio;
            set
            {
                _isNotSameAsUserRadio = value;
                OnPropertyChanged(nameof(IsNotSameAsUserRadio));
            }
        }
        /// <summary>
        ///     AddUserVisibility.
        /// </summary>
        public bool AddUserVisibility
        {
            get => _addUserVisibility;
            set
            {
                _addUserVisibility = value;
                OnPropertyChanged(nameof(AddUserVisibility));
            }
        }
        /// <summary>
        ///     NameVisible.
        /// </summary>
        public bool NameVisible
        {
            get => _nameVisible;
            set
            {
                _nameVisible = value;
                OnPropertyChanged(nameof(NameVisible));
            }
        }
        /// <summary>
        ///     UserDetailsVisibility.
        /// </summary>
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
        ///     IsCreatedByVisible.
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
        ///     IsCreateButtonVisible.
        /// </summary>
        public bool IsCreateButtonVisible
        {
            get => _isCreateButtonVisible;
            set
            {
                _isCreateButtonVisible = value;
                OnPropertyChanged(nameof(IsCreateButtonVisible));
            }
        }
        /// <summary>
        ///     CreatedByWithDate.
        /// </summary>
        public string CreatedByWithDate
        {
            // Reads "Created by" plus the logged-in user's name and either a formatted incident
            // date or "Not provided".
            get => _createdBy;
            set
            {
                _createdBy = value;
                OnPropertyChanged(nameof(CreatedByWithDate));
            }
        }
        /// <summary>
        ///     ImageOne.
        /// </summary>
        public string ImageOne
        {
            get => _imageOne;
            set
            {
                _imageOne = value;
                OnPropertyChanged(nameof(ImageOne));
            }
        }
        /// <summary>
        ///     ImageTwo.
        /// </summary>
        public string ImageTwo
        {
            get => _imageTwo;
            set
            {
                _imageTwo = value;
                OnPropertyChanged(nameof(ImageTwo));
            }
        }
        /// <summary>
        ///     ImageThree.
        /// </summary>
        public string ImageThree
        {
            get => _imageThree;
            set
            {
                _imageThree = value;
                OnPropertyChanged(nameof(ImageThree));
            }
        }
        /// <summary>
        ///     IsMedicalVisible.
        /// </summary>
        public bool IsMedicalDetailsVisible
        {
            // Shown only while the injury tab is selected, as set by RefreshImages.
            get => _medicalVisibility;
            set
            {
                _medicalVisibility = value;
                OnPropertyChanged(nameof(IsMedicalDetailsVisible));
            }
        }
        /// <summary>
        ///     IsWorkflowVisible.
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
        ///     IsDownloadVisible.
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
        ///     PersonName.
        /// </summary>
        public string PersonName
        {
            get => _personName;
            set
            {
                _personName = value;
                OnPropertyChanged(nameof(PersonName));
            }
        }
        /// <summary>
        ///     PersonJob.
        /// </summary>
        public string PersonJob
        {
            get => _personJob;
            set
            {
                _personJob = value;
                OnPropertyChanged(nameof(PersonJob));
            }
        }
        /// <summary>
        ///     ContactNumber.
        /// </summary>
        public string ContactNumber
        {
            get => _contactNumber;
            set
            {
                _contactNumber = value;
                OnPropertyChanged(nameof(ContactNumber));
            }
        }
        /// <summary>
        ///     Email.
        /// </summary>
        public string Email
        {
            get => _email;
            set
            {
                _email = value;
                OnPropertyChanged(nameof(Email));
            }
        }
        /// <summary>
        ///     NameOfPremises.
        /// </summary>
        public string NameOfPremises
        {
            get => _nameOfPremises;
            set
            {
                _nameOfPremises = value;
                OnPropertyChanged(nameof(NameOfPremises));
            }
        }
        /// <summary>
        ///     Changes.
        /// </summary>
        public string Changes
        {
            get => _changes;
            set
            {
                _changes = value;
                OnPropertyChanged(nameof(Changes));
            }
        }
        /// <summary>
        ///     UnderlyingCauses.
        /// </summary>
        public string UnderlyingCauses
        {
            get => _underlyingCause;
            set
            {
                _underlyingCause = value;
                OnPropertyChanged(nameof(UnderlyingCauses));
            }
        }
        /// <summary>
        ///     Actions.
        /// </summary>
        public string Actions
        {
            get => _actions;
            set
            {
                _actions = value;
                OnPropertyChanged(nameof(Actions));
            }
        }
        /// <summary>
        ///     Description.
        /// </summary>
        public string IncidentDescription
        {
            get => _description;
            set
            {
                _description = value;
                OnPropertyChanged(nameof(IncidentDescription));
            }
        }
        /// <summary>
        ///     Location.
        /// </summary>
        public string Location
        {
            get => _location;
            set
            {
                _location = value;
                OnPropertyChanged(nameof(Location));
            }
        }
        /// <summary>
        /// Visible person reporting.
        /// </summary>
        public bool IsPersonReportingVisible
        {
            // True only after the not-same-as-user radio is picked, which reveals the fields for
            // the reporting person.
            get => _isPersonReportingVisible;
            set
            {
                _isPersonReportingVisible = value;
                OnPropertyChanged(nameof(IsPersonReportingVisible));
            }
        }
        /// <summary>
        ///     Reviewers.
        /// </summary>
        public List<string> Reviewers
        {
            // Stays null until the workflow tab is first opened; ImageTwoCommandHandler fetches
            // reviewers only while this is null or empty.
            get => _reviewers;
            set
            {
                _reviewers = value;
                OnPropertyChanged(nameof(Reviewers));
            }
        }
        /// <summary>
        ///     Workflows.
        /// </summary>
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
        ///     IsSendReviewVisible.
        /// </summary>
        public bool IsSendReviewVisible
        {
            // Set for each workflow item while the workflow tab loads, so its final value comes
            // from the last item.
            get => _sendReviewVisible;
            set
            {
                _sendReviewVisible = value;
                OnPropertyChanged(nameof(IsSendReviewVisible));
            }
        }
        #endregion
        /// <summary>
        ///     InitializeData.
        /// </summary>
        public override async Task InitializeData()
        {
            // Any exception is logged and swallowed, so a failure partway through leaves the lists
            // assigned so far in place and the rest at their previous values, which are null on
            // first load.
            try
            {
                // Each list is filled before it is assigned, because List<string> raises no change
                // events. A bound picker therefore gets the full list when each property is set.
                var villages = new List<string>();
                // Names are added in ApplicationContext order with duplicates kept, so a picker
                // index maps to the position in this collection.
                foreach (var village in ApplicationContext.Villages)
                {
                    villages.Add(village.Name);
                }
                Villages = villages;

                var users = new List<string>();
                foreach (var user in ApplicationContext.Users)
                {
                    // Only first names are listed.
                    users.Add(user.FirstName);
                }
                Users = users;
                var households = new List<string>();
                // All households are listed here; they are narrowed only when
                // LoadHouseholdsBasedOnVillage runs.
                foreach (var household in ApplicationContext.Households)
                {
                    households.Add(household.Name);
                }
                Households = households;
            }
            catch (Exception ex)
            {
                // Logged without rethrowing, unlike the Load and ShowUserDetails methods below.
                LoggingManager.Error(ex);
            }
        }
        /// <summary>
        /// Load households based on village.
        /// </summary>
        /// <param name="villageName"></param>
        public void LoadHouseholdsBasedOnVillage(string villageName)
        {
            try
            {
                var households = new List<string>();
                // Picks the first village whose name is exactly equal, compared case-sensitively;
                // when none matches, villageentity is null.
                var villageentity = ApplicationContext.Villages?.FirstOrDefault(x => x.Name == villageName);
                
                // Keeps households whose HomeId equals the village Id; when no village matched,
                // each HomeId is compared with null instead.
                foreach (var item in ApplicationContext.Households.Where(x => x.HomeId == villageentity?.Id).ToList())
                {
                    households.Add(item.Name);
                }

                // Replaces the whole household list, so a household picked earlier may no longer
                // appear in it.
                Households = households;
            }
            catch (Exception ex)
            {
                // Logs and rethrows, so the caller sees the failure and Households keeps its
                // previous list.
                LoggingManager.Error(ex);
                throw;
            }
        }
        /// <summary>
        /// Load users based on household.
        /// </summary>
        /// <param name="household"></param>
        public void LoadUsersBasedOnHousehold(string household)
        {
            try
            {
                var households = new List<string>();
                // A user with no household has a null name here, so it matches only when the
                // argument is null; the filter and order must stay identical to those in
                // ShowUserDetails, which picks by index from the same sequence.
                foreach (var item in ApplicationContext.Users.Where(x => x.Household?.Name == household).ToList())
                {
                    households.Add(item.FirstName);
                }

                // Users now lists only first names from the chosen household; two users sharing a
                // first name appear twice and are told apart only by their index.
                Users = households;
            }
            catch (Exception ex)
            {
                LoggingManager.Error(ex);
                throw;
            }
        }
        /// <summary>
        /// Show user details.
        /// </summary>
        /// <param name="household">the household whose users the user picker lists</param>
        /// <param name="index">the index picked in that list</param>
        public void ShowUserDetails(string household, int index)
        {
            try
            {
                // Shows the details panel and create button and hides the add-user area and name
                // label; CreateNewIncidentCommandHandler flips these back after a successful
                // create.
                UserDetailsVisibility = true;
                AddUserVisibility = false;
                IsCreateButtonVisible = true;
                NameVisible = false;
                // The user is taken by the picked index from the household's users, the list
                // LoadUsersBasedOnHousehold built. The details panel is shown even when no user
                // matches, and the fields then keep their old values.
                var user = ApplicationContext.Users.Where(x => x.Household?.Name == household).ElementAtOrDefault(index);
                // With no match, ServiceUserId also keeps its old value, so a later create uses
                // the previously picked user.
                if (user != null)
                {
                    // For first name A, last name B and identifier 7 the text is "A B(7)", with no
                    // space before the parenthesis; an empty first name gives "N/A" whatever the
                    // last name is.
                    UserName = !string.IsNullOrEmpty(user.FirstName) ? user.FirstName+ " "+ user.LastName +"("+user.UniqueIdentifier+")" : "N/A";
                    Village = user.Home?.Name;
                    // Like Home, Household is null-checked, so a user with no household leaves it
                    // empty.
                    Household = user.Household?.Name;
                    Room = user.RoomNumber;
                    // Missing dates become "Not provided" rather than an empty field.
                    DateOfBirth = GetFormattedDate(user.DateOfBirth);
                    BeganDate = GetFormattedDate(user.DateBeganUsingService);
                    // Returns null when there is no date of birth, which leaves Years empty.
                    Years = GetAge(user.DateOfBirth);
                    // This id is what CreateNewIncidentCommandHandler sends as the incident's
                    // service user.
                    ServiceUserId = user.Id;
                }
            }
            catch (Exception ex)
            {
                LoggingManager.Error(ex);
                throw;
            }
        }
        /// <summary>
        /// Save command handler.
        /// </summary>
        /// <param name="seriousIncident"></param>
        public async void SaveCommandHandler(SeriousIncident seriousIncident)
        {
            // As an async void method, callers cannot await it; the radio handlers return before
            // the save finishes, and every failure ends in the log only.
            try
            {
                // The object sent carries the incident Id and at most one copied field; everything
                // else keeps its default value.
                var serviceUser = new SeriousIncident
                {
                    Id = IncidentId
                };

                // The else-if chain copies only the first non-null property in this order; an
                // argument with both Location and Actions set sends only Location. The radio
                // handlers set exactly one property each, so their one answer is always the one
                // copied.
                if (seriousIncident.DateOfSeriousIncident != null)
                {
                    serviceUser.DateOfSeriousIncident = seriousIncident.DateOfSeriousIncident;
                }
                else if (seriousIncident.HourOfSeriousIncident != null)
                {
                    serviceUser.HourOfSeriousIncident = seriousIncident.HourOfSeriousIncident;
                }
                else if (seriousIncident.MinuteOfSeriousIncident != null)
                {
                    serviceUser.MinuteOfSeriousIncident = seriousIncident.MinuteOfSeriousIncident;
                }
                else if (seriousIncident.DateOfCompletion != null)
                {
                    serviceUser.DateOfCompletion = seriousIncident.DateOfCompletion;
                }
                else if (seriousIncident.Location != null)
                {
                    serviceUser.Location = seriousIncident.Location;
                }
                else if (seriousIncident.ActualIncident != null)
                {
                    serviceUser.ActualIncident = seriousIncident.ActualIncident;
                }
                else if (seriousIncident.NearMiss != null)
                {
                    serviceUser.NearMiss = seriousIncident.NearMiss;
                }
                else if (seriousIncident.Changes != null)
                {
                    serviceUser.Changes = seriousIncident.Changes;
                }
                else if (seriousIncident.Details != null)
                {
                    serviceUser.Details = seriousIncident.Details;
                }
                else if (seriousIncident.Actions != null)
                {
                    serviceUser.Actions = seriousIncident.Actions;
                }
                else if (seriousIncident.Description != null)
                {
                    serviceUser.Description = seriousIncident.Description;
                }
                else if (seriousIncident.PersonReportingSameAsUser != null)
                {
                    serviceUser.PersonReportingSameAsUser = seriousIncident.PersonReportingSameAsUser;
                }
                else if (seriousIncident.PersonReportingName != null)
                {
                    serviceUser.PersonReportingName = seriousIncident.PersonReportingName;
                }
                else if (seriousIncident.PersonReportingJob != null)
                {
                    serviceUser.PersonReportingJob = seriousIncident.PersonReportingJob;
                }
                else if (seriousIncident.PersonReportingLocation != null)
                {
                    serviceUser.PersonReportingLocation = seriousIncident.PersonReportingLocation;
                }
                else if (seriousIncident.PersonReportingDate != null)
                {
                    serviceUser.PersonReportingDate = seriousIncident.PersonReportingDate;
                }
                else if (seriousIncident.PersonReportingPhone != null)
                {
                    serviceUser.PersonReportingPhone = seriousIncident.PersonReportingPhone;
                }
                else if (seriousIncident.PersonReportingEmail != null)
                {
                    serviceUser.PersonReportingEmail = seriousIncident.PersonReportingEmail;
                }

                // Saves go through the same CreateNewSeriousIncident call that create uses, here
                // with Id set to IncidentId, and the returned value is not checked.
                await IncidentManagementService.Instance.CreateNewSeriousIncident(serviceUser);
                // The success toast is shown whenever the call returns without throwing.
                await ShowToaster();
            }
            catch (Exception ex)
            {
                LoggingManager.Error(ex);
            }
        }
        /// <summary>
        /// CreateNewIncidentCommandHandler.
        /// </summary>
        private async void CreateNewIncidentCommandHandler()
        {
            try
            {
                // Only the service user and the logged-in creator are sent; ServiceUserId is 0 if
                // ShowUserDetails never found a user.
                var seriousIncident = new SeriousIncident
                {
                    ServiceUserId = ServiceUserId,
                    CreatedById = ApplicationContext.CurrentLoggedInUsedId
                };

                var result = await IncidentManagementService.Instance.CreateNewSeriousIncident(seriousIncident);
                // Results of -1 and 0 are treated as no incident created, and nothing changes and
                // no toast appears; any other value, including other negatives, is kept as the new
                // id.
                if (result != -1 && result != 0)
                {
                    // From here on every radio save and the workflow tab use this id.
                    IncidentId = result;
                    // Hides the create button and details panel and shows the name and created-by
                    // label, so the incident cannot be created twice from this screen.
                    IsCreateButtonVisible = false;
                    IsCreatedByVisible = true;
                    UserDetailsVisibility = false;
                    NameVisible = true;
                    // Only the first summary entry is used, for its DateOfIncident.
                    var summaryData = await HomeService.Instance.GetSummaryData(ServiceUserId);
                    var summary = summaryData?.FirstOrDefault();
                    // The placeholder is set before the toast so the label is filled at once; it
                    // stays when the summary is null or empty.
                    CreatedByWithDate = "Created by " + ApplicationContext.CurrentLoggedUserName + " Not provided";
                    await ShowToaster();
                    // Replaces "Not provided" with the first summary's incident date in "d MMM
                    // yyyy" form.
                    if (summary != null)
                        CreatedByWithDate = "Created by " + ApplicationContext.CurrentLoggedUserName + " " +
                                            GetFormattedDate(summary.DateOfIncident);
                }
            }
            catch (Exception ex)
            {
                // The state flags above stay as they were at the point of failure, so a failure
                // after the id was stored leaves IncidentId set.
                LoggingManager.Error(ex);
                // The exception is only logged, because this async void handler has no caller to
                // return it to.
            }
        }
        
        /// <summary>
        /// ImageThreeCommandHandler.
        /// </summary>
        private void ImageThreeCommandHandler()
        {
            // Switches to the download panel only; nothing is fetched.
            RefreshImages(IncidentTabsEnum.Download);
        }
        /// <summary>
        /// ImageTwoCommandHandler.
        /// </summary>
        private async void ImageTwoCommandHandler()
        {
            try
            {
                // The tab switches before any fetch, so the panel is visible while reviewers and
                // workflow load.
                RefreshImages(IncidentTabsEnum.WorkFlow);

                // Reviewers are fetched only when the list is null or empty, so later visits reuse
                // them; an empty fetch result makes the next visit fetch again.
                if (Reviewers == null || Reviewers.Count<=0)
                {
                    // Reviewers are fetched for IncidentId, which is still 0 if no incident has
                    // been created.
                    var reviewerItems = await IncidentManagementService.Instance.GetReviewes(IncidentId);
                    var reviews = new List<string>();
                    foreach (var review in reviewerItems)
                    {
                        reviews.Add(review.FullName);
                    }
                    Reviewers = reviews;
                    ReviewersList = reviewerItems;
                }

                // Workflow history is fetched on every visit for the "Incident/Accident Form" form
                // name and the current IncidentId.
                var workFlowItems = await IncidentManagementService.Instance.GetWorkFlow("Incident/Accident Form", IncidentId);
                var WorkflowModelItems = new List<WorkflowModel>();

                foreach (var item in workFlowItems)
                {
                    // Each title reads creator first name, " created ", form name; a null creator
                    // leaves it starting with " created". Empty comments become "No comments", and
                    // a missing state colour turns orange through GetColor.
                    var workFlowItem = new WorkflowModel
                    {
                        Title = item.CreatedBy?.FirstName + " created " + item.FormName,
                        Status = item.State?.Name,
                        Color = GetColor(item.State?.Color),
                        Date = GetFormattedDate(item.CreatedAt),
                        Comments = !string.IsNullOrEmpty(item.Comment) ? item.Comment : "No comments"
                    };
                    // The second test implies the first, so the flag is false exactly when the
                    // status is "Under review". It is set on every item, so the last item decides,
                    // and an empty workflow leaves it unchanged.
                    if (workFlowItem.Status != "Submitted" &&
                        workFlowItem.Status == "Under review")
                    {
                        IsSendReviewVisible = false;
                    }
                    else
                    {
                        IsSendReviewVisible = true;
                    }
                    
                    WorkflowModelItems.Add(workFlowItem);
                }

                // Assigned once after the loop so the bound list is replaced in a single
                // notification.
                Workflows = WorkflowModelItems;
            }
            catch (Exception ex)
            {
                LoggingManager.Error(ex);
            }
        }
        /// <summary>
        /// Maps exact lowercase names only; null, empty, unknown and differently cased names such
        /// as "Blue" all give orange, and "green" gives ForestGreen.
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
            else
            {
                return Color.Orange;
            }
        }
        /// <summary>
        /// ImageOneCommandHanlder.
        /// </summary>
        private void ImageOneCommandHanlder()
        {
            // Shows the injury panel; nothing is fetched.
            RefreshImages(IncidentTabsEnum.InjuryDetails);
        }
        /// <summary>
        /// RefreshImages.
        /// </summary>
        /// <param name="incidentTabsenum"></param>
        private void RefreshImages(IncidentTabsEnum incidentTabsenum)
        {
            // Each branch selects one tab image and shows one panel while clearing the other two;
            // an enum value not handled here changes nothing.
            if (incidentTabsenum == IncidentTabsEnum.InjuryDetails)
            {
                ImageOne = "selectedinjury.png";
                ImageTwo = "unselectedworkflow.png";
                ImageThree = "unselecetddownload.png";
                IsMedicalDetailsVisible = true;
                IsWorkflowVisible = false;
                IsDownloadVisible = false;
            }
            else if (incidentTabsenum == IncidentTabsEnum.WorkFlow)
            {
                ImageOne = "unselectedinjury.png";
                ImageTwo = "selectedworkflow.png";
                ImageThree = "unselecetddownload.png";
                IsMedicalDetailsVisible = false;
                IsWorkflowVisible = true;
                IsDownloadVisible = false;
            }
            else if(incidentTabsenum == IncidentTabsEnum.Download)
            {
                ImageOne = "unselectedinjury.png";
                ImageTwo = "unselectedworkflow.png";
                ImageThree = "selecetddownload.png";
                IsMedicalDetailsVisible = false;
                IsWorkflowVisible = false;
                IsDownloadVisible = true;
            }
        }
        /// <summary>
        /// IsNotSameAsUserCommandHandler.
        /// </summary>
        private void IsNotSameAsUserCommandHandler()
        {
            // Picking "not the same as the user" reveals the reporting-person fields before the
            // answer is saved.
            IsNotSameAsUserRadio = "checkradio.png";
            IsSameAsUserRadio = "uncheckradio.png";
            IsPersonReportingVisible = true;
            // Not awaited, because SaveCommandHandler is async void; the radio image changes even
            // if the save later fails.
            SaveCommandHandler(new SeriousIncident { PersonReportingSameAsUser = false });
        }
        /// <summary>
        /// IsSameAsUserCommandHandler.
        /// </summary>
        private void IsSameAsUserCommandHandler()
        {
            // Hides the reporting-person fields again; values typed into them stay in their
            // properties.
            IsNotSameAsUserRadio = "uncheckradio.png";
            IsSameAsUserRadio = "checkradio.png";
            IsPersonReportingVisible = false;
            SaveCommandHandler(new SeriousIncident { PersonReportingSameAsUser = true });
        }
        /// <summary>
        /// IsNotNearMissCommandHandler.
        /// </summary>
        private void IsNotNearMissCommandHandler()
        {
            // Only NearMiss is set, so SaveCommandHandler's chain reaches and sends it.
            IsNotNearMissRadio = "checkradio.png";
            IsNearMissRadio = "uncheckradio.png";
            SaveCommandHandler(new SeriousIncident { NearMiss = false });
        }
        /// <summary>
        /// IsNearMissCommandHandler.
        /// </summary>
        private void IsNearMissCommandHandler()
        {
            IsNotNearMissRadio = "uncheckradio.png";
            IsNearMissRadio = "checkradio.png";
            SaveCommandHandler(new SeriousIncident { NearMiss = true });
        }
        /// <summary>
        /// IsNotActualncidentCommandHandler.
        /// </summary>
        private void IsNotActualncidentCommandHandler()
        {
            // Only ActualIncident is set, so SaveCommandHandler sends exactly this answer.
            IsNotActualncidentRadio = "checkradio.png";
            IsActualncidentRadio = "uncheckradio.png";
            SaveCommandHandler(new SeriousIncident { ActualIncident = false });
        }
        /// <summary>
        /// IsActualncidentCommandHandler.
        /// </summary>
        private void IsActualncidentCommandHandler()
        {
            IsNotActualncidentRadio = "uncheckradio.png";
            IsActualncidentRadio = "checkradio.png";
            SaveCommandHandler(new SeriousIncident {ActualIncident=true});
        }
        /// <summary>
        /// GetFormattedDate.
        /// </summary>
        /// <param name="date"></param>
        /// <returns></returns>
        private string GetFormattedDate(DateTimeOffset? date)
        {
            try
            {
                // Day without a leading zero, abbreviated month name and four-digit year, rendered
                // in the current culture.
                const string ddmmmDateFormat = "d MMM yyyy";

                // A null date gives "Not provided" rather than an empty string.
                return date?.ToString(ddmmmDateFormat) ?? "Not provided";
            }
            catch (Exception ex)
            {
                LoggingManager.Error(ex);
                // On a formatting exception the caller gets null, which bound labels show as
                // empty.
                return null;
            }
        }
        /// <summary>
        /// GetAge.
        /// </summary>
        /// <param name="date"></param>
        /// <returns></returns>
        private string GetAge(DateTimeOffset? date)
        {
            try
            {
                // No date of birth means no age, so Years stays empty.
                if (date.HasValue == false)
                {
                    return null;
                }
                // Today comes from the device's local clock, while the birth date is the calendar
                // date within the value's own offset.
                var today = DateTime.Today;
                var dateOfBirth = date.Value.Date;

                // The age is the year difference, less one when the birthday is not yet reached
                // this year. For example, born 1 Dec 2000 and viewed on 1 Jun 2024 gives 23.
                var age = (today.Year - dateOfBirth.Year);
                // Going back age years from today and comparing with the birth date removes one
                // year when this year's birthday has not yet arrived.
                if (dateOfBirth > today.AddYears(-age)) age--;

                return (age).ToString();
            }
            catch (Exception ex)
            {
                LoggingManager.Error(ex);
                throw;
            }
        }
        /// <summary>
        /// Show Toaster.
        /// </summary>
        private async Task ShowToaster()
        {
            try
            {
                // The platform toast service is resolved through DependencyService each time, and
                // the notification is scheduled one second later.
                await DependencyService.Get<IToastNotificator>().Notify(new NotificationOptions
                {
                    Title = "Success",
                    Description = "Serious incident report updated !",
                    DelayUntil = DateTime.Now.AddSeconds(1)
                });
            }
            catch (Exception ex)
            {
                // A toast failure is only logged, so a save that already succeeded is not reported
                // as failed.
                LoggingManager.Error(ex);
            }
        }
    }
}
