/*
 * Backs a form that creates a service user record from the incident board. It loads a gender list,
 * the current home's name and a mandatory-field configuration, then checks and saves what the user
 * entered. The header colour properties turn red while a required field is empty and black once it
 * has a value, and the setters of the text fields and the gender picker recompute their colour on
 * every assignment. InitializeData fetches the mandatory-field configuration from the server when
 * the device is online and stores it locally, then reads it back from local storage to decide
 * whether room number and date of birth are shown and required. Saving goes to the server when
 * online or to the local database when offline, and the page is popped afterwards.
 */
using Evsavik.Common;
using Evsavik.Controls;
using Evsavik.Dal;
using Evsavik.Dal.Entities;
using Evsavik.Dtos;
using Evsavik.Dtos.Audits;
using Evsavik.Helpers;
using Evsavik.Models.IncidentBoard;
using Evsavik.Services;
using Evsavik.Services.Local;
using Evsavik.Services.Local.AuditLocalServices;
using Evsavik.ViewModel.Base;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace Evsavik.ViewModel.IncidentBoard
{
    public class CreateServiceUserViewModel : ViewModelBase
    {
        #region Private Members
        /// <summary>
        /// The class name is passed as the page tag to every LoggingManager call in this class.
        /// </summary>
        private string _currentPage = typeof(CreateServiceUserViewModel).Name;
        private string _roomNumber;
        private string _firstName;
        private string _lastName;
        private string _uniqueIdentifier;
        private string _homeName;
        private bool _isRoomMandatory;
        private bool _isRoomVisible;
        private bool _isDobFieldVisible;
        private bool _isDobMandatory;
        private DateTime _dateOfBirth;
        private DateTime _dateOfBegin;
        private GenderDto _selectedGender;
        private List<GenderDto> _genders;
        private INavigation _navigation;
        /// <summary>
        /// Supplied by the caller, and may be null. When it is null, both exit and save set
        /// ApplicationContext.IsFromNewServiceUserPage to true before leaving the page.
        /// </summary>
        private ValvodexIncidentAccidentModel ValvodexIncidentAccidentModel;

        private Color _firstNameheaderColour;
        private Color _lastnameHeaderColour;
        private Color _roomNumberHeaderColour;
        private Color _dobheaderColour;
        private Color _datebeganHeaderColour;
        private Color _genderHeaderColour;
        private Color _uniqueIdColour;
        #endregion

        #region Public Members

        /// <summary>
        /// InitializeData is started here but not awaited, so the constructor returns while loading
        /// continues. Failures inside InitializeData are caught and logged by its own handler.
        /// </summary>
        public CreateServiceUserViewModel(INavigation navigation, ValvodexIncidentAccidentModel valvodexIncidentAccidentModel)
        {
            try
            {
                LoggingManager.Enter(typeof(CreateServiceUserViewModel).Name + "-Constructor", _currentPage);
                // Starts as an empty list so a bound picker has a non-null source until
                // InitializeData replaces it.
                Genders = new List<GenderDto>();
                _navigation = navigation;
                ValvodexIncidentAccidentModel = valvodexIncidentAccidentModel;
                ExitCommand = new RelayCommand(ExitCommandHandler);
                SaveServiceUserCommand = new RelayCommand(SaveServiceUserCommandHandler);
                InitializeData();
                LoggingManager.Exit(typeof(CreateServiceUserViewModel).Name + "-Constructor", _currentPage);
            }
            catch (Exception exception)
            {
                LoggingManager.Error(exception);
            }
        }


        /// <summary>
        /// Each header colour setter raises a change notification whose string must match the
        /// property name exactly, including the "Color" spelling of DateBeganHeaderColor, or bound
        /// headers will not update.
        /// </summary>
        public Color RoomNumberHeaderColour
        {
            get
            {
                return _roomNumberHeaderColour;
            }
            set
            {
                _roomNumberHeaderColour = value;
                OnPropertyChanged("RoomNumberHeaderColour");
            }
        }

        public Color DobHeaderColour
        {
            get
            {
                return _dobheaderColour;
            }
            set
            {
                _dobheaderColour = value;
                OnPropertyChanged("DobHeaderColour");
            }
        }

        public Color FirstNameHeaderColour
        {
            get
            {
                return _firstNameheaderColour;
            }
            set
            {
                _firstNameheaderColour = value;
                OnPropertyChanged("FirstNameHeaderColour");
            }
        }

        public Color LastNameHeaderColour
        {
            get
            {
                return _lastnameHeaderColour;
            }
            set
            {
                _lastnameHeaderColour = value;
                OnPropertyChanged("LastNameHeaderColour");
            }
        }

        public Color DateBeganHeaderColor
        {
            get
            {
                return _datebeganHeaderColour;
            }
            set
            {
                _datebeganHeaderColour = value;
                OnPropertyChanged("DateBeganHeaderColor");
            }
        }

        public Color GenderHeaderColour
        {
            get
            {
                return _genderHeaderColour;
            }
            set
            {
                _genderHeaderColour = value;
                OnPropertyChanged("GenderHeaderColour");
            }
        }

        public Color UniqueIdHeaderColour
        {
            get
            {
                return _uniqueIdColour;
            }
            set
            {
                _uniqueIdColour = value;
                OnPropertyChanged("UniqueIdHeaderColour");
            }
        }

        public bool IsRoomMandatory
        {
            get
            {
                return _isRoomMandatory;
            }
            set
            {
                _isRoomMandatory = value;
                OnPropertyChanged("IsRoomMandatory");
            }
        }

        public bool IsRoomVisible
        {
            get
            {
                return _isRoomVisible;
            }
            set
            {
                _isRoomVisible = value;
                OnPropertyChanged("IsRoomVisible");
            }
        }

      

        public bool IsDobMandatory
        {
            get
            {
                return _isDobMandatory;
            }
            set
            {
                _isDobMandatory = value;
                OnPropertyChanged("IsDobMandatory");
            }
        }

        public bool IsDobFieldVisible
        {
            get
            {
                return _isDobFieldVisible;
            }
            set
            {
                _isDobFieldVisible = value;
                OnPropertyChanged("IsDobFieldVisible");
            }
        }

        /// <summary>
        /// Setting a room number also recolours its header. When room is mandatory, null, empty or
        /// whitespace-only text gives red and anything else gives black, so "  " gives red and "12"
        /// gives black. When room is not mandatory the header is always black. The colour therefore
        /// depends on IsRoomMandatory having already been set by InitializeData.
        /// </summary>
        public string RoomNumber
        {
            get
            {
                return _roomNumber;
            }
            set
            {
                _roomNumber = value;
                OnPropertyChanged("RoomNumber");

                if (IsRoomMandatory)
                {
                    RoomNumberHeaderColour = !string.IsNullOrEmpty(RoomNumber) && !string.IsNullOrWhiteSpace(RoomNumber) ? Color.Black : Color.Red;
                }
                else
                {
                    RoomNumberHeaderColour = Color.Black;
                }
            }
        }

        /// <summary>
        /// The header turns black only once the value contains a non-whitespace character; null, ""
        /// and "   " all turn it red.
        /// </summary>
        public string FirstName
        {
            get
            {
                return _firstName;
            }
            set
            {
                _firstName = value;
                OnPropertyChanged("FirstName");

                if (!string.IsNullOrEmpty(FirstName) && !string.IsNullOrWhiteSpace(FirstName))
                {
                    FirstNameHeaderColour = Color.Black;
                }
                else
                {
                    FirstNameHeaderColour = Color.Red;
                }
            }
        }

        /// <summary>
        /// Uses the same colour rule as FirstName.
        /// </summary>
        public string LastName
        {
            get
            {
                return _lastName;
            }
            set
            {
                _lastName = value;
                OnPropertyChanged("LastName");

                if (!string.IsNullOrEmpty(LastName) && !string.IsNullOrWhiteSpace(LastName))
                {
                    LastNameHeaderColour = Color.Black;
                }
                else
                {
                    LastNameHeaderColour = Color.Red;
                }
            }
        }

        /// <summary>
        /// Uses the same colour rule as FirstName.
        /// </summary>
        public string UniqueIdentifier
        {
            get
            {
                return _uniqueIdentifier;
            }
            set
            {
                _uniqueIdentifier = value;
                OnPropertyChanged("UniqueIdentifier");

                if (!string.IsNullOrEmpty(UniqueIdentifier) && !string.IsNullOrWhiteSpace(UniqueIdentifier))
                {
                    UniqueIdHeaderColour = Color.Black;
                }
                else
                {
                    UniqueIdHeaderColour = Color.Red;
                }
            }
        }

        /// <summary>
        /// Only displayed. The saved record takes its home from ApplicationContext.CurrentHomeId,
        /// not from this name.
        /// </summary>
        public string HomeName
        {
            get
            {
                return _homeName;
            }
            set
            {
                _homeName = value;
                OnPropertyChanged("HomeName");
            }
        }

        /// <summary>
        /// Stays at default(DateTime) until it is set, and save treats that value as "not entered".
        /// </summary>
        public DateTime DateOfBirth
        {
            get
            {
                return _dateOfBirth;
            }
            set
            {
                _dateOfBirth = value;
                OnPropertyChanged("DateOfBirth");
            }
        }

        /// <summary>
        /// Has no colour logic. Save rejects it while it still equals default(DateTime).
        /// </summary>
        public DateTime DateOfBegin
        {
            get
            {
                return _dateOfBegin;
            }
            set
            {
                _dateOfBegin = value;
                OnPropertyChanged("DateOfBegin");
            }
        }

        /// <summary>
        /// Any selection turns the gender header black; null turns it red.
        /// </summary>
        public GenderDto SelectedGender
        {
            get
            {
                return _selectedGender;
            }
            set
            {
                _selectedGender = value;
                OnPropertyChanged("SelectedGender");

                if (SelectedGender != null)
                {
                    GenderHeaderColour = Color.Black;
                }
                else
                {
                    GenderHeaderColour = Color.Red;
                }
            }
        }

        public List<GenderDto> Genders
        {
            get
            {
                return _genders;
            }
            set
            {
                _genders = value;
                OnPropertyChanged("Genders");
            }
        }
        public RelayCommand ExitCommand { get; set; }
        public RelayCommand SaveServiceUserCommand { get; set; }
        /// <summary>
        /// Sets BusyCounter to 1 on entry and back to 0 on both the success path and the exception
        /// path, so the busy state cannot be left set by a failure here.
        /// </summary>
        public override async Task InitializeData()
        {
            try
            {
                LoggingManager.Enter(typeof(CreateServiceUserViewModel).Name + "-InitializeData", _currentPage);
                BusyCounter = 1;
                // Initial colours: the required text fields, date began and gender start red, and
                // room starts black until the configuration says it is mandatory.
                RoomNumberHeaderColour = Color.Black;
                DateBeganHeaderColor = Color.Red;
                FirstNameHeaderColour = Color.Red;
                LastNameHeaderColour = Color.Red;
                GenderHeaderColour = Color.Red;
                UniqueIdHeaderColour = Color.Red;
                // On Android the date of birth header is black from the start and stays black
                // after the configuration loads. Other platforms start red and then follow the
                // mandatory flag.
                if (Device.RuntimePlatform == "Android")
                    DobHeaderColour = Color.Black;
                else
                    DobHeaderColour = Color.Red;
                await LoadConfiguredSoftLabels();

                // The server request starts here, before genders and homes load, but it is awaited
                // only when online, so offline its result is never read.
                Task<List<MandatoryFieldsConfigDto>> _mandatoryFieldsConfigTask = GenericAuditService.Instance.GetManditaryFielddetails();
              
                // Copies the constant list into a new list, so Genders receives its own instance
                // and raises a single change notification once it is filled.
                var genders = AppConstants.GendersList;
                var _genders = new List<GenderDto>();
                foreach (var gender in genders)
                {
                    _genders.Add(gender);
                }

                Genders = _genders;

                // The home is matched by CurrentHomeId among locally stored homes. If homes exist
                // but none matches, HomeName stays unset. If none are stored (null or empty),
                // ApplicationContext.CurrentHomeName is used instead.
                var userHomes = await IncidentManagementLocalService.Instance.GetAllUserHomesFromLocal();
                if (userHomes != null && userHomes.Count > 0)
                {
                    var home = userHomes.FirstOrDefault(x => x.Id == ApplicationContext.CurrentHomeId);
                    if (home != null)
                        HomeName = home.Name;
                }
                else
                {
                    HomeName = ApplicationContext.CurrentHomeName;
                }

                if (NetworkConnectionIdentifier.NetworkConnectionStatus())
                {
                    // Errors from fetching or storing the configuration are only logged, so
                    // initialisation continues with whatever configuration is already stored
                    // locally.
                    try
                    {
                        var result = await _mandatoryFieldsConfigTask;
                        await GenericAuidtInstanceLocalService.Instance.LoadManditoryFieldDetailsInLocal(result);
                    }
                    catch (Exception exception)
                    {
                        LoggingManager.Error(exception);
                    }
                }

                // The configuration is always read back from local storage, so offline runs use
                // the last one saved. If it is null or empty, the room and date of birth flags
                // keep their false defaults and both fields stay hidden.
                var mandatoryFielsdConfigFromLocal = await GenericAuidtInstanceLocalService.Instance.GetMandataryFieldsDetailsFromLocal();
                if (mandatoryFielsdConfigFromLocal != null && mandatoryFielsdConfigFromLocal.Count > 0)
                {
                    // Form and field names are compared case-insensitively by lowercasing both
                    // sides, and the first matching row is used.
                    var mandatoryFieldsRoomNumber = mandatoryFielsdConfigFromLocal.FirstOrDefault(x => x.FormName.ToLower() == "Service User Form".ToLower() && x.FieldName.ToLower() == "Room number".ToLower());
                    if (mandatoryFieldsRoomNumber != null)
                    {
                        // A matching row makes the field visible. It is required only when
                        // IsMandatory is true, and null counts as false; with no matching row the
                        // field is hidden and optional.
                        IsRoomMandatory = mandatoryFieldsRoomNumber.IsMandatory.GetValueOrDefault();
                        IsRoomVisible = true;
                    }
                    else
                    {
                        IsRoomMandatory = false;
                        IsRoomVisible = false;
                    }
                    // The header is recoloured from the flag alone, regardless of any room number
                    // already typed.
                    RoomNumberHeaderColour = IsRoomMandatory ? Color.Red : Color.Black;

                    // Date of birth follows the same visibility and mandatory rules as room
                    // number.
                    var mandatoryFieldsDob = mandatoryFielsdConfigFromLocal.FirstOrDefault(x => x.FormName.ToLower() == "Service User Form".ToLower() && x.FieldName.ToLower() == "Date of birth".ToLower());
                    if (mandatoryFieldsDob != null)
                    {
                        IsDobMandatory = mandatoryFieldsDob.IsMandatory.GetValueOrDefault();
                        IsDobFieldVisible = true;
                    }
                    else
                    {
                        IsDobMandatory = false;
                        IsDobFieldVisible = false;
                    }

                    if (Device.RuntimePlatform == "Android")
                        DobHeaderColour = Color.Black;
                    else
                        DobHeaderColour = IsDobMandatory ? Color.Red : Color.Black;
                }
                BusyCounter = 0;
                LoggingManager.Exit(typeof(CreateServiceUserViewModel).Name + "-InitializeData", _currentPage);
            }
            catch (Exception exception)
            {
                BusyCounter = 0;
                LoggingManager.Error(exception);
            }
        }

        /// <summary>
        /// Bound as a command target. It asks for confirmation and pops the page only on Yes; any
        /// exception is logged.
        /// </summary>
        public async void ExitCommandHandler()
        {
            try
            {
                LoggingManager.Enter("ExitCommandHandler", _currentPage);
                var result = await Helper.AskUserYesOrNo("Exit", "Are you sure to exit?");
                if (result == true)
                {
                    // The flag is set only when the page was opened without an incident model.
                    if(ValvodexIncidentAccidentModel == null)
                    ApplicationContext.IsFromNewServiceUserPage = true;
                    await _navigation.PopAsync();
                }
                LoggingManager.Exit("ExitCommandHandler", _currentPage);
            }
            catch (Exception exception)
            {
                LoggingManager.Error(exception);
            }
        }

        /// <summary>
        /// Checks run in this order: room (if mandatory), date of birth (if mandatory), first name,
        /// last name, date began, gender, unique identifier. The first failure shows its message
        /// and returns before BusyCounter is set, so nothing is saved. With room mandatory and both
        /// room and first name empty, only the room message appears.
        /// </summary>
        public async void SaveServiceUserCommandHandler()
        {
            try
            {
                LoggingManager.Enter("SaveServiceUserCommandHandler", _currentPage);

                    if ((string.IsNullOrWhiteSpace(RoomNumber))  && IsRoomMandatory)
                    {
                        await Helper.InformUser("Room number cannot be empty");
                        return;
                    }
                    else if((DateOfBirth == default(DateTime)) && IsDobMandatory)
                    {
                        await Helper.InformUser("Date of birth cannot be empty");
                        return;
                    }
                  
                    if (string.IsNullOrWhiteSpace(FirstName))
                    {
                        await Helper.InformUser("First name cannot be empty");
                        return;
                    }
                    else if (string.IsNullOrWhiteSpace(LastName))
                    {
                        await Helper.InformUser("Last name cannot be empty");
                        return;
                    }
                    else if (DateOfBegin == default(DateTime))
                    {
                        await Helper.InformUser("Date began to use service cannot be empty");
                        return;
                    }
                    else if (SelectedGender == null)
                    {
                        await Helper.InformUser("Please select gender");
                        return;
                    }
                    else if (string.IsNullOrWhiteSpace(UniqueIdentifier))
                    {
                        await Helper.InformUser("Unique identifier cannot be empty");
                        return;
                    }

                    BusyCounter = 1;

                    // ToUniversalTime treats Local and Unspecified values as local time when
                    // converting them to UTC.
                    var serviceUserDto = new ServiceUserDto
                    {
                        RoomNumber = RoomNumber,
                        DateBeganUsingService = DateOfBegin.ToUniversalTime(),
                        FirstName = FirstName,
                        LastName = LastName,
                        UniqueIdentifier = UniqueIdentifier,
                        GenderId = SelectedGender.Id,
                        HomeId = ApplicationContext.CurrentHomeId
                    };
                    // Date of birth is sent to the server only when that field is visible or
                    // mandatory; otherwise the DTO keeps its default.
                    if(IsDobMandatory || IsDobFieldVisible)
                    serviceUserDto.DateOfBirth = DateOfBirth.ToUniversalTime();
                     
                    var isUserCreated = false;
                
                // Online, the service call's returned flag decides which message is shown.
                if (NetworkConnectionIdentifier.NetworkConnectionStatus())
                {
                    isUserCreated = await IncidentBoardService.Instance.SaveSerivceUser(serviceUserDto);
                }
                else
                {
                    // Offline, the record is stored locally with Id 0 and a newly generated
                    // ServiceUserGuid. It counts as created once the insert completes without
                    // throwing. This entity is given DateOfBirth whether or not the field is
                    // shown.
                    var serviceUserEntityDto = new ServiceUsersEntity();
                    serviceUserEntityDto.RoomNumber = RoomNumber;
                    serviceUserEntityDto.DateOfBirth = DateOfBirth.ToUniversalTime();
                    serviceUserEntityDto.DateBeganUsingService = DateOfBegin.ToUniversalTime();
                    serviceUserEntityDto.FirstName = FirstName;
                    serviceUserEntityDto.LastName = LastName;
                    serviceUserEntityDto.UniqueIdentifier = UniqueIdentifier;
                    serviceUserEntityDto.GenderId = SelectedGender.Id;
                    serviceUserEntityDto.HomeId = ApplicationContext.CurrentHomeId;
                    serviceUserEntityDto.Id = 0;
                    serviceUserEntityDto.ServiceUserGuid = Guid.NewGuid().ToString();
                   

                    await LocalDatabaseService.Instance.InsertOrReplaceAsync(serviceUserEntityDto);
                    isUserCreated = true;
                }

                    // Busy is cleared before the result message, so the message is not shown under
                    // a busy indicator.
                    BusyCounter = 0;

                    if (ValvodexIncidentAccidentModel == null)
                    ApplicationContext.IsFromNewServiceUserPage = true;

                // The message uses ResidentLabelString as its noun. Success and failure both pop
                // the page after their message.
                if (isUserCreated)
                    await Helper.InformUser(ResidentLabelString + " created successfully");

                else
                    await Helper.InformUser("Something went wrong. Please try again later");
                await _navigation.PopAsync();
                
                
                LoggingManager.Exit("SaveServiceUserCommandHandler", _currentPage);
            }
            catch (Exception exception)
            {
                // On an exception, busy is cleared and the error logged, but the page is not
                // popped.
                BusyCounter = 0;
                LoggingManager.Error(exception);
            }
        }
        #endregion
    }
}
