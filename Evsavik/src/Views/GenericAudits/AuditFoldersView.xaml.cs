/*
 * Code-behind for a page that lists generic audit types for the current home and handles two user
 * actions on that list. Tapping a row stores the chosen audit in ApplicationContext and, for
 * audits that need no room, opens that audit's instance history, while tapping a room audit only
 * clears the selection. The begin button creates a new audit instance and then opens the
 * residents, employees, date or tabbed question page, depending on the instance's requirement
 * flags. When the network is up the instance is created on the server and cached locally; when
 * offline it is created in the local store. For room audits the button refreshes the cached room
 * instances when online and opens the mattress audit page, and both handlers raise and reset
 * BusyCounter on the page's AuditsAndActionsViewModel.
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
using Evsavik.Services;
using Evsavik.Services.Local.AuditLocalServices;
using Evsavik.ViewModel.GenericAudits;
using Evsavik.Views.Audit;
using Xamarin.Forms;

namespace Evsavik.Views.GenericAudits
{
    public partial class AuditFoldersView : ContentPage
    {
        #region Instances

        /// <summary>
        /// Page view model, read again from BindingContext at the start of each handler; the
        /// finally blocks reset its BusyCounter, so every handler must assign it before doing any
        /// work.
        /// </summary>
        private AuditsAndActionsViewModel _auditsAndActionsViewModel;

        #endregion

        #region Constructor

        /// <summary>
        /// Initializes a new instance of the <see cref="AuditFoldersView"/> class.
        /// </summary>
        public AuditFoldersView()
        {
            // Any exception thrown while loading the XAML is logged and swallowed, so the
            // constructor always returns a page object, which may then be missing its controls.
            try
            {
                LoggingManager.Enter("AuditFoldersView-Constructor", "AuditFoldersView");
                InitializeComponent();
                LoggingManager.Exit("AuditFoldersView-Constructor", "AuditFoldersView");
            }
            catch (Exception ex)
            {
                LoggingManager.Error(ex);
            }
        }

        #endregion

        #region Events

        /// <summary>
        /// Called when an audit is selected.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The e.</param>
        private async void OnAuditSelected(object sender, SelectedItemChangedEventArgs e)
        {
            try
            {
                LoggingManager.Enter("OnHomeSelected");
                // The `as` cast yields null for rows that are not GenericAuditsModel and for the
                // cleared selection, and a null row skips straight to clearing the selection.
                var selectedHome = ((ListView)sender).SelectedItem as GenericAuditsModel;

                // Clearing SelectedItem below raises this handler again with a null item, and this
                // check makes that second call do nothing but clear the selection again.
                if (selectedHome != null)
                {
                    // Refreshed from BindingContext on each tap, so the handler always works
                    // against the view model currently bound to the page.
                    _auditsAndActionsViewModel = BindingContext as AuditsAndActionsViewModel;

                    // Resets the app-wide questions-page flag and records the tapped audit as the
                    // current generic audit before any navigation happens.
                    ApplicationContext.IsFromQuestionsPage = false;
                    ApplicationContext.CurrentGenericAuditsModel = selectedHome;

                    // Room audits are not opened from a row tap; they go through the room path of
                    // OnBeginAuditClicked.
                    if (!selectedHome.RequiresRoom)
                    {
                        // The action is set to "Audit history" right here, so for an audit that
                        // needs no room the tap ends in the history branch below.
                        var selectedAction = "Audit history";
                        if (selectedAction == "Create new")
                        {
                             _auditsAndActionsViewModel.BusyCounter = 1;
                                if (selectedHome.CanConduct)
                                {
                                    if (NetworkConnectionIdentifier.NetworkConnectionStatus())
                                    {
                                        if (selectedHome.IsAccessible)
                                        {
                                            var createNewAudit = new CreateAuditInstanceRequestDto
                                            {
                                                CreatedByEmployeeId = ApplicationContext.CurrentLoggedInUsedId,
                                                GenericAuditTypeId = selectedHome.GenericAuditTypeId,
                                                HomeId = ApplicationContext.CurrentHomeId,
                                                AuditHomeFrequency = selectedHome.AuditHomeFrequency
                                            };

                                            var newAuditInstanceDetails =
                                                await GenericAuditService.Instance.CreateNewAuditInstanceFromMobile(
                                                    createNewAudit);
                                            if (newAuditInstanceDetails != null)
                                            {
                                                await GenericAuditLocalServices.Instance.LoadInstanceToLocal(
                                                    newAuditInstanceDetails.AuditInsatnceOverViewDetails,
                                                    selectedHome.GenericAuditTypeId);
                                                Task.Run(async () =>
                                                {
                                                    try
                                                    {
                                                        await GenericAuditLocalServices.Instance.LoadAuditInstaceDetailsToLocal(newAuditInstanceDetails.AuditInstanceDetails);
                                                    }
                                                    catch (Exception ex)
                                                    {
                                                        LoggingManager.Error(ex);
                                                    }
                                                });
                                                var createNewAuduit = await LocalDatabaseService.Instance
                                                     .GenericAuditInstanceOverViewTable
                                                     .Where(x => x.AuditInstanceId ==
                                                                 newAuditInstanceDetails.NewAuditInstanceId)
                                                     .FirstOrDefaultAsync();
                                                if (newAuditInstanceDetails.NewAuditInstanceId != 0)
                                                {
                                                    var audit = new AuditInstanceModel
                                                    {
                                                        AuditInstanceId = newAuditInstanceDetails.NewAuditInstanceId,
                                                        AuditInstanceGuid = createNewAuduit?.AuditInstanceGuid,
                                                        AuditName = createNewAuduit?.AuditTypeName,
                                                    };

                                                    if (newAuditInstanceDetails.AuditInstanceDetails != null && newAuditInstanceDetails.AuditInstanceDetails.RequiresResident)
                                                    {
                                                        await Helper.NavigateToAsync(new AuditResidentsView(audit, selectedHome), Navigation);
                                                    }
                                                    else if (newAuditInstanceDetails.AuditInstanceDetails != null && newAuditInstanceDetails.AuditInstanceDetails.RequiresEmployee)
                                                    {
                                                        await Helper.NavigateToAsync(new AuditEmployeesView(audit, selectedHome), Navigation);
                                                    }
                                                    else if (newAuditInstanceDetails.AuditInstanceDetails != null && newAuditInstanceDetails.AuditInstanceDetails.RequiresDate)
                                                    {
                                                        await Helper.NavigateToAsync(
                                                            new RequiresDateView(selectedHome.AuditName, audit, selectedHome,
                                                                ApplicationContext.CurrentHomeId, true),
                                                            Navigation);
                                                    }
                                                    else if (newAuditInstanceDetails.AuditInstanceDetails != null)
                                                    {
                                                        await Helper.NavigateToAsync(
                                                            new CustomTabbedPageView(selectedHome.AuditName, audit, selectedHome,
                                                                ApplicationContext.CurrentHomeId, false), Navigation);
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
                                        if (selectedHome.IsAccessible)
                                        {
                                            var auditInstanceGuid =
                                                await GenericAuidtInstanceLocalService.Instance
                                                    .CreateNewAuditInstanceInLocal(selectedHome.GenericAuditTypeId,
                                                        null, null);
                                            if (!string.IsNullOrWhiteSpace(auditInstanceGuid))
                                            {
                                                var audit = new AuditInstanceModel
                                                {
                                                    AuditInstanceGuid = auditInstanceGuid,
                                                    AuditName = selectedHome.AuditName,
                                                };
                                                var isAuditRequiredResidents = await GenericAuditLocalServices.Instance
                                                    .GetAuditInstanceDetailsFromLocal(audit.AuditInstanceGuid);
                                                if (isAuditRequiredResidents.RequiresResident)
                                                {
                                                    await Helper.NavigateToAsync(new AuditResidentsView(audit, selectedHome), Navigation);
                                                }
                                                else if (isAuditRequiredResidents.RequiresEmployee)
                                                {
                                                    await Helper.NavigateToAsync(new AuditEmployeesView(audit, selectedHome), Navigation);
                                                }
                                                else if (isAuditRequiredResidents.RequiresDate)
                                                {
                                                    await Helper.NavigateToAsync(
                                                        new RequiresDateView(selectedHome.AuditName, audit, selectedHome,
                                                            ApplicationContext.CurrentHomeId, true),
                                                        Navigation);
                                                }
                                                else if (isAuditRequiredResidents != null)
                                                {
                                                    await Helper.NavigateToAsync(
                                                        new CustomTabbedPageView(selectedHome.AuditName, audit, selectedHome,
                                                            ApplicationContext.CurrentHomeId, false), Navigation);
                                                }
                                            }
                                        }
                                        else
                                        {
                                            await Helper.ShowToasterNotification("Information",
                                                "You do not have permissions");
                                        }
                                    }
                                }
                                else
                                {
                                    _auditsAndActionsViewModel.BusyCounter = 0;
                                    await Helper.InformUser(selectedHome.CanConductStr);
                                    ((ListView)sender).SelectedItem = null;
                                    return;
                                }
                        }
                        else if (selectedAction == "View details")
                        {
                            if (_auditsAndActionsViewModel != null)
                            {
                                _auditsAndActionsViewModel.AuditName = selectedHome.AuditName;
                                _auditsAndActionsViewModel.DueDate = !string.IsNullOrWhiteSpace(selectedHome.DueDate)
                                    ? selectedHome.DueDate
                                    : "Not provided";
                                _auditsAndActionsViewModel.ToDoAuditsCount = selectedHome.ToDo.ToString();
                                _auditsAndActionsViewModel.CompletedAuditsCount = selectedHome.Completed.ToString();
                                _auditsAndActionsViewModel.AuditDetailsVisibility = true;
                            }
                        }
                        else if (selectedAction == "Audit history")
                        {
                            // Opens the list of existing instances for this audit type in the
                            // current home.
                            await Helper.NavigateToAsync(new ViewInstancesView(selectedHome, ApplicationContext.CurrentHomeId, false), Navigation);
                        }
                    }
                    else
                    {
                        ((ListView)sender).SelectedItem = null;
                        // Room audits clear the selection and leave here, so the closing Exit log
                        // call is not reached on this path, although the finally block still runs.
                        return;
                    }
                }

                ((ListView)sender).SelectedItem = null;
                LoggingManager.Exit("OnHomeSelected");
            }
            catch (Exception ex)
            {
                // Errors are logged rather than rethrown, because an exception escaping an async
                // void handler would not be caught anywhere else.
                LoggingManager.Error(ex);
            }
            finally
            {
                // Runs on every exit path, including the early returns, so the busy indicator is
                // always cleared when the handler finishes.
                _auditsAndActionsViewModel.BusyCounter = 0;
            }
        }

        /// <summary>
        /// Handles the begin button inside a list row: it creates a new instance of that row's
        /// audit type and sends the user to the first page that instance needs.
        /// </summary>
        private async void OnBeginAuditClicked(object sender, EventArgs e)
        {
            try
            {
                LoggingManager.Enter("OnBeginAuditClicked");
                // The button is a Frame whose BindingContext is its row's audit; any other binding
                // makes the direct cast throw, and the catch block logs it.
                var selectedHome = (GenericAuditsModel)((Frame)sender).BindingContext;

                _auditsAndActionsViewModel = BindingContext as AuditsAndActionsViewModel;

                // Sets the same app-wide state as a row tap so that later pages see the audit
                // being started.
                ApplicationContext.IsFromQuestionsPage = false;
                ApplicationContext.CurrentGenericAuditsModel = selectedHome;

                // Audits that need no room take the instance-creation path; room audits take the
                // else branch near the end.
                if (!selectedHome.RequiresRoom)
                {
                    // Marks the page busy for the remote or local creation work that follows.
                    _auditsAndActionsViewModel.BusyCounter = 1;

                    if (selectedHome.CanConduct)
                    {
                        // Both the audit's own IsAccessible flag and the user's
                        // "ConductOrEditAudit" feature permission are required; because of
                        // short-circuiting, the permission service is called only when
                        // IsAccessible is true.
                        if (selectedHome.IsAccessible && await PermissionsService.Instance.IsUserAccessableToTheFeature("ConductOrEditAudit"))
                        {
                            // Online, the instance is created on the server and copied into local
                            // storage; offline, it is created only in local storage.
                            if (NetworkConnectionIdentifier.NetworkConnectionStatus())
                            {
                                // Request carrying the logged-in employee, audit type, current
                                // home and the audit's home frequency.
                                var createNewAudit = new CreateAuditInstanceRequestDto
                                {
                                    CreatedByEmployeeId = ApplicationContext.CurrentLoggedInUsedId,
                                    GenericAuditTypeId = selectedHome.GenericAuditTypeId,
                                    HomeId = ApplicationContext.CurrentHomeId,
                                    AuditHomeFrequency = selectedHome.AuditHomeFrequency
                                };

                                var newAuditInstanceDetails = await GenericAuditService.Instance.CreateNewAuditInstanceFromMobile(createNewAudit);
                                // A null response ends the flow silently, with no navigation and
                                // no message, and the finally block clears the busy state.
                                if (newAuditInstanceDetails != null)
                                {
                                    // Awaited before the lookup below, so that the instance's
                                    // overview details are stored before the local overview table
                                    // is queried.
                                    await GenericAuditLocalServices.Instance.LoadInstanceToLocal(newAuditInstanceDetails.AuditInsatnceOverViewDetails, selectedHome.GenericAuditTypeId);
                                    // Loads the full instance details in the background without
                                    // awaiting them, so navigation is not delayed; exceptions are
                                    // caught and logged inside because nothing observes this task.
                                    Task.Run(async () =>
                                    {
                                        try
                                        {
                                            await GenericAuditLocalServices.Instance.LoadAuditInstaceDetailsToLocal(newAuditInstanceDetails.AuditInstanceDetails);
                                        }
                                        catch (Exception ex)
                                        {
                                            LoggingManager.Error(ex);
                                        }
                                    });
                                    // Looks up the local overview row for the new instance id; if
                                    // no row is found, the guid and name below stay null through
                                    // the ?. operators.
                                    var createNewAuduit = await LocalDatabaseService.Instance.GenericAuditInstanceOverViewTable.Where(x => x.AuditInstanceId == newAuditInstanceDetails.NewAuditInstanceId).FirstOrDefaultAsync();
                                    // An id of 0 is taken to mean no instance was created, so no
                                    // page is opened.
                                    if (newAuditInstanceDetails.NewAuditInstanceId != 0)
                                    {
                                        var audit = new AuditInstanceModel
                                        {
                                            AuditInstanceId = newAuditInstanceDetails.NewAuditInstanceId,
                                            AuditInstanceGuid = createNewAuduit?.AuditInstanceGuid,
                                            AuditName = createNewAuduit?.AuditTypeName,
                                        };

                                        // The first true flag wins: residents, then employees,
                                        // then date, otherwise the tabbed question page; if
                                        // AuditInstanceDetails is null no page is opened.
                                        if (newAuditInstanceDetails.AuditInstanceDetails != null && newAuditInstanceDetails.AuditInstanceDetails.RequiresResident)
                                        {
                                            await Helper.NavigateToAsync(new AuditResidentsView(audit, selectedHome), Navigation);
                                        }
                                        else if (newAuditInstanceDetails.AuditInstanceDetails != null && newAuditInstanceDetails.AuditInstanceDetails.RequiresEmployee)
                                        {
                                            await Helper.NavigateToAsync(new AuditEmployeesView(audit, selectedHome), Navigation);
                                        }
                                        else if (newAuditInstanceDetails.AuditInstanceDetails != null && newAuditInstanceDetails.AuditInstanceDetails.RequiresDate)
                                        {
                                            // RequiresDateView gets true as its last argument,
                                            // where CustomTabbedPageView below gets false.
                                            await Helper.NavigateToAsync(new RequiresDateView(selectedHome.AuditName, audit, selectedHome, ApplicationContext.CurrentHomeId, true), Navigation);
                                        }
                                        else if (newAuditInstanceDetails.AuditInstanceDetails != null)
                                        {
                                            await Helper.NavigateToAsync(new CustomTabbedPageView(selectedHome.AuditName, audit, selectedHome, ApplicationContext.CurrentHomeId,
                                                false), Navigation);
                                        }
                                    }
                                }
                            }
                            else
                            {
                                // Creates the instance locally, passing null for both trailing
                                // arguments, and returns its guid; a blank guid means the local
                                // creation produced nothing and no page opens.
                                var auditInstanceGuid = await GenericAuidtInstanceLocalService.Instance.CreateNewAuditInstanceInLocal(selectedHome.GenericAuditTypeId, null, null);
                                if (!string.IsNullOrWhiteSpace(auditInstanceGuid))
                                {
                                    // An offline instance has no server id yet, so it is
                                    // identified only by its local guid and takes its name from
                                    // the audit type.
                                    var audit = new AuditInstanceModel
                                    {
                                        AuditInstanceGuid = auditInstanceGuid,
                                        AuditName = selectedHome.AuditName,
                                    };
                                    // Reads the requirement flags for the new local instance and
                                    // uses them in the same priority order as the online path.
                                    var isAuditRequiredResidents = await GenericAuditLocalServices.Instance.GetAuditInstanceDetailsFromLocal(audit.AuditInstanceGuid);
                                    if (isAuditRequiredResidents.RequiresResident)
                                    {
                                        await Helper.NavigateToAsync(new AuditResidentsView(audit, selectedHome), Navigation);
                                    }
                                    else if (isAuditRequiredResidents.RequiresEmployee)
                                    {
                                        await Helper.NavigateToAsync(new AuditEmployeesView(audit, selectedHome), Navigation);
                                    }
                                    else if (isAuditRequiredResidents.RequiresDate)
                                    {
                                        await Helper.NavigateToAsync(new RequiresDateView(selectedHome.AuditName, audit, selectedHome, ApplicationContext.CurrentHomeId, true), Navigation);
                                    }
                                    else if (isAuditRequiredResidents != null)
                                    {
                                        await Helper.NavigateToAsync(new CustomTabbedPageView(selectedHome.AuditName, audit, selectedHome, ApplicationContext.CurrentHomeId, false), Navigation);
                                    }
                                }
                            }
                        }
                        else
                        {
                            // The busy state is cleared before the toast, so the indicator does
                            // not stay up while the message shows.
                            _auditsAndActionsViewModel.BusyCounter = 0;
                            await Helper.ShowToasterNotification("Information", "You do not have permissions");
                        }
                    }
                    else
                    {
                        // The audit cannot be conducted now, so CanConductStr, the reason text
                        // supplied with the audit, is shown to the user and the handler returns.
                        _auditsAndActionsViewModel.BusyCounter = 0;
                        await Helper.InformUser(selectedHome.CanConductStr);
                        return;
                    }
                }
                else
                {
                    // Room audit path: the page is marked busy while room instances are optionally
                    // refreshed.
                    _auditsAndActionsViewModel.BusyCounter = 1;
                    // Online, the room instances for this audit type and home are fetched and
                    // cached; offline, the refresh is skipped and navigation still happens.
                    if (NetworkConnectionIdentifier.NetworkConnectionStatus())
                    {
                        var rooms = await GenericAuditService.Instance.GetAuditInstancesByHomeAndAuditType(selectedHome.GenericAuditTypeId, ApplicationContext.CurrentHomeId);
                        // A null or empty result leaves the local cache untouched.
                        if (rooms != null && rooms.Count > 0)
                        {
                            await GenericAuditLocalServices.Instance.LocadAuditInstanceOverViewDetailsInLocal(rooms, selectedHome.GenericAuditTypeId);
                        }
                    }

                    // Opens the mattress audit page for the selected audit, whether or not the
                    // refresh above ran.
                    Helper.NavigateTo(new MattressAuditView(selectedHome), Navigation);
                    _auditsAndActionsViewModel.BusyCounter = 0;
                }

                LoggingManager.Exit("OnBeginAuditClicked");
            }
            catch (Exception ex)
            {
                // Cleared here and again in finally; either reset is enough, because finally runs
                // after this catch block.
                _auditsAndActionsViewModel.BusyCounter = 0;
                LoggingManager.Error(ex);
            }
            finally
            {
                // Runs after every path, including the early return when the audit cannot be
                // conducted, so the page never stays busy.
                _auditsAndActionsViewModel.BusyCounter = 0;
            }
        }

        #endregion
    }
}
