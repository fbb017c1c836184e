/*
 * Shows a Xamarin.Forms page that lists rooms and their mattress audits, with handlers to edit,
 * delete, view history, start, continue and add a room. The constructor builds a view model from
 * the passed audit model and binds the page to it. Each row handler reads the tapped room's
 * RoomDetailsModel from the sender's BindingContext and drives the view model, the server services
 * and the local database. Most actions branch on network status: online paths call the server and
 * then cache the results locally, while offline paths work from local tables alone. Handlers raise
 * BusyCounter to 1 before async work and reset it to 0 on completion or in their catch.
 */
using Evsavik.Controls;
using Evsavik.Dal;
using Evsavik.Dal.Entities.Audits;
using Evsavik.Dtos;
using Evsavik.Dtos.Audits;
using Evsavik.Helpers;
using Evsavik.Models;
using Evsavik.Models.Audit;
using Evsavik.Services;
using Evsavik.Services.Local.AuditLocalServices;
using Evsavik.ViewModel.Audit;
using System;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
namespace Evsavik.Views.Audit
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MatressInformationView : ContentPage
    {
        /// <summary>
        /// Created in the constructor; stays null if construction throws before it is assigned,
        /// because the catch only logs. OnAppearing guards with a null-conditional call, but the
        /// other handlers use it directly.
        /// </summary>
        MatressInformationViewModel _matressInformationViewModel;
        /// <summary>
        /// Supplies the audit type id, name, accessibility and frequency used when creating or
        /// reopening audit instances.
        /// </summary>
        GenericAuditsModel _genericAuditmodel;
        public MatressInformationView(GenericAuditsModel genericAuditsModel)
        {
            try
            {
                LoggingManager.Enter("MatressInformationView-Constructor", null);
                InitializeComponent();
                Xamarin.Forms.NavigationPage.SetBackButtonTitle(this, "Back");
                _genericAuditmodel = genericAuditsModel;
                // The page's Navigation is handed over so the view model can push pages itself.
                _matressInformationViewModel = new MatressInformationViewModel(genericAuditsModel, Navigation);
                BindingContext = _matressInformationViewModel;
                LoggingManager.Exit("MatressInformationView-Constructor", null);
            }
            catch (Exception ex)
            {
                LoggingManager.Error(ex);
            }
        }
        protected override void OnAppearing()
        {
            try
            {
                LoggingManager.Enter("MattressInformationView-OnAppearing", null);
                base.OnAppearing();
                // The list is reloaded only when the shared flag marks arrival from the instances
                // page; otherwise the already loaded rows are kept.
                if (ApplicationContext.IsFromInstancesPage)
                {
                    _matressInformationViewModel?.InitializeData();
                }
                // This flag is cleared on every appearance, whichever branch ran above.
                ApplicationContext.IsFromQuestionsPage = false;
                LoggingManager.Exit("MattressInformationView-OnAppearing", null);
            }
            catch (Exception ex)
            {
                LoggingManager.Error(ex);
            }
        }

        /// <summary>
        /// Reuses the add-room form for editing: it fills the form from the tapped row, shows it,
        /// and sets IsFromedit so the view model treats the save as an edit.
        /// </summary>
        private void OnEditRoomClicked(object sender, EventArgs e)
        {
            try
            {
                LoggingManager.Enter("OnEditRoomClicked", null);
                // The sender must be the row's Image with a RoomDetailsModel context; otherwise a
                // null reference is thrown and only logged by the catch.
                var selectedAudit = (sender as Image).BindingContext as RoomDetailsModel;
                _matressInformationViewModel.SelectedMatress = selectedAudit.MattressName;
                // The number is turned into a string because the form field holds text.
                _matressInformationViewModel.RoomNumber = selectedAudit.RoomNumber.ToString();
                _matressInformationViewModel.AddRoomControlVisibility = true;
                _matressInformationViewModel.RoomId = selectedAudit.RoomId;
                // RoomGuid is overwritten only when the row has one, so a null guid leaves the
                // view model's previous value in place.
                if (selectedAudit.RoomGuId != null)
                {
                    _matressInformationViewModel.RoomGuid = selectedAudit.RoomGuId;
                }
                _matressInformationViewModel.IsFromedit = true;
                LoggingManager.Exit("OnEditRoomClicked", null);
            }
            catch (Exception ex)
            {
                LoggingManager.Error(ex);
            }
        }
        /// <summary>
        /// Deletion is allowed only online and after a yes answer; the room is removed on the
        /// server first, then from the local table, and the list is reloaded.
        /// </summary>
        private async void OnDeleteRoomClicked(object sender, EventArgs e)
        {
            try
            {
                LoggingManager.Enter("OnDeleteRoomClicked", null);
                RoomDetailsModel selectedAudit = (sender as Image).BindingContext as RoomDetailsModel;

                if (NetworkConnectionIdentifier.NetworkConnectionStatus())
                {
                    if (await Helper.AskUserYesOrNo("Delete", "Are you sure to delete this audit?"))
                    {
                        await GenericAuditService.Instance.DeleteRoom(selectedAudit.RoomId);
                        // Only the first local row with the same RoomId is removed.
                        var dbRommMattressEntity = await LocalDatabaseService.Instance.RoomMattressTable.Where(x => x.RoomId == selectedAudit.RoomId).FirstOrDefaultAsync();
                        if (dbRommMattressEntity != null)
                        {
                            await LocalDatabaseService.Instance.DeleteAsync<RoomDetailsEntity>(dbRommMattressEntity);
                        }
                        _matressInformationViewModel.InitializeData();
                    }
                }
                else
                {
                    // When offline, the handler only shows a message and changes no data.
                    await Helper.InformUser("You are seems to be in offlline,you can not delete as long as you are in offline.");
                }
                LoggingManager.Exit("OnDeleteRoomClicked", null);
            }
            catch (Exception ex)
            {
                LoggingManager.Error(ex);
            }
        }
        /// <summary>
        /// Stores the tapped room in the shared context before asking the view model for its audit
        /// details, passing false as the second argument.
        /// </summary>
        private async void OnHistoryClicked(object sender, EventArgs e)
        {
            try
            {
                LoggingManager.Enter("OnHistoryClicked", null);
                _matressInformationViewModel.BusyCounter = 1;
                var selectedAudit = (sender as Image).BindingContext as RoomDetailsModel;
                ApplicationContext.CurrentRoomDetailsModel = selectedAudit;
                await _matressInformationViewModel.GetAuditdetails(selectedAudit, false);
                _matressInformationViewModel.BusyCounter = 0;
                LoggingManager.Exit("OnHistoryClicked", null);
            }
            catch (Exception ex)
            {
                _matressInformationViewModel.BusyCounter = 0;
                LoggingManager.Error(ex);
            }
        }
        /// <summary>
        /// Starts a new audit for the tapped room. It checks CanConduct first, then takes one of
        /// three routes: online creation on the server, offline creation in the local database, or
        /// a permission notice.
        /// </summary>
        private async void CreateNewAuditClicked(object sender, EventArgs e)
        {
            try
            {
                LoggingManager.Enter("CreateNewAuditClicked", null);
                // When conducting is not allowed, the model's reason text is shown and nothing
                // else runs.
                if (!ApplicationContext.CurrentGenericAuditsModel.CanConduct)
                {
                    _matressInformationViewModel.BusyCounter = 0;
                    await Helper.InformUser(ApplicationContext.CurrentGenericAuditsModel.CanConductStr);
                    return;
                }
                _matressInformationViewModel.BusyCounter = 1;

                if (NetworkConnectionIdentifier.NetworkConnectionStatus())
                {
                    LoggingManager.Info("Creating New Audit Instance from server");
                    var selectedItem = (sender as Button).BindingContext as RoomDetailsModel;
                    // Online, a row without a model or with RoomId 0 falls through silently and
                    // only resets BusyCounter.
                    if (selectedItem != null && selectedItem.RoomId != 0)
                    {
                        if (_genericAuditmodel.IsAccessible)
                        {
                            LoggingManager.Info("User is eligible for creating audit instance");
                            var dto = new CreateAuditInstanceRequestDto
                            {
                                CreatedByEmployeeId = ApplicationContext.CurrentLoggedInUsedId,
                                GenericAuditTypeId = _genericAuditmodel.GenericAuditTypeId,
                                HomeId = ApplicationContext.CurrentHomeId,
                                RoomId = selectedItem.RoomId,
                                 AuditHomeFrequency = _genericAuditmodel.AuditHomeFrequency
                            };
                            // The server returns the new instance id; the instance list for this
                            // home and audit type is then fetched again so the local overview
                            // table contains the new instance.
                            int newAuditInstanceId = await GenericAuditService.Instance.CreateNewAuditInstance(dto); 
                           var genericAuditInstanceList = await GenericAuditService.Instance.GetAuditInstancesByHomeAndAuditType(_genericAuditmodel.GenericAuditTypeId, ApplicationContext.CurrentHomeId);
                            // If the list comes back null or empty, the local overview table is
                            // not refreshed, so the lookup below may find no row and the guid
                            // stays null.
                            if (genericAuditInstanceList!=null && genericAuditInstanceList.Count>0)
                            {
                                await GenericAuditLocalServices.Instance.LocadAuditInstanceOverViewDetailsInLocal(genericAuditInstanceList, _genericAuditmodel.GenericAuditTypeId);
                            }
                            
                            LoggingManager.Info("Created New Audit insatnce with Id" + newAuditInstanceId);
                            // The room is converted to an entity so its mattress audit instances
                            // can be cached locally; a null entity or RoomId 0 skips this.
                            var roomEntity = _matressInformationViewModel.ConvertRoomModelToEntity(selectedItem);

                            if (roomEntity != null && roomEntity.RoomId != 0)
                            {
                                await GenericAuditLocalServices.Instance.LoadMattressAuditInstancesInLocal(roomEntity);
                            }

                            // Full instance details are fetched with true as the second argument
                            // and stored locally so the question page has its data.
                            var auditinstancedto = await GenericAuditService.Instance.GetAuditInstanceDetails(newAuditInstanceId, true);

                            if (auditinstancedto != null)
                            {
                                LoggingManager.Info("Getting created audit Instance Details from server");
                                await GenericAuditLocalServices.Instance.LoadAuditInstaceDetailsToLocal(auditinstancedto);
                                LoggingManager.Info("Loaded created audit Instance Details from server");

                            }

                            // Reads the guid assigned to the new instance from the refreshed local
                            // overview table.
                            var selecetedAuditInstaceDetails = await LocalDatabaseService.Instance.GenericAuditInstanceOverViewTable.Where(x => x.AuditInstanceId == newAuditInstanceId).FirstOrDefaultAsync();
                            // Navigation happens only when the server returned a non-zero id.
                            if (newAuditInstanceId != 0)
                            {

                                var auditInstanceModel = new AuditInstanceModel()
                                {
                                    AuditInstanceId = newAuditInstanceId,
                                    AuditInstanceGuid = selecetedAuditInstaceDetails?.AuditInstanceGuid
                                };
                                // The local room row is matched by guid, not RoomId, and marked in
                                // progress with both its display text and its key, so the list
                                // reflects the started audit.
                                var rommMattressEntity = await LocalDatabaseService.Instance.RoomMattressTable.Where(x => x.Guid == selectedItem.RoomGuId).FirstOrDefaultAsync();
                                if (rommMattressEntity != null)
                                {
                                    rommMattressEntity.MattressAuditStatus = "In Progress";
                                    rommMattressEntity.MattressAuditStatusKey = "InProgress";
                                    await LocalDatabaseService.Instance.UpdateAsync(rommMattressEntity);
                                }
                                await Helper.NavigateToAsync(new QuestionDetailsWithSectionsView(_genericAuditmodel.AuditName, auditInstanceModel, _genericAuditmodel, ApplicationContext.CurrentHomeId, true), Navigation);
                            }
                        }
                        else
                        {
                            // Online but not accessible: the view model shows its own toaster
                            // message.
                            await _matressInformationViewModel.ShowToaster();
                        }
                    }
                }
                else if (_genericAuditmodel.IsAccessible)
                {
                    var selectedItem = (sender as Button).BindingContext as RoomDetailsModel;
                    // Offline creation returns the new instance's guid; an empty or whitespace
                    // result means nothing was created and no navigation happens.
                    var guid = await GenericAuidtInstanceLocalService.Instance.CreateNewAuditInstanceInLocal(_genericAuditmodel.GenericAuditTypeId, selectedItem, null);
                    if (!string.IsNullOrWhiteSpace(guid))
                    {
                        // Only the guid is set here, so AuditInstanceId keeps its default of 0 for
                        // an offline-created instance.
                        var auditInstanceModel = new AuditInstanceModel
                        {
                            AuditInstanceGuid = guid
                        };
                        var rommMattressEntity = await LocalDatabaseService.Instance.RoomMattressTable.Where(x => x.Guid == selectedItem.RoomGuId).FirstOrDefaultAsync();
                        if (rommMattressEntity != null)
                        {
                            rommMattressEntity.MattressAuditStatus = "In Progress";
                            rommMattressEntity.MattressAuditStatusKey = "InProgress";
                            await LocalDatabaseService.Instance.UpdateAsync(rommMattressEntity);
                        }
                        await Helper.NavigateToAsync(new QuestionDetailsWithSectionsView(_genericAuditmodel.AuditName, auditInstanceModel, _genericAuditmodel, ApplicationContext.CurrentHomeId, true), Navigation);
                    }
                }
                else
                {
                    await Helper.ShowToasterNotification("Information", "You do not have permissions");
                }
                _matressInformationViewModel.BusyCounter = 0;
                LoggingManager.Exit("CreateNewAuditClicked", null);
            }
            catch (Exception ex)
            {
                _matressInformationViewModel.BusyCounter = 0;
                LoggingManager.Error(ex);
            }
        }
        /// <summary>
        /// Reopens the audit for the tapped room. It refreshes the local cache when online, finds
        /// the latest local instance for the room, chooses the instance id from the server or from
        /// local data, refreshes its details, and then replaces this page with the question page.
        /// </summary>
        private async void OnContinuingBtnClicked(object sender, EventArgs e)
        {
            try
            {
                LoggingManager.Enter("OnContinuingBtnClicked", null);
                _matressInformationViewModel.BusyCounter = 1;
                AuditInstanceModel auditInstanceModel = new AuditInstanceModel();

                var selecteditem = (sender as Button).BindingContext as RoomDetailsModel;
                // The refresh needs both network and a row with a non-zero RoomId; otherwise only
                // the existing local data is used.
                if (NetworkConnectionIdentifier.NetworkConnectionStatus() && selecteditem != null && selecteditem.RoomId != 0)
                {
                    var roomEntity = _matressInformationViewModel.ConvertRoomModelToEntity(selecteditem);

                    if (roomEntity != null && roomEntity.RoomId != 0)
                    {
                        await GenericAuditLocalServices.Instance.LoadMattressAuditInstancesInLocal(roomEntity);
                    }
                }
                // Instances are matched by room guid and current home; the last one in the
                // returned list is taken as the one to continue.
                var list = await LocalDatabaseService.Instance.GenericAuditInstanceOverViewTable.Where(x => x.RoomGuid == selecteditem.RoomGuId && x.HomeId == ApplicationContext.CurrentHomeId).ToListAsync();
                // A default entity stands in when nothing is found online, so later reads need no
                // null checks; its guid is null and IsAuditInstanceUpdated is false.
                AuditInstaceOverViewEntity existingAuditInstace = new AuditInstaceOverViewEntity();
                if (list.Count > 0)
                {
                    existingAuditInstace = list.LastOrDefault();
                }
                else if (!NetworkConnectionIdentifier.NetworkConnectionStatus() && list.Count <= 0)
                {
                    await Helper.InformUser("The Selected Audit is not found in local");
                    _matressInformationViewModel.BusyCounter = 0;
                    LoggingManager.Exit("OnContinuingBtnClicked", null);
                    return;
                }

                // Online, unless the local instance is flagged as updated, the server's previous
                // instance id for this home and room is used. For example, online with an empty
                // local list, the default entity is not flagged, so the server id is used and the
                // guid stays null.
                if (NetworkConnectionIdentifier.NetworkConnectionStatus() && !existingAuditInstace.IsAuditInstanceUpdated)
                {

                    var auditid = await GenericAuditService.Instance.GetPreviousAuditInstance(ApplicationContext.CurrentHomeId, selecteditem.RoomId);
                    auditInstanceModel.AuditInstanceId = auditid;
                }
                else
                {

                    auditInstanceModel.AuditInstanceId = existingAuditInstace.AuditInstanceId;
                }

                // The guid always comes from the local record, whichever source supplied the id.
                auditInstanceModel.AuditInstanceGuid = existingAuditInstace.AuditInstanceGuid;

                // Details are refreshed only online and when an id is known; an id of 0 skips the
                // server call.
                if (NetworkConnectionIdentifier.NetworkConnectionStatus() && auditInstanceModel.AuditInstanceId != 0)
                {

                    var auditinstancedto = await GenericAuditService.Instance.GetAuditInstanceDetails(auditInstanceModel.AuditInstanceId, true);
                    if (auditinstancedto != null)
                    {
                        LoggingManager.Info("Entered into task to load auidt instance questions and summary to local");
                        await GenericAuditLocalServices.Instance.LoadAuditInstaceDetailsToLocal(auditinstancedto);
                        LoggingManager.Info("Exit from task to load auidt instance questions and summary to local");
                    }

                }

                await Helper.NavigateToAsync(new QuestionDetailsWithSectionsView(_genericAuditmodel.AuditName, auditInstanceModel, _genericAuditmodel, ApplicationContext.CurrentHomeId, true), Navigation);
                // The current page is removed after the push, so going back from the question page
                // skips this list.
                Navigation.RemovePage(this);
                ApplicationContext.IsFromQuestionsPage = false;
                _matressInformationViewModel.BusyCounter = 1;
                LoggingManager.Exit("OnContinuingBtnClicked", null);
            }
            catch (Exception ex)
            {
                _matressInformationViewModel.BusyCounter = 0;
                LoggingManager.Error(ex);
            }
        }
        /// <summary>
        /// Shows the add-room form; BusyCounter is set and cleared in the same synchronous call.
        /// </summary>
        private void AddRoomClicked(object sender, EventArgs e)
        {
            try
            {
                LoggingManager.Enter("AddRoomClicked", null);
                _matressInformationViewModel.BusyCounter = 1;
                _matressInformationViewModel.AddRoomControlVisibility = true;
                _matressInformationViewModel.BusyCounter = 0;
                LoggingManager.Exit("AddRoomClicked", null);
            }
            catch (Exception ex)
            {
                LoggingManager.Error(ex);
                _matressInformationViewModel.BusyCounter = 0;
            }
        }
    }
}
