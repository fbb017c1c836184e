/*
 * Lists the audits for the room held in ApplicationContext.SelectedRoom and sends taps on each
 * audit to the page that continues it. The view model comes from ApplicationContext, so its state
 * is shared with other pages. Each time the page appears, it empties and reloads the audit list
 * and rebuilds the filter toolbar for the current platform. The View and Begin handlers share the
 * view model's BusyCounter as a guard against running twice: they set it to 1 on entry and put it
 * back to 0 on every exit path. When online, they first copy instance data from the server into
 * the local database, and the pages they open read from there.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Evsavik.ViewModel.Audit;
using Evsavik.Helpers;
using Evsavik.Models;
using Evsavik.Services;
using Evsavik.Dtos;
using Evsavik.Dal;
using Evsavik.Services.Local.AuditLocalServices;
using System.Threading.Tasks;
using Evsavik.Controls;
using Evsavik.Dtos.Audits;
using System.Linq;
using Evsavik.Dal.Entities.Audits;
using Evsavik.Views.GenericAudits;

namespace Evsavik.Views.Audit
{
    public partial class MyTasksQuestionsView : ContentPage
    {
        /// <summary>
        /// Taken from ApplicationContext rather than created here, so values set on it, such as
        /// BusyCounter and GenericAudits, are the same object other pages see.
        /// </summary>
        readonly MyTasksViewModel _myTasksViewModel;
        public MyTasksQuestionsView()
        {
            try
            {
                LoggingManager.Enter("MyTasksQuestionsView-Constructor");
                NavigationPage.SetBackButtonTitle(this, "Cancel");
                InitializeComponent();
                _myTasksViewModel = ApplicationContext.MyTasksViewModel;
                this.BindingContext = _myTasksViewModel;
                // With no room chosen, the label shows the placeholder text and OnAppearing skips
                // the reload.
                if(ApplicationContext.SelectedRoom != null)
                {
                    this.RoomNameLabel.Text = ApplicationContext.SelectedRoom;
                }
                else
                {
                    this.RoomNameLabel.Text = "Select";
                }
                // Clears the selection as soon as a row is picked, so rows never stay highlighted.
                // Setting null raises ItemSelected again, but the selection is already null, so
                // nothing changes and the handler does not loop.
                this.AuditsListView.ItemSelected += (sender, args) =>
                {
                    this.AuditsListView.SelectedItem = null;
                };
                LoggingManager.Exit("MyTasksQuestionsView-Constructor");
            }
            catch (Exception ex)
            {
                LoggingManager.Error(ex);
            }
        }

        /// <summary>
        /// An async void override, so the framework does not await it and exceptions would not
        /// reach a caller; the catch below logs them instead.
        /// </summary>
        protected override async void OnAppearing()
        {
            try
            {
                LoggingManager.Enter("MyTasksQuestionsView-OnAppearing");
                base.OnAppearing();
                if (ApplicationContext.SelectedRoom != null)
                {
                    // Hides the questions area while the list is rebuilt for the room.
                    _myTasksViewModel.IsQuestionsVisible = false;
                    this.RoomNameLabel.Text = ApplicationContext.SelectedRoom;
                    // Replaced with an empty list before the await, so audits from an earlier room
                    // are not shown while RefreshAudits loads the new ones.
                    _myTasksViewModel.GenericAudits = new System.Collections.Generic.List<GenericAuditsModel>();
                    await _myTasksViewModel.RefreshAudits(ApplicationContext.SelectedRoom);
                    // Only these two platform strings get toolbar items; on any other platform
                    // ToolbarItems is left as it was.
                    if (Device.RuntimePlatform == "Android")
                    {
                        LoadToolbarItemsForAndroid();
                    }
                    if (Device.RuntimePlatform == "iOS")
                    {
                        LoadToolbarItemsForIos();
                    }
                    LoggingManager.Exit("MyTasksQuestionsView-OnAppearing");
                }
            }
            catch (Exception e)
            {
                LoggingManager.Error(e);
            }
        }

        /// <summary>
        /// On Android the three filters appear as secondary (overflow menu) items. Each is bound
        /// straight to one of the view model's filter commands.
        /// </summary>
        private void LoadToolbarItemsForAndroid()
        {
            try
            {
                LoggingManager.Enter();
                // Cleared first because OnAppearing calls this on every appearance, and without it
                // the three items would be added again each time.
                this.ToolbarItems.Clear();
                this.ToolbarItems.Add(new Xamarin.Forms.ToolbarItem() { Text = "All", Order = ToolbarItemOrder.Secondary, Command = _myTasksViewModel.ViewAllQuestionsCommand });
                this.ToolbarItems.Add(new Xamarin.Forms.ToolbarItem() { Text = "InComplete", Order = ToolbarItemOrder.Secondary, Command = _myTasksViewModel.ViewInCompleteQuestionsCommand });
                this.ToolbarItems.Add(new Xamarin.Forms.ToolbarItem() { Text = "Completed", Order = ToolbarItemOrder.Secondary, Command = _myTasksViewModel.ViewCompletedQuestionsCommand });
                LoggingManager.Exit();
            }
            catch (Exception e)
            {
                LoggingManager.Error(e);
            }
        }

        /// <summary>
        /// async void like the other handlers, so OnAppearing does not wait for
        /// LoadToolbarItemBasedOnType to finish before it logs its exit.
        /// </summary>
        private async void LoadToolbarItemsForIos()
        {
            try
            {
                LoggingManager.Enter();
                this.ToolbarItems.Clear();
                var filterToolbarIos = new ToolbarItem()
                {
                    Icon = "filterIcon.png",
                    Priority = 1
                };
                // This binding is resolved by name against the item's binding context, which is
                // the view model the constructor set as the page's BindingContext.
                filterToolbarIos.SetBinding(MenuItem.CommandProperty, new Binding("ToolbarImageVisibilityCommand"));
                this.ToolbarItems.Add(filterToolbarIos);
                // Loads the toolbar state for the "Questions" type, then turns the custom toolbar
                // off. The flag is set after the await, so it overrides whatever the load left.
                await _myTasksViewModel.LoadToolbarItemBasedOnType("Questions");
                _myTasksViewModel.CustomToolbarItemVisibility = false;
                LoggingManager.Exit();
            }
            catch (Exception e)
            {
                LoggingManager.Error(e);
            }
        }

        /// <summary>
        /// Opens the list of existing instances for an audit that does not need a room. Audits that
        /// need a room do nothing here, but the busy guard is still reset.
        /// </summary>
        private async void OnViewClicked(object sender, EventArgs e)
        {
            try
            {
                LoggingManager.Enter();
                // A second tap while an earlier one is still awaiting sees 1 and is ignored. This
                // stops duplicate pages from being pushed.
                if(_myTasksViewModel.BusyCounter == 0)
                {
                    _myTasksViewModel.BusyCounter = 1;

                    // The sender must be a Frame whose BindingContext is a GenericAuditsModel. Any
                    // other sender makes the cast throw, and the catch resets BusyCounter.
                    var selectedItem = (GenericAuditsModel)((Frame)sender).BindingContext;
                    if (selectedItem != null)
                    {
                        ApplicationContext.IsFromQuestionsPage = false;
                        if (!selectedItem.RequiresRoom)
                        {
                            // Online, the instance overview is refreshed from the server into
                            // local storage before it is read back. Offline, the local read below
                            // returns whatever was stored earlier.
                            if (NetworkConnectionIdentifier.NetworkConnectionStatus())
                            {
                                var auditInstances = await GenericAuditService.Instance.GetAuditInstancesByHomeAndAuditType(selectedItem.GenericAuditTypeId, ApplicationContext.CurrentHomeId);
                                if (auditInstances != null && auditInstances.Count > 0)
                                {
                                    await GenericAuditLocalServices.Instance.LocadAuditInstanceOverViewDetailsInLocal(auditInstances, selectedItem.GenericAuditTypeId);
                                }
                            }
                            var auditInstanceOveriewFromLocal = await GenericAuditLocalServices.Instance.GetAuditInstancesFromLocalByAuditTypeId(selectedItem.GenericAuditTypeId);
                            // This must run before the next line, which overwrites FrequencyPer
                            // with the formatted frequency. Swapping them would pass the formatted
                            // value into GetDueDateVisibility. A second View on the same item finds
                            // the sentence already in place and keeps the values set the first time.
                            if (selectedItem.FrequencyPer == null || !selectedItem.FrequencyPer.Contains(" "))
                            {
                                selectedItem.DuedateVisible = _myTasksViewModel.GetDueDateVisibility(selectedItem.FrequencyPer);
                                selectedItem.FrequencyPer = _myTasksViewModel.GetAuditFrequency(selectedItem.FrequencyPer, selectedItem.Frequency);
                            }
                            // Attaches the locally stored instances to the model, so
                            // ViewInstancesView receives them with the item.
                            selectedItem.AuditFullInstances = auditInstanceOveriewFromLocal;
                            Helper.NavigateTo(new ViewInstancesView(selectedItem, _myTasksViewModel.HomeId), Navigation);
                        }
                    }
                    _myTasksViewModel.BusyCounter = 0;
                }
                LoggingManager.Exit();
            }
            catch (Exception ex)
            {
                _myTasksViewModel.BusyCounter = 0;
                LoggingManager.Error(ex);
            }
        }

        /// <summary>
        /// Starts a new audit. Room-based audits go to the room flow. All other audits get a new
        /// instance, created on the server when online or locally when offline, and then open the
        /// first page that instance needs.
        /// </summary>
        private async void OnBeginAuditClicked(object sender, EventArgs e)
        {
            try
            {
                LoggingManager.Enter();
                // Cast before the busy check, so a bad sender throws even when a tap would
                // otherwise be ignored.
                var selectedAudit = (GenericAuditsModel)((Frame)sender).BindingContext;
                if (_myTasksViewModel.BusyCounter == 0)
                {
                    _myTasksViewModel.BusyCounter = 1;
                    if (selectedAudit != null)
                    {
                        // Stored globally before branching, so pages opened below can read the
                        // chosen audit from ApplicationContext.
                        ApplicationContext.CurrentGenericAuditsModel = selectedAudit;
                        if (selectedAudit.RequiresRoom)
                        {
                            if (NetworkConnectionIdentifier.NetworkConnectionStatus())
                            {
                                var auditInstances = await GenericAuditService.Instance.GetAuditInstancesByHomeAndAuditType(selectedAudit.GenericAuditTypeId, ApplicationContext.CurrentHomeId);
                                if (auditInstances != null && auditInstances.Count > 0)
                                {
                                    await GenericAuditLocalServices.Instance.LocadAuditInstanceOverViewDetailsInLocal(auditInstances, selectedAudit.GenericAuditTypeId);
                                }
                            }
                            // Room-based audits skip the time and permission checks below and open
                            // MattressAuditView directly, after refreshing the local instances
                            // when online.
                            Helper.NavigateTo(new MattressAuditView(selectedAudit), Navigation);
                        }
                        else
                        {
                            if(selectedAudit.IsTimeRestricted && !selectedAudit.CanConduct)
                            {
                                // Reset here because the return below skips the reset at the end
                                // of the busy block; without it, the page would ignore every later
                                // tap.
                                _myTasksViewModel.BusyCounter = 0;
                                await Helper.InformUser(selectedAudit.CanConductStr);
                                return;
                            }
                            if (NetworkConnectionIdentifier.NetworkConnectionStatus())
                            {
                                if (selectedAudit.IsAccessible)
                                {
                                    // The instance is created for the logged-in user and for the
                                    // view model's HomeId. The frequency is passed through from
                                    // the selected audit.
                                    var request = new CreateAuditInstanceRequestDto
                                    {
                                        CreatedByEmployeeId = ApplicationContext.CurrentLoggedInUsedId,
                                        GenericAuditTypeId = selectedAudit.GenericAuditTypeId,
                                        HomeId = _myTasksViewModel.HomeId,
                                        AuditHomeFrequency = selectedAudit.AuditHomeFrequency
                                    };
                                    var newAuditInstanceDetails = await GenericAuditService.Instance.CreateNewAuditInstanceFromMobile(request);

                                    if (newAuditInstanceDetails != null)
                                    {
                                        // The overview is awaited because the table query below
                                        // reads it back. The detailed question data is loaded by
                                        // Task.Run without being awaited, so navigation goes ahead
                                        // while it is still being written.
                                        await GenericAuditLocalServices.Instance.LoadInstanceToLocal(newAuditInstanceDetails.AuditInsatnceOverViewDetails, selectedAudit.GenericAuditTypeId);

                                        Task.Run(async () =>
                                        {
                                            await GenericAuditLocalServices.Instance.LoadAuditInstaceDetailsToLocal(newAuditInstanceDetails.AuditInstanceDetails);
                                        });

                                        // Reads back the overview row just stored to get its Guid
                                        // and audit type name. If no row matches, the
                                        // null-conditional operators leave both values null in the
                                        // model.
                                        var newAuditInstance = await LocalDatabaseService.Instance.GenericAuditInstanceOverViewTable.Where(x => x.AuditInstanceId == newAuditInstanceDetails.NewAuditInstanceId).FirstOrDefaultAsync();
                                        
                                        // An id of 0 means no instance to open, so the handler
                                        // only resets the busy guard and opens nothing.
                                        if (newAuditInstanceDetails.NewAuditInstanceId != 0)
                                        {
                                            var auditInstanceModel = new AuditInstanceModel
                                            {
                                                AuditInstanceId = newAuditInstanceDetails.NewAuditInstanceId,
                                                AuditInstanceGuid = newAuditInstance?.AuditInstanceGuid,
                                                AuditName = newAuditInstance?.AuditTypeName
                                            };

                                            // The first matching flag picks the page, in the order
                                            // resident, employee, date, then questions. For
                                            // example, details with RequiresResident and
                                            // RequiresDate both true open AuditResidentsView. The
                                            // date page is not reached from here.
                                            if (newAuditInstanceDetails.AuditInstanceDetails != null && newAuditInstanceDetails.AuditInstanceDetails.RequiresResident)
                                            {
                                                await Helper.NavigateToAsync(new AuditResidentsView(auditInstanceModel, selectedAudit), Navigation);
                                            }
                                            else if (newAuditInstanceDetails.AuditInstanceDetails != null && newAuditInstanceDetails.AuditInstanceDetails.RequiresEmployee)
                                            {
                                                await Helper.NavigateToAsync(new AuditEmployeesView(auditInstanceModel, selectedAudit), Navigation);
                                            }
                                            else if (newAuditInstanceDetails.AuditInstanceDetails != null && newAuditInstanceDetails.AuditInstanceDetails.RequiresDate)
                                            {
                                                await Helper.NavigateToAsync(new RequiresDateView(selectedAudit.AuditName, auditInstanceModel, selectedAudit, _myTasksViewModel.HomeId, true), Navigation);
                                            }
                                            else if (newAuditInstanceDetails.AuditInstanceDetails != null)
                                            {
                                                // With none of the three flags set, the questions
                                                // page opens straight away, as long as details were
                                                // returned.
                                                await Helper.NavigateToAsync(new QuestionDetailsWithSectionsView(selectedAudit.AuditName, auditInstanceModel, selectedAudit, _myTasksViewModel.HomeId, true), Navigation);
                                            }
                                        }
                                    }
                                }
                                else
                                {
                                    await Helper.ShowToasterNotification("Information", "You do not have permissions");
                                }
                            }
                            else
                            {
                                // Offline, the instance exists only locally. The model carries
                                // just the Guid and the audit name, with no server id.
                                if (selectedAudit.IsAccessible)
                                {
                                    var auditInstanceGuid = await GenericAuidtInstanceLocalService.Instance.CreateNewAuditInstanceInLocal(selectedAudit.GenericAuditTypeId);
                                    // An empty or whitespace Guid means the local create produced
                                    // nothing, so the page does not navigate.
                                    if (!string.IsNullOrWhiteSpace(auditInstanceGuid))
                                    {
                                        var auditInstance = new AuditInstanceModel
                                        {
                                            AuditInstanceGuid = auditInstanceGuid,
                                            AuditName = selectedAudit.AuditName
                                        };
                                        // The flags that choose the next page come from local
                                        // storage here, in the same order as the online branch.
                                        var auditInstanceDetails = await GenericAuditLocalServices.Instance.GetAuditInstanceDetailsFromLocal(auditInstance.AuditInstanceGuid);

                                        if (auditInstanceDetails.RequiresResident)
                                        {
                                            await Helper.NavigateToAsync(new AuditResidentsView(auditInstance, selectedAudit), Navigation);
                                        }
                                        else if (auditInstanceDetails.RequiresEmployee)
                                        {
                                            await Helper.NavigateToAsync(new AuditEmployeesView(auditInstance, selectedAudit), Navigation);
                                        }
                                        else if (auditInstanceDetails.RequiresDate)
                                        {
                                            await Helper.NavigateToAsync(new RequiresDateView(selectedAudit.AuditName, auditInstance, selectedAudit, _myTasksViewModel.HomeId, true), Navigation);
                                        }
                                        else if (auditInstanceDetails != null)
                                        {
                                            await Helper.NavigateToAsync(new QuestionDetailsWithSectionsView(selectedAudit.AuditName, auditInstance, selectedAudit, _myTasksViewModel.HomeId, true), Navigation);
                                        }
                                    }
                                }
                                else
                                {
                                    await Helper.ShowToasterNotification("Information", "You do not have permissions");
                                }
                            }
                        }
                    }
                    // Reached after every branch inside the guard except the time-restricted
                    // return, which resets the guard itself.
                    _myTasksViewModel.BusyCounter = 0;
                }
                LoggingManager.Exit();
            }
            catch (Exception ex)
            {
                // Also reset on failure, so one exception does not leave the page ignoring all
                // later View and Begin taps.
                _myTasksViewModel.BusyCounter = 0;
                LoggingManager.Error(ex);
            }
        }

        private async void OnRoomSelectedClicked(object sender, EventArgs e)
        {
            try
            {
                LoggingManager.Enter();
                LoggingManager.Exit();
            }
            catch (Exception ex)
            {
                LoggingManager.Error(ex);
            }
        }

        private void FolderSelection_Unfocused(object sender, FocusEventArgs e)
        {
            try
            {
                // The "as" cast gives null when the picker has no AuditFolder selected. Reading
                // Name then throws, and the catch below logs the exception.
                AuditFolder selectedFilter = FolderSelectionPicker.SelectedItem as AuditFolder;
                if(!string.IsNullOrEmpty(selectedFilter.Name))
                {
                    string.IsNullOrWhiteSpace(selectedFilter.Name);
                }
            }
            catch (Exception ex)
            {
                LoggingManager.Error(ex);
            }
        }
    }
}
