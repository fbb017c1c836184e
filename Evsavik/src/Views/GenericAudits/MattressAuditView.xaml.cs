/*
 * Lists the rooms and mattresses for one generic audit type and lets the user add, edit or delete
 * rooms, open a room's history, start a new mattress audit or continue an existing one. The page
 * builds a view model, binds it, and pushes form state into it. Each room handler reads the tapped
 * room's RoomDetailsModel from the sending control's BindingContext. Online paths call
 * GenericAuditService and then cache the results through the local services, while offline paths
 * use only the local database tables. Starting or continuing an audit routes to the first setup
 * page still needed (resident, date, employee or room) or to the tabbed question view, then
 * removes this page from the navigation stack.
 */
using System;
using Evsavik.Helpers;
using Evsavik.ViewModel.Audit;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using System.Linq;
using Evsavik.Dal;
using Evsavik.Dal.Entities.Audits;
using Evsavik.Dtos;
using Evsavik.Dtos.Audits;
using Evsavik.Models;
using Evsavik.Models.Audit;
using Evsavik.Services;
using Evsavik.Controls;
using Evsavik.Services.GenericAudit;
using Newtonsoft.Json;
using Evsavik.Services.Local.AuditLocalServices;
using Evsavik.Views.Audit;

namespace Evsavik.Views.GenericAudits
{
     [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MattressAuditView : ContentPage
    {
        /// <summary>
        /// Created in the constructor and used by every handler. It stays null if construction
        /// fails before the assignment; OnAppearing reaches it through ?., so loading is then
        /// skipped there.
        /// </summary>
        public MatressInformationViewModel _matressInformationViewModel;
        /// <summary>
        /// The audit type passed in by the caller. It supplies GenericAuditTypeId, FrequencyId,
        /// IsAccessible, AuditName and AuditHomeFrequency for creating and reopening audits, and it
        /// is handed on unchanged to the pages opened next.
        /// </summary>
        GenericAuditsModel _genericAuditmodel;
        /// <summary>
        /// InitializeComponent must run first so the XAML elements exist before the binding context
        /// is set. Any exception is logged and swallowed, so the page can still be shown without a
        /// binding context.
        /// </summary>
        public MattressAuditView(GenericAuditsModel genericAuditsModel)
        {
            try
            {
                InitializeComponent();
                // Sets the text that the back button shows on pages pushed on top of this one.
                NavigationPage.SetBackButtonTitle(this, "Back");
                _genericAuditmodel = genericAuditsModel;
                // The view model gets this page's Navigation, so any navigation it performs lands
                // on the same stack.
                _matressInformationViewModel = new MatressInformationViewModel(genericAuditsModel, Navigation);
                this.BindingContext = _matressInformationViewModel;
            }
            catch (Exception ex)
            {
                LoggingManager.Error(ex);

            }

        }

        /// <summary>
        /// Clears the selection at once so rows act as taps and don't stay highlighted. Setting
        /// SelectedItem to null raises this event again with a null item, and clearing it again
        /// changes nothing, so there is no loop.
        /// </summary>
        void ListView_OnItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            try
            {
                var item = (ListView)sender;
                item.SelectedItem = null;
            }
            catch (Exception ex)
            {
                LoggingManager.Error(ex);
            }
        }

        /// <summary>
        /// Runs every time the page becomes visible, including when the user returns from a pushed
        /// page, so the room list is reloaded each time.
        /// </summary>
        protected override void OnAppearing()
        {
            try
            {
                LoggingManager.Enter("MattressInformationView-OnAppearing");
                base.OnAppearing();
                _matressInformationViewModel?.InitializeData();
                // The shared flag is reset after the reload has been started.
                // OnContinuingBtnClicked also resets it when it leaves this page.
                ApplicationContext.IsFromQuestionsPage = false;
                LoggingManager.Exit("MattressInformationView-OnAppearing");
            }
            catch (Exception ex)
            {
                LoggingManager.Error(ex);
            }
        }
        /// <summary>
        /// Opens the add/edit room control in update mode, filled from the tapped room. The sender
        /// must be a StackLayout whose BindingContext is a RoomDetailsModel; otherwise the null
        /// dereference is caught and logged.
        /// </summary>
        private void OnEditRoomClicked(object sender, EventArgs e)
        {
            try
            {
                LoggingManager.Enter("OnEditRoomClicked");
                var roomDetailsEntity = (sender as StackLayout).BindingContext as RoomDetailsModel;
                _matressInformationViewModel.AddorEditRoomText = "Update Room";
                _matressInformationViewModel.SelectedMatress = roomDetailsEntity.MattressName;
                // The form holds the room number as text; for example, a room number of 12 becomes
                // "12".
                _matressInformationViewModel.RoomNumber = roomDetailsEntity.RoomNumber.ToString();
                _matressInformationViewModel.AuditAddRoomControlVisibility = true;
                _matressInformationViewModel.RoomId = roomDetailsEntity.RoomId;
                // RoomGuid is copied only when the room has one. Otherwise the view model keeps
                // whatever guid it held before, for example from an earlier edit.
                if (roomDetailsEntity.RoomGuId != null)
                {
                    _matressInformationViewModel.RoomGuid = roomDetailsEntity.RoomGuId;
                }
                // Set last, after RoomId and RoomGuid, so the form is marked as editing an
                // existing room only once that room is identified.
                _matressInformationViewModel.IsFromedit = true;
                LoggingManager.Exit("OnEditRoomClicked");

            }
            catch (Exception ex)
            {
                LoggingManager.Error(ex);
            }

        }

        /// <summary>
        /// Deleting a room works only online. After a yes from the user, the room is deleted on the
        /// server first, the matching local row is removed by RoomId, and the list is reloaded.
        /// </summary>
        private async void OnDeleteRoomClicked(object sender, EventArgs e)
        {
            try
            {
                LoggingManager.Enter("OnDeleteRoomClicked");
                var selectedAudit = (RoomDetailsModel)(sender as StackLayout).BindingContext;
                // When offline, the user is told and neither the server nor the local tables are
                // touched.
                if (NetworkConnectionIdentifier.NetworkConnectionStatus())
                {
                    var userInput = await Helpers.Helper.AskUserYesOrNo("Delete", "Are you sure to delete this audit?");
                    if (userInput)
                    {
                        _matressInformationViewModel.BusyCounter = 1;
                        // The server call comes before the local delete. If it throws, the local
                        // row stays and the catch block resets the busy indicator.
                        await GenericAuditService.Instance.DeleteRoom(selectedAudit.RoomId);
                        // FirstOrDefaultAsync yields null when the room isn't cached locally, and
                        // then only the server copy is deleted.
                        var room = await LocalDatabaseService.Instance.RoomMattressTable.Where(x => x.RoomId == selectedAudit.RoomId).FirstOrDefaultAsync();
                        if (room != null)
                        {
                            await LocalDatabaseService.Instance.DeleteAsync(room);
                        }
                        // Reloads the list so the deleted room no longer appears.
                        _matressInformationViewModel.InitializeData();
                    }
                }
                else
                {
                    await Helper.InformUser("You are seems to be in offlline,you can not delete as long as you are in offline.");
                    _matressInformationViewModel.BusyCounter = 0;
                }
                LoggingManager.Exit("OnDeleteRoomClicked");

            }
            catch (Exception ex)
            {
                LoggingManager.Error(ex);
                _matressInformationViewModel.BusyCounter = 0;
            }
        }
        /// <summary>
        /// The tapped room is stored in ApplicationContext for later pages before the view model
        /// loads its audit details with false as the second argument. This page is removed only
        /// after that awaited call completes.
        /// </summary>
        private async void OnHistoryClicked(object sender, EventArgs e)
        {
            try
            {
                LoggingManager.Enter("OnHistoryClicked");
                _matressInformationViewModel.BusyCounter = 1;
                var selectedAudit = (RoomDetailsModel)(sender as StackLayout).BindingContext;
                ApplicationContext.CurrentRoomDetailsModel = selectedAudit;
                await _matressInformationViewModel.GetAuditdetails(selectedAudit, false);
                Navigation.RemovePage(this);
                _matressInformationViewModel.BusyCounter = 0;
                LoggingManager.Exit("OnHistoryClicked");
            }
            catch (Exception ex)
            {
                _matressInformationViewModel.BusyCounter = 0;
                LoggingManager.Error(ex);
            }
        }

        /// <summary>
        /// The gates run in order: the global CanConduct flag, then the "ConductOrEditAudit"
        /// permission, then the network state. Each failed gate clears the busy indicator and
        /// returns after informing the user.
        /// </summary>
        private async void CreateNewAuditClicked(object sender, EventArgs e)
        {
            try
            {
                LoggingManager.Enter("CreateNewAuditClicked");
                // This check reads ApplicationContext.CurrentGenericAuditsModel, not the model
                // passed to the constructor, and shows that model's CanConductStr as the message.
                if (!ApplicationContext.CurrentGenericAuditsModel.CanConduct)
                {
                    _matressInformationViewModel.BusyCounter = 0;
                    await Evsavik.Helpers.Helper.InformUser(ApplicationContext.CurrentGenericAuditsModel.CanConductStr);

                    return;
                }
                _matressInformationViewModel.BusyCounter = 1;
                var isAccessable =
                    await PermissionsService.Instance.IsUserAccessableToTheFeature("ConductOrEditAudit");
                if (!isAccessable)
                {
                    _matressInformationViewModel.BusyCounter = 0;
                    await Evsavik.Helpers.Helper.ShowToasterNotification("Information",
                        "You do not have permissions");
                    return;
                }
                // Online, the instance is created on the server and cached locally. Offline, it is
                // created only in the local database.
                if (NetworkConnectionIdentifier.NetworkConnectionStatus())
                {
                    LoggingManager.Info("Creating New Audit Instance from server");
                    var selectedItem = (RoomDetailsModel)(sender as Button).BindingContext;
                    // A null binding context or a RoomId of 0 skips creation and falls through to
                    // the busy reset at the end of the method.
                    if (selectedItem != null && selectedItem.RoomId != 0)
                    {
                        if (_genericAuditmodel.IsAccessible)
                        {
                            LoggingManager.Info("User is eligible for creating audit instance");
                            var GenericAudits = new AuditTypesEntity();


                            var genericAuditTypesInLocal = new AuditTypesEntity();
                            // Makes sure the audit type and its questions are cached. If the type
                            // is missing locally, the questions are fetched, stored and the type
                            // is read again.
                            genericAuditTypesInLocal = await LocalDatabaseService.Instance.GenericAuditTypesTable.Where(x => x.Id == _genericAuditmodel.GenericAuditTypeId).FirstOrDefaultAsync();
                            if ((genericAuditTypesInLocal) == null && (NetworkConnectionIdentifier.NetworkConnectionStatus()))
                            {
                                var genericAuditQuestions = await GenericAuditService.Instance.GetAuditTypeQuestions(_genericAuditmodel.GenericAuditTypeId);
                                if (genericAuditQuestions != null)
                                {
                                    await GenericAuditLocalServices.Instance.LoadAuditTypeQuestionsInLocal(genericAuditQuestions);
                                }
                                genericAuditTypesInLocal = await LocalDatabaseService.Instance.GenericAuditTypesTable.Where(x => x.Id == _genericAuditmodel.GenericAuditTypeId).FirstOrDefaultAsync();

                            }
                            // The request ties the new instance to the logged-in user, the current
                            // home, the selected room and the audit type's home frequency.
                            var genericAuditInstance = new CreateAuditInstanceRequestDto
                            {
                                CreatedByEmployeeId = ApplicationContext.CurrentLoggedInUsedId,
                                GenericAuditTypeId = _genericAuditmodel.GenericAuditTypeId,
                                HomeId = ApplicationContext.CurrentHomeId,
                                RoomId = selectedItem.RoomId,
                                AuditHomeFrequency = _genericAuditmodel.AuditHomeFrequency,
                            };
                            // The server returns the new instance id. The home's full instance
                            // overview list for this type is then downloaded again and cached, so
                            // the local overview table includes the new instance.
                            var newAuditInstanceId =
                                await GenericAuditService.Instance.CreateNewAuditInstance(genericAuditInstance);
                            var CreatedInstances =
                                await GenericAuditService.Instance.GetAuditInstancesByHomeAndAuditType(
                                    _genericAuditmodel.GenericAuditTypeId, ApplicationContext.CurrentHomeId);
                            if (CreatedInstances != null && CreatedInstances.Count > 0)
                            {
                                await GenericAuditLocalServices.Instance.LocadAuditInstanceOverViewDetailsInLocal(
                                    CreatedInstances, _genericAuditmodel.GenericAuditTypeId);
                            }


                            LoggingManager.Info("Created New Audit insatnce with Id" + newAuditInstanceId.ToString());
                            // The room is converted to an entity and cached only when it has a
                            // nonzero RoomId. A null mattressRoom would throw at the RoomId
                            // assignment below and end in the catch block.
                            var mattressRoom = _matressInformationViewModel.ConvertRoomModelToEntity(selectedItem);

                            if (mattressRoom != null && mattressRoom.RoomId != 0)
                            {
                                await GenericAuditLocalServices.Instance.LoadMattressAuditInstancesInLocal(mattressRoom);
                            }
                            // The new instance's full details are fetched and given the room's
                            // RoomId before caching, so the local record is tied to this room.
                            var genericAuditDetails =
                                await GenericAuditService.Instance.GetAuditInstanceDetails(newAuditInstanceId, true);
                            if (genericAuditDetails != null)
                            {
                                genericAuditDetails.RoomId = mattressRoom.RoomId;
                                // LoadAuditInstancesInLocal returns an updated DTO, and that
                                // updated DTO is what the second load receives.
                                genericAuditDetails =
                                    await GenericAuditInstanceService.Instance.LoadAuditInstancesInLocal(
                                        genericAuditDetails);
                                await GenericAuditInstanceService.Instance.LoadNewAuditInstancesInLocal(
                                    _genericAuditmodel.GenericAuditTypeId, genericAuditDetails);

                                LoggingManager.Info("Getting created audit Instance Details from server");

                                LoggingManager.Info("Loaded created audit Instance Details from server");
                            }
                            // Reads the cached details back by the new id, passing Guid.Empty as
                            // the guid. The guid and the Requires flags used for routing come from
                            // this local record, so it must not be null.
                            var genericAuditDetailsInLocal =
                                await GenericAuditInstanceService.Instance.AuditInstanceDetailsFromLocal(
                                    newAuditInstanceId, Guid.Empty);
                            // An id of 0 skips the status update and navigation, leaving the user
                            // on this page.
                            if (newAuditInstanceId != 0)
                            {

                                var auditInstanceModel = new AuditInstanceModel
                                {
                                    AuditInstanceId = newAuditInstanceId,
                                    AuditInstanceGuid = genericAuditDetailsInLocal.AuditInstanceGuid
                                };
                                // The room must exist locally under its guid. Its status text and
                                // key are both set to in progress before the audit opens.
                                var room = await LocalDatabaseService.Instance.RoomMattressTable.Where(x => x.Guid == selectedItem.RoomGuId).FirstOrDefaultAsync();
                                room.MattressAuditStatus = "In Progress";
                                room.MattressAuditStatusKey = "InProgress";
                                await LocalDatabaseService.Instance.UpdateAsync(room);
                                // The first unmet requirement wins: resident, then date, then
                                // room, otherwise the tabbed question view. For example, with a
                                // resident already set but RequiresDate true and no AuditFromDate,
                                // the date page opens.
                                if (genericAuditDetailsInLocal.RequiresResident && genericAuditDetailsInLocal.ServiceUserId == null && genericAuditDetailsInLocal.ResidentId == null)
                                {
                                    await Helpers.Helper.NavigateToAsync(
                                        new AuditResidentsView(
                                            auditInstanceModel, _genericAuditmodel), Navigation);
                                }
                                else if (genericAuditDetailsInLocal.RequiresDate && genericAuditDetailsInLocal.AuditFromDate == null)
                                {
                                    await Helpers.Helper.NavigateToAsync(
                                        new RequiresDateView(auditInstanceModel.AuditName, auditInstanceModel,
                                            _genericAuditmodel, auditInstanceModel.HomeId, false), Navigation);
                                }
                                else if (genericAuditDetailsInLocal.RequiresRoom && genericAuditDetailsInLocal.RoomId == null)
                                {
                                    // A room requirement opens a new MattressAuditView for the
                                    // same audit type, without awaiting the navigation.
                                    Helpers.Helper.NavigateTo(new MattressAuditView(_genericAuditmodel), Navigation);
                                }
                                else
                                {
                                    await Helpers.Helper.NavigateToAsync(
                                        new CustomTabbedPageView(_genericAuditmodel.AuditName,
                                            auditInstanceModel, _genericAuditmodel, ApplicationContext.CurrentHomeId, false), Navigation);
                                }
                                // The page is removed after the next page is pushed, so going back
                                // skips this room list.
                                Navigation.RemovePage(this);
                            }
                        }
                        else
                        {
                            await _matressInformationViewModel.ShowToaster();
                        }
                    }
                }
                else
                {
                    // Offline creation still requires IsAccessible on the audit type model.
                    // Without it, only the permission toast is shown.
                    if (_genericAuditmodel.IsAccessible)
                    {
                        var selectedItem = (RoomDetailsModel)(sender as Button).BindingContext;
                        // The instance is created locally and its guid is returned as a string.
                        // OverdueType is null when the model has no AuditHomeFrequency.
                        var auditInstanceGuid =
                        await GenericAuditInstanceService.Instance.CreateNewAuditInstanceInLocal(_genericAuditmodel.GenericAuditTypeId, selectedItem, _genericAuditmodel, _genericAuditmodel.AuditHomeFrequency?.OverdueType);
                        // An empty or whitespace guid means nothing was created. The message tells
                        // the user this audit type must first be created online once.
                        if (!string.IsNullOrWhiteSpace(auditInstanceGuid))
                        {
                            var auditInstanceModel = new AuditInstanceModel
                            {
                                AuditInstanceGuid = auditInstanceGuid
                            };
                            // Marks the local room as in progress, the same way as in the online
                            // branch. The room must exist locally under this guid.
                            var room = await LocalDatabaseService.Instance.RoomMattressTable.Where(x => x.Guid == selectedItem.RoomGuId).FirstOrDefaultAsync();
                            room.MattressAuditStatus = "In Progress";
                            room.MattressAuditStatusKey = "InProgress";
                            await LocalDatabaseService.Instance.UpdateAsync(room);
                            AuditInstanceDetailsEntity auditInstanceDetailsForLocal = null;
                            // In this branch the model carries only the guid, so its id is 0 and
                            // the details are looked up by AuditInstanceGuid.
                            if (auditInstanceModel.AuditInstanceId != 0)
                            {
                                auditInstanceDetailsForLocal = await LocalDatabaseService.Instance.GenericAuditInstanceDetailsTable.Where(x => x.Id == auditInstanceModel.AuditInstanceId).FirstOrDefaultAsync();
                            }
                            else
                            {
                                await LocalDatabaseService.Instance.GenericAuditInstanceDetailsTable.ToListAsync();
                                auditInstanceDetailsForLocal =
                                    await LocalDatabaseService.Instance.GenericAuditInstanceDetailsTable.Where(
                                        x => x.AuditInstanceGuid == auditInstanceModel.AuditInstanceGuid).FirstOrDefaultAsync();
                            }

                            // Offline routing checks resident, then date (as an empty string),
                            // then employee. When no details row is found, the tabbed question
                            // view opens directly.
                            if (auditInstanceDetailsForLocal != null && auditInstanceDetailsForLocal.RequiresResident && auditInstanceDetailsForLocal.ResidentId == null)
                            {
                                await Helpers.Helper.NavigateToAsync(
                                    new AuditResidentsView(
                                        auditInstanceModel, _genericAuditmodel), Navigation);
                            }
                            else if (auditInstanceDetailsForLocal != null && auditInstanceDetailsForLocal.RequiresDate && string.IsNullOrWhiteSpace(auditInstanceDetailsForLocal.AuditFromDate))
                            {
                                await Helpers.Helper.NavigateToAsync(
                                    new RequiresDateView(auditInstanceModel.AuditName, auditInstanceModel,
                                        _genericAuditmodel, auditInstanceModel.HomeId, false), Navigation);
                            }
                            else if (auditInstanceDetailsForLocal != null && auditInstanceDetailsForLocal.RequiresEmployee && auditInstanceDetailsForLocal.EmployeeId == null)
                            {
                                Helpers.Helper.NavigateTo(
                                    new AuditEmployeesView(
                                        auditInstanceModel, _genericAuditmodel), Navigation);
                            }
                            else
                            {
                                await Helpers.Helper.NavigateToAsync(
                                    new CustomTabbedPageView(_genericAuditmodel.AuditName,
                                        auditInstanceModel, _genericAuditmodel, ApplicationContext.CurrentHomeId, false), Navigation);
                            }
                            Navigation.RemovePage(this);
                        }
                        else
                        {
                            await Helpers.Helper.InformUser("You need to create this type of audit in online at least once to create the audit in offline");
                        }
                    }
                    else
                    {
                        await Helpers.Helper.ShowToasterNotification("Information",
                            "You do not have permissions");
                    }
                }
                // Shared exit for every path that didn't return early, including the paths that
                // created nothing.
                _matressInformationViewModel.BusyCounter = 0;
                LoggingManager.Exit("CreateNewAuditClicked");
            }
            catch (Exception ex)
            {
                // A failure can happen after the server instance was created but before local
                // caching or navigation finished, so the message asks the user to check the audit
                // list.
                LoggingManager.Error(ex);
                _matressInformationViewModel.BusyCounter = 0;
                await Helpers.Helper.InformUser("The audit could not be fully created. Please check the audit list and try again.");
            }



        }
        /// <summary>
        /// Reopens the room's existing audit. Online, the type questions and the room are refreshed
        /// in the cache first. The first matching local overview row then supplies the instance id
        /// and guid, the details are refreshed from the server when the id is known, and routing
        /// follows.
        /// </summary>
        private async void OnContinuingBtnClicked(object sender, EventArgs e)
        {
            try
            {
                LoggingManager.Enter("OnContinuingBtnClicked");
                _matressInformationViewModel.BusyCounter = 1;
                // Starts empty and is filled only with the id and guid from the local overview
                // row.
                var auditInstanceModel = new AuditInstanceModel();
                var selecteditem = (RoomDetailsModel)(sender as Button).BindingContext;
                var isAccessable =
                    await PermissionsService.Instance.IsUserAccessableToTheFeature("ConductOrEditAudit");
                if (!isAccessable)
                {
                    _matressInformationViewModel.BusyCounter = 0;
                    await Evsavik.Helpers.Helper.ShowToasterNotification("Information",
                        "You do not have permissions");
                    return;
                }

                // The cache refresh runs only online and for a room with a nonzero RoomId;
                // otherwise the method goes straight to the local lookup.
                if ((NetworkConnectionIdentifier.NetworkConnectionStatus()) && selecteditem != null && selecteditem.RoomId != 0)
                {
                    var GenericAudits = new AuditTypesEntity();


                    var genericAuditTypesInLocal = new AuditTypesEntity();
                    genericAuditTypesInLocal = await LocalDatabaseService.Instance.GenericAuditTypesTable.Where(x => x.Id == _genericAuditmodel.GenericAuditTypeId).FirstOrDefaultAsync();
                    if ((genericAuditTypesInLocal) == null && (NetworkConnectionIdentifier.NetworkConnectionStatus()))
                    {
                        var genericAuditQuestions = await GenericAuditService.Instance.GetAuditTypeQuestions(_genericAuditmodel.GenericAuditTypeId);
                        if (genericAuditQuestions != null)
                        {
                            await GenericAuditLocalServices.Instance.LoadAuditTypeQuestionsInLocal(genericAuditQuestions);
                        }
                        genericAuditTypesInLocal = await LocalDatabaseService.Instance.GenericAuditTypesTable.Where(x => x.Id == _genericAuditmodel.GenericAuditTypeId).FirstOrDefaultAsync();

                    }
                    // The room is cached so the local room table reflects the server's copy before
                    // the lookup below.
                    var genericAuditinstacn = _matressInformationViewModel.ConvertRoomModelToEntity(selecteditem);

                    if (genericAuditinstacn != null && genericAuditinstacn.RoomId != 0)
                    {
                        await GenericAuditLocalServices.Instance.LoadMattressAuditInstancesInLocal(genericAuditinstacn);
                    }

                }
                // Matches on room guid, current home and the audit type's frequency. No ordering
                // is applied, so when several rows match, the first row returned is used.
                var genericAuditInstances = await LocalDatabaseService.Instance.GenericAuditInstanceOverViewTable.Where(x => x.RoomGuid == selecteditem.RoomGuId && x.HomeId == ApplicationContext.CurrentHomeId && x.FrequencyId == _genericAuditmodel.FrequencyId).ToListAsync();
                var initialAuditInstance = new AuditInstaceOverViewEntity();

                // When nothing matches locally, online or offline, the user is told and the
                // handler stops.
                if (genericAuditInstances.Count > 0)
                {
                    initialAuditInstance = genericAuditInstances[0];
                }
                else if (genericAuditInstances.Count <= 0)
                {
                    await Helpers.Helper.InformUser("The Selected Audit is not found in local");
                    _matressInformationViewModel.BusyCounter = 0;
                    LoggingManager.Exit("OnContinuingBtnClicked");
                    return;
                }




                // The id may be 0 for an instance created offline; in that case only the guid
                // identifies it.
                auditInstanceModel.AuditInstanceId = initialAuditInstance.AuditInstanceId;
                auditInstanceModel.AuditInstanceGuid = initialAuditInstance.AuditInstanceGuid;


                // The server refresh needs both a connection and a nonzero id. Otherwise the
                // cached details are used as they are.
                if ((NetworkConnectionIdentifier.NetworkConnectionStatus()) && auditInstanceModel.AuditInstanceId != 0)
                {
                    var genericAuditinstacn =
                        await GenericAuditService.Instance.GetAuditInstanceDetails(auditInstanceModel
                            .AuditInstanceId, true);
                    if (genericAuditinstacn != null)
                    {
                        LoggingManager.Info("Entered into task to load auidt instance questions and summary to local");

                        // The DTO returned by the first load replaces the fetched one before it is
                        // passed to LoadNewAuditInstancesInLocal.
                        genericAuditinstacn = await GenericAuditInstanceService.Instance.LoadAuditInstancesInLocal(genericAuditinstacn);
                        await GenericAuditInstanceService.Instance.LoadNewAuditInstancesInLocal(_genericAuditmodel.GenericAuditTypeId, genericAuditinstacn);

                        LoggingManager.Info("Exit from task to load auidt instance questions and summary to local");

                    }
                }




                // The guid string must parse; new Guid throws on null or bad text, and the catch
                // block then logs the error and informs the user.
                var auditInstanceGuid = new Guid(auditInstanceModel.AuditInstanceGuid);

                // Cached details are read by both id and guid, as the starting choice for routing.
                var genericAuditDetails =
                await GenericAuditInstanceService.Instance.AuditInstanceDetailsFromLocal(
                    auditInstanceModel.AuditInstanceId, auditInstanceGuid);


                // When the cached JSON string for this guid exists and isn't empty, its
                // deserialized DTO replaces the details read above. A missing row or an empty
                // string keeps those details.
                var auditInstanceString =
                    await LocalDatabaseService.Instance.GenericAuditInstanceStringTable.Where(x => x.AuditInstanceGuid == auditInstanceGuid).FirstOrDefaultAsync();

                var genericAuditDetail = string.IsNullOrEmpty(auditInstanceString?.GenericAuditString)
                    ? null
                    : JsonConvert.DeserializeObject<AuditInstanceDetailsDto>(auditInstanceString.GenericAuditString);

                if (genericAuditDetail != null)
                {
                    genericAuditDetails = genericAuditDetail;
                }

                // The first unmet requirement wins: resident (when neither ResidentId nor
                // ServiceUserId is set), then employee, then date, otherwise the tabbed view. Null
                // details go straight to the tabbed view.
                if (genericAuditDetails != null && genericAuditDetails.RequiresResident && genericAuditDetails.ResidentId == null && genericAuditDetails.ServiceUserId == null)
                {
                    await Helpers.Helper.NavigateToAsync(
                        new AuditResidentsView(
                            auditInstanceModel, _genericAuditmodel), Navigation);
                }
                else if (genericAuditDetails != null && genericAuditDetails.RequiresEmployee && genericAuditDetails.EmployeeId == null)
                {
                    Helpers.Helper.NavigateTo(
                        new AuditEmployeesView(
                            auditInstanceModel, _genericAuditmodel), Navigation);
                }
                else if (genericAuditDetails != null && genericAuditDetails.RequiresDate && genericAuditDetails.AuditFromDate == null)
                {
                    await Helpers.Helper.NavigateToAsync(
                        new RequiresDateView(auditInstanceModel.AuditName, auditInstanceModel,
                            _genericAuditmodel, auditInstanceModel.HomeId, false), Navigation);
                }
                else
                {
                    await Helpers.Helper.NavigateToAsync(
                        new CustomTabbedPageView(_genericAuditmodel.AuditName,
                            auditInstanceModel, _genericAuditmodel, ApplicationContext.CurrentHomeId,false), Navigation);
                }
                // This page is removed once the next page has been pushed, so going back skips the
                // room list.
                Navigation.RemovePage(this);
                ApplicationContext.IsFromQuestionsPage = false;
                _matressInformationViewModel.BusyCounter = 1;
                LoggingManager.Exit("OnContinuingBtnClicked");

            }
            catch (Exception ex)
            {
                // Any failure, including a guid string that doesn't parse, ends here with the busy
                // indicator cleared and the user told.
                LoggingManager.Error(ex);
                _matressInformationViewModel.BusyCounter = 0;
                await Helpers.Helper.InformUser("The audit could not be opened. Please try again.");
            }

        }
        /// <summary>
        /// Opens the add/edit room control in add mode with an empty form.
        /// </summary>
        private void AddRoomClicked(object sender, EventArgs e)
        {
            try
            {
                LoggingManager.Enter("AddRoomClicked");
                _matressInformationViewModel.AddorEditRoomText = "Add Room";
                _matressInformationViewModel.BusyCounter = 1;
                // The mattress and room number are cleared so values left from an earlier edit
                // don't appear in a new room.
                _matressInformationViewModel.SelectedMatress = null;
                _matressInformationViewModel.RoomNumber = null;
                _matressInformationViewModel.AuditAddRoomControlVisibility = true;
                _matressInformationViewModel.BusyCounter = 0;
                LoggingManager.Exit("AddRoomClicked");
            }
            catch (Exception ex)
            {
                LoggingManager.Error(ex);
                _matressInformationViewModel.BusyCounter = 0;
            }
        }
    }
}
