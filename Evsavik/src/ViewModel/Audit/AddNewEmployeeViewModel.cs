/*
 * Drives a form for adding an employee to an audit. It loads home-based grades and lets the user
 * tick grades in a searchable popup. It keeps each required field's header red until the field is
 * filled, then validates the form and saves it. Grade handling runs through two inherited lists,
 * EmployeeGradesCopy with the full sorted set and EmployeeGrades with the subset currently shown,
 * while SelectedEmployeeGrades holds only what Done confirmed. Saving goes to the server when a
 * connection exists and the audit has a non-zero id, otherwise to the local database, and then the
 * local audit copies are marked in progress and the page stack is popped.
 */
using Evsavik.Controls;
using Evsavik.Dal;
using Evsavik.Dal.Entities.Audits;
using Evsavik.Dtos;
using Evsavik.Dtos.Audits;
using Evsavik.Helpers;
using Evsavik.Models;
using Evsavik.Services;
using Evsavik.Services.GenericAudit;
using AuditLocalServices = Evsavik.Services.Local.AuditLocalServices;
using Evsavik.Services.Local.AuditLocalServices;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace Evsavik.ViewModel.Audit
{
    /// <summary>
    /// Passes every constructor argument straight to QuestionDetailWithSectionsViewModel;
    /// EmployeeGrades, EmployeeGradesCopy, BusyCounter and EmployeesLabelString used below are
    /// inherited rather than declared here.
    /// </summary>
    public class AddNewEmployeeViewModel: QuestionDetailWithSectionsViewModel
    {
        private bool _isEmployeeTitleEnable;
        private bool _gradePopUpVisibility;
        private bool _isCqcDetailsVisible;
        private bool _isCQCRegistration;
        private bool _isNmcPinRequired;
        /// <summary>
        /// Header colours tint each field's label: Red flags a required value as missing and Black
        /// marks it as filled.
        /// </summary>
        private Color _gradesHeaderColour;
        private Color _dateRegistrationHeaderColour;
        private Color _foreNameHeaderColour;
        private Color _surnameHeaderColour;
        private Color _nMCPinHeaderColour;
        private Color _employeeHeaderColour;
        private Color _startingDateHeaderColour;
        /// <summary>
        /// Backs HasCQCRegistrationHeaderColour, which follows the IsCQCRegistration tick rather
        /// than a text value.
        /// </summary>
        private Color _hasCQCRegisteredTextColor;
        private Color _commentsRegardingtextColour;

        private string _currentHomeName;
        private string _selectedTitle;
        private string _selectedGradesString;
        private string _employeeForeName;
        private string _employeeSurName;
        private string _selectedGender;
        private string _selectedMaritalStatus;
        private string _mobileNumber;
        private string _employeeDateOfBirth;
        private string _employeeIdentifier;
        private string _addressLine;
        private string _addressArea;
        private string _addressCity;
        private string _addressCountry;
        private string _addressPostCode;
        private string _employeeJoiningDate;
        private string _rating;
        private string _contrctedHours;
        private string _employeeEmailId;
        /// <summary>
        /// Pattern for a two-letter prefix, with several fixed letter pairs excluded, then six
        /// digits that may be separated by whitespace, then one letter from A to D or a single
        /// whitespace character; no options are given, so matching is case-sensitive.
        /// </summary>
        private readonly string EmployeeNINumberRegex = @"^(?!BG)(?!GB)(?!NK)(?!KN)(?!TN)(?!NT)(?!ZZ)(?:[A-CEGHJ-PR-TW-Z][A-CEGHJ-NPR-TW-Z])(?:\s*\d\s*){6}([A-D]|\s)$";


        private string _gradeSearchText;
        /// <summary>
        /// Server id of the employee created here, kept as text; only the online save path assigns
        /// it.
        /// </summary>
        private string _newEmployee;
        private string _selectedCommentType;
        private string _nmcPinNumber;
        private string _pinUptoDateType;
        private List<string> _employeeTitles;
        private List<string> _gendersList;
        private List<string> _maritalStatusList;
        private List<EmployeeGradeModel> _selectedEmployeeGrades;
        /// <summary>
        /// Copies of the constructor arguments so the save path can reach the audit, the home and
        /// the page stack later.
        /// </summary>
        private INavigation _navigation;
        private AuditInstanceModel _auditInstance;
        private GenericAuditsModel _genericAuditsModel;
        private int _homeId;


        public AddNewEmployeeViewModel(AuditInstanceModel auditInstance, GenericAuditsModel genericAuditsModel, int homeId, bool residentButtonVisibilty = false, INavigation navigation = null) : base(auditInstance, genericAuditsModel, homeId, residentButtonVisibilty, navigation)
        {
            try
            {
                // InitialiseData runs on a thread-pool task that is not awaited, so it may still
                // be loading when the constructor returns; bindings catch up through
                // OnPropertyChanged as each property is set, and its exceptions are logged by its
                // own catch, not by the one here.
                Task.Run(async () => await InitialiseData());

                GradesPopupVisibility = false;
                _navigation = navigation;
                _auditInstance = auditInstance;
                _genericAuditsModel = genericAuditsModel;
                _homeId = homeId;

                SearchGradeCommand = new AsyncRelayCommand(SearchGradeCommandHandler);
                SelectAllCommand = new AsyncRelayCommand(SelectAllCommandHandler);
                CancelSelectionCommand = new AsyncRelayCommand(CancelSelectionCommandHandler);
                ClosePopUpCommand = new AsyncRelayCommand(ClosePopUpCommandHandler);
                DoneCommand = new AsyncRelayCommand(DoneCommandHandler);
                SelectGradesCommand = new AsyncRelayCommand(SelectGradesCommandHandler);
                SaveEmployeeDetailsCommand = new AsyncRelayCommand(SaveEmployeeDetailsCommandHandler);

                // Publishes this instance through ApplicationContext so other code can reach the
                // open form; a later construction replaces it.
                ApplicationContext.AddNewEmployeeViewModel = this;
            }
            catch(Exception ex)
            {
                LoggingManager.Error(ex);
            }
        }

        #region Commands
        /// <summary>
        /// Each command wraps the handler of the matching name below, and every handler catches and
        /// logs its own exceptions.
        /// </summary>
        public AsyncRelayCommand SearchGradeCommand { get; set; }
        public AsyncRelayCommand SelectAllCommand { get; set; }
        public AsyncRelayCommand CancelSelectionCommand { get; set; }
        public AsyncRelayCommand ClosePopUpCommand { get; set; }
        public AsyncRelayCommand DoneCommand { get; set; }
        public AsyncRelayCommand SelectGradesCommand { get; set; }
        public AsyncRelayCommand SaveEmployeeDetailsCommand { get; set; }

        #endregion

        #region Properties
        public bool IsEmployeeTitleEnable
        {
            get
            {
                return _isEmployeeTitleEnable;
            }
            set
            {
                _isEmployeeTitleEnable = value;
                OnPropertyChanged("IsEmployeeTitleEnable");
            }
        }
        /// <summary>
        /// Opened only by SelectGradesCommandHandler; DoneCommandHandler and
        /// ClosePopUpCommandHandler both close it.
        /// </summary>
        public bool GradesPopupVisibility
        {
            get
            {
                return _gradePopUpVisibility;
            }
            set
            {
                _gradePopUpVisibility = value;
                OnPropertyChanged("GradesPopupVisibility");
            }
        }
        /// <summary>
        /// Changed in this class only by the SelectedEmployeeGrades setter, and read by the save to
        /// decide whether CQC fields are mandatory.
        /// </summary>
        public bool IsCqcDetailsVisible
        {
            get
            {
                return _isCqcDetailsVisible;
            }
            set
            {
                _isCqcDetailsVisible = value;
                OnPropertyChanged("IsCqcDetailsVisible");
            }
        }
        public bool IsCQCRegistration
        {
            get
            {
                return _isCQCRegistration;
            }
            set
            {
                _isCQCRegistration = value;
                OnPropertyChanged("IsCQCRegistration");
                // Unticking turns the header red, so the registration is shown as missing until it
                // is ticked.
                if (IsCQCRegistration)
                {
                    HasCQCRegistrationHeaderColour = Color.Black;
                }
                else
                {
                    HasCQCRegistrationHeaderColour = Color.Red;
                }
            }
        }
        public bool IsNmcPinRequired
        {
            get
            {
                return _isNmcPinRequired;
            }
            set
            {
                _isNmcPinRequired = value;
                OnPropertyChanged("IsNmcPinRequired");
            }
        }
        public string GradeSearchText
        {
            get
            {
                return _gradeSearchText;
            }
            set
            {
                _gradeSearchText = value;
                OnPropertyChanged("GradeSearchText");
                // Filtering runs on every change of the text; the handler contains no await, so
                // its task has finished before the setter returns.
                SearchGradeCommandHandler();
            }
        }
        public string CurrentHomeName
        {
            get
            {
                return _currentHomeName;
            }
            set
            {
                _currentHomeName = value;
                OnPropertyChanged("CurrentHomeName");
            }
        }
        public string SelectedGradesString
        {
            get
            {
                return _selectedGradesString;
            }
            set
            {
                _selectedGradesString = value;
                OnPropertyChanged("SelectedGradesString");
                // "No grade selected" is the sentinel for an empty selection, and InitialiseData
                // and DoneCommandHandler write the same text, so all three must match or the
                // header would turn black with no grade chosen.
                if(!string.IsNullOrEmpty(SelectedGradesString) && SelectedGradesString!= "No grade selected")
                {
                    GradeHeaderColour = Color.Black;
                }
                else
                {
                    GradeHeaderColour = Color.Red;
                }
            }
        }
        public string SelectedTitle
        {
            get
            {
                return _selectedTitle;
            }
            set
            {
                _selectedTitle = value;
                OnPropertyChanged("SelectedTitle");
            }
        }
        public string EmployeeForeName
        {
            get
            {
                return _employeeForeName;
            }
            set
            {
                _employeeForeName = value;
                OnPropertyChanged("EmployeeForeName");
                // A value made only of spaces counts as empty and keeps the header red; the
                // surname, identifier, comment type and NMC pin setters below follow the same
                // rule.
                if (!string.IsNullOrEmpty(EmployeeForeName) && !string.IsNullOrWhiteSpace(EmployeeForeName))
                {
                    ForeNameHeaderColour = Color.Black;
                }
                else
                {
                    ForeNameHeaderColour = Color.Red;
                }
            }
        }
        public string EmployeeSurName
        {
            get
            {
                return _employeeSurName;
            }
            set
            {
                _employeeSurName = value;
                OnPropertyChanged("EmployeeSurName");
                if (!string.IsNullOrEmpty(EmployeeSurName) && !string.IsNullOrWhiteSpace(EmployeeSurName))
                {
                    SurNameHeaderColour = Color.Black;
                }
                else
                {
                    SurNameHeaderColour = Color.Red;
                }
            }
        }
        public string SelectedGender
        {
            get
            {
                return _selectedGender;
            }
            set
            {
                _selectedGender = value;
                OnPropertyChanged("SelectedGender");
            }
        }
        public string SelectedMaritalStatus
        {
            get
            {
                return _selectedMaritalStatus;
            }
            set
            {
                _selectedMaritalStatus = value;
                OnPropertyChanged("SelectedMaritalStatus");
            }
        }
        public string MobileNumber
        {
            get
            {
                return _mobileNumber;
            }
            set
            {
                _mobileNumber = value;
                OnPropertyChanged("MobileNumber");
            }
        }
        public string EmployeeDOB
        {
            get
            {
                return _employeeDateOfBirth;
            }
            set
            {
                _employeeDateOfBirth = value;
                OnPropertyChanged("EmployeeDOB");
            }
        }
        public string EmployeeIdentifier
        {
            get
            {
                return _employeeIdentifier;
            }
            set
            {
                _employeeIdentifier = value;
                OnPropertyChanged("EmployeeIdentifier");
                if (!string.IsNullOrEmpty(EmployeeIdentifier) && !string.IsNullOrWhiteSpace(EmployeeIdentifier))
                {
                    EmployeeIdentifierHeaderColour = Color.Black;
                }
                else
                {
                    EmployeeIdentifierHeaderColour = Color.Red;
                }
            }
        }
        public string AddressLine
        {
            get
            {
                return _addressLine;
            }
            set
            {
                _addressLine = value;
                OnPropertyChanged("AddressLine");
            }
        }
        public string AddressArea
        {
            get
            {
                return _addressArea;
            }
            set
            {
                _addressArea = value;
                OnPropertyChanged("AddressArea");
            }
        }
        public string AddressCity
        {
            get
            {
                return _addressCity;
            }
            set
            {
                _addressCity = value;
                OnPropertyChanged("AddressCity");
            }
        }
        public string AddressCountry
        {
            get
            {
                return _addressCountry;
            }
            set
            {
                _addressCountry = value;
                OnPropertyChanged("AddressCountry");
            }
        }
        public string AddressPostCode
        {
            get
            {
                return _addressPostCode;
            }
            set
            {
                _addressPostCode = value;
                OnPropertyChanged("AddressPostCode");
            }
        }
        public string EmployeeEmailId
        {
            get
            {
                return _employeeEmailId;
            }
            set
            {
                _employeeEmailId = value;
                OnPropertyChanged("EmployeeEmailId");
            }
        }
        public string EmployeeJoiningDate
        {
            get
            {
                return _employeeJoiningDate;
            }
            set
            {
                _employeeJoiningDate = value;
                OnPropertyChanged("EmployeeJoiningDate");
            }
        }
        public string Rating
        {
            get
            {
                return _rating;
            }
            set
            {
                _rating = value;
                OnPropertyChanged("Rating");
            }
        }
        public string ContractedHours
        {
            get
            {
                return _contrctedHours;
            }
            set
            {
                _contrctedHours = value;
                OnPropertyChanged("ContractedHours");
            }
        }
        public string SelectedCommentType
        {
            get
            {
                return _selectedCommentType;
            }
            set
            {
                _selectedCommentType = value;
                OnPropertyChanged("SelectedCommentType");
                if (!string.IsNullOrEmpty(SelectedCommentType) && !string.IsNullOrWhiteSpace(SelectedCommentType))
                {
                    CommentsHeaderColour = Color.Black;
                }
                else
                {
                    CommentsHeaderColour = Color.Red;
                }
            }
        }
        public string NmcPinNumber
        {
            get
            {
                return _nmcPinNumber;
            }
            set
            {
                _nmcPinNumber = value;
                OnPropertyChanged("NmcPinNumber");
                if (!string.IsNullOrEmpty(NmcPinNumber) && !string.IsNullOrWhiteSpace(NmcPinNumber))
                {
                    NMCpinHeaderColour = Color.Black;
                }
                else
                {
                    NMCpinHeaderColour = Color.Red;
                }
            }
        }
        public string PinUptoDateType
        {
            get
            {
                return _pinUptoDateType;
            }
            set
            {
                _pinUptoDateType = value;
                OnPropertyChanged("PinUptoDateType");
            }
        }
        public List<string> EmployeeTitles
        {
            get
            {
                return _employeeTitles;
            }
            set
            {
                _employeeTitles = value;
                OnPropertyChanged("EmployeeTitles");
                // The title picker is enabled only when there is at least one title; null and an
                // empty list both disable it.
                if (EmployeeTitles != null && EmployeeTitles.Count > 0)
                {
                    IsEmployeeTitleEnable = true;
                }
                else
                {
                    IsEmployeeTitleEnable = false;
                }
            }
        }
        public List<string> GendersList
        {
            get
            {
                return _gendersList;
            }
            set
            {
                _gendersList = value;
                OnPropertyChanged("GendersList");
            }
        }
        public List<string> MaritalStatusList
        {
            get
            {
                return _maritalStatusList;
            }
            set
            {
                _maritalStatusList = value;
                OnPropertyChanged("MaritalStatusList");
            }
        }
        public List<EmployeeGradeModel> SelectedEmployeeGrades
        {
            get
            {
                return _selectedEmployeeGrades;
            }
            set
            {
                _selectedEmployeeGrades = value;
                OnPropertyChanged("SelectedEmployeeGrades");
                // Confirming any grade whose Id is 15 shows the CQC section, while clearing the
                // selection or confirming only other grades hides it again.
                if (SelectedEmployeeGrades != null && SelectedEmployeeGrades.Count > 0)
                {
                    var cqcHomeValue = SelectedEmployeeGrades.Any(x => x.Id == 15);
                    if (cqcHomeValue)
                    {
                        IsCqcDetailsVisible = true;
                    }
                    else
                    {
                        IsCqcDetailsVisible = false;
                    }
                }
                else
                {
                    IsCqcDetailsVisible = false;
                }
            }
        }

        public Color GradeHeaderColour
        {
            get
            {
                return _gradesHeaderColour;
            }
            set
            {
                _gradesHeaderColour = value;
                OnPropertyChanged("GradeHeaderColour");
            }
        }
        public Color HasCQCRegistrationHeaderColour
        {
            get
            {
                return _hasCQCRegisteredTextColor;
            }
            set
            {
                _hasCQCRegisteredTextColor = value;
                OnPropertyChanged("HasCQCRegistrationHeaderColour");
            }
        }
        public Color CommentsHeaderColour
        {
            get
            {
                return _commentsRegardingtextColour;
            }
            set
            {
                _commentsRegardingtextColour = value;
                OnPropertyChanged("CommentsHeaderColour");
            }
        }
        /// <summary>
        /// DateAppliedHeaderColour and StartingDateHeaderColour are set only by
        /// InitialiseHilightingColors in this class, so they stay red.
        /// </summary>
        public Color DateAppliedHeaderColour
        {
            get
            {
                return _dateRegistrationHeaderColour;
            }
            set
            {
                _dateRegistrationHeaderColour = value;
                OnPropertyChanged("DateAppliedHeaderColour");
            }
        }
        public Color ForeNameHeaderColour
        {
            get
            {
                return _foreNameHeaderColour;
            }
            set
            {
                _foreNameHeaderColour = value;
                OnPropertyChanged("ForeNameHeaderColour");
            }
        }
        public Color SurNameHeaderColour
        {
            get
            {
                return _surnameHeaderColour;
            }
            set
            {
                _surnameHeaderColour = value;
                OnPropertyChanged("SurNameHeaderColour");
            }
        }
        public Color NMCpinHeaderColour
        {
            get
            {
                return _nMCPinHeaderColour;
            }
            set
            {
                _nMCPinHeaderColour = value;
                OnPropertyChanged("NMCpinHeaderColour");
            }
        }
        public Color EmployeeIdentifierHeaderColour
        {
            get
            {
                return _employeeHeaderColour;
            }
            set
            {
                _employeeHeaderColour = value;
                OnPropertyChanged("EmployeeIdentifierHeaderColour");
            }
        }
        public Color StartingDateHeaderColour
        {
            get
            {
                return _startingDateHeaderColour;
            }
            set
            {
                _startingDateHeaderColour = value;
                OnPropertyChanged("StartingDateHeaderColour");
            }
        }
        #endregion

        #region Methods
        /// <summary>
        /// Sets the highlight colours and option lists, then loads grades local-first. The device
        /// copy is used when it has any rows; otherwise the server list is fetched and stored on
        /// the device before use. Only home-based grades are kept, copied into fresh unselected
        /// EmployeeGradeModel items and sorted by name.
        /// </summary>
        public async Task InitialiseData()
        {
            try
            {
                LoggingManager.Enter("InitializeData");
                // Colours are reset before any field value is set, so each later setter can switch
                // its own header back to black.
                InitialiseHilightingColors();
                await LoadConfiguredSoftLabels();
                CurrentHomeName = ApplicationContext.SelectedRoom;
                // This is the value the save later copies into Employee.HomeName.
                CurrentHomeName = ApplicationContext.CurrentHomeName;
                EmployeeTitles = new List<string>()
                {
                    "Mr",
                    "Mrs",
                    "Miss"
                };
                GendersList = new List<string>()
                {
                    "M",
                    "F"
                };
                // Gender and marital status options are short codes kept exactly as written; these
                // strings are what the pickers offer.
                MaritalStatusList = new List<string>()
                {
                    "M",
                    "U",
                    "S"
                };
                // Starting from the sentinel text also turns the grade header red through the
                // SelectedGradesString setter.
                SelectedGradesString = "No grade selected";

                var gradesInLocal = await AuditLocalServices.GenericAuditLocalServices.Instance.GetEmployeeGradesFromLocal();
                // A null or empty local result triggers the server fetch. A server result that is
                // also null or empty is not stored, and in that case the grade lists are not
                // assigned here at all.
                if (gradesInLocal == null || gradesInLocal.Count == 0)
                {
                    var gradesFromServer = await GenericAuditService.Instance.GetEmployeeGrades();
                    if(gradesFromServer !=null && gradesFromServer.Count > 0)
                    {
                        await AuditLocalServices.GenericAuditLocalServices.Instance.LoadEmployeeGradesToLocal(gradesFromServer);
                        gradesInLocal = gradesFromServer;
                    }
                    
                }
                if (gradesInLocal != null && gradesInLocal.Count > 0)
                {

                    // Filtering by IsHomeBased happens after caching, so the device keeps every
                    // grade the server sent while the form shows only home-based ones.
                    gradesInLocal = gradesInLocal.Where(x => x.IsHomeBased).ToList();
                    EmployeeGrades = new List<EmployeeGradeModel>();
                    List<EmployeeGradeModel> homeBasedGrades = new List<EmployeeGradeModel>();

                    foreach (var grade in gradesInLocal)
                    {
                        var empGrade = new EmployeeGradeModel()
                        {
                            Id = grade.Id,
                            Grade = grade.Grade,
                            GradeTypeFk = grade.GradeTypeFk,
                            ManagerRoleId = grade.ManagerRoleId,
                            IsGradeSelected = false
                        };
                        homeBasedGrades.Add(empGrade);
                    }

                    // Ordering by Grade gives the popup an alphabetical list, and
                    // EmployeeGradesCopy keeps that order for later searches.
                    homeBasedGrades = homeBasedGrades.OrderBy(x => x.Grade).ToList();
                    // Both properties receive the same list, so before any search the shown list
                    // and the full list are one and the same.
                    EmployeeGradesCopy = EmployeeGrades = homeBasedGrades;
                }

                LoggingManager.Exit("InitializeData");
            }
            catch (Exception ex)
            {
                LoggingManager.Error(ex);
            }

        }
        /// <summary>
        /// Resets every tracked header to red, so the form starts out treating all of those fields
        /// as missing.
        /// </summary>
        private void InitialiseHilightingColors()
        {
            try
            {
                GradeHeaderColour = Color.Red;
                HasCQCRegistrationHeaderColour = Color.Red;
                CommentsHeaderColour = Color.Red;
                DateAppliedHeaderColour = Color.Red;
                ForeNameHeaderColour = Color.Red;
                SurNameHeaderColour = Color.Red;
                NMCpinHeaderColour = Color.Red;
                EmployeeIdentifierHeaderColour = Color.Red;
                StartingDateHeaderColour = Color.Red;
            }
            catch (Exception ex)
            {
                LoggingManager.Error(ex);
            }
        }
        /// <summary>
        /// Rebuilds EmployeeGrades from EmployeeGradesCopy. Blank or whitespace text restores the
        /// full list; otherwise only grades whose name begins with the text are kept, ignoring
        /// case. For example, "ca" keeps "Carer" but not "Head Carer", because only the start of
        /// the name is compared.
        /// </summary>
        public async Task SearchGradeCommandHandler()
        {
            try
            {
                LoggingManager.Enter("SearchGradeCommandHandler");
                if(!string.IsNullOrWhiteSpace(GradeSearchText))
                {
                    var searchedEmployeeGrades = EmployeeGradesCopy.Where(x => x.Grade.ToLower().StartsWith(GradeSearchText.ToLower(),StringComparison.OrdinalIgnoreCase)).ToList();
                    EmployeeGrades = searchedEmployeeGrades;
                }
                else
                {
                    EmployeeGrades = EmployeeGradesCopy;
                }
                LoggingManager.Exit("SearchGradeCommandHandler");
            }
            catch (Exception ex)
            {
                LoggingManager.Error(ex);
            }
        }
        /// <summary>
        /// Ticks every grade in the shown list, which after a search is only the filtered subset;
        /// nothing is confirmed until DoneCommandHandler runs.
        /// </summary>
        public async Task SelectAllCommandHandler()
        {
            try
            {
                LoggingManager.Enter("SelectAllCommandHandler");
                foreach (var grade in EmployeeGrades)
                {
                    var selectedEmployeeGrade = EmployeeGrades.FirstOrDefault(x => x.Grade == grade.Grade);
                    selectedEmployeeGrade.IsGradeSelected = true;
                }

                LoggingManager.Exit("SelectAllCommandHandler");

            }
            catch (Exception ex)
            {
                LoggingManager.Error(ex);
            }
        }
        /// <summary>
        /// Unticks the shown grades and also the grades already confirmed by Done, so their
        /// IsGradeSelected flags end false while SelectedEmployeeGrades itself still holds them
        /// until the next Done.
        /// </summary>
        public async Task CancelSelectionCommandHandler()
        {
            try
            {
                LoggingManager.Enter("CancelSelectionCommandHandler");
                foreach (var grade in EmployeeGrades)
                {
                    var selectedEmployeeGrade = EmployeeGrades.FirstOrDefault(x => x.Grade == grade.Grade);
                    selectedEmployeeGrade.IsGradeSelected = false;
                }
                SelectedEmployeeGrades.ForEach(x => x.IsGradeSelected = false);
                LoggingManager.Exit("CancelSelectionCommandHandler");
            }
            catch (Exception ex)
            {
                LoggingManager.Error(ex);
            }
        }
        /// <summary>
        /// Hides the popup without confirming, so ticks made since it opened stay on the items but
        /// SelectedEmployeeGrades is unchanged; reopening resets the ticks to the confirmed set.
        /// </summary>
        public async Task ClosePopUpCommandHandler()
        {
            try
            {
                GradesPopupVisibility = false;
            }
            catch (Exception ex)
            {
                LoggingManager.Error(ex);
            }
        }
        /// <summary>
        /// Confirms the selection from the ticked items of the shown list and writes a summary
        /// counted against the full list. With 3 ticked out of 12 grades it sets "3 selected out of
        /// 12", and the SelectedEmployeeGrades setter then shows or hides the CQC section.
        /// </summary>
        public async Task DoneCommandHandler()
        {
            try
            {
                // An empty shown list, such as after a search with no match, gives the sentinel
                // text.
                if (EmployeeGrades.Count > 0)
                {
                    // Only the shown list is read here, so ticks on grades hidden by the current
                    // search are not carried into the selection.
                    var selectedList = EmployeeGrades.Where(x => x.IsGradeSelected).ToList();
                    SelectedEmployeeGrades = selectedList;
                    if (selectedList.Count > 0)
                    {
                        SelectedGradesString = selectedList.Count.ToString()
                            + " selected out of "
                            + EmployeeGradesCopy.Count.ToString();
                    }
                    else
                    {
                        SelectedGradesString = "No grade selected";
                    }
                }
                else
                {
                    SelectedGradesString = "No grade selected";
                }
                GradesPopupVisibility = false;
                // Refreshes the bound list even though EmployeeGrades was not reassigned in this
                // handler.
                OnPropertyChanged("EmployeeGrades");
            }
            catch (Exception ex)
            {
                LoggingManager.Error(ex);
            }
        }
        /// <summary>
        /// Opens the popup and makes the ticks match the last confirmed selection by Id, so
        /// unconfirmed ticks from an earlier opening are dropped; with no confirmed selection every
        /// shown grade is unticked.
        /// </summary>
        public async Task SelectGradesCommandHandler()
        {
            try
            {
                GradesPopupVisibility = true;
                if (SelectedEmployeeGrades != null && SelectedEmployeeGrades.Count > 0)
                {
                    foreach (var selectedGrade in EmployeeGrades)
                    {
                        var data = SelectedEmployeeGrades.FirstOrDefault(x => x.Id == selectedGrade.Id);
                        if (data != null)
                        {
                            selectedGrade.IsGradeSelected = true;
                        }
                        else
                        {
                            selectedGrade.IsGradeSelected = false;
                        }
                    }
                }
                else
                {
                    EmployeeGrades.ForEach(x => x.IsGradeSelected = false);
                }

            }
            catch (Exception ex)
            {
                LoggingManager.Error(ex);
            }
        }
        /// <summary>
        /// Checks the inputs in a fixed order and stops at the first failure with a message:
        /// confirmed grades, forename, surname, identifier and starting date, then the CQC and NMC
        /// fields when those apply. It then builds an Employee from the form and hands it to
        /// SaveEmployeeDetailsToServer.
        /// </summary>
        public async Task SaveEmployeeDetailsCommandHandler()
        {
            try
            {
                if (SelectedEmployeeGrades == null || SelectedEmployeeGrades.Count <= 0)
                {
                    await Helper.InformUser("Select grades to "+EmployeesLabelString);
                    return;
                }

                if(string.IsNullOrWhiteSpace(EmployeeForeName))
                {
                    await Helper.InformUser(EmployeesLabelString+" Forename cannot be empty");
                    return;
                }
                if(string.IsNullOrWhiteSpace(EmployeeSurName))
                {
                    await Helper.InformUser(EmployeesLabelString+" Surname cannot be empty");
                    return;
                }
                if(string.IsNullOrWhiteSpace(EmployeeIdentifier))
                {
                    await Helper.InformUser(EmployeesLabelString+" identifier cannot be empty");
                    return;
                }
                if(string.IsNullOrWhiteSpace(EmployeeJoiningDate))
                {
                    await Helper.InformUser("Select starting date of "+EmployeesLabelString);
                    return;
                }
                if(IsCqcDetailsVisible)
                {
                    // && binds tighter than ||, so this reads as: not registered, or registered
                    // with no comment type, or no date of birth. While the CQC section is shown, a
                    // save therefore needs the registration ticked, a comment type and a date of
                    // birth.
                    if(!IsCQCRegistration
                        || (IsCQCRegistration && string.IsNullOrWhiteSpace(SelectedCommentType) || string.IsNullOrWhiteSpace(EmployeeDOB)))
                    {
                        await Helper.InformUser("Please fill all mandatory fields");
                        return;
                    }
                }
                if(IsNmcPinRequired)
                {
                    // When a pin is required, both the pin number and the up-to-date choice must
                    // be given.
                    if(string.IsNullOrWhiteSpace(NmcPinNumber) || string.IsNullOrWhiteSpace(PinUptoDateType))
                    {
                        await Helper.InformUser("Please fill all mandatory fields");
                        return;
                    }
                }
                var employee = new Employee();
                // The date of birth text is stored in HmRegisteredDate. Both dates must be day,
                // month and four-digit year separated by slashes; ParseExact throws on any other
                // shape, and the outer catch only logs it, so the user gets no message.
                if (!string.IsNullOrWhiteSpace(EmployeeDOB))
                {
                    employee.HmRegisteredDate = DateTime.ParseExact(EmployeeDOB, "dd/MM/yyyy", null);
                }
                employee.HireDate = DateTime.ParseExact(EmployeeJoiningDate, "dd/MM/yyyy", null);
                employee.HomeId = ApplicationContext.CurrentHomeId;
                employee.HomeName = CurrentHomeName;
                employee.CQCRegistration = IsCQCRegistration;
                employee.Comments = SelectedCommentType;
                employee.Email = EmployeeEmailId;
                employee.EmployeeIdentifier = EmployeeIdentifier;
                employee.FirstName = EmployeeForeName;
                employee.LastName = EmployeeSurName;
                employee.PINNumber = NmcPinNumber;
                employee.IsPinRequired = IsNmcPinRequired;
                employee.MobileAppAccess = true;
                // Only the exact texts "Yes" and "No" set IsPinUptoDate; any other value,
                // including null, leaves the value a new Employee starts with.
                if(PinUptoDateType == "Yes")
                {
                    employee.IsPinUptoDate = true;
                }
                else if(PinUptoDateType == "No")
                {
                    employee.IsPinUptoDate = false;
                }

                // Grade ids come from the grades confirmed with Done. EmployeeGradeIds
                // stays unset when no grade is confirmed.
                var grades = SelectedEmployeeGrades.ToList();
                if (grades.Count > 0)
                {
                    List<int> gradeIds = new List<int>();
                    string strids = string.Empty;
                    foreach (var grade in grades)
                    {
                        gradeIds.Add(grade.Id);
                        // The first id starts the text and later ones follow a comma, so ids 3, 7
                        // and 9 give "3,7,9" with no trailing comma.
                        if (string.IsNullOrWhiteSpace(strids))
                        {
                            strids = grade.Id.ToString();
                        }
                        else
                        {
                            strids = strids + "," + grade.Id.ToString();
                        }
                    }
                    employee.EmployeeGradeIds = gradeIds;
                    // Kept as text too: an employee saved on the device takes its grades from it
                    // when it is synced.
                    employee.EmployeeGradeIdsString = strids;
                }

                await SaveEmployeeDetailsToServer(employee, _navigation);
            }
            catch (Exception ex)
            {
                LoggingManager.Error(ex);
            }
        }
        /// <summary>
        /// Stores the employee online or offline, then updates the two local records of the audit
        /// and returns to the previous page. The server path is taken only with a network
        /// connection and a non-zero AuditInstanceId; otherwise the employee is written to the
        /// local NewEmployee table.
        /// </summary>
        public async Task SaveEmployeeDetailsToServer(Employee employee, INavigation navigation)
        {
            try
            {
                LoggingManager.Enter("SaveEmployeeDetailsToServer");
                // BusyCounter is raised for the whole save and dropped to 0 on every exit: both
                // early returns, the end of the normal path and the catch.
                BusyCounter = 1;
                if (NetworkConnectionIdentifier.NetworkConnectionStatus() && _auditInstance.AuditInstanceId != 0)
                {
                    // A blank email skips the duplicate check, so several employees without an
                    // email can be saved.
                    if(!string.IsNullOrWhiteSpace(EmployeeEmailId))
                    {
                        var emailExists = await GenericAuditService.Instance.CheckEmailExistsOrNot(EmployeeEmailId);
                        if(emailExists)
                        {
                            BusyCounter = 0;
                            await Helper.ShowToasterNotification("Error","Email already exists");
                            return;
                        }
                    }
                    // The returned server id links the employee to this audit instance; if
                    // AddEmployee returns null, reading Id throws and the catch reports the
                    // failure.
                    var employeeDto = await GenericAuditService.Instance.AddEmployee(employee);
                    var assignEmployeeToAudit = new AssignEmployeeToAuditDto();
                    assignEmployeeToAudit.AuditInstanceId = _auditInstance.AuditInstanceId;
                    assignEmployeeToAudit.EmployeeId = employeeDto.Id;
                    await GenericAuditService.Instance.UpdateEmployeeToAuditInstance(assignEmployeeToAudit);
                    // Kept as text for the local audit update below.
                    _newEmployee = assignEmployeeToAudit.EmployeeId.ToString();
                }
                else
                {
                    
                    if (!string.IsNullOrWhiteSpace(EmployeeEmailId))
                    {
                        // The offline duplicate check looks only at employees added on this
                        // device, matched on the exact email text.
                        var data = await LocalDatabaseService.Instance.NewEmployeeTable.Where(x => x.Email == EmployeeEmailId).FirstOrDefaultAsync();
                        if (data != null)
                        {
                            BusyCounter = 0;
                            await Helper.ShowToasterNotification("Error","Email already exists");
                            return;
                        }
                    }
                    await AuditLocalServices.GenericAuditLocalServices.Instance.AddNewEmployeeToLocal(employee,_auditInstance);
                }
                // A missing guid falls back to Guid.Empty; a text that is not a valid guid makes
                // the Guid constructor throw, which the catch reports as a failed save.
                string auditInstanceGuidText = _auditInstance.AuditInstanceGuid ?? Guid.Empty.ToString();
                Guid auditInstanceGuid = new Guid(auditInstanceGuidText);

                //update local audit instance
                var auditInstanceDetailsInLocal = await GenericAuditInstanceService.Instance.AuditInstanceDetailsFromLocal(_auditInstance.AuditInstanceId, auditInstanceGuid);
                if(auditInstanceDetailsInLocal !=null)
                {
                    // The cached audit is marked in progress and given the new employee's id, then
                    // serialised back into its JSON row. On the offline path _newEmployee is not
                    // assigned in this call, so on a first save it is null and Convert.ToInt32
                    // yields 0.
                    auditInstanceDetailsInLocal.AuditInstanceStatusId = (int)AuditInstanceStatus.InProgress;
                    auditInstanceDetailsInLocal.AuditInstanceStatusName = "InProgress";
                    auditInstanceDetailsInLocal.StateId = (int)AuditInstanceStatus.InProgress;
                    auditInstanceDetailsInLocal.StateName = "In Progress";
                    auditInstanceDetailsInLocal.EmployeeId = Convert.ToInt32(_newEmployee);
                    // Only the row with the same guid is rewritten; if no such row exists, the
                    // updated object is discarded.
                    var localAuditInstance = await LocalDatabaseService.Instance.GenericAuditInstanceStringTable.Where(x => x.AuditInstanceGuid == auditInstanceGuid).FirstOrDefaultAsync();
                    if(localAuditInstance !=null)
                    {
                        localAuditInstance.GenericAuditString = JsonConvert.SerializeObject(auditInstanceDetailsInLocal);
                        await LocalDatabaseService.Instance.UpdateAsync(localAuditInstance);
                    }
                }


                // update audit instance overview
                var auditInstance = await LocalDatabaseService.Instance.GenericAuditInstanceOverViewTable.Where(x => x.AuditInstanceGuid == _auditInstance.AuditInstanceGuid).FirstOrDefaultAsync();
                if (auditInstance != null)
                {
                    auditInstance.AuditInstanceStatus = "In Progress";
                    // The changed flag is set only offline and only for an audit that already has
                    // a non-zero id; otherwise the flag keeps its stored value. The network is
                    // checked again here and may differ from the check at the start.
                    if (!NetworkConnectionIdentifier.NetworkConnectionStatus() && _auditInstance.AuditInstanceId != 0)
                    {
                        auditInstance.IsAuditInstanceUpdated = true;
                    }
                    await LocalDatabaseService.Instance.UpdateAsync(auditInstance);
                }

                // Set before leaving the page, so it is already in place when the previous page
                // appears.
                ApplicationContext.IsFromAddEmployeePage = true;
                await navigation.PopAsync();
                // Each removal sits in its own try, so a page that cannot be removed logs an error
                // without stopping the remaining removals or the rest of the save.
                try
                {
                    navigation.RemovePage( ApplicationContext.EmployeeListView);
                }
                catch (Exception ex)
                {
                    LoggingManager.Error(ex);
                }
                try
                {
                    navigation.RemovePage( ApplicationContext.AuditEmployeesView);
                }
                catch (Exception ex)
                {
                    LoggingManager.Error(ex);
                }
                try
                {
                    navigation.RemovePage( ApplicationContext.AddNewEmployeeView);
                }
                catch (Exception ex)
                {
                    LoggingManager.Error(ex);
                }
                // The busy state ends here, before the employee refresh, which runs in the
                // background.
                BusyCounter = 0;
                if (NetworkConnectionIdentifier.NetworkConnectionStatus())
                {
                    // The refresh is started and not awaited; exceptions thrown inside that task
                    // are not caught by the surrounding try.
                    _ = Task.Run(async () =>
                    {
                        var employeeListFromServer = await GenericAuditService.Instance.GetEmployeeList(ApplicationContext.CurrentHomeId);
                        if (employeeListFromServer != null && employeeListFromServer.Count > 0)
                        {
                            await AuditLocalServices.GenericAuditLocalServices.Instance.LoadEmployeesToLocalForHome(employeeListFromServer, null);
                        }

                    });
                }

                LoggingManager.Exit("SaveEmployeeDetailsToServer");
            }
            catch (Exception ex)
            {
                // Any failure above, including a failed server call or navigation step, ends the
                // busy state and shows a generic message; the employee may already have been
                // stored by then.
                LoggingManager.Error(ex);
                BusyCounter = 0;
                await Helper.InformUser("Unable to save " + EmployeesLabelString);
            }
        }
        #endregion
    }
}
