/*
 * Backs the people-involved step of an incident form, covering three roles (instigator, victim,
 * witness) and five groups (service users, employees, other professionals, family and friends,
 * visitors). For each role and group pair it holds a bound list, an unfiltered copy, a search
 * string, a summary string and a visibility flag, and each setter raises a change notification so
 * bound views refresh. The constructor stores the navigation and incident model, hides the
 * instigator section for slip-or-trip accidents, and binds every command to its handler. Search
 * setters filter a copy list by first-name prefix and publish the result to the bound list, so the
 * copies must be filled before searching has any effect.
 */
using Evsavik.Helpers;
using Evsavik.Models;
using Evsavik.Models.IncidentBoard;
using Evsavik.Services;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace Evsavik.ViewModel.IncidentBoard
{
    public partial class PeopleInvolvedViewModel : ValvodexIncidentFormViewModelBase
    {
        #region fields
        /// <summary>
        /// Backing flags for the bool visibility properties below, all false until set. Two of the
        /// names differ from their properties: _instigatorOtherProfessionalsVisibility backs
        /// InstiagtorOtherProfessionalsVisibility, and _instigatorFamilyFriendsVisibility backs
        /// InstigatorFamilyFriendsListVisibility.
        /// </summary>
        private bool _instigatorDetailsVisibility;
        private bool _victimDetailsVisibility;
        private bool _witnessDetailsVisibility;
        private bool _serviceUsersListVisibility;
        private bool _addOtherProfessionalsPopUpVisibility;
        private bool _instigatorEmployeesListVisibility;
        private bool _instigatorOtherProfessionalsVisibility;
        private bool _instigatorFamilyFriendsVisibility;
        private bool _instigatorVisitorsVisibility;
        private bool _victimServiceUsersListVisibility;
        private bool _victimEmployeesListVisibility;
        private bool _victimOtherProfessionalsListVisibility;
        private bool _victimFamilyFriendsListVisibility;
        private bool _victimVisitorsListVisibility;
        private bool _witnessServiceUsersListVisibiliy;
        private bool _witnessEmployeesListVisibility;
        private bool _witnessOtherProfessionalListVisibility;
        private bool _witnessFamilyFriendsListVisibility;
        private bool _witnessVisitorsListVisibility;
        /// <summary>
        /// Set by the constructor from the incident type, so it is already decided before any
        /// binding reads it.
        /// </summary>
        private bool _instigatorVisibility;

        /// <summary>
        /// Backing strings for the role and group summary properties (for example
        /// InstigatorServiceUsersList). They are plain stored values, and no setter in this code
        /// derives them from the lists.
        /// </summary>
        private string _instigatorServiceUsersList;
        private string _instigatorEmployeesList;
        private string _instigatorOtherProfessionalsList;
        private string _instigatorFamilyfriendsList;
        private string _instigatorVisitorsList;
        private string _victimServiceUsersList;
        private string _victimEmployeesList;
        private string _victimOtherProfessionalsList;
        private string _victimFamilyfriendsList;
        private string _victimVisitorsList;
        private string _witnessServiceUsersList;
        private string _witnessEmployeesList;
        private string _witnessOtherProfessionalsList;
        private string _witnessFamilyfriendsList;
        private string _witnessVisitorsList;
        /// <summary>
        /// Backing fields for the search text of each role and group. In the code shown, only the
        /// InstigatorServiceUsersListSearch and InstigatorEmployeesListSearch setters go on to
        /// filter a list after storing the value.
        /// </summary>
        private string _instigatorServiceUsersListSearch;
        private string _instigatorEmployeesListSearch;
        private string _instigatorOtherProfessionalsListSearch;
        private string _instigatorFamilyfriendsListSearch;
        private string _instigatorVisitorsListSearch;
        private string _victimServiceUsersListSearch;
        private string _victimEmployeesListSearch;
        private string _victimOtherProfessionalsListSearch;
        private string _victimFamilyfriendsListSearch;
        private string _victimVisitorsListSearch;
        private string _witnessServiceUsersListSearch;
        private string _witnessEmployeesListSearch;
        private string _witnessOtherProfessionalsListSearch;
        private string _witnessFamilyfriendsListSearch;
        private string _witnessVisitorsListSearch;
        /// <summary>
        /// Backs PeopleName, which raises a change notification like the other string properties.
        /// </summary>
        private string _peopleName;

        private PeopleInvolvedTypeModel _selectedPeopleType;
      
        /// <summary>
        /// The lists the view shows for each role and group. A search setter replaces the whole
        /// reference, either with a new filtered list or with the matching Copy list, rather than
        /// changing items in place.
        /// </summary>
        private List<PeopleInvolvedInModel> _instigatorServiceUsers;
        private List<PeopleInvolvedInModel> _instigatorEmployees;
        private List<PeopleInvolvedInModel> _instigatorOtherProfessionals;
        private List<PeopleInvolvedInModel> _instigatorFamilyfriends;
        private List<PeopleInvolvedInModel> _instigatorVisitors;
        private List<PeopleInvolvedInModel> _victimServiceUsers;
        private List<PeopleInvolvedInModel> _victimEmployees;
        private List<PeopleInvolvedInModel> _victimOtherProfessionals;
        private List<PeopleInvolvedInModel> _victimFamilyfriends;
        private List<PeopleInvolvedInModel> _victimVisitors;
        private List<PeopleInvolvedInModel> _witnessServiceUsers;
        private List<PeopleInvolvedInModel> _witnessEmployees;
        private List<PeopleInvolvedInModel> _witnessOtherProfessionals;
        private List<PeopleInvolvedInModel> _witnessFamilyfriends;
        private List<PeopleInvolvedInModel> _witnessVisitors;

        private List<PeopleInvolvedTypeModel> _typeOfPeopleList;
        #endregion
        #region attributes
        /// <summary>
        /// Assigned once in the constructor and readonly from then on, so every navigation from
        /// this view model uses the instance that was passed in.
        /// </summary>
        private readonly INavigation _navigation;
        /// <summary>
        /// Passed to LoggingManager as the page tag, so that log entries from this view model can
        /// be grouped together.
        /// </summary>
        private readonly string _currentPage = "PeopleInvolvedViewModel";
        /// <summary>
        /// Unfiltered source lists for searching, one per role and group. Each starts empty rather
        /// than null, so the search setters pass their null check but skip filtering while Count is
        /// 0. These lists have to be filled with the full set of people before a search can narrow
        /// anything down.
        /// </summary>
        public List<PeopleInvolvedInModel> InstigatorServiceUsersCopy = new List<PeopleInvolvedInModel>();
        public List<PeopleInvolvedInModel> InstigatorEmployeesCopy = new List<PeopleInvolvedInModel>();
        public List<PeopleInvolvedInModel> InstigatorOtherProfessionalsCopy = new List<PeopleInvolvedInModel>();
        public List<PeopleInvolvedInModel> InstigatorFamilyfriendsCopy = new List<PeopleInvolvedInModel>();
        public List<PeopleInvolvedInModel> InstigatorVisitorsCopy = new List<PeopleInvolvedInModel>();
        public List<PeopleInvolvedInModel> VictimServiceUsersCopy = new List<PeopleInvolvedInModel>();
        public List<PeopleInvolvedInModel> VictimEmployeesCopy = new List<PeopleInvolvedInModel>();
        public List<PeopleInvolvedInModel> VictimOtherProfessionalsCopy = new List<PeopleInvolvedInModel>();
        public List<PeopleInvolvedInModel> VictimFamilyfriendsCopy = new List<PeopleInvolvedInModel>();
        public List<PeopleInvolvedInModel> VictimVisitorsCopy = new List<PeopleInvolvedInModel>();
        public List<PeopleInvolvedInModel> WitnessServiceUsersCopy = new List<PeopleInvolvedInModel>();
        public List<PeopleInvolvedInModel> WitnessEmployeesCopy = new List<PeopleInvolvedInModel>();
        public List<PeopleInvolvedInModel> WitnessOtherProfessionalsCopy = new List<PeopleInvolvedInModel>();
        public List<PeopleInvolvedInModel> WitnessFamilyfriendsCopy = new List<PeopleInvolvedInModel>();
        public List<PeopleInvolvedInModel> WitnessVisitorsCopy = new List<PeopleInvolvedInModel>();

        #endregion
        #region constructor
        /// <summary>
        /// Builds the view model for one incident. It stores the navigation and model, decides
        /// whether the instigator section is visible, then creates every command. The incident
        /// model may be null, in which case the instigator section is shown.
        /// </summary>
        public PeopleInvolvedViewModel(INavigation navigation, ValvodexIncidentAccidentModel valvodexIncidentAccidentModel)
        {
            // The whole setup is guarded. An exception is passed to LoggingManager.Error and not
            // rethrown, so the constructor still returns an object.
            try
            {
                // Paired with the Exit call at the end of the try block. Because Exit sits inside
                // the try, it is logged only when setup finishes without an exception.
                LoggingManager.Enter("PeopleInvolvedViewModel", _currentPage);
                _navigation = navigation;
                // Stored before the visibility check, which reads the property rather than the
                // parameter.
                ValvodexIncidentAccidentModel = valvodexIncidentAccidentModel;

                // With no incident model there is no type to test, so the instigator section
                // defaults to visible.
                if (ValvodexIncidentAccidentModel != null)
                {
                    // Compares the stored integer type with the enum value cast to int. If
                    // TypeOfIncident equals (int)AccidentSlipOrTrip, InstigatorVisibility becomes
                    // false. Any other value, including one not defined in the enum, makes it
                    // true.
                    if (ValvodexIncidentAccidentModel.TypeOfIncident == (int)GeneralEnum.IncidentType.AccidentSlipOrTrip)
                    {
                        InstigatorVisibility = false;
                    }
                    else
                    {
                        InstigatorVisibility = true;
                    }
                }
                else
                {
                    InstigatorVisibility = true;
                }

                // Command that leads to the description step. Its handler receives the work of
                // moving on from this page.
                GoToDescriptionCommand = new RelayCommand(GoToDescriptionCommandHandler);
                #region Instigator
                // Each instigator group gets four commands: select all, clear, done and close
                // popup. Service users use a CancelSelection command where the other groups use
                // ClearAll, so bindings for that group must use the CancelSelection name.
                SelectAllInstigatorServiceUsersCommand = new RelayCommand(SelectAllInstigatorServiceUsersCommandHandler);
                CancelSelectionInstigatorServiceUsersCommand = new RelayCommand(CancelSelectionInstigatorServiceUsersCommandHandler);
                InstigatorServiceUsersDoneCommand = new RelayCommand(InstigatorServiceUsersDoneCommandHandler);
                CloseInstigatorServiceUsersPopUpCommand = new RelayCommand(CloseInstigatorServiceUsersPopUpCommandHandler);

                // The save and cancel commands for adding an other professional are created once
                // and are not tied to a role. Together with AddOtherProfessionalsPopUpVisibility
                // they serve a single shared popup.
                SaveOtherProfessionalCommand = new RelayCommand(SaveOtherProfessionalCommandHandler);
                CancelOtherProfessionalCommand = new RelayCommand(CancelOtherProfessionalCommandHandler);

                SelectAllInstigatorEmployeesCommand = new RelayCommand(SelectAllInstigatorEmployeesCommandHandler);
                ClearAllInstigatorEmployeesCommand = new RelayCommand(ClearAllInstigatorEmployeesCommandHandler);
                InstigatorEmployeesDoneCommand = new RelayCommand(InstigatorEmployeesDoneCommandHandler);
                CloseInstigatorEmployeesPopUpCommand = new RelayCommand(CloseInstigatorEmployeesPopUpCommandHandler);

                SelectAllInstigatorFamilyFriendsCommand = new RelayCommand(SelectAllInstigatorFamilyFriendsCommandHandler);
                ClearAllInstigatorFamilyFriendsCommand = new RelayCommand(ClearAllInstigatorFamilyFriendsCommandHandler);
                InstigatorFamilyFriendsDoneCommand = new RelayCommand(InstigatorFamilyFriendsDoneCommandHandler);
                CloseInstigatorFamilyFriendsPopUpCommand = new RelayCommand(CloseInstigatorFamilyFriendsPopUpCommandHandler);

                SelectAllInstigatorOtherProfessionalsCommand = new RelayCommand(SelectAllInstigatorOtherProfessionalsCommandHandler);
                ClearAllInstigatorOtherProfessionalsCommand = new RelayCommand(ClearAllInstigatorOtherProfessionalsCommandHandler);
                InstigatorOtherProfessionalsDoneCommand = new RelayCommand(InstigatorOtherProfessionalsDoneCommandHandler);
                CloseInstigatorOtherProfessionalsPopUpCommand = new RelayCommand(CloseInstigatorOtherProfessionalsPopUpCommandHandler);

                SelectAllInstigatorVisitorsCommand = new RelayCommand(SelectAllInstigatorVisitorsCommandHandler);
                ClearAllInstigatorVisitorsCommand = new RelayCommand(ClearAllInstigatorVisitorsCommandHandler);
                InstigatorVisitorsDoneCommand = new RelayCommand(InstigatorVisitorsDoneCommandHandler);
                CloseInstigatorVisitorsPopUpCommand = new RelayCommand(CloseInstigatorVisitorsPopUpCommandHandler);

                #endregion
                #region Victim

                // Victim commands follow the same four-command pattern, with CancelSelection again
                // used for service users. Here the employees group is wired last, whereas in the
                // instigator block it comes second.
                SelectAllVictimServiceUsersCommand = new RelayCommand(SelectAllVictimServiceUsersCommandHandler);
                CancelSelectionVictimServiceUsersCommand = new RelayCommand(CancelSelectionVictimServiceUsersCommandHandler);
                VictimServiceUsersDoneCommand = new RelayCommand(VictimServiceUsersDoneCommandHandler);
                CloseVictimServiceUsersPopUpCommand = new RelayCommand(CloseVictimServiceUsersPopUpCommandHandler);

                SelectAllVictimFamilyFriendsCommand = new RelayCommand(SelectAllVictimFamilyFriendsCommandHandler);
                ClearAllVictimFamilyFriendsCommand = new RelayCommand(ClearAllVictimFamilyFriendsCommandHandler);
                VictimFamilyFriendsDoneCommand = new RelayCommand(VictimFamilyFriendsDoneCommandHandler);
                CloseVictimFamilyFriendsPopUpCommand = new RelayCommand(CloseVictimFamilyFriendsPopUpCommandHandler);

                SelectAllVictimOtherProfessionalsCommand = new RelayCommand(SelectAllVictimOtherProfessionalsCommandHandler);
                ClearAllVictimOtherProfessionalsCommand = new RelayCommand(ClearAllVictimOtherProfessionalsCommandHandler);
                VictimOtherProfessionalsDoneCommand = new RelayCommand(VictimOtherProfessionalsDoneCommandHandler);
                CloseVictimOtherProfessionalsPopUpCommand = new RelayCommand(CloseVictimOtherProfessionalsPopUpCommandHandler);

                SelectAllVictimVisitorsCommand = new RelayCommand(SelectAllVictimVisitorsCommandHandler);
                ClearAllVictimVisitorsCommand = new RelayCommand(ClearAllVictimVisitorsCommandHandler);
                VictimVisitorsDoneCommand = new RelayCommand(VictimVisitorsDoneCommandHandler);
                CloseVictimVisitorsPopUpCommand = new RelayCommand(CloseVictimVisitorsPopUpCommandHandler);

                SelectAllVictimEmployeesCommand = new RelayCommand(SelectAllVictimEmployeesCommandHandler);
                ClearAllVictimEmployeesCommand = new RelayCommand(ClearAllVictimEmployeesCommandHandler);
                VictimEmployeesDoneCommand = new RelayCommand(VictimEmployeesDoneCommandHandler);
                CloseVictimEmployeesPopUpCommand = new RelayCommand(CloseVictimEmployeesPopUpCommandHandler);

                #endregion
                #region Witness
                // Witness commands mirror the victim block in both grouping and order.
                SelectAllWitnessServiceUsersCommand = new RelayCommand(SelectAllWitnessServiceUsersCommandHandler);
                CancelSelectionWitnessServiceUsersCommand = new RelayCommand(CancelSelectionWitnessServiceUsersCommandHandler);
                WitnessServiceUsersDoneCommand = new RelayCommand(WitnessServiceUsersDoneCommandHandler);
                CloseWitnessServiceUsersPopUpCommand = new RelayCommand(CloseWitnessServiceUsersPopUpCommandHandler);

                SelectAllWitnessFamilyFriendsCommand = new RelayCommand(SelectAllWitnessFamilyFriendsCommandHandler);
                ClearAllWitnessFamilyFriendsCommand = new RelayCommand(ClearAllWitnessFamilyFriendsCommandHandler);
                WitnessFamilyFriendsDoneCommand = new RelayCommand(WitnessFamilyFriendsDoneCommandHandler);
                CloseWitnessFamilyFriendsPopUpCommand = new RelayCommand(CloseWitnessFamilyFriendsPopUpCommandHandler);

                SelectAllWitnessOtherProfessionalsCommand = new RelayCommand(SelectAllWitnessOtherProfessionalsCommandHandler);
                ClearAllWitnessOtherProfessionalsCommand = new RelayCommand(ClearAllWitnessOtherProfessionalsCommandHandler);
                WitnessOtherProfessionalsDoneCommand = new RelayCommand(WitnessOtherProfessionalsDoneCommandHandler);
                CloseWitnessOtherProfessionalsPopUpCommand = new RelayCommand(CloseWitnessOtherProfessionalsPopUpCommandHandler);

                SelectAllWitnessVisitorsCommand = new RelayCommand(SelectAllWitnessVisitorsCommandHandler);
                ClearAllWitnessVisitorsCommand = new RelayCommand(ClearAllWitnessVisitorsCommandHandler);
                WitnessVisitorsDoneCommand = new RelayCommand(WitnessVisitorsDoneCommandHandler);
                CloseWitnessVisitorsPopUpCommand = new RelayCommand(CloseWitnessVisitorsPopUpCommandHandler);

                SelectAllWitnessEmployeesCommand = new RelayCommand(SelectAllWitnessEmployeesCommandHandler);
                ClearAllWitnessEmployeesCommand = new RelayCommand(ClearAllWitnessEmployeesCommandHandler);
                WitnessEmployeesDoneCommand = new RelayCommand(WitnessEmployeesDoneCommandHandler);
                CloseWitnessEmployeesPopUpCommand = new RelayCommand(CloseWitnessEmployeesPopUpCommandHandler);
                #endregion
                // Reached only when every command above was created without an exception.
                LoggingManager.Exit("PeopleInvolvedViewModel", _currentPage);


            }
            catch (Exception ex)
            {
                // Logs the exception and lets construction finish, so the view model still exists
                // after a failure.
                LoggingManager.Error(ex);
            }

        }
        #endregion
        /// <summary>
        /// Shows or hides the instigator details area. The setter raises a notification even when
        /// the value does not change.
        /// </summary>
        public bool InstigatorDetailsVisibility
        {
            get
            {
                return _instigatorDetailsVisibility;
            }
            set
            {
                _instigatorDetailsVisibility = value;
                OnPropertyChanged("InstigatorDetailsVisibility");
            }
        }
        /// <summary>
        /// Shows or hides the victim details area. It works the same way as
        /// InstigatorDetailsVisibility.
        /// </summary>
        public bool VictimDetailsVisibility
        {
            get
            {
                return _victimDetailsVisibility;
            }
            set
            {
                _victimDetailsVisibility = value;
                OnPropertyChanged("VictimDetailsVisibility");
            }
        }
        /// <summary>
        /// Shows or hides the witness details area, again following the same pattern.
        /// </summary>
        public bool WitnessDetailsVisibility
        {
            get
            {
                return _witnessDetailsVisibility;
            }
            set
            {
                _witnessDetailsVisibility = value;
                OnPropertyChanged("WitnessDetailsVisibility");
            }
        }
        /// <summary>
        /// A single service-users list flag that is not tied to any role, unlike the per-role flags
        /// further down.
        /// </summary>
        public bool ServiceUsersListVisibility
        {
            get
            {
                return _serviceUsersListVisibility;
            }
            set
            {
                _serviceUsersListVisibility = value;
                OnPropertyChanged("ServiceUsersListVisibility");
            }
        }
        /// <summary>
        /// Controls the shared popup used by the save and cancel other-professional commands.
        /// </summary>
        public bool AddOtherProfessionalsPopUpVisibility
        {
            get
            {
                return _addOtherProfessionalsPopUpVisibility;
            }
            set
            {
                _addOtherProfessionalsPopUpVisibility = value;
                OnPropertyChanged("AddOtherProfessionalsPopUpVisibility");
            }
        }
        /// <summary>
        /// Shows or hides the instigator employees list.
        /// </summary>
        public bool InstigatorEmployeesListVisibility
        {
            get
            {
                return _instigatorEmployeesListVisibility;
            }
            set
            {
                _instigatorEmployeesListVisibility = value;
                OnPropertyChanged("InstigatorEmployeesListVisibility");
            }
        }
        /// <summary>
        /// The property name is spelled InstiagtorOtherProfessionalsVisibility, and the
        /// notification string matches that spelling exactly. View bindings must use this exact
        /// name, or they will not receive updates.
        /// </summary>
        public bool InstiagtorOtherProfessionalsVisibility
        {
            get
            {
                return _instigatorOtherProfessionalsVisibility;
            }
            set
            {
                _instigatorOtherProfessionalsVisibility = value;
                OnPropertyChanged("InstiagtorOtherProfessionalsVisibility");
            }
        }
        /// <summary>
        /// Backed by _instigatorFamilyFriendsVisibility, whose name lacks the word List. The
        /// notification string uses the property name.
        /// </summary>
        public bool InstigatorFamilyFriendsListVisibility
        {
            get
            {
                return _instigatorFamilyFriendsVisibility;
            }
            set
            {
                _instigatorFamilyFriendsVisibility = value;
                OnPropertyChanged("InstigatorFamilyFriendsListVisibility");
            }
        }
        /// <summary>
        /// Backed by _instigatorVisitorsVisibility. The notification string is the property name,
        /// which is what bindings listen for.
        /// </summary>
        public bool InstigatorVisitorsListVisibility
        {
            get
            {
                return _instigatorVisitorsVisibility;
            }
            set
            {
                _instigatorVisitorsVisibility = value;
                OnPropertyChanged("InstigatorVisitorsListVisibility");
            }
        }
        /// <summary>
        /// Shows or hides the victim service users list.
        /// </summary>
        public bool VictimServiceUsersListVisibility
        {
            get
            {
                return _victimServiceUsersListVisibility;
            }
            set
            {
                _victimServiceUsersListVisibility = value;
                OnPropertyChanged("VictimServiceUsersListVisibility");
            }
        }
        /// <summary>
        /// Shows or hides the victim employees list.
        /// </summary>
        public bool VictimEmployeesListVisibility
        {
            get
            {
                return _victimEmployeesListVisibility;
            }
            set
            {
                _victimEmployeesListVisibility = value;
                OnPropertyChanged("VictimEmployeesListVisibility");
            }
        }
        /// <summary>
        /// Shows or hides the victim other professionals list.
        /// </summary>
        public bool VictimOtherProfessionalsListVisibility
        {
            get
            {
                return _victimOtherProfessionalsListVisibility;
            }
            set
            {
                _victimOtherProfessionalsListVisibility = value;
                OnPropertyChanged("VictimOtherProfessionalsListVisibility");
            }
        }
        /// <summary>
        /// Shows or hides the victim family and friends list.
        /// </summary>
        public bool VictimFamilyFriendsListVisibility
        {
            get
            {
                return _victimFamilyFriendsListVisibility;
            }
            set
            {
                _victimFamilyFriendsListVisibility = value;
                OnPropertyChanged("VictimFamilyFriendsListVisibility");
            }
        }
        /// <summary>
        /// Shows or hides the victim visitors list.
        /// </summary>
        public bool VictimVisitorsListVisibility
        {
            get
            {
                return _victimVisitorsListVisibility;
            }
            set
            {
                _victimVisitorsListVisibility = value;
                OnPropertyChanged("VictimVisitorsListVisibility");
            }
        }

        /// <summary>
        /// The property name, field name and notification string all use the spelling
        /// WitnessServiceUsersListVisibiliy, so bindings must use that same spelling.
        /// </summary>
        public bool WitnessServiceUsersListVisibiliy
        {
            get
            {
                return _witnessServiceUsersListVisibiliy;
            }
            set
            {
                _witnessServiceUsersListVisibiliy = value;
                OnPropertyChanged("WitnessServiceUsersListVisibiliy");
            }
        }
        /// <summary>
        /// Shows or hides the witness employees list.
        /// </summary>
        public bool WitnessEmployeesListVisibility
        {
            get
            {
                return _witnessEmployeesListVisibility;
            }
            set
            {
                _witnessEmployeesListVisibility = value;
                OnPropertyChanged("WitnessEmployeesListVisibility");
            }
        }
        /// <summary>
        /// Uses the singular form OtherProfessional, unlike the victim property
        /// VictimOtherProfessionalsListVisibility, so bindings must match this name.
        /// </summary>
        public bool WitnessOtherProfessionalListVisibility
        {
            get
            {
                return _witnessOtherProfessionalListVisibility;
            }
            set
            {
                _witnessOtherProfessionalListVisibility = value;
                OnPropertyChanged("WitnessOtherProfessionalListVisibility");
            }
        }
        /// <summary>
        /// Shows or hides the witness family and friends list.
        /// </summary>
        public bool WitnessFamilyFriendsListVisibility
        {
            get
            {
                return _witnessFamilyFriendsListVisibility;
            }
            set
            {
                _witnessFamilyFriendsListVisibility = value;
                OnPropertyChanged("WitnessFamilyFriendsListVisibility");
            }
        }
        /// <summary>
        /// Shows or hides the witness visitors list.
        /// </summary>
        public bool WitnessVisitorsListVisibility
        {
            get
            {
                return _witnessVisitorsListVisibility;
            }
            set
            {
                _witnessVisitorsListVisibility = value;
                OnPropertyChanged("WitnessVisitorsListVisibility");
            }
        }
        /// <summary>
        /// Set in the constructor: false for a slip-or-trip incident, and true otherwise or when
        /// there is no incident model.
        /// </summary>
        public bool InstigatorVisibility
        {
            get
            {
                return _instigatorVisibility;
            }
            set
            {
                _instigatorVisibility = value;
                OnPropertyChanged("InstigatorVisibility");
            }
        }
        /// <summary>
        /// Summary text for the chosen instigator service users. It is stored as given and raises a
        /// change notification when set.
        /// </summary>
        public string InstigatorServiceUsersList
        {
            get
            {
                return _instigatorServiceUsersList;
            }
            set
            {
                _instigatorServiceUsersList = value;
                OnPropertyChanged("InstigatorServiceUsersList");
            }
        }
        /// <summary>
        /// Summary text for instigator employees, stored and announced the same way.
        /// </summary>
        public string InstigatorEmployeesList
        {
            get
            {
                return _instigatorEmployeesList;
            }
            set
            {
                _instigatorEmployeesList = value;
                OnPropertyChanged("InstigatorEmployeesList");
            }
        }
        public string InstigatorOtherProfessionalsList
        {
            get
            {
                return _instigatorOtherProfessionalsList;
            }
            set
            {
                _instigatorOtherProfessionalsList = value;
                OnPropertyChanged("InstigatorOtherProfessionalsList");
            }
        }
        public string InstigatorFamilyfriendsList
        {
            get
            {
                return _instigatorFamilyfriendsList;
            }
            set
            {
                _instigatorFamilyfriendsList = value;
                OnPropertyChanged("InstigatorFamilyfriendsList");
            }
        }
        public string InstigatorVisitorsList
        {
            get
            {
                return _instigatorVisitorsList;
            }
            set
            {
                _instigatorVisitorsList = value;
                OnPropertyChanged("InstigatorVisitorsList");
            }
        }
        /// <summary>
        /// Summary text for victim service users. The victim summary properties repeat the
        /// instigator pattern.
        /// </summary>
        public string VictimServiceUsersList
        {
            get
            {
                return _victimServiceUsersList;
            }
            set
            {
                _victimServiceUsersList = value;
                OnPropertyChanged("VictimServiceUsersList");
            }
        }
        public string VictimEmployeesList
        {
            get
            {
                return _victimEmployeesList;
            }
            set
            {
                _victimEmployeesList = value;
                OnPropertyChanged("VictimEmployeesList");
            }
        }
        public string VictimOtherProfessionalsList
        {
            get
            {
                return _victimOtherProfessionalsList;
            }
            set
            {
                _victimOtherProfessionalsList = value;
                OnPropertyChanged("VictimOtherProfessionalsList");
            }
        }
        public string VictimFamilyfriendsList
        {
            get
            {
                return _victimFamilyfriendsList;
            }
            set
            {
                _victimFamilyfriendsList = value;
                OnPropertyChanged("VictimFamilyfriendsList");
            }
        }
        public string VictimVisitorsList
        {
            get
            {
                return _victimVisitorsList;
            }
            set
            {
                _victimVisitorsList = value;
                OnPropertyChanged("VictimVisitorsList");
            }
        }
        /// <summary>
        /// Summary text for witness service users. The witness summary properties repeat the same
        /// pattern.
        /// </summary>
        public string WitnessServiceUsersList
        {
            get
            {
                return _witnessServiceUsersList;
            }
            set
            {
                _witnessServiceUsersList = value;
                OnPropertyChanged("WitnessServiceUsersList");
            }
        }
        public string WitnessEmployeesList
        {
            get
            {
                return _witnessEmployeesList;
            }
            set
            {
                _witnessEmployeesList = value;
                OnPropertyChanged("WitnessEmployeesList");
            }
        }
        public string WitnessOtherProfessionalsList
        {
            get
            {
                return _witnessOtherProfessionalsList;
            }
            set
            {
                _witnessOtherProfessionalsList = value;
                OnPropertyChanged("WitnessOtherProfessionalsList");
            }
        }
        public string WitnessFamilyfriendsList
        {
            get
            {
                return _witnessFamilyfriendsList;
            }
            set
            {
                _witnessFamilyfriendsList = value;
                OnPropertyChanged("WitnessFamilyfriendsList");
            }
        }
        public string WitnessVisitorsList
        {
            get
            {
                return _witnessVisitorsList;
            }
            set
            {
                _witnessVisitorsList = value;
                OnPropertyChanged("WitnessVisitorsList");
            }
        }
        /// <summary>
        /// Bound name text, stored as given and announced with a change notification.
        /// </summary>
        public string PeopleName
        {
            get
            {
                return _peopleName;
            }
            set
            {
                _peopleName = value;
                OnPropertyChanged("PeopleName");
            }
        }
        /// <summary>
        /// Stores the search text, notifies the view, then refilters the instigator service users.
        /// For example, with copy first names Anna, Ben and andrew, the search "an" leaves Anna and
        /// andrew, and a blank search restores all three.
        /// </summary>
        public string InstigatorServiceUsersListSearch
        {
            get
            {
                return _instigatorServiceUsersListSearch;
            }
            set
            {
                _instigatorServiceUsersListSearch = value;
                OnPropertyChanged("InstigatorServiceUsersListSearch");
                // If the copy is empty there is nothing to filter, so the bound list keeps its
                // current value.
                if (InstigatorServiceUsersCopy != null && InstigatorServiceUsersCopy.Count > 0)
                {
                    // Empty, null or whitespace-only text counts as no search and goes to the
                    // restore branch.
                    if (!string.IsNullOrWhiteSpace(InstigatorServiceUsersListSearch))
                    {
                        // Keeps entries whose FirstName starts with the search text, ignoring
                        // case. Only the first name is matched, and a null FirstName in the copy
                        // makes ToLower throw.
                        var instigatorServiceUsers = InstigatorServiceUsersCopy.Where(x => x.FirstName.ToLower().StartsWith(InstigatorServiceUsersListSearch.ToLower(), StringComparison.OrdinalIgnoreCase)).ToList();
                        // Assigning a new list through the property, rather than changing the old
                        // one, is how the view picks up the filtered result.
                        InstigatorServiceUsers = instigatorServiceUsers;
                    }
                    else
                    {
                        // Restores the bound list to the copy list itself, the same reference and
                        // not a duplicate. After this, changes made through one list show in the
                        // other.
                        InstigatorServiceUsers = InstigatorServiceUsersCopy;
                    }
                }
            }
        }
        /// <summary>
        /// Same search flow as the service users search, applied to the instigator employees copy
        /// and its bound list.
        /// </summary>
        public string InstigatorEmployeesListSearch
        {
            get
            {
                return _instigatorEmployeesListSearch;
            }
            set
            {
                _instigatorEmployeesListSearch = value;
                OnPropertyChanged("InstigatorEmployeesListSearch");
                // No filtering happens until InstigatorEmployeesCopy holds at least one entry.
                if (InstigatorEmployeesCopy != null && InstigatorEmployeesCopy.Count > 0)
                {
                    if (!string.IsNullOrWhiteSpace(InstigatorEmployeesListSearch))
                    {
                        // Matches on a FirstName prefix with case ignored. For example, with Sam,
                        // sara and Tom in the copy, the search "sa" keeps Sam and sara.
                        var instigatorEmployees = InstigatorEmployeesCopy.Where(x => x.FirstName.ToLower().StartsWith(InstigatorEmployeesListSearch.ToLower(), StringComparison.OrdinalIgnoreCase)).ToList();
                        InstigatorEmployees = instigatorEmployees;
                    }
                    else
                    {
                        // Clearing the search puts the copy list back as the bound list, by
                        // reference.
                        InstigatorEmployees = InstigatorEmployeesCopy;
                    }
                }
            }
        }
    }
}
