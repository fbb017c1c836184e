/*
 * Code-behind for a Xamarin.Forms page that lists the existing instances of one generic audit type
 * and lets the user open one or start a new one. The page shares a GenericAuditsModel with its
 * ViewInstancesViewModel, which is the binding context and also holds BusyCounter. Both handlers
 * set BusyCounter to 1 on entry and reset it to 0 before leaving, so a second tap is ignored while
 * the first is still working. Opening an instance first makes sure the audit type and instance
 * data are in the local database, fetching them from the server when online. It then routes to the
 * page for the first missing piece (resident, employee, date) or to the question tabs. Starting an
 * audit creates the instance on the server when online or in the local database when offline, with
 * a separate room-based path when the audit type requires a room, and routes the same way.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Evsavik.Controls;
using Evsavik.Dal;
using Evsavik.Dal.Entities.Audits;
using Evsavik.Dtos;
using Evsavik.Dtos.Audits;
using Evsavik.Helpers;
using Evsavik.Models;
using Evsavik.Models.Audit;
using Evsavik.Services;
using Evsavik.Services.GenericAudit;
using Evsavik.ViewModel.Audit;
using Evsavik.Views.GenericAudits;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Xaml;

namespace Evsavik.Views.Audit
{
    public partial class ViewInstancesView : ContentPage
    {
        /// <summary>
        /// Audit type this page was opened for; assigned only in the constructor and left null when
        /// the caller passes null. It is handed to every page this one navigates to, and
        /// ListView_OnItemSelected can fill in its AuditHomeFrequency.
        /// </summary>
        readonly GenericAuditsModel _genericAuditsModel;
        /// <summary>
        /// Binding context of the page; besides the list data it carries BusyCounter, which both
        /// event handlers use as a guard against overlapping taps.
        /// </summary>
        readonly ViewInstancesViewModel _viewInstancesViewModel;

        /// <summary>
        /// Builds the page for one audit type and home. The whole body sits in a try, so a failure
        /// while loading the XAML or building the view model is logged instead of being thrown to
        /// the caller. IsFromMattressAudit is only forwarded to the view model.
        /// </summary>
        public ViewInstancesView(GenericAuditsModel genericAuditsModel, int homeId, bool IsFromMattressAudit = false)
        {
            try
            {
                LoggingManager.Enter("ViewInstancesView-Constructor", "ViewInstancesView");
                // Sets the text that the back button shows on pages pushed on top of this one when
                // they return here.
                NavigationPage.SetBackButtonTitle(this, "Back");
                // InitializeComponent must run before anything touches named XAML elements such as
                // AuditHistoryDataGrid.
                InitializeComponent();
                if (genericAuditsModel != null)
                {
                    _genericAuditsModel = genericAuditsModel;
                }
                // The view model receives this page's Navigation so it can push pages itself. It
                // gets the raw argument, so a null audits model still reaches it even though the
                // field stays null.
                _viewInstancesViewModel = new ViewInstancesViewModel(genericAuditsModel, homeId, IsFromMattressAudit, Navigation);
                BindingContext = _viewInstancesViewModel;
                // Application-wide flag set whenever this page is constructed; OnAppearing reads
                // the companion IsFromQuestionsPage flag to decide whether to reload.
                ApplicationContext.IsFromInstancesPage = true;
                LoggingManager.Exit("ViewInstancesView-Constructor", "ViewInstancesView");
            }
            catch (Exception e)
            {
                // Errors are only logged, and the page object is still returned to the caller.
                LoggingManager.Error(e);
            }
        }

        /// <summary>
        /// Reloads the instance list when the user comes back from the questions pages, but only
        /// for audit types that do not use rooms.
        /// </summary>
        protected override void OnAppearing()
        {
            try
            {
                LoggingManager.Enter("MyTasksQuestionsView-OnAppearing", "ViewInstancesView");
                base.OnAppearing();
                // Example: returning from a questions page with RequiresRoom false reloads the
                // list. With RequiresRoom true, or when IsFromQuestionsPage is false, the list
                // keeps its current data.
                if (ApplicationContext.IsFromQuestionsPage && !_genericAuditsModel.RequiresRoom)
                {
                    // InitializeData runs on a thread-pool thread and is not awaited, so
                    // OnAppearing returns at once. The catch below covers only the synchronous
                    // part of this method, not failures inside the task.
                    Task.Run(async()=>
                    {
                        await _viewInstancesViewModel.InitializeData();
                    });
                    
                }
                LoggingManager.Exit("MyTasksQuestionsView-OnAppearing", "ViewInstancesView");
            }
            catch (Exception e)
            {
                // Clearing BusyCounter here lets the list and the begin button accept taps again
                // after an error.
                _viewInstancesViewModel.BusyCounter = 0;
                LoggingManager.Error(e);
            }
        }

        /// <summary>
        /// Opens the tapped audit instance. It first makes sure the audit type definition is in the
        /// local database, then checks the ConductOrEditAudit permission. Next it makes sure the
        /// instance details are local, taking them from the server when online and from the local
        /// string table otherwise. The local details plus the instance's status text then decide
        /// which page comes next.
        /// </summary>
        async void ListView_OnItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            try
            {
                LoggingManager.Enter("AuditHistoryDataGrid_OnItemSelected", "ViewInstancesView");
                // A non-zero BusyCounter means a previous tap or begin-audit click is still
                // running, so this selection is dropped. The counter is left alone because this
                // call never set it.
                if (_viewInstancesViewModel.BusyCounter != 0)
                {
                    LoggingManager.Exit("AuditHistoryDataGrid_OnItemSelected", "ViewInstancesView");
                    return;
                }
                // From here on, each exit, including the catch, resets BusyCounter to 0.
                _viewInstancesViewModel.BusyCounter = 1;
                // A null item, or one that is not an AuditInstanceModel, skips straight to the
                // cleanup at the end.
                var selectedItem = e.SelectedItem as AuditInstanceModel;
                if (selectedItem != null)
                {
                    var auditTypesEntity = new AuditTypesEntity();
                    // The AuditTypesEntity created on the line before is replaced by this query
                    // result, which is null when the type is not stored locally.
                    auditTypesEntity = await LocalDatabaseService.Instance.GenericAuditTypesTable.Where(x => x.Id == selectedItem.GenericAuditTypeId).FirstOrDefaultAsync();
                    if (auditTypesEntity == null)
                    {
                        // Only when online: fetch the type's questions, store them locally, then
                        // query again. Offline, or when the server returns nothing,
                        // auditTypesEntity stays null and the tap does nothing beyond the final
                        // cleanup.
                        if (NetworkConnectionIdentifier.NetworkConnectionStatus())
                        {
                            var questions = await GenericAuditService.Instance.GetAuditTypeQuestions(selectedItem.GenericAuditTypeId);
                            if (questions != null)
                            {
                                await Evsavik.Services.Local.AuditLocalServices.GenericAuditLocalServices.Instance.LoadAuditTypeQuestionsInLocal(questions);
                            }
                            auditTypesEntity = await LocalDatabaseService.Instance.GenericAuditTypesTable.Where(x => x.Id == selectedItem.GenericAuditTypeId).FirstOrDefaultAsync();
                        }
                    }
                    // Everything below needs the type definition, because its RequiresResident,
                    // RequiresEmployee and RequiresDate flags drive the fallback routing.
                    if (auditTypesEntity != null)
                    {
                        // Permission is checked after the type lookup, so a type download can
                        // happen even for a user who is then refused.
                        if (!await PermissionsService.Instance.IsUserAccessableToTheFeature("ConductOrEditAudit"))
                        {
                            _viewInstancesViewModel.BusyCounter = 0;
                            await Helper.ShowToasterNotification("Information", "You do not have permissions");
                            // Clearing the selection lets the same row be tapped again later.
                            AuditHistoryDataGrid.SelectedItem = null;
                            return;
                        }

                        // An AuditInstanceId of 0 is handled like being offline: only the local
                        // copy can be used. Example: online with id 0 comes here, while online
                        // with id 42 goes to the server branch.
                        if (!NetworkConnectionIdentifier.NetworkConnectionStatus() || selectedItem.AuditInstanceId == 0)
                        {
                            // This only checks that the instance exists locally; the row itself is
                            // not read after the check.
                            var genericAuditInstanceStringEntity = await LocalDatabaseService.Instance.GenericAuditInstanceStringTable
                                .Where(x => x.AuditInstanceId == selectedItem.AuditInstanceId).FirstOrDefaultAsync();
                            if (genericAuditInstanceStringEntity == null)
                            {
                                await Helper.InformUser("The selected audit instance details are not available in local");
                                AuditHistoryDataGrid.SelectedItem = null;
                                _viewInstancesViewModel.BusyCounter = 0;
                                return;
                            }
                        }
                        else
                        {
                            // Online with a server id, the details are refreshed from the server
                            // each time an instance is opened. The result of
                            // LoadAuditInstancesInLocal replaces the server DTO before it is
                            // passed to LoadNewAuditInstancesInLocal. If the server returns null,
                            // the existing local copy is used as it is.
                            var auditInstanceDetailsDto =
                                await GenericAuditService.Instance.GetAuditInstanceDetails(selectedItem.AuditInstanceId, true);
                            if (auditInstanceDetailsDto != null)
                            {
                                LoggingManager.Info("Entered into task to load auidt instance questions and summary to local");
                                auditInstanceDetailsDto = await GenericAuditInstanceService.Instance.LoadAuditInstancesInLocal(auditInstanceDetailsDto);
                                await GenericAuditInstanceService.Instance.LoadNewAuditInstancesInLocal(
                                        selectedItem.GenericAuditTypeId, auditInstanceDetailsDto);
                                LoggingManager.Info("Exit from task to load auidt instance questions and summary to local");
                            }
                        }

                        // new Guid throws when AuditInstanceGuid is null or not a GUID string.
                        // That ends in the catch, which logs the error and resets BusyCounter
                        // without navigating.
                        var gd = new Guid(selectedItem.AuditInstanceGuid);
                        // Both branches above end with the instance available locally, so the
                        // routing below reads the local details.
                        var auditInstanceLocal =
                            await GenericAuditInstanceService.Instance.AuditInstanceDetailsFromLocal(selectedItem.AuditInstanceId, gd);
                        // The shared audits model takes the instance's frequency only when it has
                        // none of its own, and is then handed to the next page.
                        if (_genericAuditsModel.AuditHomeFrequency == null)
                        {
                            _genericAuditsModel.AuditHomeFrequency = auditInstanceLocal.AuditHomeFrequency;
                        }
                        // Routing first trusts the status text for the three Requires states, then
                        // falls back to the type flags and the missing local values. Example:
                        // status "Requires Date" with no DueDate fails the third test and drops to
                        // the fallback. There the date check also needs a DueDate, so the question
                        // tabs open. A null status opens no page at all.
                        if (selectedItem.AuditInstanceStatus == "Requires Resident")
                        {
                            await Helper.NavigateToAsync(new AuditResidentsView(selectedItem, _genericAuditsModel), Navigation);
                        }
                        else if (selectedItem.AuditInstanceStatus == "Requires Employee")
                        {
                            await Helper.NavigateToAsync(new AuditEmployeesView(selectedItem, _genericAuditsModel), Navigation);
                        }
                        else if (selectedItem.AuditInstanceStatus == "Requires Date" && auditInstanceLocal.AuditHomeFrequency?.DueDate != null)
                        {
                            await Helper.NavigateToAsync(new RequiresDateView(selectedItem.AuditName, selectedItem, _genericAuditsModel, selectedItem.HomeId), Navigation);
                        }
                        else if (selectedItem.AuditInstanceStatus != null)
                        {
                            // Each fallback test pairs a type flag with a value that is still
                            // missing. The first match wins, in the order resident, employee,
                            // date, and the question tabs open only when none match.
                            if (auditTypesEntity.RequiresResident && auditInstanceLocal.ServiceUserId == null && auditInstanceLocal.ResidentId == null)
                            {
                                await Helper.NavigateToAsync(new AuditResidentsView(selectedItem, _genericAuditsModel), Navigation);
                            }
                            else if (auditTypesEntity.RequiresEmployee && auditInstanceLocal.EmployeeId == null)
                            {
                                await Helper.NavigateToAsync(new AuditEmployeesView(selectedItem, _genericAuditsModel), Navigation);
                            }
                            else if (auditTypesEntity.RequiresDate && auditInstanceLocal.AuditFromDate == null && auditInstanceLocal.AuditToDate == null
                            && auditInstanceLocal.AuditHomeFrequency?.DueDate != null)
                            {
                                await Helper.NavigateToAsync(new RequiresDateView(selectedItem.AuditName, selectedItem, _genericAuditsModel, selectedItem.HomeId), Navigation);
                            }
                            else
                            {
                                await Helper.NavigateToAsync(new CustomTabbedPageView(selectedItem.AuditName, selectedItem, _genericAuditsModel, selectedItem.HomeId), Navigation);
                            }
                        }

                        // For room-based audit types this page is taken off the navigation stack
                        // after the next page is pushed, so going back skips it.
                        if (_genericAuditsModel.RequiresRoom)
                        {
                            Navigation.RemovePage(this);
                        }
                    }
                }
                // Cleanup for the normal path, also reached when the item or the type definition
                // was missing.
                AuditHistoryDataGrid.SelectedItem = null;
                _viewInstancesViewModel.BusyCounter = 0;
                LoggingManager.Exit("AuditHistoryDataGrid_OnItemSelected", "ViewInstancesView");
            }
            catch (Exception ex)
            {
                _viewInstancesViewModel.BusyCounter = 0;
                LoggingManager.Error(ex);
            }
        }

        /// <summary>
        /// Starts a new instance of this page's audit type. It first checks CanConduct, the
        /// accessibility flag and the ConductOrEditAudit permission, then splits four ways:
        /// room-based or not, each online or offline. Online paths create the instance on the
        /// server and copy the results into the local database before routing. Offline paths create
        /// it only in the local database, and an empty GUID returned there leads to a message
        /// asking the user to create the type online first.
        /// </summary>
        async void OnBeginAuditClicked(object sender, System.EventArgs e)
        {
            try
            {
                // Same BusyCounter guard as the list handler, so a begin click and a row tap
                // cannot run together.
                if (_viewInstancesViewModel.BusyCounter != 0)
                {
                    return;
                }
                _viewInstancesViewModel.BusyCounter = 1;
                // selectedAudit and _genericAuditsModel refer to the same object; both names are
                // used below.
                var selectedAudit = _genericAuditsModel;

                // A null model counts as not conductable through the ?? false.
                if (!(selectedAudit?.CanConduct ?? false))
                {
                    _viewInstancesViewModel.BusyCounter = 0;
                    await Helper.InformUser(selectedAudit.CanConductStr);
                }
                else
                {
                    // IsAccessible false short-circuits before the asynchronous permission call is
                    // made.
                    if (!(selectedAudit?.IsAccessible ?? false) || !await PermissionsService.Instance.IsUserAccessableToTheFeature("ConductOrEditAudit"))
                    {
                        _viewInstancesViewModel.BusyCounter = 0;
                        await Helper.ShowToasterNotification("Information", "You do not have permissions");
                        return;
                    }

                    // Room-based audits take the room from
                    // ApplicationContext.CurrentRoomDetailsModel. When that is null, nothing is
                    // created and the method goes straight to removing this page at the end.
                    if (_genericAuditsModel.RequiresRoom)
                    {
                        if (ApplicationContext.CurrentRoomDetailsModel != null)
                        {
                            var selectedItem = ApplicationContext.CurrentRoomDetailsModel;
                            if (NetworkConnectionIdentifier.NetworkConnectionStatus())
                            {
                                // A room with RoomId 0 is not sent to the server: no instance is
                                // created and no page is pushed.
                                if (selectedItem != null && selectedItem.RoomId != 0 && _genericAuditsModel.IsAccessible)
                                {
                                    var newAuditInstanceId = 0;
                                    // The audit type's questions are refreshed and stored before
                                    // the instance is created, so the local definition matches the
                                    // server.
                                    var auditTypesDto = await GenericAuditService.Instance.GetAuditTypeQuestions(selectedAudit.GenericAuditTypeId);
                                    if (auditTypesDto != null)
                                    {
                                        await Evsavik.Services.Local.AuditLocalServices.GenericAuditLocalServices.Instance.LoadAuditTypeQuestionsInLocal(auditTypesDto);
                                    }

                                    var auditTypesEntity = new AuditTypesEntity();
                                    auditTypesEntity = await LocalDatabaseService.Instance.GenericAuditTypesTable
                                        .Where(x => x.Id == selectedAudit.GenericAuditTypeId).FirstOrDefaultAsync();

                                    // RoomId is the only field that differs from the non-room
                                    // request further down.
                                    var createAuditInstanceRequestDto = new CreateAuditInstanceRequestDto()
                                    {
                                        CreatedByEmployeeId = ApplicationContext.CurrentLoggedInUsedId,
                                        GenericAuditTypeId = _genericAuditsModel.GenericAuditTypeId,
                                        HomeId = ApplicationContext.CurrentHomeId,
                                        RoomId = selectedItem.RoomId,
                                        AuditHomeFrequency = selectedAudit.AuditHomeFrequency
                                    };

                                    // CreateNewAuditInstance returns only the new id. The overview
                                    // list, the room's mattress instances and the instance details
                                    // are therefore each fetched and stored locally afterwards.
                                    newAuditInstanceId =
                                        await GenericAuditService.Instance.CreateNewAuditInstance(createAuditInstanceRequestDto);
                                    var auditInstanceOverviewDtos =
                                        await GenericAuditService.Instance.GetAuditInstancesByHomeAndAuditType(_genericAuditsModel.GenericAuditTypeId,ApplicationContext.CurrentHomeId);
                                    // The refreshed overview list is stored only when it has at
                                    // least one entry.
                                    if (auditInstanceOverviewDtos != null && auditInstanceOverviewDtos.Count > 0)
                                    {
                                        await Evsavik.Services.Local.AuditLocalServices.GenericAuditLocalServices.Instance.LocadAuditInstanceOverViewDetailsInLocal(auditInstanceOverviewDtos,_genericAuditsModel.GenericAuditTypeId);
                                    }

                                    // The room model is converted through the mattress information
                                    // view model held in ApplicationContext before the room's
                                    // instances are loaded.
                                    var roomDetailsEntity = ApplicationContext.MatressInformationViewModel.ConvertRoomModelToEntity(selectedItem);
                                    if (roomDetailsEntity != null && roomDetailsEntity.RoomId != 0)
                                    {
                                        await Evsavik.Services.Local.AuditLocalServices.GenericAuditLocalServices.Instance.LoadMattressAuditInstancesInLocal(roomDetailsEntity);
                                    }
                                    var selectedAuditInstance =
                                        await GenericAuditService.Instance.GetAuditInstanceDetails(newAuditInstanceId, true);
                                    if (selectedAuditInstance != null)
                                    {
                                        var auditInstanceDetailsDto =
                                        await GenericAuditInstanceService.Instance.LoadAuditInstancesInLocal(selectedAuditInstance);
                                        await GenericAuditInstanceService.Instance.LoadNewAuditInstancesInLocal(
                                        _genericAuditsModel.GenericAuditTypeId, auditInstanceDetailsDto);
                                    }
                                    // The overview row is read back to get the GUID assigned to
                                    // the new instance.
                                    var selectedAuditInstanceFromLocal = await LocalDatabaseService.Instance.GenericAuditInstanceOverViewTable
                                        .Where(x => x.AuditInstanceId == newAuditInstanceId).FirstOrDefaultAsync();
                                    // An id of 0 means no instance was created. Then nothing is
                                    // pushed, and only the removal of this page and the
                                    // BusyCounter reset at the end of the method run.
                                    if (newAuditInstanceId != 0)
                                    {
                                        var auditInstanceModel = new AuditInstanceModel
                                        {
                                            AuditInstanceId = newAuditInstanceId,
                                            AuditInstanceGuid = selectedAuditInstanceFromLocal.AuditInstanceGuid
                                        };
                                        // The room row in the local mattress table is found by its
                                        // GUID and marked as in progress, so local room data shows
                                        // the audit as started.
                                        var roomDetailsEntityOld = await LocalDatabaseService.Instance.RoomMattressTable.
                                            Where(x => x.Guid == selectedItem.RoomGuId).FirstOrDefaultAsync();
                                        roomDetailsEntityOld.MattressAuditStatus = "In Progress";
                                        roomDetailsEntityOld.MattressAuditStatusKey = "InProgress";
                                        await LocalDatabaseService.Instance.UpdateAsync(roomDetailsEntityOld);
                                        AuditInstanceDetailsDto auditInstanceDetails = null;
                                        // With no GUID, Guid.Empty is passed together with the id.
                                        if (string.IsNullOrWhiteSpace(auditInstanceModel.AuditInstanceGuid))
                                        {
                                            auditInstanceDetails = await GenericAuditInstanceService.Instance.AuditInstanceDetailsFromLocal(
                                                auditInstanceModel.AuditInstanceId, Guid.Empty);
                                        }
                                        else
                                        {
                                            var gd = new Guid(auditInstanceModel.AuditInstanceGuid);
                                            auditInstanceDetails = await GenericAuditInstanceService.Instance.AuditInstanceDetailsFromLocal(
                                                auditInstanceModel.AuditInstanceId, gd);
                                        }

                                        // Routing order for a room audit: missing resident
                                        // (ServiceUserId and ResidentId both null), missing room,
                                        // missing from-date, else the question tabs. Null details
                                        // fail every test and also open the question tabs.
                                        if (auditInstanceDetails != null && auditInstanceDetails.RequiresResident
                                            && auditInstanceDetails.ServiceUserId == null && auditInstanceDetails.ResidentId == null)
                                        {
                                            await Helper.NavigateToAsync(new AuditResidentsView(auditInstanceModel, _genericAuditsModel),
                                                Navigation);
                                        }
                                        else if (auditInstanceDetails != null && auditInstanceDetails.RequiresRoom && auditInstanceDetails.RoomId == null)
                                        {
                                            Helper.NavigateTo(new MattressAuditView(_genericAuditsModel), Navigation);
                                        }
                                        else if (auditInstanceDetails != null && auditInstanceDetails.RequiresDate && auditInstanceDetails.AuditFromDate == null)
                                        {
                                            await Helper.NavigateToAsync(new RequiresDateView(auditInstanceModel.AuditName, auditInstanceModel, _genericAuditsModel, auditInstanceModel.HomeId), Navigation);
                                        }
                                        else
                                        {
                                            await Helper.NavigateToAsync(new CustomTabbedPageView(_genericAuditsModel.AuditName, auditInstanceModel, _genericAuditsModel, ApplicationContext.CurrentHomeId), Navigation);
                                        }
                                        Navigation.RemovePage(this);
                                        _viewInstancesViewModel.BusyCounter = 0;
                                    }
                                }
                            }
                            else
                            {
                                // Offline room path: the instance is created only in the local
                                // database, from the room model and the frequency's OverdueType.
                                if (_genericAuditsModel.IsAccessible)
                                {
                                    var auditInstanceNoGuID = await GenericAuditInstanceService.Instance.CreateNewAuditInstanceInLocal(
                                        _genericAuditsModel.GenericAuditTypeId, selectedItem, null, selectedAudit.AuditHomeFrequency?.OverdueType);
                                    // An empty or whitespace GUID means the local creation
                                    // produced no instance.
                                    if (!string.IsNullOrWhiteSpace(auditInstanceNoGuID))
                                    {
                                        // The model holds only the GUID, so its AuditInstanceId
                                        // keeps the default 0 and the id test below picks the GUID
                                        // lookup.
                                        var auditInstanceModel = new AuditInstanceModel
                                        {
                                            AuditInstanceGuid = auditInstanceNoGuID
                                        };

                                        var roomDetailsEntity = await LocalDatabaseService.Instance.RoomMattressTable.
                                            Where(x => x.Guid == selectedItem.RoomGuId).FirstOrDefaultAsync();
                                        roomDetailsEntity.MattressAuditStatus = "In Progress";
                                        roomDetailsEntity.MattressAuditStatusKey = "InProgress";
                                        await LocalDatabaseService.Instance.UpdateAsync(roomDetailsEntity);
                                        AuditInstanceDetailsEntity auditInstanceDetailsEntity = null;
                                        if (auditInstanceModel.AuditInstanceId != 0)
                                        {
                                            auditInstanceDetailsEntity = await LocalDatabaseService.Instance.GenericAuditInstanceDetailsTable
                                                .Where(x => x.Id == auditInstanceModel.AuditInstanceId).FirstOrDefaultAsync();
                                        }
                                        else
                                        {
                                            auditInstanceDetailsEntity = await LocalDatabaseService.Instance.GenericAuditInstanceDetailsTable
                                                .Where(x => x.AuditInstanceGuid == auditInstanceModel.AuditInstanceGuid)
                                                .FirstOrDefaultAsync();
                                        }

                                        // Offline routing reads the local entity: resident
                                        // (ResidentId only), then room, then a blank AuditFromDate
                                        // string, else the question tabs.
                                        if (auditInstanceDetailsEntity != null && auditInstanceDetailsEntity.RequiresResident
                                            && auditInstanceDetailsEntity.ResidentId == null)
                                        {
                                            await Helper.NavigateToAsync(new AuditResidentsView(auditInstanceModel, _genericAuditsModel),
                                                Navigation);
                                        }
                                        else if (auditInstanceDetailsEntity != null && auditInstanceDetailsEntity.RequiresRoom && auditInstanceDetailsEntity.RoomId == null)
                                        {
                                            Helper.NavigateTo(new MattressAuditView(_genericAuditsModel), Navigation);
                                        }
                                        else if (auditInstanceDetailsEntity != null && auditInstanceDetailsEntity.RequiresDate && string.IsNullOrWhiteSpace(auditInstanceDetailsEntity.AuditFromDate))
                                        {
                                            await Helper.NavigateToAsync(new RequiresDateView(auditInstanceModel.AuditName, auditInstanceModel, _genericAuditsModel, auditInstanceModel.HomeId), Navigation);
                                        }
                                        else
                                        {
                                            await Helper.NavigateToAsync(new CustomTabbedPageView(_genericAuditsModel.AuditName, auditInstanceModel, _genericAuditsModel, ApplicationContext.CurrentHomeId), Navigation);
                                        }
                                        Navigation.RemovePage(this);
                                        _viewInstancesViewModel.BusyCounter = 0;
                                    }
                                    else
                                    {
                                        // Nothing is pushed here, but the removal of this page and
                                        // the BusyCounter reset at the end of the method still
                                        // run.
                                        await Helper.InformUser("You need to create this type of audit in online at least once to create the audit in offline");
                                    }
                                }
                            }
                        }
                    }
                    else
                    {
                        // Non-room audits: online creation on the server, otherwise creation in
                        // the local database.
                        if (NetworkConnectionIdentifier.NetworkConnectionStatus())
                        {
                            if (selectedAudit.IsAccessible)
                            {
                                var auditTypesDto = await GenericAuditService.Instance.GetAuditTypeQuestions(selectedAudit.GenericAuditTypeId);
                                if (auditTypesDto != null)
                                {
                                    await Evsavik.Services.Local.AuditLocalServices.GenericAuditLocalServices.Instance.LoadAuditTypeQuestionsInLocal(auditTypesDto);
                                }

                                var auditTypesEntity = new AuditTypesEntity();
                                auditTypesEntity = await LocalDatabaseService.Instance.GenericAuditTypesTable
                                    .Where(x => x.Id == selectedAudit.GenericAuditTypeId).FirstOrDefaultAsync();

                                var createAuditInstanceRequestDto = new CreateAuditInstanceRequestDto()
                                {
                                    CreatedByEmployeeId = ApplicationContext.CurrentLoggedInUsedId,
                                    GenericAuditTypeId = _genericAuditsModel.GenericAuditTypeId,
                                    HomeId = ApplicationContext.CurrentHomeId,
                                    AuditHomeFrequency = selectedAudit.AuditHomeFrequency
                                };
                                // CreateNewAuditInstanceFromMobile returns the new id together
                                // with its overview and details. The overview is therefore stored
                                // directly with LoadInstanceToLocal, and only the full instance
                                // details are fetched again.
                                var newAuditInstanceDetails =
                                    await GenericAuditService.Instance.CreateNewAuditInstanceFromMobile(createAuditInstanceRequestDto);

                                if (newAuditInstanceDetails != null)
                                {
                                    await
                                        Evsavik.Services.Local.AuditLocalServices.GenericAuditLocalServices.Instance
                                            .LoadInstanceToLocal(
                                                newAuditInstanceDetails.AuditInsatnceOverViewDetails,
                                                selectedAudit.GenericAuditTypeId);
                                    var selectedAuditInstance =
                                        await GenericAuditService.Instance.GetAuditInstanceDetails(newAuditInstanceDetails.NewAuditInstanceId, true);
                                    if (selectedAuditInstance != null)
                                    {
                                        var auditInstanceDetailsDto =
                                        await GenericAuditInstanceService.Instance.LoadAuditInstancesInLocal(selectedAuditInstance);
                                        await GenericAuditInstanceService.Instance.LoadNewAuditInstancesInLocal(
                                        _genericAuditsModel.GenericAuditTypeId, auditInstanceDetailsDto);
                                    }
                                    // The overview row supplies the GUID and the audit type name;
                                    // the ?. leaves both null if the row is missing.
                                    var selectedAuditInstanceFromLocal = await LocalDatabaseService.Instance.GenericAuditInstanceOverViewTable
                                        .Where(x => x.AuditInstanceId == newAuditInstanceDetails.NewAuditInstanceId).FirstOrDefaultAsync();
                                    // A returned id of 0 skips navigation, though the method still
                                    // removes this page at the end.
                                    if (newAuditInstanceDetails.NewAuditInstanceId != 0)
                                    {
                                        var auditInstanceModel = new AuditInstanceModel
                                        {
                                            AuditInstanceId = newAuditInstanceDetails.NewAuditInstanceId,
                                            AuditInstanceGuid = selectedAuditInstanceFromLocal?.AuditInstanceGuid,
                                            AuditName = selectedAuditInstanceFromLocal?.AuditTypeName
                                        };
                                        // Routing here uses the server's details rather than local
                                        // data: resident, employee, then date only when the
                                        // overview has a DueDate, then the question tabs. Example:
                                        // RequiresDate true with a null DueDate opens the question
                                        // tabs. With null details no page is pushed.
                                        if (newAuditInstanceDetails.AuditInstanceDetails != null && newAuditInstanceDetails.AuditInstanceDetails.RequiresResident)
                                        {
                                            await Helper.NavigateToAsync(new AuditResidentsView(auditInstanceModel, _genericAuditsModel),
                                                    Navigation);
                                        }
                                        else if (newAuditInstanceDetails.AuditInstanceDetails != null && newAuditInstanceDetails.AuditInstanceDetails.RequiresEmployee)
                                        {
                                            Helper.NavigateTo(new AuditEmployeesView(auditInstanceModel, _genericAuditsModel), Navigation);
                                        }
                                        else if (newAuditInstanceDetails.AuditInstanceDetails != null && newAuditInstanceDetails.AuditInstanceDetails.RequiresDate
                                            && newAuditInstanceDetails.AuditInsatnceOverViewDetails.DueDate != null)
                                        {
                                            await Helper.NavigateToAsync(new RequiresDateView(selectedAudit.AuditName, auditInstanceModel, _genericAuditsModel, ApplicationContext.CurrentHomeId, true), Navigation);
                                        }
                                        else if (newAuditInstanceDetails.AuditInstanceDetails != null)
                                        {
                                            await Helper.NavigateToAsync(new CustomTabbedPageView(selectedAudit.AuditName, auditInstanceModel, _genericAuditsModel, ApplicationContext.CurrentHomeId, false), Navigation);
                                        }
                                    }
                                }
                            }
                        }
                        else
                        {
                            // Offline non-room path: the local instance is created from the audits
                            // model instead of from a room.
                            if (selectedAudit.IsAccessible)
                            {
                                var auditInstanceNoGuID = await GenericAuditInstanceService.Instance.CreateNewAuditInstanceInLocal(
                                    _genericAuditsModel.GenericAuditTypeId, null, selectedAudit, selectedAudit.AuditHomeFrequency?.OverdueType);
                                if (!string.IsNullOrWhiteSpace(auditInstanceNoGuID))
                                {
                                    var auditInstanceModel = new AuditInstanceModel();
                                    auditInstanceModel.AuditInstanceGuid = auditInstanceNoGuID;
                                    var gd = new Guid(auditInstanceModel.AuditInstanceGuid);
                                    // The new instance is read back by GUID, passing null for the
                                    // id.
                                    var auditInstanceDetails =
                                        await GenericAuditInstanceService.Instance.AuditInstanceDetailsFromLocal(null, gd);
                                    // Unlike the other paths, only the type flags are tested here,
                                    // not whether the values are already set. The order is
                                    // resident, employee, date, else the question tabs.
                                    if (auditInstanceDetails.RequiresResident)
                                    {
                                        await Helper.NavigateToAsync(new AuditResidentsView(auditInstanceModel, _genericAuditsModel),
                                            Navigation);
                                    }
                                    else
                                    {
                                        if (auditInstanceDetails.RequiresEmployee)
                                        {
                                            Helper.NavigateTo(new AuditEmployeesView(auditInstanceModel, _genericAuditsModel), Navigation);
                                        }
                                        else if (auditInstanceDetails.RequiresDate)
                                        {
                                            await Helper.NavigateToAsync(new RequiresDateView(selectedAudit.AuditName, auditInstanceModel, _genericAuditsModel, ApplicationContext.CurrentHomeId, true), Navigation);
                                        }
                                        else
                                        {
                                            await Helper.NavigateToAsync(new CustomTabbedPageView(selectedAudit.AuditName, auditInstanceModel, _genericAuditsModel, ApplicationContext.CurrentHomeId), Navigation);
                                        }
                                    }
                                }
                                else
                                {
                                    await Helper.InformUser("You need to create this type of audit in online at least once to create the audit in offline");
                                }
                            }

                        }
                    }

                    // Reached after every branch of the permitted path, whether or not a page was
                    // pushed. This page leaves the navigation stack and the guard is released.
                    Navigation.RemovePage(this);
                    _viewInstancesViewModel.BusyCounter = 0;
                }
            }
            catch (Exception ex)
            {
                // Resetting the guard on failure keeps the button and the list usable.
                _viewInstancesViewModel.BusyCounter = 0;
                LoggingManager.Error(ex);
            }
        }
    }
}
