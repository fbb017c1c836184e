/*
 * View model for the screen where a resident is picked or created for an audit instance before the
 * audit itself opens. The constructor stores the navigation, the audit instance and a home id,
 * registers itself on ApplicationContext and starts InitializeData in the background.
 * InitializeData refreshes resident types from the server when online, then fills the bound lists
 * from local storage. Search text filters a kept full copy of the residents. Choosing a resident
 * (AssignSelectedResidentToAudit) or saving a new one writes the resident id and an in-progress
 * status into the locally stored audit instance rows, looked up by GUID when the instance has one
 * and by numeric id otherwise, and GoToAuditPage then opens the next page the audit still needs.
 */
using System;
using System.Collections.Generic;
using Evsavik.Dtos.Audits;
using Evsavik.ViewModel.Base;
using System.Threading.Tasks;
using Evsavik.Views.GenericAudits;
using Evsavik.Models;
using Xamarin.Forms;
using Evsavik.Helpers;
using Evsavik.Dal;
using System.Linq;
using Evsavik.Services;
using Evsavik.Services.Local.AuditLocalServices;
using Evsavik.Controls;
using Newtonsoft.Json;
using Evsavik.Dal.Entities.Audits;
using Evsavik.Services.Local;
using Evsavik.Dtos;
using Evsavik.Dal.Entities;
using Evsavik.Services.GenericAudit;
using Evsavik.Views.Audit;
using Evsavik.Views.IncidentBoard;

namespace Evsavik.ViewModel.GenericAudits
{
    /// <summary>
    /// BusyCounter, OnPropertyChanged, LoadConfiguredSoftLabels and ResidentLabelString are used
    /// below without being declared here, so they come from ViewModelBase.
    /// </summary>
    public class AuditResidentsViewModel : ViewModelBase
    {
        string _residentSearchText;
        string _residentName;
        string _newResident;
        DateTime _dateOfBirthOfResident;
        readonly int _homeId;
        bool _residentsListVisibility;
        bool _addNewResidentPopUpVisibility;
        AuditInstanceModel _auditInstance;
        readonly GenericAuditsModel _genericAudit;
        private readonly INavigation _navigation;
        ResidentTypeDto _selectedResidentType;
        List<ResidentDto> _residentsList;
        /// <summary>
        /// Unfiltered resident list that SearchResidents filters from. It starts empty, so a search
        /// before InitializeData finishes yields an empty list.
        /// </summary>
        List<ResidentDto> ResidentsListCopy = new List<ResidentDto>();
        List<ResidentTypeDto> _residentTypesList;

        public AuditResidentsViewModel(INavigation navigation, AuditInstanceModel auditInstance,GenericAuditsModel genericAuditsModel)
        {
            try
            {
                _navigation = navigation;
                _auditInstance = auditInstance;
                _genericAudit = genericAuditsModel;
                // Uses the audit instance's own home when it is set and non-zero, else the current
                // home; e.g. an instance with HomeId 0 falls back to
                // ApplicationContext.CurrentHomeId. This value is what GoToAuditPage passes to the
                // tabbed audit page.
                _homeId = auditInstance != null && auditInstance.HomeId != 0 ? auditInstance.HomeId : ApplicationContext.CurrentHomeId;
                // Publishes this instance on ApplicationContext so code elsewhere can reach the
                // live view model.
                ApplicationContext.AuditResidentsViewModel = this;
                // Not awaited: the constructor returns before residents are loaded, and
                // InitializeData catches and logs its own errors.
                Task.Run(() => InitializeData());
                AddNewResidentCommand = new AsyncRelayCommand(AddNewResidentCommandHandler);
                CancelAddNewResidentCommand = new AsyncRelayCommand(CancelAddNewResidentCommandHandler);
                SaveNewResidentCommand = new AsyncRelayCommand(SaveNewResidentCommandHandler);
            }
            catch (Exception ex)
            {
                LoggingManager.Error(ex);
            }
        }

        /// <summary>
        /// Gets or sets the resident search text.
        /// </summary>
        /// <value>The resident search text.</value>
        public string ResidentSearchText
        {
            get
            {
                return _residentSearchText;
            }
            set
            {
                _residentSearchText = value;
                OnPropertyChanged("ResidentSearchText");
                // Every change of the search text reapplies the filter at once.
                SearchResidents();
            }
        }

        public string ResidentName
        {
            get
            {
                return _residentName;
            }
            set
            {
                _residentName = value;
                OnPropertyChanged("ResidentName");
            }
        }

        public DateTime DateOfBirthOfResident
        {
            get
            {
                return _dateOfBirthOfResident;
            }
            set
            {
                _dateOfBirthOfResident = value;
                OnPropertyChanged("DateOfBirthOfResident");
            }
        }
        public bool ResidentsListVisibility
        {
            get
            { return _residentsListVisibility; }
            set
            {
                _residentsListVisibility = value;
                OnPropertyChanged("ResidentsListVisibility");
            }
        }

        public bool AddNewResidentPopUpVisibility
        {
            get
            { return _addNewResidentPopUpVisibility; }
            set
            {
                _addNewResidentPopUpVisibility = value;
                OnPropertyChanged("AddNewResidentPopUpVisibility");
            }
        }

        public ResidentTypeDto SelectedResidentType
        {
            get
            {
                return _selectedResidentType;
            }
            set
            {
                _selectedResidentType = value;
                OnPropertyChanged("SelectedResidentType");
            }
        }

        public List<ResidentDto> ResidentsList
        {
            get { return _residentsList; }
            set
            {
                _residentsList = value;
                OnPropertyChanged("ResidentsList");
                // The list is shown only when it has at least one entry, so a null list, an empty
                // load or a search with no matches all hide it.
                if (ResidentsList != null && ResidentsList.Count > 0)
                {
                    ResidentsListVisibility = true;
                }
                else
                {
                    ResidentsListVisibility = false;
                }
            }
        }


        public List<ResidentTypeDto> ResidentTypesList
        {
            get { return _residentTypesList; }
            set
            {
                _residentTypesList = value;
                OnPropertyChanged("ResidentTypesList");
            }
        }
        /// <summary>
        /// Gets or sets the add new resident command.
        /// </summary>
        public AsyncRelayCommand AddNewResidentCommand { get; set; }
        /// <summary>
        /// Gets or sets the cancel add new resident command.
        /// </summary>
        public AsyncRelayCommand CancelAddNewResidentCommand { get; set; }

        public AsyncRelayCommand SaveNewResidentCommand { get; set; }

        public AuditResidentsView AuditResidentsView { get; set; }
        /// <summary>
        /// Loads the residents and resident types.
        /// </summary>
        public override async Task InitializeData()
        {
            try
            {
                LoggingManager.Enter("InitializeData");
                // Marks the view busy; both the success path and the catch block reset it to 0.
                BusyCounter = 1;
                // Soft labels load alongside the server and database calls and are awaited near
                // the end.
                var softLabelTask = LoadConfiguredSoftLabels();

                List<ResidentDto> residentsList = new List<ResidentDto>();
                List<ResidentTypeDto> residentsType = new List<ResidentTypeDto>();

                // Bound lists are emptied first, which also hides the resident list through the
                // ResidentsList setter while loading.
                ResidentsList = new List<ResidentDto>();
                ResidentTypesList = new List<ResidentTypeDto>();

                // Online only. Both server requests are started before either is awaited, so they
                // run concurrently. Resident types are written to local storage only when the
                // server returns at least one, so an empty or null reply keeps the stored types.
                if (NetworkConnectionIdentifier.NetworkConnectionStatus())
                {
                    Task<List<ResidentDto>> residentsListFromServerTask = GenericAuditService.Instance.GetResidentsList(ApplicationContext.CurrentHomeId);
                    Task<List<ResidentTypeDto>> residentTypesListFromServerTask = GenericAuditService.Instance.GetResidentsTypeList();
                    await residentsListFromServerTask;
                    List<ResidentTypeDto> residentTypeFromServer = await residentTypesListFromServerTask;
                    if (residentTypeFromServer != null && residentTypeFromServer.Count > 0)
                    {
                        await GenericAuditLocalServices.Instance.LoadResidentTypesToLocal(residentTypeFromServer);
                    }
                }

                // The lists shown always come from local storage, online or not, so offline use
                // works with whatever was stored last.
                residentsType = await GenericAuditLocalServices.Instance.ConvertResidentTypessEntityEntityToModel();
                residentsList = await IncidentManagementLocalService.Instance.LoadServiceUsersFromLocalAsResidentDto();
                ResidentsList = residentsList;
                ResidentTypesList = residentsType;
                // The copy refers to the same list object as ResidentsList; filtering builds new
                // lists and does not change it.
                ResidentsListCopy = residentsList;
                await softLabelTask;
                BusyCounter = 0;
                LoggingManager.Exit("InitializeData");
            }
            catch (Exception ex)
            {
                BusyCounter = 0;
                LoggingManager.Error(ex);
            }
        }

        /// <summary>
        /// Assigns the selected resident to audit.
        /// </summary>
        public async Task AssignSelectedResidentToAudit(ResidentDto selectedResident)
        {
            try
            {
                // A null selection does nothing.
                if (selectedResident != null)
                {
                    // A missing audit instance gives AuditInstanceId 0 here.
                    SaveAuditInstanceResidentDto residentDto = new SaveAuditInstanceResidentDto()
                    {
                        AuditInstanceId = _auditInstance?.AuditInstanceId ?? 0,
                        ResidentId = selectedResident.Id

                    };
                    // The server save runs on its own task while the local updates below proceed.
                    // It calls the server only when online and both the instance and the resident
                    // have non-zero ids, i.e. both are known to the server; otherwise the task
                    // yields an empty string. It is awaited after the local writes.
                    Task<Task<string>> saveResidentTask = Task.Factory.StartNew(async () =>
                    {
                        string newResidenetId = string.Empty;
                        if (NetworkConnectionIdentifier.NetworkConnectionStatus())
                        {
                            if (_auditInstance.AuditInstanceId != 0 && selectedResident.Id != 0)
                            {
                                newResidenetId = await GenericAuditService.Instance.SaveResidentToAuditInstance(residentDto);
                            }
                           
                        }
                        return newResidenetId;
                    });

                    AuditInstanceDetailsDto auditInstanceDetailsInLocal;
                    Dal.Entities.Audits.AuditInstaceOverViewEntity auditInstanceOverViewDetailsInlocal;
                    // An instance with a GUID is looked up by GUID; the else branch repeats the
                    // same steps keyed by the numeric AuditInstanceId with Guid.Empty.
                    if (!string.IsNullOrWhiteSpace(_auditInstance.AuditInstanceGuid))
                    {

                        Guid auditInstaceId = new Guid(_auditInstance.AuditInstanceGuid ?? Guid.Empty.ToString());
                        auditInstanceDetailsInLocal = await GenericAuditInstanceService.Instance.AuditInstanceDetailsFromLocal(_auditInstance.AuditInstanceId, auditInstaceId);
                        auditInstanceOverViewDetailsInlocal = await LocalDatabaseService.Instance.GenericAuditInstanceOverViewTable.Where(x => x.AuditInstanceGuid == _auditInstance.AuditInstanceGuid).FirstOrDefaultAsync();

                        // The chosen resident's id goes into the details DTO that is serialized
                        // back below.
                        auditInstanceDetailsInLocal.ResidentId = selectedResident.Id;

                        // Id 0 marks a resident that exists only locally; its service-user row,
                        // found by the resident's GUID, is tied to this audit instance's GUID and
                        // saved.
                        if (selectedResident.Id == 0)
                        {
                            var serviceUser = await LocalDatabaseService.Instance.ServiceUsersTable.Where(x => x.ServiceUserGuid == selectedResident.ResidentGuid).FirstOrDefaultAsync();
                            if (serviceUser != null)
                            {
                                serviceUser.AuditInstanceGuid = _auditInstance.AuditInstanceGuid;
                                await LocalDatabaseService.Instance.InsertOrReplaceAsync<ServiceUsersEntity>(serviceUser);
                            }
                        }
                        // Both the details DTO and the overview row are moved to the in-progress
                        // state, using the enum value for the ids and text for the names.
                        auditInstanceDetailsInLocal.AuditInstanceStatusId = (int)AuditInstanceStatus.InProgress;
                        auditInstanceDetailsInLocal.AuditInstanceStatusName = "InProgress";
                        auditInstanceDetailsInLocal.StateId = (int)AuditInstanceStatus.InProgress;
                        auditInstanceDetailsInLocal.StateName = "In Progress";
                        auditInstanceOverViewDetailsInlocal.AuditInstanceStatus = "In Progress";
                        // The overview row is flagged as changed locally when offline or when the
                        // instance has no server id. Examples: online with id 5 leaves the flag
                        // alone; offline with id 5 sets it; online with id 0 sets it. It is never
                        // cleared here.
                        if (!NetworkConnectionIdentifier.NetworkConnectionStatus() || _auditInstance.AuditInstanceId == 0)
                        {
                            auditInstanceOverViewDetailsInlocal.IsAuditInstanceUpdated = true;
                        }

                        // Details are stored as a JSON string; the updated DTO is serialized over
                        // the stored string before both rows are written back.
                        var auditInstanceResult = await LocalDatabaseService.Instance.GenericAuditInstanceStringTable.Where(x => x.AuditInstanceGuid == auditInstaceId).FirstOrDefaultAsync();

                        if (auditInstanceResult != null)
                        {
                            auditInstanceResult.GenericAuditString = JsonConvert.SerializeObject(auditInstanceDetailsInLocal);
                        }
                        await LocalDatabaseService.Instance.UpdateAsync(auditInstanceResult);
                        await LocalDatabaseService.Instance.UpdateAsync(auditInstanceOverViewDetailsInlocal);
                    }
                    else
                    {
                        // Same sequence as the GUID branch, with every lookup keyed by the numeric
                        // instance id.
                        auditInstanceDetailsInLocal = await GenericAuditInstanceService.Instance.AuditInstanceDetailsFromLocal(_auditInstance.AuditInstanceId, Guid.Empty);
                        auditInstanceOverViewDetailsInlocal = await LocalDatabaseService.Instance.GenericAuditInstanceOverViewTable.Where(x => x.AuditInstanceId == _auditInstance.AuditInstanceId).FirstOrDefaultAsync();
                        auditInstanceDetailsInLocal.ResidentId = selectedResident.Id;

                        if (selectedResident.Id == 0)
                        {
                            var serviceUser = await LocalDatabaseService.Instance.ServiceUsersTable.Where(x => x.ServiceUserGuid == selectedResident.ResidentGuid).FirstOrDefaultAsync();
                            if (serviceUser != null)
                            {
                                serviceUser.AuditInstanceGuid = _auditInstance.AuditInstanceGuid;
                                await LocalDatabaseService.Instance.InsertOrReplaceAsync<ServiceUsersEntity>(serviceUser);
                            }
                        }
                        auditInstanceDetailsInLocal.AuditInstanceStatusId = (int)AuditInstanceStatus.InProgress;
                        auditInstanceDetailsInLocal.AuditInstanceStatusName = "InProgress";
                        auditInstanceDetailsInLocal.StateId = (int)AuditInstanceStatus.InProgress;
                        auditInstanceDetailsInLocal.StateName = "In Progress";
                        auditInstanceOverViewDetailsInlocal.AuditInstanceStatus = "In Progress";
                        if (!NetworkConnectionIdentifier.NetworkConnectionStatus() || _auditInstance.AuditInstanceId == 0)
                        {
                            auditInstanceOverViewDetailsInlocal.IsAuditInstanceUpdated = true;
                        }

                        var auditInstanceResult = await LocalDatabaseService.Instance.GenericAuditInstanceStringTable.Where(x => x.AuditInstanceId == _auditInstance.AuditInstanceId).FirstOrDefaultAsync();

                        if (auditInstanceResult != null)
                        {
                            auditInstanceResult.GenericAuditString = JsonConvert.SerializeObject(auditInstanceDetailsInLocal);

                        }
                        await LocalDatabaseService.Instance.UpdateAsync(auditInstanceResult);
                        await LocalDatabaseService.Instance.UpdateAsync(auditInstanceOverViewDetailsInlocal);
                    }

                    // Waits for the server save so the method does not complete before it; any
                    // failure lands in the catch and is logged.
                    await saveResidentTask;
                }
            }
            catch (Exception ex)
            {
                LoggingManager.Error(ex);
            }
        }

        /// <summary>
        /// Navigates to Audit Page after selecting resident.
        /// </summary>
        public async Task GoToAuditPage()
        {
            try
            {
                AuditInstanceDetailsDto auditInstanceDetailsInLocal = null;
                // Details are loaded with the same GUID-or-id keying used when assigning the
                // resident.
                if (!string.IsNullOrWhiteSpace(_auditInstance.AuditInstanceGuid))
                {
                    Guid auditInstaceId = new Guid(_auditInstance.AuditInstanceGuid ?? Guid.Empty.ToString());
                    auditInstanceDetailsInLocal = await GenericAuditInstanceService.Instance.AuditInstanceDetailsFromLocal(_auditInstance.AuditInstanceId, auditInstaceId);
                }
                else
                {
                    auditInstanceDetailsInLocal = await GenericAuditInstanceService.Instance.AuditInstanceDetailsFromLocal(_auditInstance.AuditInstanceId, Guid.Empty);
                }
                // Checks run in order: missing employee, then missing date, then missing room,
                // else the main audit page. E.g. an audit needing both an employee and a date,
                // with neither set, goes to the employee page first. The date case also needs a
                // DueDate on the home frequency.
                if (auditInstanceDetailsInLocal != null && auditInstanceDetailsInLocal.RequiresEmployee && auditInstanceDetailsInLocal.EmployeeId == null)
                {
                    await Helper.NavigateToAsync(new AuditEmployeesView(_auditInstance, _genericAudit), _navigation);
                }
                else if (auditInstanceDetailsInLocal != null &&  auditInstanceDetailsInLocal.RequiresDate 
                    && !auditInstanceDetailsInLocal.AuditFromDate.HasValue && auditInstanceDetailsInLocal.AuditHomeFrequency?.DueDate != null)
                {
                    await Helper.NavigateToAsync(new RequiresDateView
                        (_auditInstance.AuditName, _auditInstance, _genericAudit, _auditInstance.HomeId, false), _navigation);
                }
                else if (auditInstanceDetailsInLocal != null && auditInstanceDetailsInLocal.RequiresRoom && auditInstanceDetailsInLocal.RoomId == null)
                {
                    // The room case uses the synchronous navigation helper and is not awaited.
                    Helper.NavigateTo(new MattressAuditView(_genericAudit), _navigation);
                }
                else
                {
                    // Passes _homeId, the instance's home or the current home as chosen in the
                    // constructor.
                    await Helper.NavigateToAsync(new CustomTabbedPageView(_genericAudit.AuditName, _auditInstance, _genericAudit, _homeId, false), _navigation);
                }
                // Removes this page after the next one is pushed, so going back skips the resident
                // picker. AuditResidentsView must hold this page's instance by now.
                _navigation.RemovePage(AuditResidentsView);
            }
            catch (Exception ex)
            {
                LoggingManager.Error(ex);
            }
        }

        /// <summary>
        /// Adds new resident.
        /// </summary>
        /// <returns>The new resident command handler.</returns>
        async Task AddNewResidentCommandHandler()
        {
            try
            {
                BusyCounter = 1;
                // The user may only add a resident with access to the ServiceUserManagement
                // feature; otherwise they get a message using the configured resident label.
                var accessible = await PermissionsService.Instance.IsUserAccessableToTheFeature("ServiceUserManagement");
                if (accessible)
                {
                    // Opens the create-service-user page with a null argument.
                    await Helper.NavigateToAsync(new CreateServiceUserView(null), _navigation);
                }
                else
                {
                    await Helper.InformUser("You do not have permissions to create a new " + ResidentLabelString);
                }
                BusyCounter = 0;

            }
            catch (Exception ex)
            {
                LoggingManager.Error(ex);
            }
        }
        async Task CancelAddNewResidentCommandHandler()
        {
            try
            {
                // Only hides the popup; entered name, type and date of birth are kept.
                AddNewResidentPopUpVisibility = false;
            }
            catch (Exception ex)
            {
                LoggingManager.Error(ex);
            }
        }
        /// <summary>
        /// Saves the new resident.
        /// </summary>
        /// <returns>The new resident command handler.</returns>
        async Task SaveNewResidentCommandHandler()
        {
            try
            {
                BusyCounter = 1;
                // Inputs are validated in order: type, then name, then date of birth. Each failure
                // informs the user, clears the busy flag and returns without saving.
                if (SelectedResidentType == null)
                {
                    await Helper.InformUser("Select " + ResidentLabelString + " type");
                    BusyCounter = 0;
                    return;
                }
                else if (string.IsNullOrWhiteSpace(ResidentName))
                {
                    await Helper.InformUser("Enter name of " + ResidentLabelString);
                    BusyCounter = 0;
                    return;
                }
                else if (DateOfBirthOfResident.Date.ToString("dd-MM-yyyy") == "01-01-0001")
                {
                    if (ApplicationContext.IsResidentDateOfBirthSelected)
                    {
                        DateOfBirthOfResident = DateTime.Now;
                    }
                    else
                    {
                        await Helper.InformUser("Select " + ResidentLabelString + " date of birth");
                        BusyCounter = 0;
                        return;
                    }
                }

                AddNewResidentToAuditInstanceDto newResidentDto = new AddNewResidentToAuditInstanceDto();
                // The resident takes the current home id but the audit instance's home name, and
                // only the date part of the date of birth.
                ResidentDto resident = new ResidentDto { Name = ResidentName, ResidentTypeName = SelectedResidentType.Name, HomeId = ApplicationContext.CurrentHomeId, HomeName = _auditInstance.HomeName, ResidentTypeId = SelectedResidentType.Id, DateOfBirth = DateOfBirthOfResident.Date };

                newResidentDto.AuditInstanceId = _auditInstance.AuditInstanceId;
                newResidentDto.Resident = resident;
                // Online with a server-known instance, the server adds the resident and returns
                // its id as a string. Otherwise the resident is stored locally under the instance
                // GUID and _newResident is cleared.
                if (NetworkConnectionIdentifier.NetworkConnectionStatus() && _auditInstance.AuditInstanceId != 0)
                {
                    _newResident = await GenericAuditService.Instance.AddNewResidentToAuditInstance(newResidentDto);
                }
                else
                {
                    await GenericAuditLocalServices.Instance.AddNewResidentToLocal(newResidentDto, _auditInstance.AuditInstanceGuid);
                    _newResident = null;
                }

                // As elsewhere, rows are looked up by GUID when the instance has one, otherwise by
                // numeric id (the details table's Id column).
                bool hasLocalGuid = !string.IsNullOrWhiteSpace(_auditInstance.AuditInstanceGuid);
                var auditInstanceDetailsInLocal = hasLocalGuid
                    ? await LocalDatabaseService.Instance.GenericAuditInstanceDetailsTable.Where(x => x.AuditInstanceGuid == _auditInstance.AuditInstanceGuid).FirstOrDefaultAsync()
                    : await LocalDatabaseService.Instance.GenericAuditInstanceDetailsTable.Where(x => x.Id == _auditInstance.AuditInstanceId).FirstOrDefaultAsync();
                var auditInstanceOverViewDetailsInlocal = hasLocalGuid
                    ? await LocalDatabaseService.Instance.GenericAuditInstanceOverViewTable.Where(x => x.AuditInstanceGuid == _auditInstance.AuditInstanceGuid).FirstOrDefaultAsync()
                    : await LocalDatabaseService.Instance.GenericAuditInstanceOverViewTable.Where(x => x.AuditInstanceId == _auditInstance.AuditInstanceId).FirstOrDefaultAsync();

                auditInstanceDetailsInLocal.AuditInstanceStatusId = (int)AuditInstanceStatus.InProgress;
                auditInstanceDetailsInLocal.AuditInstanceStatusName = "InProgress";
                auditInstanceDetailsInLocal.StateId = (int)AuditInstanceStatus.InProgress;
                auditInstanceDetailsInLocal.StateName = "In Progress";
                auditInstanceOverViewDetailsInlocal.AuditInstanceStatus = "In Progress";
                // _newResident holds the id string returned by the server. The local path clears
                // it. Convert.ToInt32 turns a null string into 0, which is the value that marks a
                // local-only resident.
                auditInstanceDetailsInLocal.ResidentId = Convert.ToInt32(_newResident);
                // Here the changed flag is set only when offline and the instance has a server id.
                // E.g. offline with id 7 sets it, while offline with id 0 or online leaves it as
                // it was.
                if (!NetworkConnectionIdentifier.NetworkConnectionStatus() && _auditInstance.AuditInstanceId != 0)
                {
                    auditInstanceOverViewDetailsInlocal.IsAuditInstanceUpdated = true;
                }

                await LocalDatabaseService.Instance.UpdateAsync(auditInstanceDetailsInLocal);
                await LocalDatabaseService.Instance.UpdateAsync(auditInstanceOverViewDetailsInlocal);
                // Navigates onward before hiding the popup and clearing the busy flag.
                await GoToAuditPage();
                AddNewResidentPopUpVisibility = false;
                BusyCounter = 0;
            }
            catch (Exception ex)
            {
                BusyCounter = 0;
                LoggingManager.Error(ex);
            }
        }
        /// <summary>
        /// Searches the residents.
        /// </summary>
        public void SearchResidents()
        {
            try
            {
                // Case-insensitive substring match via ToLower. E.g. "ann" matches "Joanne". Blank
                // or whitespace text restores the full copy.
                if (!string.IsNullOrWhiteSpace(ResidentSearchText))
                {
                    ResidentsList = ResidentsListCopy.Where(x => x.Name.ToLower().Contains(ResidentSearchText.ToLower())).ToList();
                }
                else
                {
                    ResidentsList = ResidentsListCopy;
                }
            }
            catch (Exception ex)
            {
                LoggingManager.Error(ex);
            }
        }
    }
}
