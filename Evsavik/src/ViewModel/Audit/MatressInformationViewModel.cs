/*
 * Backs a screen that lists the current home's rooms with their mattress details and runs an
 * add/edit room popup for a mattress audit. InitializeData refreshes the local store from the
 * service when a network connection is present, then always builds the list from the local store
 * and sets the Continue, Edit and Delete flags from locally stored audit instances.
 * AddRoomCmdHandler uses IsFromedit to choose between adding and editing, writes the result
 * locally and then reloads through InitializeData. MattressTypes is filled only by
 * LoadMattressTypes, which only InitializeData calls, so InitializeData must run before the add
 * and edit paths can find a mattress type. The audit model passed to the constructor supplies the
 * audit type and frequency that filter the audit instances, and GetAuditdetails copies it when
 * opening the history view.
 */
using Evsavik.Controls;
using Evsavik.Dal;
using Evsavik.Dal.Entities.Audits;
using Evsavik.Dtos.Audits;
using Evsavik.Helpers;
using Evsavik.Models;
using Evsavik.Models.Audit;
using Evsavik.Services;
using Evsavik.Services.Local.AuditLocalServices;
using Evsavik.ViewModel.Base;
using Evsavik.Views.Audit;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace Evsavik.ViewModel.Audit
{
    public class MatressInformationViewModel : ViewModelBase
    {
        private string _selectedMattress;
        private string _roomNumber;
        private string _roomGuId;
        private string _addorEditRoomText;
        private int _roomId;
        /// <summary>
        /// Set by InitializeData to 30 plus 30 for each listed room.
        /// </summary>
        private double _dataGridHeigt;
        /// <summary>
        /// Holds the room setup id returned by the server between the online add call and building
        /// the local entity. It is reset to 0 right after, so a later offline add does not carry
        /// over an old id.
        /// </summary>
        private int _newRoomId;

        private bool _addRoomControlVisibility;
        private bool _isFromEditRoom;
        private bool _mattressAuditListVisibility;
        private bool _alertVisibility;
        private bool _auditAddRoomControlVisibility;
        private List<RoomDetailsModel> _MattressRoomDetailsList;
        private List<string> _mattrssTypeList;
        private GenericAuditsModel _genericAuditmodel;
        private INavigation _navigation;
        private List<MattressTypeDto> _matressTypes;

        /// <summary>
        /// Replaced by a new list each time GetAuditdetails finds history, so instances from a
        /// previously viewed room never build up. It becomes AuditFullInstances of the model sent
        /// to the history view.
        /// </summary>
        List<AuditInstanceOverviewDto> auditInstances = new List<AuditInstanceOverviewDto>();
        /// <summary>
        /// Exceptions are only logged, so a failure here leaves the commands unset rather than
        /// failing the page.
        /// </summary>
        public MatressInformationViewModel(GenericAuditsModel genericAuditsModel, INavigation navigation)
        {
            try
            {
                LoggingManager.Enter("MatressInformationViewModel-Constructor", null);
                IsFromedit = false;
                _genericAuditmodel = genericAuditsModel;
                _navigation = navigation;
                // Publishes this instance through the shared application context, replacing any
                // instance stored there before.
                ApplicationContext.MatressInformationViewModel = this;

                AddRoomCommand = new AsyncRelayCommand(AddRoomCmdHandler);
                AddroomPopUpCancelCommand = new RelayCommand(CancelPopUpCmdHandler);

                LoggingManager.Exit("MatressInformationViewModel-Constructor", null);
            }
            catch (Exception ex)
            {
                LoggingManager.Error(ex);
            }
        }

        /// <summary>
        /// InitializeData replaces the whole list in one assignment, so the view gets one change
        /// notification per reload.
        /// </summary>
        public List<RoomDetailsModel> MattressList
        {
            get
            {
                return _MattressRoomDetailsList;
            }
            set
            {
                _MattressRoomDetailsList = value;
                OnPropertyChanged(nameof(MattressList));
            }
        }
        public string SelectedMatress
        {
            get { return _selectedMattress; }
            set
            {
                _selectedMattress = value;
                OnPropertyChanged(nameof(SelectedMatress));
            }
        }
        public string RoomNumber
        {
            get { return _roomNumber; }
            set
            {
                _roomNumber = value;
                OnPropertyChanged(nameof(RoomNumber));
            }
        }
        /// <summary>
        /// Full mattress type records. The add and edit paths look up the selected name here to get
        /// the type's Id and Description.
        /// </summary>
        public List<MattressTypeDto> MattressTypes
        {
            get { return _matressTypes; }
            set
            {
                _matressTypes = value;
                OnPropertyChanged(nameof(MattressTypes));
            }
        }
        /// <summary>
        /// Server-side room id used by EditRoom. RoomGuid is the key for the local table.
        /// </summary>
        public int RoomId
        {
            get { return _roomId; }
            set
            {
                _roomId = value;
                OnPropertyChanged(nameof(RoomId));
            }
        }
        public string RoomGuid
        {
            get { return _roomGuId; }
            set
            {
                _roomGuId = value;
                OnPropertyChanged(nameof(RoomGuid));
            }
        }


        public string AddorEditRoomText
        {
            get
            {
                return _addorEditRoomText;
            }
            set
            {
                _addorEditRoomText = value;
                OnPropertyChanged(nameof(AddorEditRoomText));
            }
        }
        /// <summary>
        /// Names only, built from the same data as MattressTypes. SelectedMatress holds one of
        /// these names.
        /// </summary>
        public List<string> MatressTypes
        {
            get { return _mattrssTypeList; }
            set
            {
                _mattrssTypeList = value;
                OnPropertyChanged(nameof(MatressTypes));
            }
        }
        public double DataGridHeight
        {
            get
            {
                return _dataGridHeigt;
            }
            set
            {
                _dataGridHeigt = value;
                OnPropertyChanged(nameof(DataGridHeight));
            }
        }
        /// <summary>
        /// True makes AddRoomCmdHandler edit the room named by RoomGuid and RoomId instead of
        /// adding one. It is reset to false after an edit and in the handler's catch block, but not
        /// by the cancel command.
        /// </summary>
        public bool IsFromedit
        {
            get { return _isFromEditRoom; }
            set
            {
                _isFromEditRoom = value;
                OnPropertyChanged(nameof(IsFromedit));
            }
        }
        public bool AddRoomControlVisibility
        {
            get
            {
                return _addRoomControlVisibility;
            }
            set
            {
                _addRoomControlVisibility = value;
                OnPropertyChanged(nameof(AddRoomControlVisibility));
            }
        }
        public bool MattressAuditListVisibility
        {
            get
            {
                return _mattressAuditListVisibility;
            }
            set
            {
                _mattressAuditListVisibility = value;
                OnPropertyChanged(nameof(MattressAuditListVisibility));
            }
        }
        public bool AlertVisibility
        {
            get
            {
                return _alertVisibility;
            }
            set
            {
                _alertVisibility = value;
                OnPropertyChanged(nameof(AlertVisibility));
            }
        }
        /// <summary>
        /// Visibility of the add/edit room popup. It is cleared after an add, after an edit and on
        /// cancel.
        /// </summary>
        public bool AuditAddRoomControlVisibility
        {
            get
            {
                return _auditAddRoomControlVisibility;
            }
            set
            {
                _auditAddRoomControlVisibility = value;
                OnPropertyChanged(nameof(AuditAddRoomControlVisibility));
            }
        }
        public AsyncRelayCommand AddRoomCommand { get; set; }
        public RelayCommand AddroomPopUpCancelCommand { get; set; }

        /// <summary>
        /// Because this is async void, callers cannot await it. The add and edit paths call it
        /// without waiting, so the popup state changes before the reload ends.
        /// </summary>
        public async void InitializeData()
        {
            try
            {
                LoggingManager.Enter("InitializeData", null);
                // The busy flag is set to 1 and reset to 0, not counted. An overlapping reload
                // that finishes first clears it for both.
                BusyCounter = 1;
                await LoadConfiguredSoftLabels();
                var roomDetailsDto = new List<RoomDetailsDto>();

                // Only an online refresh updates the local rooms. Offline, the list below shows
                // whatever was stored last.
                if (NetworkConnectionIdentifier.NetworkConnectionStatus())
                {
                    var roomsListFromOnline = await GenericAuditService.Instance.GetRoomdetailsForHomeWithStatus(ApplicationContext.CurrentHomeId);
                    await GenericAuditLocalServices.Instance.LoadMatressRoomDetailsToLocal(roomsListFromOnline);
                }

                roomDetailsDto = await GenericAuditLocalServices.Instance.GetMattressRoomsFromLocal();
                if (roomDetailsDto != null)
                {
                    var newRoomsList = new List<RoomDetailsModel>();
                    foreach (var room in roomDetailsDto)
                    {
                        // Each DTO becomes a model for the list. The entity copy only feeds the
                        // instance download below.
                        var rooms = ConvertRoomDetailsDtoToModel(room);
                        RoomDetailsEntity roomdts = ConvertRoomModelToEntity(rooms);
                        // Rooms created offline have a RoomId of 0, so no audit instances are
                        // downloaded for them.
                        if (roomdts != null && roomdts.RoomId != 0)
                        {
                            await GenericAuditLocalServices.Instance.LoadMattressAuditInstancesInLocal(roomdts);
                        }
                        // Reads the local instance rows matching this audit type, home, room guid
                        // and frequency, so a room's lock state depends on the current audit's
                        // frequency.
                        var auditInstacneDetails = await LocalDatabaseService.Instance.GenericAuditInstanceOverViewTable.Where(x => x.AuditTypeId == _genericAuditmodel.GenericAuditTypeId && x.HomeId == ApplicationContext.CurrentHomeId && x.RoomGuid == rooms.RoomGuId && x.FrequencyId == _genericAuditmodel.FrequencyId).ToListAsync();
                        if (auditInstacneDetails != null && auditInstacneDetails.Count > 0)
                        {
                            // Only the first matching row is checked. If it has no SubmittedDate,
                            // the status copied from the DTO stays as it was.
                            if (auditInstacneDetails[0].SubmittedDate.HasValue)
                            {
                                rooms.MattressAuditStatus = "Submitted";
                            }
                            // Any stored instance locks the room: it cannot be edited or deleted,
                            // and Continue is shown.
                            rooms.IsEditable = false;
                            rooms.IsDeleteVisible = false;
                            rooms.IsContinueVisible = true;
                        }
                        else
                        {
                            // These flags replace the ones set by ConvertRoomDetailsDtoToModel.
                            // Delete shows only when the room has no status key.
                            rooms.IsEditable = true;
                            rooms.IsDeleteVisible = (String.IsNullOrEmpty(room.MattressAuditStatusKey)) ? true : false;
                            rooms.IsContinueVisible = false;
                        }

                        newRoomsList.Add(rooms);
                    }
                    MattressList = newRoomsList;
                    if (MattressList.Count > 0)
                    {
                        MattressAuditListVisibility = true;
                        AlertVisibility = false;
                        // For example, 3 rooms give 30 + 30 * 3 = 120.
                        DataGridHeight = 30 + 30 * MattressList.Count;
                    }
                    else
                    {
                        // An empty list hides the grid and shows the alert. DataGridHeight keeps
                        // its last value.
                        MattressAuditListVisibility = false;
                        AlertVisibility = true;
                    }
                    // Not awaited, and runs only when the local read returned a list. The busy
                    // flag below is cleared before the types arrive.
                    LoadMattressTypes();
                }
                BusyCounter = 0;
                LoggingManager.Exit("InitializeData", null);
            }
            catch (Exception ex)
            {
                BusyCounter = 0;
                LoggingManager.Error(ex);
            }
        }

        /// <summary>
        /// Get mattress type list
        /// </summary>
        private async void LoadMattressTypes()
        {
            // Online, the types are fetched and cached locally. Offline, the cache is read.
            // Distinct on the DTOs uses their own equality, while MatressTypes takes names from
            // the full list, so the two lists can differ in length.
            try
            {
                LoggingManager.Enter("LoadMattressTypes", null);
                var mattresstypes = new List<MattressTypeDto>();

                if (NetworkConnectionIdentifier.NetworkConnectionStatus())
                {
                    mattresstypes = await GenericAuditService.Instance.GetMattressTypes();
                    await GenericAuditLocalServices.Instance.LoadMatressTypesToLocal(mattresstypes);
                }
                else
                {
                    mattresstypes = await GenericAuditLocalServices.Instance.GetMattressTypesFromLocal();
                }
                MattressTypes = mattresstypes.Distinct().ToList();
                MatressTypes = mattresstypes.Select(x => x.Name).ToList();
                LoggingManager.Exit("LoadMattressTypes", null);
            }
            catch (Exception ex)
            {
                LoggingManager.Error(ex);
            }
        }

        /// <summary>
        /// Get Mattress Audit details based on deatils with single table pattern. 
        /// </summary>
        /// <param name="roomDetails"></param>
        /// <param name="isFromInitializeData"></param>
        /// <returns></returns>
        public async Task GetAuditdetails(RoomDetailsModel roomDetails, bool isFromInitializeData = false)
        {
            // Online, and only for a room with a server id, it downloads that room's instances and
            // refreshes all rooms locally. The history itself is always read from the local store.
            try
            {
                LoggingManager.Enter("GetAuditdetails", null);
                if (NetworkConnectionIdentifier.NetworkConnectionStatus() && roomDetails != null && roomDetails.RoomId!=0)
                {
                    RoomDetailsEntity roomdts = ConvertRoomModelToEntity(roomDetails);
                    if(roomdts!=null && roomdts.RoomId != 0)
                    {
                        await GenericAuditLocalServices.Instance.LoadMattressAuditInstancesInLocal(roomdts);
                    }
                    var roomsListFromOnline = await GenericAuditService.Instance.GetRoomdetailsForHomeWithStatus(ApplicationContext.CurrentHomeId);
                    await GenericAuditLocalServices.Instance.LoadMatressRoomDetailsToLocal(roomsListFromOnline);

                }
                // When the audit model is null, a null frequency is passed to the query.
                var auditInstanceOvervies = await GenericAuditLocalServices.Instance.GetMattressAuditHistoryBasedOnRoomIdAndHomeId(roomDetails.RoomGuId, ApplicationContext.CurrentHomeId, _genericAuditmodel?.FrequencyId);
                if (auditInstanceOvervies != null && auditInstanceOvervies.Count > 0)
                {
                    auditInstances = new List<AuditInstanceOverviewDto>();
                    foreach (var item in auditInstanceOvervies)
                    {

                        auditInstances.Add(item);
                    }
                    GenericAuditsModel genericAuditsModel = ConvertAuditInstancesToGenericModel(auditInstances);
                    // When called with isFromInitializeData true, the model is built but no
                    // navigation happens. The 'no history' message still appears when nothing is
                    // found.
                    if (genericAuditsModel != null && !isFromInitializeData)
                    {
                        await Helper.NavigateToAsync(new ViewInstancesView(genericAuditsModel, ApplicationContext.CurrentHomeId, true), _navigation);
                    }
                }
                else
                {
                    await Helper.InformUser("No audit history found");
                }
                LoggingManager.Exit("GetAuditdetails", null);
            }
            catch (Exception ex)
            {
                LoggingManager.Error(ex);
            }
        }

        /// <summary>
        /// Convert roomdetails Model to entity
        /// </summary>
        /// <param name="roomDetails"></param>
        /// <returns></returns>
        public RoomDetailsEntity ConvertRoomModelToEntity(RoomDetailsModel roomDetails)
        {
            // Copies the fields one by one. UserId, IscreatedLocally and ValidFrom are not set and
            // keep their defaults. This class uses the result only to download audit instances.
            return new RoomDetailsEntity
            {
                Guid = roomDetails.RoomGuId,
                RoomId = roomDetails.RoomId,
                RoomNumber = roomDetails.RoomNumber,
                NumberOfBeds = roomDetails.NumberOfBeds,
                MattressTypeId = roomDetails.MattressTypeId,
                MattressName = roomDetails.MattressName,
                MattressDescription = roomDetails.MattressDescription,
                MattressAuditStatus = roomDetails.MattressAuditStatus,
                MattressAuditStatusKey = roomDetails.MattressAuditStatusKey,
                IsActive = roomDetails.IsActive,
                HomeId = roomDetails.HomeId,
                RoomSetUpId = roomDetails.RoomSetUpId
            };
        }

        /// <summary>
        /// convert audit instance to generice models
        /// </summary>
        /// <param name="auditInstances"></param>
        /// <returns></returns>
        private GenericAuditsModel ConvertAuditInstancesToGenericModel(List<AuditInstanceOverviewDto> auditInstances)
        {
            // Copies every listed property from the audit model given to the constructor and sets
            // AuditFullInstances to the supplied list. This requires that model to be non-null.
            return new GenericAuditsModel
            {
                AuditName = _genericAuditmodel.AuditName,
                Actions = _genericAuditmodel.Actions,
                AuditDetails = _genericAuditmodel.AuditDetails,
                AuditInstances = _genericAuditmodel.AuditInstances,
                AuditType = _genericAuditmodel.AuditType,
                Completed = _genericAuditmodel.Completed,
                DueDate = _genericAuditmodel.DueDate,
                DuedateVisible = _genericAuditmodel.DuedateVisible,
                DueNowActionStackColor = _genericAuditmodel.DueNowActionStackColor,
                DueNowBoxColor = _genericAuditmodel.DueNowBoxColor,
                DueNowCount = _genericAuditmodel.DueNowCount,
                DueNowLabelColor = _genericAuditmodel.DueNowLabelColor,
                DueNowStackColor = _genericAuditmodel.DueNowStackColor,
                Frequency = _genericAuditmodel.Frequency,
                FrequencyPer = _genericAuditmodel.FrequencyPer,
                GenericAuditTypeId = _genericAuditmodel.GenericAuditTypeId,
                HomeId = _genericAuditmodel.HomeId,
                IsDueNowActionsColor = _genericAuditmodel.IsDueNowActionsColor,
                IsDueNowActionsCount = _genericAuditmodel.IsDueNowActionsCount,
                IsDueNowActionsLabelColor = _genericAuditmodel.IsDueNowActionsLabelColor,
                IsDueNowActionsVisible = _genericAuditmodel.IsDueNowActionsVisible,
                IsDueNowVisible = _genericAuditmodel.IsDueNowVisible,
                IsNotDueActionsColor = _genericAuditmodel.IsNotDueActionsColor,
                IsNotDueActionsCount = _genericAuditmodel.IsNotDueActionsCount,
                IsNotDueActionsLabelColor = _genericAuditmodel.IsNotDueActionsLabelColor,
                IsNotDueActionsVisible = _genericAuditmodel.IsNotDueActionsVisible,
                IsNotDueVisible = _genericAuditmodel.IsNotDueVisible,
                IsOverdueActionsVisible = _genericAuditmodel.IsOverdueActionsVisible,
                IsOverdueVisible = _genericAuditmodel.IsOverdueVisible,
                IsViewOptionVisibility = _genericAuditmodel.IsViewOptionVisibility,
                NotDueActionStackColor = _genericAuditmodel.NotDueActionStackColor,
                NotDueBoxColor = _genericAuditmodel.NotDueBoxColor,
                NotDueCount = _genericAuditmodel.NotDueCount,
                NotDueLabelColor = _genericAuditmodel.NotDueLabelColor,
                NotDueStackColor = _genericAuditmodel.NotDueStackColor,
                OverDueActionLabelColor = _genericAuditmodel.OverDueActionLabelColor,
                OverDueActionsColor = _genericAuditmodel.OverDueActionsColor,
                OverDueActionsCount = _genericAuditmodel.OverDueActionsCount,
                OverDueActionsStackColor = _genericAuditmodel.OverDueActionsStackColor,
                OverDueBoxColor = _genericAuditmodel.OverDueBoxColor,
                OverDueCount = _genericAuditmodel.OverDueCount,
                OverDueLabelColor = _genericAuditmodel.OverDueLabelColor,
                OverDueStackColor = _genericAuditmodel.OverDueStackColor,
                ParamsFrom = _genericAuditmodel.ParamsFrom,
                ParamsTo = _genericAuditmodel.ParamsTo,
                RelatedToSections = _genericAuditmodel.RelatedToSections,
                RelatedToSectionsFromKloes = _genericAuditmodel.RelatedToSectionsFromKloes,
                ToDo = _genericAuditmodel.ToDo,
                AuditFullInstances = auditInstances,
                RequiresRoom = _genericAuditmodel.RequiresRoom,
                IsAccessible = _genericAuditmodel.IsAccessible,
                CanConductStr = _genericAuditmodel.CanConductStr,
                CanConduct = _genericAuditmodel.CanConduct,
                AuditStartDate = _genericAuditmodel.AuditStartDate,
                AuditDueDate = _genericAuditmodel.AuditDueDate,
                ActiveFromDate = _genericAuditmodel.ActiveFromDate,
                ActiveToDate = _genericAuditmodel.ActiveToDate,
                FrequencyId = _genericAuditmodel.FrequencyId,
                AuditHomeFrequency = _genericAuditmodel.AuditHomeFrequency
            };
        }

        /// <summary>
        /// convert room dto to model
        /// </summary>
        /// <param name="roomDetailsDto"></param>
        /// <returns></returns>
        private RoomDetailsModel ConvertRoomDetailsDtoToModel(RoomDetailsDto roomDetailsDto)
        {
            // A blank or whitespace status key makes the room editable with Continue hidden; any
            // other key does the reverse. HomeId comes from the current home, not from the DTO.
            return new RoomDetailsModel
            {
                IsActive = roomDetailsDto.IsActive,
                MattressAuditStatus = roomDetailsDto.MattressAuditStatus,
                MattressAuditStatusKey = roomDetailsDto.MattressAuditStatusKey,
                MattressDescription = roomDetailsDto.MattressDescription,
                MattressName = roomDetailsDto.MattressName,
                MattressTypeId = roomDetailsDto.MattressTypeId,
                NumberOfBeds = roomDetailsDto.NumberOfBeds,
                RoomId = roomDetailsDto.RoomId,
                RoomNumber = roomDetailsDto.RoomNumber,
                IsEditable = string.IsNullOrWhiteSpace(roomDetailsDto.MattressAuditStatusKey) ? true : false,
                IsContinueVisible = string.IsNullOrWhiteSpace(roomDetailsDto.MattressAuditStatusKey) ? false : true,
                RoomGuId = roomDetailsDto.RoomGuid,
                HomeId = ApplicationContext.CurrentHomeId,
                RoomSetUpId = roomDetailsDto.RoomSetupId
            };
        }
        /// <summary>
        /// Shows a two-second 'no permissions' toast through the toast service found by
        /// DependencyService. Failures are only logged.
        /// </summary>
        public async Task ShowToaster()
        {
            try
            {
                LoggingManager.Enter("ShowToaster", null);
                var toastOptions = new Plugin.Toasts.NotificationOptions
                {
                    Title = "Information",
                    Description = "You do not have permissions",
                    DelayUntil = DateTime.Now.AddSeconds(2)
                };
                await DependencyService.Get<Plugin.Toasts.IToastNotificator>().Notify(toastOptions);
                LoggingManager.Exit("ShowToaster", null);
            }
            catch (Exception ex)
            {

                LoggingManager.Error(ex);
            }
        }

        /// <summary>
        /// Add Room
        /// </summary>
        /// <returns></returns>
        public async Task AddRoomCmdHandler()
        {
            // The add path checks in order that a mattress type is selected and that a room number
            // is given, and tells the user which is missing. RoomNumber must parse as an Int32, or
            // Convert throws and the catch block logs the error and clears the busy flag.
            try
            {
                LoggingManager.Enter("AddRoomCmdHandler", null);
                BusyCounter = 1;
                if (!IsFromedit)
                {
                    if (!string.IsNullOrEmpty(SelectedMatress) || !string.IsNullOrWhiteSpace(SelectedMatress))
                    {
                        if (!string.IsNullOrEmpty(RoomNumber) || !string.IsNullOrWhiteSpace(RoomNumber))
                        {
                            RoomsDto roomsswiftData = new RoomsDto
                            {
                                HomeId = ApplicationContext.CurrentHomeId,
                                RoomNumber = Convert.ToInt32(RoomNumber),
                                NumberOfBeds = 1
                            };
                            // Exact, case-sensitive name match. If no type matches, the first use
                            // of MattressType below throws into the catch block.
                            var MattressType = MattressTypes.FirstOrDefault(x => x.Name == SelectedMatress);
                            string RoomId = null;
                            // Online, the server first creates the room and returns its id as a
                            // string. The mattress type is then assigned to that id, which returns
                            // the room setup id. Offline, RoomId stays null.
                            if (NetworkConnectionIdentifier.NetworkConnectionStatus())
                            {
                                RoomId = await GenericAuditService.Instance.AddRoom(roomsswiftData);
                                if (RoomId != null)
                                {
                                    var RoomSetUpID = await GenericAuditService.Instance.AssignMatressTypetoRoom(Convert.ToInt32(RoomId), MattressType.Id);
                                    _newRoomId = Convert.ToInt32(RoomSetUpID);
                                }
                            }



                            // A new guid is the room's local key. A null RoomId converts to 0, so
                            // an offline-created room is stored with RoomId 0 and RoomSetUpId 0,
                            // which InitializeData later skips.
                            RoomDetailsEntity roomDetails = new RoomDetailsEntity()
                            {
                                HomeId = ApplicationContext.CurrentHomeId,
                                Guid = Guid.NewGuid().ToString(),
                                IsActive = true,
                                MattressDescription = MattressType.Description,
                                MattressName = MattressType.Name,
                                MattressTypeId = MattressType.Id,
                                NumberOfBeds = 1,
                                RoomId = Convert.ToInt32(RoomId),
                                RoomSetUpId = _newRoomId,
                                RoomNumber = Convert.ToInt32(RoomNumber),
                                UserId = ApplicationContext.CurrentLoggedInUsedId,
                                IscreatedLocally = true,
                                ValidFrom = DateTime.Now
                            };
                            _newRoomId = 0;
                            await GenericAuditLocalServices.Instance.AddRoomOrUpdateToLocal(roomDetails);
                            // Not awaited. The popup closes and RoomNumber clears while the reload
                            // is still running. SelectedMatress is kept.
                            InitializeData();
                            AuditAddRoomControlVisibility = false;
                            RoomNumber = null;


                        }
                        else
                        {
                            // Validation failures never reach InitializeData, so the busy flag is
                            // cleared here before the message.
                            BusyCounter = 0;
                            await Helper.InformUser("Please enter the Room number");
                        }
                    }
                    else
                    {
                        BusyCounter = 0;
                        await Helper.InformUser("Please select the Mattress Type");
                    }
                }
                else
                {

                    // Online, the server is updated first through EditRoom, which also starts its
                    // own reload. The local row is written in both cases.
                    if (NetworkConnectionIdentifier.NetworkConnectionStatus())
                    {
                        await EditRoom();
                    }
                    AuditAddRoomControlVisibility = false;
                    // Case-insensitive match, unlike the exact match in the add path and in
                    // EditRoom.
                    var MattressType = MattressTypes.FirstOrDefault(x => x.Name.ToLower() == SelectedMatress.ToLower());
                    // Reads the existing local row only to keep its RoomSetUpId. With no matching
                    // row, the null converts to 0.
                    var Room = await LocalDatabaseService.Instance.RoomMattressTable.Where(x => x.Guid == RoomGuid).FirstOrDefaultAsync();
                    RoomDetailsEntity roomDetails = new RoomDetailsEntity()
                    {
                        HomeId = ApplicationContext.CurrentHomeId,
                        IsActive = true,
                        Guid = RoomGuid,
                        MattressDescription = MattressType.Description,
                        MattressName = MattressType.Name,
                        MattressTypeId = MattressType.Id,
                        NumberOfBeds = 1,
                        RoomId = RoomId,
                        RoomNumber = Convert.ToInt32(RoomNumber),
                        UserId = ApplicationContext.CurrentLoggedInUsedId,
                        IscreatedLocally = true,
                        IsUpdatedLocally = true,
                        ValidFrom = DateTime.Now,
                        RoomSetUpId = Convert.ToInt32(Room?.RoomSetUpId)
                    };
                    await GenericAuditLocalServices.Instance.AddRoomOrUpdateToLocal(roomDetails);
                    // Resets the mode so the next popup adds a room.
                    IsFromedit = false;
                    RoomNumber = null;
                    InitializeData();
                }
                LoggingManager.Exit("AddRoomCmdHandler", null);
            }
            catch (Exception ex)
            {
                // Clears the busy flag and edit mode so the next attempt starts as an add.
                BusyCounter = 0;
                IsFromedit = false;
                LoggingManager.Error(ex);
            }

        }
        /// <summary>
        /// Edit room
        /// </summary>
        /// <returns></returns>
        public async Task EditRoom()
        {
            // Sends the server room id, the new number and one bed. Online, the type is assigned
            // to the id returned by UpdateRooms. Offline, the room is edited locally by guid and
            // the type is assigned to the returned object id. AddRoomCmdHandler calls this only
            // after an online check.
            try
            {
                LoggingManager.Enter("EditRoom", null);

                RoomsDto roomsswiftData = new RoomsDto
                {
                    Id = RoomId,
                    NumberOfBeds = 1,
                    RoomNumber = Convert.ToInt32(RoomNumber),
                    HomeId = ApplicationContext.CurrentHomeId
                };

                if (NetworkConnectionIdentifier.NetworkConnectionStatus())
                {
                    var Edited = await GenericAuditService.Instance.UpdateRooms(roomsswiftData);
                    // A null result skips the type assignment, but the reload below still runs.
                    if (Edited != null)
                    {
                        var MattressType = MattressTypes.FirstOrDefault(x => x.Name == SelectedMatress);
                        await GenericAuditService.Instance.AssignMatressTypetoRoom(Convert.ToInt32(Edited), MattressType.Id);

                    }

                }
                else
                {
                    var objectId = await GenericAuditLocalServices.Instance.EditMattressRoomLocally(roomsswiftData, RoomGuid);
                    if (objectId != null)
                    {
                        var MattressType = MattressTypes.FirstOrDefault(x => x.Name == SelectedMatress);
                        await GenericAuditLocalServices.Instance.AssigningMattressTypeToRoomLocally(objectId, MattressType.Id);
                    }
                }
                // With the reload in AddRoomCmdHandler, an online edit starts two unawaited
                // reloads.
                InitializeData();
                LoggingManager.Exit("EditRoom", null);
            }


            catch (Exception ex)
            {
                LoggingManager.Error(ex);
            }
        }
        /// <summary>
        /// Hides the popup and clears the selected type and room number. IsFromedit is not reset.
        /// </summary>
        private void CancelPopUpCmdHandler()
        {
            try
            {
                LoggingManager.Enter("CancelPopUpCmdHandler", null);
                AuditAddRoomControlVisibility = false;
                SelectedMatress = null;
                RoomNumber = null;
                LoggingManager.Exit("CancelPopUpCmdHandler", null);
            }
            catch (Exception ex)
            {
                LoggingManager.Error(ex);
            }
        }


    }
}
