/*
 * Holds the bindable state of the people involved step for three roles, instigator, victim and
 * witness, each with five people lists: service users, employees, other professionals, family or
 * friends and visitors. Each list has a search string whose setter replaces the shown list with a
 * first-name prefix filter of its full Copy list, or with the Copy itself when the search is
 * blank. InitializeData resets the fifteen summary texts to "Select" and loads the people types
 * and people. The three Load…PeopleDetails methods then re-tick, one list at a time, the people
 * the form already records for a role. Ticks live on the person objects, which filtered lists
 * share with their Copy lists.
 */
using Evsavik.Helpers;
using Evsavik.Models.IncidentBoard;
using Evsavik.Services;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Evsavik.ViewModel.IncidentBoard
{
    /// <summary>
    /// The members of the people involved view model that its pages, pop-up controls and other
    /// pieces use: the role lists and their searches, the commands, and the loading of the page.
    /// </summary>
    public partial class PeopleInvolvedViewModel : ValvodexIncidentFormViewModelBase
    {
        #region Commands
        /// <summary>
        /// Command slots for the pop-ups, named by action (Cancel, ClearAll, Close, Done,
        /// SelectAll), role and people type; setters are public, and a button bound to a slot that
        /// is still null does nothing.
        /// </summary>
        public RelayCommand CancelOtherProfessionalCommand { get; set; }
        public RelayCommand CancelSelectionInstigatorServiceUsersCommand { get; set; }
        public RelayCommand CancelSelectionVictimServiceUsersCommand { get; set; }
        public RelayCommand CancelSelectionWitnessServiceUsersCommand { get; set; }
        public RelayCommand ClearAllInstigatorEmployeesCommand { get; set; }
        public RelayCommand ClearAllInstigatorFamilyFriendsCommand { get; set; }
        public RelayCommand ClearAllInstigatorOtherProfessionalsCommand { get; set; }
        public RelayCommand ClearAllInstigatorVisitorsCommand { get; set; }
        public RelayCommand ClearAllVictimEmployeesCommand { get; set; }
        public RelayCommand ClearAllVictimFamilyFriendsCommand { get; set; }
        public RelayCommand ClearAllVictimOtherProfessionalsCommand { get; set; }
        public RelayCommand ClearAllVictimVisitorsCommand { get; set; }
        public RelayCommand ClearAllWitnessEmployeesCommand { get; set; }
        public RelayCommand ClearAllWitnessFamilyFriendsCommand { get; set; }
        public RelayCommand ClearAllWitnessOtherProfessionalsCommand { get; set; }
        public RelayCommand ClearAllWitnessVisitorsCommand { get; set; }
        public RelayCommand CloseInstigatorEmployeesPopUpCommand { get; set; }
        public RelayCommand CloseInstigatorFamilyFriendsPopUpCommand { get; set; }
        public RelayCommand CloseInstigatorOtherProfessionalsPopUpCommand { get; set; }
        public RelayCommand CloseInstigatorServiceUsersPopUpCommand { get; set; }
        public RelayCommand CloseInstigatorVisitorsPopUpCommand { get; set; }
        public RelayCommand CloseVictimEmployeesPopUpCommand { get; set; }
        public RelayCommand CloseVictimFamilyFriendsPopUpCommand { get; set; }
        public RelayCommand CloseVictimOtherProfessionalsPopUpCommand { get; set; }
        public RelayCommand CloseVictimServiceUsersPopUpCommand { get; set; }
        public RelayCommand CloseVictimVisitorsPopUpCommand { get; set; }
        public RelayCommand CloseWitnessEmployeesPopUpCommand { get; set; }
        public RelayCommand CloseWitnessFamilyFriendsPopUpCommand { get; set; }
        public RelayCommand CloseWitnessOtherProfessionalsPopUpCommand { get; set; }
        public RelayCommand CloseWitnessServiceUsersPopUpCommand { get; set; }
        public RelayCommand CloseWitnessVisitorsPopUpCommand { get; set; }
        public RelayCommand GoToDescriptionCommand { get; set; }
        public RelayCommand InstigatorEmployeesDoneCommand { get; set; }
        public RelayCommand InstigatorFamilyFriendsDoneCommand { get; set; }
        public RelayCommand InstigatorOtherProfessionalsDoneCommand { get; set; }
        public RelayCommand InstigatorServiceUsersDoneCommand { get; set; }
        public RelayCommand InstigatorVisitorsDoneCommand { get; set; }
        public RelayCommand SaveOtherProfessionalCommand { get; set; }
        public RelayCommand SelectAllInstigatorEmployeesCommand { get; set; }
        public RelayCommand SelectAllInstigatorFamilyFriendsCommand { get; set; }
        public RelayCommand SelectAllInstigatorOtherProfessionalsCommand { get; set; }
        public RelayCommand SelectAllInstigatorServiceUsersCommand { get; set; }
        public RelayCommand SelectAllInstigatorVisitorsCommand { get; set; }
        public RelayCommand SelectAllVictimEmployeesCommand { get; set; }
        public RelayCommand SelectAllVictimFamilyFriendsCommand { get; set; }
        public RelayCommand SelectAllVictimOtherProfessionalsCommand { get; set; }
        public RelayCommand SelectAllVictimServiceUsersCommand { get; set; }
        public RelayCommand SelectAllVictimVisitorsCommand { get; set; }
        public RelayCommand SelectAllWitnessEmployeesCommand { get; set; }
        public RelayCommand SelectAllWitnessFamilyFriendsCommand { get; set; }
        public RelayCommand SelectAllWitnessOtherProfessionalsCommand { get; set; }
        public RelayCommand SelectAllWitnessServiceUsersCommand { get; set; }
        public RelayCommand SelectAllWitnessVisitorsCommand { get; set; }
        public RelayCommand VictimEmployeesDoneCommand { get; set; }
        public RelayCommand VictimFamilyFriendsDoneCommand { get; set; }
        public RelayCommand VictimOtherProfessionalsDoneCommand { get; set; }
        public RelayCommand VictimServiceUsersDoneCommand { get; set; }
        public RelayCommand VictimVisitorsDoneCommand { get; set; }
        public RelayCommand WitnessEmployeesDoneCommand { get; set; }
        public RelayCommand WitnessFamilyFriendsDoneCommand { get; set; }
        public RelayCommand WitnessOtherProfessionalsDoneCommand { get; set; }
        public RelayCommand WitnessServiceUsersDoneCommand { get; set; }
        public RelayCommand WitnessVisitorsDoneCommand { get; set; }
        #endregion

        #region People lists
        /// <summary>
        /// Shown lists: the setter swaps the whole list and raises a change for it, but ticking a
        /// person inside the list raises nothing from this setter, so only a new list object makes
        /// the binding re-read it.
        /// </summary>
        public List<PeopleInvolvedInModel> InstigatorServiceUsers
        {
            get
            {
                return _instigatorServiceUsers;
            }
            set
            {
                _instigatorServiceUsers = value;
                // The literal name must match the property exactly for bindings to refresh;
                // renaming the property without this string leaves the view stale.
                OnPropertyChanged("InstigatorServiceUsers");
            }
        }
        public List<PeopleInvolvedInModel> InstigatorEmployees
        {
            get
            {
                return _instigatorEmployees;
            }
            set
            {
                _instigatorEmployees = value;
                OnPropertyChanged("InstigatorEmployees");
            }
        }
        public List<PeopleInvolvedInModel> InstigatorOtherProfessionals
        {
            get
            {
                return _instigatorOtherProfessionals;
            }
            set
            {
                _instigatorOtherProfessionals = value;
                OnPropertyChanged("InstigatorOtherProfessionals");
            }
        }
        public List<PeopleInvolvedInModel> InstigatorFamilyfriends
        {
            get
            {
                return _instigatorFamilyfriends;
            }
            set
            {
                _instigatorFamilyfriends = value;
                OnPropertyChanged("InstigatorFamilyfriends");
            }
        }
        public List<PeopleInvolvedInModel> InstigatorVisitors
        {
            get
            {
                return _instigatorVisitors;
            }
            set
            {
                _instigatorVisitors = value;
                OnPropertyChanged("InstigatorVisitors");
            }
        }
        /// <summary>
        /// Victim lists follow the same pattern; the searches assign their filtered lists through
        /// these setters, which is what updates a pop-up while the user types.
        /// </summary>
        public List<PeopleInvolvedInModel> VictimServiceUsers
        {
            get
            {
                return _victimServiceUsers;
            }
            set
            {
                _victimServiceUsers = value;
                OnPropertyChanged("VictimServiceUsers");
            }
        }
        public List<PeopleInvolvedInModel> VictimEmployees
        {
            get
            {
                return _victimEmployees;
            }
            set
            {
                _victimEmployees = value;
                OnPropertyChanged("VictimEmployees");
            }
        }
        public List<PeopleInvolvedInModel> VictimOtherProfessionals
        {
            get
            {
                return _victimOtherProfessionals;
            }
            set
            {
                _victimOtherProfessionals = value;
                OnPropertyChanged("VictimOtherProfessionals");
            }
        }
        public List<PeopleInvolvedInModel> VictimFamilyfriends
        {
            get
            {
                return _victimFamilyfriends;
            }
            set
            {
                _victimFamilyfriends = value;
                OnPropertyChanged("VictimFamilyfriends");
            }
        }
        public List<PeopleInvolvedInModel> VictimVisitors
        {
            get
            {
                return _victimVisitors;
            }
            set
            {
                _victimVisitors = value;
                OnPropertyChanged("VictimVisitors");
            }
        }
        /// <summary>
        /// Witness lists: a search on one role's list changes only that role's shown list.
        /// </summary>
        public List<PeopleInvolvedInModel> WitnessServiceUsers
        {
            get
            {
                return _witnessServiceUsers;
            }
            set
            {
                _witnessServiceUsers = value;
                OnPropertyChanged("WitnessServiceUsers");
            }
        }
        public List<PeopleInvolvedInModel> WitnessEmployees
        {
            get
            {
                return _witnessEmployees;
            }
            set
            {
                _witnessEmployees = value;
                OnPropertyChanged("WitnessEmployees");
            }
        }
        public List<PeopleInvolvedInModel> WitnessOtherProfessionals
        {
            get
            {
                return _witnessOtherProfessionals;
            }
            set
            {
                _witnessOtherProfessionals = value;
                OnPropertyChanged("WitnessOtherProfessionals");
            }
        }
        public List<PeopleInvolvedInModel> WitnessFamilyfriends
        {
            get
            {
                return _witnessFamilyfriends;
            }
            set
            {
                _witnessFamilyfriends = value;
                OnPropertyChanged("WitnessFamilyfriends");
            }
        }
        public List<PeopleInvolvedInModel> WitnessVisitors
        {
            get
            {
                return _witnessVisitors;
            }
            set
            {
                _witnessVisitors = value;
                OnPropertyChanged("WitnessVisitors");
            }
        }
        public List<PeopleInvolvedTypeModel> TypeOfPeopleList
        {
            get
            {
                return _typeOfPeopleList;
            }
            set
            {
                _typeOfPeopleList = value;
                OnPropertyChanged("TypeOfPeopleList");
            }
        }
        /// <summary>
        /// The property name is used as spelt, and its change notice carries the same spelling,
        /// which bindings must use too.
        /// </summary>
        public PeopleInvolvedTypeModel SleectedPeopleType
        {
            get
            {
                return _selectedPeopleType;
            }
            set
            {
                _selectedPeopleType = value;
                OnPropertyChanged("SleectedPeopleType");
            }
        }
        #endregion

        #region Searches
        /// <summary>
        /// Filters InstigatorOtherProfessionals by the first name's start, from the full list InstigatorOtherProfessionalsCopy, as the
        /// instigator service user search does.
        /// </summary>
        public string InstigatorOtherProfessionalsListSearch
        {
            get
            {
                return _instigatorOtherProfessionalsListSearch;
            }
            set
            {
                // The setter does not compare with the old text, so assigning the same search
                // again filters again and raises both changes again.
                _instigatorOtherProfessionalsListSearch = value;
                OnPropertyChanged("InstigatorOtherProfessionalsListSearch");
                // Nothing is filtered until the Copy list holds people, so text typed before the
                // load leaves the shown list untouched until the search is set again.
                if (InstigatorOtherProfessionalsCopy != null && InstigatorOtherProfessionalsCopy.Count > 0)
                {
                    if (!string.IsNullOrWhiteSpace(InstigatorOtherProfessionalsListSearch))
                    {
                        // Case-insensitive prefix match on FirstName only: "sa" keeps Sam and Sara
                        // but not Hassan.
                        InstigatorOtherProfessionals = InstigatorOtherProfessionalsCopy.Where(x => x.FirstName.ToLower().StartsWith(InstigatorOtherProfessionalsListSearch.ToLower(), StringComparison.OrdinalIgnoreCase)).ToList();
                    }
                    else
                    {
                        // A blank search puts back the Copy list object itself, not a new list, so
                        // the shown list and the Copy are then the same object.
                        InstigatorOtherProfessionals = InstigatorOtherProfessionalsCopy;
                    }
                }
            }
        }
        /// <summary>
        /// Filters InstigatorFamilyfriends by the first name's start, from the full list InstigatorFamilyfriendsCopy, as the
        /// instigator service user search does.
        /// </summary>
        public string InstigatorFamilyfriendsListSearch
        {
            get
            {
                return _instigatorFamilyfriendsListSearch;
            }
            set
            {
                _instigatorFamilyfriendsListSearch = value;
                OnPropertyChanged("InstigatorFamilyfriendsListSearch");
                if (InstigatorFamilyfriendsCopy != null && InstigatorFamilyfriendsCopy.Count > 0)
                {
                    if (!string.IsNullOrWhiteSpace(InstigatorFamilyfriendsListSearch))
                    {
                        // The filter builds a new list of the same person objects, so a tick made
                        // while filtered is also on that person in the Copy list.
                        InstigatorFamilyfriends = InstigatorFamilyfriendsCopy.Where(x => x.FirstName.ToLower().StartsWith(InstigatorFamilyfriendsListSearch.ToLower(), StringComparison.OrdinalIgnoreCase)).ToList();
                    }
                    else
                    {
                        InstigatorFamilyfriends = InstigatorFamilyfriendsCopy;
                    }
                }
            }
        }
        /// <summary>
        /// Filters InstigatorVisitors by the first name's start, from the full list InstigatorVisitorsCopy, as the
        /// instigator service user search does.
        /// </summary>
        public string InstigatorVisitorsListSearch
        {
            get
            {
                return _instigatorVisitorsListSearch;
            }
            set
            {
                _instigatorVisitorsListSearch = value;
                OnPropertyChanged("InstigatorVisitorsListSearch");
                if (InstigatorVisitorsCopy != null && InstigatorVisitorsCopy.Count > 0)
                {
                    if (!string.IsNullOrWhiteSpace(InstigatorVisitorsListSearch))
                    {
                        // The text is not trimmed: " sa" with a leading space matches no first
                        // name that does not itself start with a space.
                        InstigatorVisitors = InstigatorVisitorsCopy.Where(x => x.FirstName.ToLower().StartsWith(InstigatorVisitorsListSearch.ToLower(), StringComparison.OrdinalIgnoreCase)).ToList();
                    }
                    else
                    {
                        InstigatorVisitors = InstigatorVisitorsCopy;
                    }
                }
            }
        }
        /// <summary>
        /// Filters VictimServiceUsers by the first name's start, from the full list VictimServiceUsersCopy, as the
        /// instigator service user search does.
        /// </summary>
        public string VictimServiceUsersListSearch
        {
            get
            {
                return _victimServiceUsersListSearch;
            }
            set
            {
                _victimServiceUsersListSearch = value;
                OnPropertyChanged("VictimServiceUsersListSearch");
                if (VictimServiceUsersCopy != null && VictimServiceUsersCopy.Count > 0)
                {
                    if (!string.IsNullOrWhiteSpace(VictimServiceUsersListSearch))
                    {
                        // Each change filters the whole Copy again rather than the previous
                        // result, so going from "sam" back to "sa" brings Sara back.
                        VictimServiceUsers = VictimServiceUsersCopy.Where(x => x.FirstName.ToLower().StartsWith(VictimServiceUsersListSearch.ToLower(), StringComparison.OrdinalIgnoreCase)).ToList();
                    }
                    else
                    {
                        VictimServiceUsers = VictimServiceUsersCopy;
                    }
                }
            }
        }
        /// <summary>
        /// Filters VictimEmployees by the first name's start, from the full list VictimEmployeesCopy, as the
        /// instigator service user search does.
        /// </summary>
        public string VictimEmployeesListSearch
        {
            get
            {
                return _victimEmployeesListSearch;
            }
            set
            {
                _victimEmployeesListSearch = value;
                OnPropertyChanged("VictimEmployeesListSearch");
                if (VictimEmployeesCopy != null && VictimEmployeesCopy.Count > 0)
                {
                    if (!string.IsNullOrWhiteSpace(VictimEmployeesListSearch))
                    {
                        // A search that matches nobody, e.g. "zz", shows an empty list while the
                        // Copy keeps everyone.
                        VictimEmployees = VictimEmployeesCopy.Where(x => x.FirstName.ToLower().StartsWith(VictimEmployeesListSearch.ToLower(), StringComparison.OrdinalIgnoreCase)).ToList();
                    }
                    else
                    {
                        VictimEmployees = VictimEmployeesCopy;
                    }
                }
            }
        }
        /// <summary>
        /// Filters VictimOtherProfessionals by the first name's start, from the full list VictimOtherProfessionalsCopy, as the
        /// instigator service user search does.
        /// </summary>
        public string VictimOtherProfessionalsListSearch
        {
            get
            {
                return _victimOtherProfessionalsListSearch;
            }
            set
            {
                _victimOtherProfessionalsListSearch = value;
                OnPropertyChanged("VictimOtherProfessionalsListSearch");
                if (VictimOtherProfessionalsCopy != null && VictimOtherProfessionalsCopy.Count > 0)
                {
                    if (!string.IsNullOrWhiteSpace(VictimOtherProfessionalsListSearch))
                    {
                        // Where keeps the Copy's order, so matches appear in the same order as in
                        // the full list.
                        VictimOtherProfessionals = VictimOtherProfessionalsCopy.Where(x => x.FirstName.ToLower().StartsWith(VictimOtherProfessionalsListSearch.ToLower(), StringComparison.OrdinalIgnoreCase)).ToList();
                    }
                    else
                    {
                        VictimOtherProfessionals = VictimOtherProfessionalsCopy;
                    }
                }
            }
        }
        /// <summary>
        /// Filters VictimFamilyfriends by the first name's start, from the full list VictimFamilyfriendsCopy, as the
        /// instigator service user search does.
        /// </summary>
        public string VictimFamilyfriendsListSearch
        {
            get
            {
                return _victimFamilyfriendsListSearch;
            }
            set
            {
                _victimFamilyfriendsListSearch = value;
                OnPropertyChanged("VictimFamilyfriendsListSearch");
                if (VictimFamilyfriendsCopy != null && VictimFamilyfriendsCopy.Count > 0)
                {
                    if (!string.IsNullOrWhiteSpace(VictimFamilyfriendsListSearch))
                    {
                        VictimFamilyfriends = VictimFamilyfriendsCopy.Where(x => x.FirstName.ToLower().StartsWith(VictimFamilyfriendsListSearch.ToLower(), StringComparison.OrdinalIgnoreCase)).ToList();
                    }
                    else
                    {
                        // Clearing the box back to empty shows the whole list again.
                        VictimFamilyfriends = VictimFamilyfriendsCopy;
                    }
                }
            }
        }
        /// <summary>
        /// Filters VictimVisitors by the first name's start, from the full list VictimVisitorsCopy, as the
        /// instigator service user search does.
        /// </summary>
        public string VictimVisitorsListSearch
        {
            get
            {
                return _victimVisitorsListSearch;
            }
            set
            {
                _victimVisitorsListSearch = value;
                OnPropertyChanged("VictimVisitorsListSearch");
                if (VictimVisitorsCopy != null && VictimVisitorsCopy.Count > 0)
                {
                    if (!string.IsNullOrWhiteSpace(VictimVisitorsListSearch))
                    {
                        // Only the victim visitors list is filtered; the instigator and witness
                        // visitor lists keep their own search text and results.
                        VictimVisitors = VictimVisitorsCopy.Where(x => x.FirstName.ToLower().StartsWith(VictimVisitorsListSearch.ToLower(), StringComparison.OrdinalIgnoreCase)).ToList();
                    }
                    else
                    {
                        VictimVisitors = VictimVisitorsCopy;
                    }
                }
            }
        }
        /// <summary>
        /// Filters WitnessServiceUsers by the first name's start, from the full list WitnessServiceUsersCopy, as the
        /// instigator service user search does.
        /// </summary>
        public string WitnessServiceUsersListSearch
        {
            get
            {
                return _witnessServiceUsersListSearch;
            }
            set
            {
                _witnessServiceUsersListSearch = value;
                OnPropertyChanged("WitnessServiceUsersListSearch");
                // When the Copy is null or empty the shown list keeps whatever it held before,
                // even an earlier filtered result.
                if (WitnessServiceUsersCopy != null && WitnessServiceUsersCopy.Count > 0)
                {
                    if (!string.IsNullOrWhiteSpace(WitnessServiceUsersListSearch))
                    {
                        WitnessServiceUsers = WitnessServiceUsersCopy.Where(x => x.FirstName.ToLower().StartsWith(WitnessServiceUsersListSearch.ToLower(), StringComparison.OrdinalIgnoreCase)).ToList();
                    }
                    else
                    {
                        WitnessServiceUsers = WitnessServiceUsersCopy;
                    }
                }
            }
        }
        /// <summary>
        /// Filters WitnessEmployees by the first name's start, from the full list WitnessEmployeesCopy, as the
        /// instigator service user search does.
        /// </summary>
        public string WitnessEmployeesListSearch
        {
            get
            {
                return _witnessEmployeesListSearch;
            }
            set
            {
                _witnessEmployeesListSearch = value;
                OnPropertyChanged("WitnessEmployeesListSearch");
                if (WitnessEmployeesCopy != null && WitnessEmployeesCopy.Count > 0)
                {
                    if (!string.IsNullOrWhiteSpace(WitnessEmployeesListSearch))
                    {
                        // Surnames are not searched; a match needs the first name to begin with
                        // the text.
                        WitnessEmployees = WitnessEmployeesCopy.Where(x => x.FirstName.ToLower().StartsWith(WitnessEmployeesListSearch.ToLower(), StringComparison.OrdinalIgnoreCase)).ToList();
                    }
                    else
                    {
                        WitnessEmployees = WitnessEmployeesCopy;
                    }
                }
            }
        }
        /// <summary>
        /// Filters WitnessOtherProfessionals by the first name's start, from the full list WitnessOtherProfessionalsCopy, as the
        /// instigator service user search does.
        /// </summary>
        public string WitnessOtherProfessionalsListSearch
        {
            get
            {
                return _witnessOtherProfessionalsListSearch;
            }
            set
            {
                _witnessOtherProfessionalsListSearch = value;
                OnPropertyChanged("WitnessOtherProfessionalsListSearch");
                if (WitnessOtherProfessionalsCopy != null && WitnessOtherProfessionalsCopy.Count > 0)
                {
                    if (!string.IsNullOrWhiteSpace(WitnessOtherProfessionalsListSearch))
                    {
                        // Case is ignored on both sides, so "SAM" keeps a person whose first name
                        // is "sam".
                        WitnessOtherProfessionals = WitnessOtherProfessionalsCopy.Where(x => x.FirstName.ToLower().StartsWith(WitnessOtherProfessionalsListSearch.ToLower(), StringComparison.OrdinalIgnoreCase)).ToList();
                    }
                    else
                    {
                        WitnessOtherProfessionals = WitnessOtherProfessionalsCopy;
                    }
                }
            }
        }
        /// <summary>
        /// Filters WitnessFamilyfriends by the first name's start, from the full list WitnessFamilyfriendsCopy, as the
        /// instigator service user search does.
        /// </summary>
        public string WitnessFamilyfriendsListSearch
        {
            get
            {
                return _witnessFamilyfriendsListSearch;
            }
            set
            {
                _witnessFamilyfriendsListSearch = value;
                OnPropertyChanged("WitnessFamilyfriendsListSearch");
                if (WitnessFamilyfriendsCopy != null && WitnessFamilyfriendsCopy.Count > 0)
                {
                    // Text made only of spaces counts as blank and restores the full list, unlike
                    // text with a leading space before letters.
                    if (!string.IsNullOrWhiteSpace(WitnessFamilyfriendsListSearch))
                    {
                        WitnessFamilyfriends = WitnessFamilyfriendsCopy.Where(x => x.FirstName.ToLower().StartsWith(WitnessFamilyfriendsListSearch.ToLower(), StringComparison.OrdinalIgnoreCase)).ToList();
                    }
                    else
                    {
                        WitnessFamilyfriends = WitnessFamilyfriendsCopy;
                    }
                }
            }
        }
        /// <summary>
        /// Filters WitnessVisitors by the first name's start, from the full list WitnessVisitorsCopy, as the
        /// instigator service user search does.
        /// </summary>
        public string WitnessVisitorsListSearch
        {
            get
            {
                return _witnessVisitorsListSearch;
            }
            set
            {
                _witnessVisitorsListSearch = value;
                OnPropertyChanged("WitnessVisitorsListSearch");
                if (WitnessVisitorsCopy != null && WitnessVisitorsCopy.Count > 0)
                {
                    if (!string.IsNullOrWhiteSpace(WitnessVisitorsListSearch))
                    {
                        // A new list object is assigned on every keystroke, so the list's own
                        // change notice fires each time after the search text's notice.
                        WitnessVisitors = WitnessVisitorsCopy.Where(x => x.FirstName.ToLower().StartsWith(WitnessVisitorsListSearch.ToLower(), StringComparison.OrdinalIgnoreCase)).ToList();
                    }
                    else
                    {
                        WitnessVisitors = WitnessVisitorsCopy;
                    }
                }
            }
        }
        #endregion

        #region Methods
        /// <summary>
        /// Loads the page: every summary starts as "Select" (the people loading appends the names
        /// recorded on the form to it), then the people types and the people of the home.
        /// </summary>
        public override async Task InitializeData()
        {
            // A failure in either load is logged, the summaries stay at "Select" and the busy
            // state is cleared.
            try
            {
                LoggingManager.Enter("InitializeData", _currentPage);
                BusyCounter = 1;
                // Reset before the loads because the people loading appends recorded names to this
                // text; without the reset, a second run would repeat the names.
                InstigatorServiceUsersList = "Select";
                InstigatorEmployeesList = "Select";
                InstigatorOtherProfessionalsList = "Select";
                InstigatorFamilyfriendsList = "Select";
                InstigatorVisitorsList = "Select";
                VictimServiceUsersList = "Select";
                VictimEmployeesList = "Select";
                VictimOtherProfessionalsList = "Select";
                VictimFamilyfriendsList = "Select";
                VictimVisitorsList = "Select";
                WitnessServiceUsersList = "Select";
                WitnessEmployeesList = "Select";
                WitnessOtherProfessionalsList = "Select";
                WitnessFamilyfriendsList = "Select";
                WitnessVisitorsList = "Select";
                // People types load synchronously, before the awaited people load.
                LoadPeopleTypesList();
                // Awaited, so BusyCounter returns to 0 only after the people lists are filled.
                await LoadEmployeesList();
                BusyCounter = 0;
                LoggingManager.Exit("InitializeData", _currentPage);
            }
            catch (Exception ex)
            {
                BusyCounter = 0;
                LoggingManager.Error(ex);
            }
        }

        /// <summary>
        /// The lists of the home are shared by the three roles, so the page clears every tick
        /// before opening a instigator list; this ticks again the people recorded on the form as
        /// instigator.
        /// </summary>
        public async void LoadInstigatorPeopleDetails()
        {
            // The caller cannot await this async void method; the five lists are handled one after
            // another, each with its own service call, and an error skips the lists after it and
            // is only logged.
            try
            {
                LoggingManager.Enter("LoadInstigatorPeopleDetails", _currentPage);
                // Passes the shown list, so with a search active only the people in the filtered
                // view are ticked.
                await MarkRecordedPeople(InstigatorServiceUsers, (int)PeopleInvolvedInType.ServiceUser, (int)PeopleInvolvedSelectionType.Instigator);
                await MarkRecordedPeople(InstigatorEmployees, (int)PeopleInvolvedInType.Employee, (int)PeopleInvolvedSelectionType.Instigator);
                await MarkRecordedPeople(InstigatorOtherProfessionals, (int)PeopleInvolvedInType.OtherProfessional, (int)PeopleInvolvedSelectionType.Instigator);
                await MarkRecordedPeople(InstigatorFamilyfriends, (int)PeopleInvolvedInType.FamilyOrFriend, (int)PeopleInvolvedSelectionType.Instigator);
                await MarkRecordedPeople(InstigatorVisitors, (int)PeopleInvolvedInType.Visitors, (int)PeopleInvolvedSelectionType.Instigator);
                LoggingManager.Exit("LoadInstigatorPeopleDetails", _currentPage);
            }
            catch (Exception ex)
            {
                LoggingManager.Error(ex);
            }
        }

        /// <summary>
        /// The lists of the home are shared by the three roles, so the page clears every tick
        /// before opening a victim list; this ticks again the people recorded on the form as
        /// victim.
        /// </summary>
        public async void LoadVictimPeopleDetails()
        {
            try
            {
                LoggingManager.Enter("LoadVictimPeopleDetails", _currentPage);
                // Records are fetched per people type, so a person recorded as a victim employee
                // is ticked only in VictimEmployees.
                await MarkRecordedPeople(VictimServiceUsers, (int)PeopleInvolvedInType.ServiceUser, (int)PeopleInvolvedSelectionType.Victim);
                await MarkRecordedPeople(VictimEmployees, (int)PeopleInvolvedInType.Employee, (int)PeopleInvolvedSelectionType.Victim);
                await MarkRecordedPeople(VictimOtherProfessionals, (int)PeopleInvolvedInType.OtherProfessional, (int)PeopleInvolvedSelectionType.Victim);
                await MarkRecordedPeople(VictimFamilyfriends, (int)PeopleInvolvedInType.FamilyOrFriend, (int)PeopleInvolvedSelectionType.Victim);
                await MarkRecordedPeople(VictimVisitors, (int)PeopleInvolvedInType.Visitors, (int)PeopleInvolvedSelectionType.Victim);
                LoggingManager.Exit("LoadVictimPeopleDetails", _currentPage);
            }
            catch (Exception ex)
            {
                LoggingManager.Error(ex);
            }
        }

        /// <summary>
        /// The lists of the home are shared by the three roles, so the page clears every tick
        /// before opening a witness list; this ticks again the people recorded on the form as
        /// witness.
        /// </summary>
        public async void LoadWitnessPeopleDetails()
        {
            try
            {
                LoggingManager.Enter("LoadWitnessPeopleDetails", _currentPage);
                // An empty or null list returns before its service call in MarkRecordedPeople, so
                // witness lists not yet loaded cost no request.
                await MarkRecordedPeople(WitnessServiceUsers, (int)PeopleInvolvedInType.ServiceUser, (int)PeopleInvolvedSelectionType.Witness);
                await MarkRecordedPeople(WitnessEmployees, (int)PeopleInvolvedInType.Employee, (int)PeopleInvolvedSelectionType.Witness);
                await MarkRecordedPeople(WitnessOtherProfessionals, (int)PeopleInvolvedInType.OtherProfessional, (int)PeopleInvolvedSelectionType.Witness);
                await MarkRecordedPeople(WitnessFamilyfriends, (int)PeopleInvolvedInType.FamilyOrFriend, (int)PeopleInvolvedSelectionType.Witness);
                await MarkRecordedPeople(WitnessVisitors, (int)PeopleInvolvedInType.Visitors, (int)PeopleInvolvedSelectionType.Witness);
                LoggingManager.Exit("LoadWitnessPeopleDetails", _currentPage);
            }
            catch (Exception ex)
            {
                LoggingManager.Error(ex);
            }
        }

        /// <summary>
        /// Asks the service what the form records for one people type and one role and ticks the
        /// matching people by Id. It only sets ticks and never clears them, so the caller must
        /// clear them first. Example: records with ids 7 and 9 against a list holding 7 and 8 tick
        /// person 7 only; id 9 is ignored.
        /// </summary>
        private async Task MarkRecordedPeople(List<PeopleInvolvedInModel> peopleList, int typeOfPeople, int peopleInvolvedType)
        {
            // Returns before the service call when there is nobody to tick.
            if (peopleList == null || peopleList.Count == 0)
            {
                return;
            }
            var recordedPeople = await IncidentManagemenetBaseService.Instance.GetAllPeopleInvolvedDetails(ValvodexIncidentAccidentModel, typeOfPeople, peopleInvolvedType);
            // A null or empty answer ticks nobody.
            if (recordedPeople != null && recordedPeople.Count > 0)
            {
                foreach (var recordedPerson in recordedPeople)
                {
                    // Takes the first person with that Id; a repeated record for the same id just
                    // ticks the same person again.
                    var person = peopleList.FirstOrDefault(x => x.Id == recordedPerson.Id);
                    if (person != null)
                    {
                        person.IsSelected = true;
                    }
                }
            }
        }

        /// <summary>
        /// Unticks the people in the shown VictimServiceUsers list; with a search active, people
        /// filtered out keep their ticks in the Copy list.
        /// </summary>
        private async void CancelSelectionVictimServiceUsersCommandHandler()
        {
            try
            {
                LoggingManager.Enter("CancelSelectionVictimServiceUsersCommandHandler", _currentPage);
                // A null or empty list is left alone.
                if (VictimServiceUsers != null && VictimServiceUsers.Count > 0)
                {
                    VictimServiceUsers.ForEach(x => x.IsSelected = false);
                }
                LoggingManager.Exit("CancelSelectionVictimServiceUsersCommandHandler", _currentPage);
            }
            catch (Exception ex)
            {
                LoggingManager.Error(ex);
            }
        }
        #endregion
    }
}
