/*
 * Backs an employee picker for an audit. It builds an in-memory list of four employees, narrows it
 * by name prefix as the search text changes, and toggles every entry between selected and
 * unselected. Two fields hold the data: EmployeesList is what the view binds to, and
 * _employeesCopy is the full list that searches filter from, so each rebuild must set both. The
 * search box and the search icon swap visibility through the search and cancel commands. Soft
 * labels load in the background after construction.
 */
using Evsavik.Helpers;
using Evsavik.Models;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Evsavik.ViewModel.Audit
{
    public class AddEmployeeViewModel : Base.ViewModelBase
    {
        /// <summary>
        /// Backs SelectAllText; the constructor sets it once to a fixed caption and nothing here
        /// changes it afterwards.
        /// </summary>
        private string _count;
        private string _search;
        private string _selectAllSource;
        private bool _searchImageVisiblity;
        private bool _searchvisibility;
        private List<EmpModel> _employees;
        /// <summary>
        /// Full, unfiltered list. SearchHandler filters from it and resets EmployeesList to it when
        /// the search text is cleared. After LoadEmployees or SelectAllCommandHandler it is the
        /// same list instance as EmployeesList.
        /// </summary>
        List<EmpModel> _employeesCopy;
        public AddEmployeeViewModel()
        {
            try
            {
                LoggingManager.Enter("AddEmployeeViewModel-Constructor");
                SelectAllText = "Select all(3)";
                // Starts unchecked, which matches LoadEmployees creating every entry with
                // IsSelected false. SelectAllCommandHandler compares against this image name to
                // decide which way to toggle.
                SelectAllSource = "uncheck.png";
                // Runs before anything reads _employeesCopy, so SearchHandler always has a list to
                // filter from.
                LoadEmployees();
                // Not awaited: the constructor does not wait for soft labels, and InitializeData
                // catches and logs its own exceptions.
                _ = Task.Run(InitializeData);
                SelectAllCommand = new RelayCommand(SelectAllCommandHandler);
                SearchCommand = new RelayCommand(SearchCommandHandler);
                CancelCommand = new RelayCommand(CancelCommandHandler);
                // Starts with the search icon shown and the search box hidden;
                // SearchCommandHandler and CancelCommandHandler flip these two flags together.
                IsSearchImageVisibility = true;
                IsSearchVisibility = false;
                LoggingManager.Exit("AddEmployeeViewModel-Constructor");
            }
            catch (Exception ex)
            {
                LoggingManager.Error(ex);
            }
        }

        #region  - Variable declarations -
        public RelayCommand CancelCommand { get; set; }
        public RelayCommand SearchCommand { get; set; }
        public RelayCommand SelectAllCommand { get; set; }
        /// <summary>
        /// Every assignment re-runs the filter, so text bound to the search box narrows the list on
        /// each change.
        /// </summary>
        public string SearchText
        {
            get
            {
                return _search;
            }
            set
            {
                _search = value;
                OnPropertyChanged(nameof(SearchText));
                SearchHandler();
            }
        }

        public string SelectAllSource
        {
            get
            {
                return _selectAllSource;
            }
            set
            {
                _selectAllSource = value;
                OnPropertyChanged(nameof(SelectAllSource));
            }
        }
        public string SelectAllText
        {
            get
            {
                return _count;
            }
            set
            {
                _count = value;
                OnPropertyChanged(nameof(SelectAllText));
            }
        }
        public bool IsSearchImageVisibility
        {
            get
            {
                return _searchImageVisiblity;
            }
            set
            {
                _searchImageVisiblity = value;
                OnPropertyChanged(nameof(IsSearchImageVisibility));
            }
        }
        public bool IsSearchVisibility
        {
            get
            {
                return _searchvisibility;
            }
            set
            {
                _searchvisibility = value;
                OnPropertyChanged(nameof(IsSearchVisibility));
            }
        }
        /// <summary>
        /// The list is replaced as a whole rather than edited in place, and each replacement raises
        /// a change notification so the view rebinds.
        /// </summary>
        public List<EmpModel> EmployeesList
        {
            get
            {
                return _employees;
            }
            set
            {
                _employees = value;
                OnPropertyChanged(nameof(EmployeesList));
            }
        }
        #endregion

        #region Methods
        public override async Task InitializeData()
        {
            try
            {
                await LoadConfiguredSoftLabels();
            }
            catch (Exception ex)
            {
                LoggingManager.Error(ex);
            }
        }

        private void CancelCommandHandler()
        {
            try
            {
                LoggingManager.Enter("CancelCommandHandler");
                // Restores the constructor's layout only; the search text and any current filter
                // are left as they are.
                IsSearchImageVisibility = true;
                IsSearchVisibility = false;
                LoggingManager.Exit("CancelCommandHandler");
            }
            catch(Exception ex)
            {
                LoggingManager.Error(ex);
            }
        }
        private void LoadEmployees()
        {
            try
            {
                LoggingManager.Enter("LoadEmployees");
                // Every entry starts unselected with the unchecked image, in line with the
                // constructor's SelectAllSource.
                List<EmpModel> personModels = new List<EmpModel>()
            {
                new EmpModel() { EmpName = "Sue Denim",   PersonImage = "images.png",Position="Nurse level 1",IsSelected=false,ImageSource = "uncheck.png"},
                new EmpModel() { EmpName = "John",   PersonImage = "download1.png",Position = "Nurse level 1",IsSelected=false , ImageSource = "uncheck.png"},
                new EmpModel() { EmpName = "Jessica",PersonImage = "download.png",Position="Nurse level 1",IsSelected=false,ImageSource = "uncheck.png"},
                new EmpModel() { EmpName = "Tom",     PersonImage = "download2.png",Position="Nurse level 1",IsSelected=false,ImageSource = "uncheck.png"},

            };
                EmployeesList = personModels;
                // Shares the instance rather than copying it, so both fields refer to one list
                // until a search assigns a filtered list to EmployeesList.
                _employeesCopy = EmployeesList;
                LoggingManager.Exit("LoadEmployees");
            }
            catch(Exception ex)
            {
                LoggingManager.Error(ex);
            }
        }
        private void SearchCommandHandler()
        {
            try
            {
                LoggingManager.Enter("SearchCommandHandler");
                IsSearchImageVisibility = false;
                IsSearchVisibility = true;
                LoggingManager.Exit("SearchCommandHandler");
            }
            catch(Exception ex)
            {
                LoggingManager.Error(ex);
            }
        }

        private void SearchHandler()
        {
            try
            {
                LoggingManager.Enter("SearchHandler");
                // Filters only when there is text and the list currently shown is non-empty.
                // Otherwise the full list is restored, which is how clearing the box undoes a
                // filter.
                if (!string.IsNullOrEmpty(SearchText) && EmployeesList?.Count > 0)
                {
                    // Prefix match on EmpName, ignoring case, always run against the full list so
                    // that both narrowing and widening the text work. For example, a first letter
                    // shared by two of the four names leaves two entries, and adding a letter that
                    // only one of them continues with leaves one.
                    List<EmpModel> empModels = _employeesCopy.Where(x => x.EmpName.ToLower().StartsWith(SearchText.ToLower(), StringComparison.OrdinalIgnoreCase))?.ToList();
                    // When nothing matches, EmployeesList keeps its previous contents instead of
                    // becoming empty.
                    if (empModels.Count > 0)
                    {
                        EmployeesList = empModels;
                    }
                }
                else
                {
                    EmployeesList = _employeesCopy;
                }
                LoggingManager.Exit("SearchHandler");
            }
            catch (Exception ex)
            {
                LoggingManager.Error(ex);
            }
        }
        private void SelectAllCommandHandler()
        {
            try
            {
                LoggingManager.Enter("SelectAllCommandHandler");
                // Toggles on the current header image: checked goes to all unselected, and any
                // other value goes to all selected.
                if (SelectAllSource == "check.png")
                {
                    SelectAllSource = "uncheck.png";
                    // Building fresh entries resets every row's IsSelected and ImageSource at
                    // once.
                    List<EmpModel> personModels = new List<EmpModel>()
                {
                   
                    new EmpModel() { EmpName = "Sue Denim",   PersonImage = "images.png",Position="Nurse level 1",IsSelected=false,ImageSource = "uncheck.png"},
                    new EmpModel() { EmpName = "John",   PersonImage = "download1.png",Position = "Nurse level 1",IsSelected=false , ImageSource = "uncheck.png"},
                    new EmpModel() { EmpName = "Jessica",PersonImage = "download.png",Position="Nurse level 1",IsSelected=false,ImageSource = "uncheck.png"},
                    new EmpModel() { EmpName = "Tom",     PersonImage = "download2.png",Position="Nurse level 1",IsSelected=false,ImageSource = "uncheck.png"},
                    
                };

                    EmployeesList = personModels;
                    // Both fields are replaced, so any active filter is dropped and the full list
                    // shows even while SearchText still holds text.
                    _employeesCopy = EmployeesList;
                }
                else
                {
                    SelectAllSource = "check.png";
                    List<EmpModel> personModels = new List<EmpModel>()
                {
                   new EmpModel() { EmpName = "Sue Denim",   PersonImage = "images.png",Position="Nurse level 1",IsSelected=true,ImageSource = "check.png"},
                    new EmpModel() { EmpName = "John",   PersonImage = "download1.png",Position = "Nurse level 1",IsSelected=true , ImageSource = "check.png"},
                    new EmpModel() { EmpName = "Jessica",PersonImage = "download.png",Position="Nurse level 1",IsSelected=true,ImageSource = "check.png"},
                    new EmpModel() { EmpName = "Tom",     PersonImage = "download2.png",Position="Nurse level 1",IsSelected=true,ImageSource = "check.png"},


                };

                    EmployeesList = personModels;
                    _employeesCopy = EmployeesList;
                }
                LoggingManager.Exit("SelectAllCommandHandler");
            }
            catch (Exception ex)
            {
                LoggingManager.Error(ex);
            }
        }
        #endregion
    }

}
