/*
 * Handles taps on a page that lists audit frequency rows and on four status shortcuts. When a row
 * is tapped, its GenericAuditHomeFrequencyModel is copied into a GenericAuditsModel and stored in
 * ApplicationContext. The page then opens either the mattress audit view, when the row requires a
 * room, or the audit instance history view. Each status handler makes one of the view model's four
 * status flags true, checks only the matching entry in FiltersList[1], and reloads the list
 * through LoadAuditList. All handlers share the _auditsAndActionsViewModel field, which they
 * re-read from BindingContext before use.
 */
using System;
using Evsavik.Helpers;
using Evsavik.Models;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Evsavik.Services;
using Evsavik.Controls;
using Evsavik.Dtos;
using Evsavik.ViewModel.GenericAudits;
using Evsavik.Services.Local.AuditLocalServices;
using Evsavik.Models.Audit;
using Evsavik.Views.Audit;
using Evsavik.Views.GenericAudits;
using Evsavik.Dal;
using System.Collections.Generic;
using Evsavik.Dtos.Audits;
using System.Linq;
using System.Threading.Tasks;

namespace Evsavik.Views.GenericAuditsDashboard
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class GenericAuditsDashboardView : ContentPage
    {
        /// <summary>
        /// Cached view model, taken from BindingContext by a cast. It is null whenever
        /// BindingContext is not an AuditsAndActionsViewModel. It is refreshed in OnAuditSelected
        /// and in SetBindingContext, so later changes to BindingContext are picked up.
        /// </summary>
        AuditsAndActionsViewModel _auditsAndActionsViewModel;

        public GenericAuditsDashboardView()
        {
            // InitializeComponent runs before the cast, so any BindingContext it assigns is
            // already in place when the field is read.
            InitializeComponent();
            // The "as" cast yields null rather than throwing when the context is missing or of
            // another type.
            _auditsAndActionsViewModel = BindingContext as AuditsAndActionsViewModel;
        }

        /// <summary>
        /// ItemSelected handler for the audit list. Every path, including a caught exception, ends
        /// in the finally block, which resets BusyCounter to 0 when a view model is present.
        /// </summary>
        async void OnAuditSelected(object sender, SelectedItemChangedEventArgs e)
        {
            try
            {
                // Logged with the label "OnHomeSelected"; the matching Exit call is reached only
                // when the method falls through to the end, not on the room-required return or
                // after an exception.
                LoggingManager.Enter("OnHomeSelected", null);

                // The pattern test skips any selection that is null or of another type; execution
                // then goes straight to clearing the selection. This also covers the second
                // ItemSelected event that Xamarin.Forms raises when the selection is set to null.
                if (((ListView)sender).SelectedItem is GenericAuditHomeFrequencyModel selectedAuditHome)
                {
                    // Builds a GenericAuditsModel from the tapped row; see the conversion method
                    // below for how each field is mapped.
                    GenericAuditsModel genericAuditHomeFrequencyModelT = ConvertGenericAuditHomeFrequencyModelToGenericAuditModel(selectedAuditHome);

                    if (genericAuditHomeFrequencyModelT != null)
                    {
                        // Re-read here so that a BindingContext assigned after construction is
                        // still used by the branches below.
                        _auditsAndActionsViewModel = BindingContext as AuditsAndActionsViewModel;
                        // Shared application state is set before any navigation, so the chosen
                        // audit is already in place when the next page is pushed.
                        ApplicationContext.IsFromQuestionsPage = false;

                        ApplicationContext.CurrentGenericAuditsModel = genericAuditHomeFrequencyModelT;

                        // Rows that require a room take the else branch and go to
                        // MattressAuditView. All other rows take the option dispatch below.
                        if (!genericAuditHomeFrequencyModelT.RequiresRoom)
                        {
                            var option = "Audit history";
                            if (option == "Create new")
                            {
                                if (_auditsAndActionsViewModel != null)
                                {
                                    _auditsAndActionsViewModel.BusyCounter = 1;
                                    if (!genericAuditHomeFrequencyModelT.CanConduct)
                                    {
                                        _auditsAndActionsViewModel.BusyCounter = 0;
                                        await Helper.InformUser(genericAuditHomeFrequencyModelT.CanConductStr);
                                        ((ListView)sender).SelectedItem = null;
                                        return;
                                    }
                                }

                                if (NetworkConnectionIdentifier.NetworkConnectionStatus())
                                {
                                    if (genericAuditHomeFrequencyModelT.IsAccessible)
                                    {
                                        CreateAuditInstanceRequestDto createAuditInstanceRequestDto = new CreateAuditInstanceRequestDto
                                        {
                                            CreatedByEmployeeId = ApplicationContext.CurrentLoggedInUsedId,
                                            GenericAuditTypeId = genericAuditHomeFrequencyModelT.GenericAuditTypeId,
                                            HomeId = ApplicationContext.CurrentHomeId,
                                            AuditHomeFrequency = genericAuditHomeFrequencyModelT.AuditHomeFrequency
                                        };

                                        CreateNewAuditInstanceDetailsDto createNewAuditInstanceDetailsDto = await GenericAuditService.Instance.CreateNewAuditInstanceFromMobile(createAuditInstanceRequestDto);

                                        if (createNewAuditInstanceDetailsDto != null)
                                        {
                                            await Services.Local.AuditLocalServices.GenericAuditLocalServices.Instance.LoadInstanceToLocal(createNewAuditInstanceDetailsDto.AuditInsatnceOverViewDetails, genericAuditHomeFrequencyModelT.GenericAuditTypeId);
                                            _ = Task.Run(async () =>
                                             {
                                                 try
                                                 {
                                                     await Services.Local.AuditLocalServices.GenericAuditLocalServices.Instance.LoadAuditInstaceDetailsToLocal(createNewAuditInstanceDetailsDto.AuditInstanceDetails);
                                                 }
                                                 catch (Exception exception)
                                                 {
                                                     LoggingManager.Error(exception);
                                                 }
                                             });

                                            var auditInstanceEntity = await LocalDatabaseService.Instance.GenericAuditInstanceOverViewTable.Where(x => x.AuditInstanceId == createNewAuditInstanceDetailsDto.NewAuditInstanceId).FirstOrDefaultAsync();
                                            if (createNewAuditInstanceDetailsDto.NewAuditInstanceId != 0)
                                            {
                                                AuditInstanceModel auditInstanceModel = new AuditInstanceModel
                                                {
                                                    AuditInstanceId = createNewAuditInstanceDetailsDto.NewAuditInstanceId,
                                                    AuditInstanceGuid = auditInstanceEntity?.AuditInstanceGuid,
                                                    AuditName = auditInstanceEntity?.AuditTypeName
                                                };
                                                if (createNewAuditInstanceDetailsDto.AuditInstanceDetails != null && createNewAuditInstanceDetailsDto.AuditInstanceDetails.RequiresResident)
                                                {
                                                    await Helper.NavigateToAsync(new AuditResidentsView(auditInstanceModel, genericAuditHomeFrequencyModelT), Navigation);
                                                }
                                                else if (createNewAuditInstanceDetailsDto.AuditInstanceDetails != null && createNewAuditInstanceDetailsDto.AuditInstanceDetails.RequiresEmployee)
                                                {
                                                    await Helper.NavigateToAsync(new AuditEmployeesView(auditInstanceModel, genericAuditHomeFrequencyModelT), Navigation);
                                                }
                                                else if (createNewAuditInstanceDetailsDto.AuditInstanceDetails != null && createNewAuditInstanceDetailsDto.AuditInstanceDetails.RequiresDate)
                                                {
                                                    await Helper.NavigateToAsync(new RequiresDateView(genericAuditHomeFrequencyModelT.AuditName, auditInstanceModel, genericAuditHomeFrequencyModelT, ApplicationContext.CurrentHomeId, true), Navigation);
                                                }
                                                else if (createNewAuditInstanceDetailsDto.AuditInstanceDetails != null)
                                                {
                                                    await Helper.NavigateToAsync(new CustomTabbedPageView(genericAuditHomeFrequencyModelT.AuditName, auditInstanceModel, genericAuditHomeFrequencyModelT, ApplicationContext.CurrentHomeId, false), Navigation);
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
                                    if (genericAuditHomeFrequencyModelT.IsAccessible)
                                    {
                                        var auditInstanceGuid = await GenericAuidtInstanceLocalService.Instance.CreateNewAuditInstanceInLocal(genericAuditHomeFrequencyModelT.GenericAuditTypeId, null, null);


                                        if (!string.IsNullOrWhiteSpace(auditInstanceGuid))
                                        {
                                            var auditInstanceModel = new AuditInstanceModel
                                            {
                                                AuditInstanceGuid = auditInstanceGuid,
                                                AuditName = genericAuditHomeFrequencyModelT.AuditName
                                            };

                                            AuditInstanceDetailsDto auditInstanceDetailsDto = await GenericAuditLocalServices.Instance.GetAuditInstanceDetailsFromLocal(auditInstanceModel.AuditInstanceGuid);
                                            if (auditInstanceDetailsDto != null)
                                            {
                                                if (auditInstanceDetailsDto.RequiresResident)
                                                {
                                                    await Helper.NavigateToAsync(new AuditResidentsView(auditInstanceModel, genericAuditHomeFrequencyModelT), Navigation);
                                                }
                                                else if (auditInstanceDetailsDto.RequiresEmployee)
                                                {
                                                    await Helper.NavigateToAsync(new AuditEmployeesView(auditInstanceModel, genericAuditHomeFrequencyModelT), Navigation);
                                                }
                                                else if (auditInstanceDetailsDto.RequiresDate)
                                                {
                                                    await Helper.NavigateToAsync(new RequiresDateView(genericAuditHomeFrequencyModelT.AuditName, auditInstanceModel, genericAuditHomeFrequencyModelT, ApplicationContext.CurrentHomeId, true), Navigation);
                                                }
                                                else
                                                {
                                                    await Helper.NavigateToAsync(new CustomTabbedPageView(genericAuditHomeFrequencyModelT.AuditName, auditInstanceModel, genericAuditHomeFrequencyModelT, ApplicationContext.CurrentHomeId, false), Navigation);
                                                }
                                            }
                                        }

                                    }
                                    else
                                    {
                                        await Helper.ShowToasterNotification("Information", "You do not have permissions");
                                    }

                                }
                            }
                            else if (option == "View details")
                            {
                                if (_auditsAndActionsViewModel != null)
                                {
                                    _auditsAndActionsViewModel.AuditName = genericAuditHomeFrequencyModelT.AuditName;
                                    _auditsAndActionsViewModel.DueDate = !string.IsNullOrWhiteSpace(genericAuditHomeFrequencyModelT.DueDate) ? genericAuditHomeFrequencyModelT.DueDate : "Not provided";
                                    _auditsAndActionsViewModel.ToDoAuditsCount = genericAuditHomeFrequencyModelT.ToDo.ToString();
                                    _auditsAndActionsViewModel.CompletedAuditsCount = genericAuditHomeFrequencyModelT.Completed.ToString();
                                    _auditsAndActionsViewModel.AuditDetailsVisibility = true;
                                }
                            }
                            else if (option == "Audit history")
                            {
                                // Opens the history of instances for the selected audit in the
                                // current home, taken from ApplicationContext.CurrentHomeId.
                                await Helper.NavigateToAsync(new ViewInstancesView(genericAuditHomeFrequencyModelT, ApplicationContext.CurrentHomeId, false), Navigation);
                            }
                        }
                        else
                        {
                            // NavigateTo is not awaited here, unlike the NavigateToAsync calls
                            // elsewhere in this handler.
                            Helper.NavigateTo(new MattressAuditView(genericAuditHomeFrequencyModelT), Navigation);
                            ((ListView)sender).SelectedItem = null;
                            // Returning still runs the finally block, so BusyCounter is reset, but
                            // LoggingManager.Exit is not called.
                            return;
                        }
                    }
                }
                ((ListView)sender).SelectedItem = null;
                LoggingManager.Exit("OnHomeSelected", null);
            }
            catch (Exception ex)
            {
                // Any failure in conversion, lookup or navigation is logged and not rethrown. This
                // matters because an exception escaping an async void handler cannot be caught by
                // its caller.
                LoggingManager.Error(ex);
            }
            finally
            {
                // The guard matters here because the field can be null when BindingContext is not
                // the expected view model.
                if (_auditsAndActionsViewModel != null)
                    _auditsAndActionsViewModel.BusyCounter = 0;
            }
        }

        /// <summary>
        /// Copies a tapped list row into the GenericAuditsModel shape. It also nests a full
        /// AuditHomeFrequency inside that model, built from the same row.
        /// </summary>
        GenericAuditsModel ConvertGenericAuditHomeFrequencyModelToGenericAuditModel(GenericAuditHomeFrequencyModel genericAuditHomeFrequencyModel)
        {
            GenericAuditsModel genericAuditsModel = new GenericAuditsModel
            {
                AuditName = genericAuditHomeFrequencyModel.Title,
                Completed = genericAuditHomeFrequencyModel.CompletedCount,
                DueDate = genericAuditHomeFrequencyModel.DueDate != null ? Convert.ToDateTime(genericAuditHomeFrequencyModel.DueDate).ToString("dd/MM/yyyy") : null,
                Frequency = genericAuditHomeFrequencyModel.Frequency.GetValueOrDefault(),
                FrequencyPer = genericAuditHomeFrequencyModel.FrequencyPer,
                GenericAuditTypeId = genericAuditHomeFrequencyModel.GenericAuditTypeId,
                ToDo = genericAuditHomeFrequencyModel.ToDoCount,
                HomeId = ApplicationContext.CurrentHomeId,
                IsAccessible = genericAuditHomeFrequencyModel.IsAccessible,
                RequiresRoom = genericAuditHomeFrequencyModel.RequiresRoom,
                FolderId = genericAuditHomeFrequencyModel.FolderId,
                OpenDeadline = genericAuditHomeFrequencyModel.ActiveFromDate,
                CloseDeadline = genericAuditHomeFrequencyModel.ActiveToDate,
                IsTimeRestricted = genericAuditHomeFrequencyModel.IsTimeRestricted,
                CanConduct = genericAuditHomeFrequencyModel.CanConduct,
                CanConductStr = genericAuditHomeFrequencyModel.CanConductStr,
                FrequencyId = genericAuditHomeFrequencyModel.Id,
                FolderName = genericAuditHomeFrequencyModel.FolderName,
                AuditStartDate = genericAuditHomeFrequencyModel.StartDate,
                AuditDueDate = genericAuditHomeFrequencyModel.DueDate,
                ActiveFromDate = genericAuditHomeFrequencyModel.ActiveFromDate,
                ActiveToDate = genericAuditHomeFrequencyModel.ActiveToDate,
                AuditHomeFrequency = new AuditHomeFrequency
                {
                    Id = genericAuditHomeFrequencyModel.Id,
                    RowId = genericAuditHomeFrequencyModel.RowId,
                    AuditHomeId = genericAuditHomeFrequencyModel.AuditHomeId,
                    Frequency = genericAuditHomeFrequencyModel.Frequency,
                    StartDate = genericAuditHomeFrequencyModel.StartDate,
                    DueDate = genericAuditHomeFrequencyModel.DueDate,
                    ActiveFromDate = genericAuditHomeFrequencyModel.ActiveFromDate,
                    ActiveToDate = genericAuditHomeFrequencyModel.ActiveToDate,
                    ExtendedToDate = genericAuditHomeFrequencyModel.ExtendedToDate,
                    OverdueType = genericAuditHomeFrequencyModel.OverdueType,
                    Deadline = genericAuditHomeFrequencyModel.Deadline,
                    IsTimeRestricted = genericAuditHomeFrequencyModel.IsTimeRestricted,
                    CanConduct = genericAuditHomeFrequencyModel.CanConduct,
                    CanConductStr = genericAuditHomeFrequencyModel.CanConductStr,
                    OpenClosedStr = genericAuditHomeFrequencyModel.OpenClosedStr,
                    RepeatCount = genericAuditHomeFrequencyModel.RepeatCount,
                    RepeatIndefinitely = genericAuditHomeFrequencyModel.RepeatIndefinitely,
                    HomeId = genericAuditHomeFrequencyModel.HomeId,
                    GenericAuditTypeId = genericAuditHomeFrequencyModel.GenericAuditTypeId,
                    AuditTitle = genericAuditHomeFrequencyModel.Title,
                    RequiresRoom = genericAuditHomeFrequencyModel.RequiresRoom,
                    HomeName = genericAuditHomeFrequencyModel.HomeName,
                    StartDateStr = genericAuditHomeFrequencyModel.StartDateStr,
                    DueDateStr = genericAuditHomeFrequencyModel.DueDateStr,
                    ActiveFromDateStr = genericAuditHomeFrequencyModel.ActiveFromDateStr,
                    ActiveToDateStr = genericAuditHomeFrequencyModel.ActiveToDateStr,
                    CanSendConductAuditLink = genericAuditHomeFrequencyModel.CanSendConductAuditLink,
                    Status = genericAuditHomeFrequencyModel.Status,
                    InstancesAny = genericAuditHomeFrequencyModel.InstancesAny,
                    AuditTypeName = genericAuditHomeFrequencyModel.AuditTypeName,
                }
            };
            return genericAuditsModel;
        }

        /// <summary>
        /// Shortcut that switches the list to the Overdue status filter and reloads it.
        /// </summary>
        async void OnOverDueStatusSelected(object sender, EventArgs e)
        {
            try
            {
                // Refreshes the cached view model first; every step below dereferences it without
                // a null check.
                SetBindingContext();
                _auditsAndActionsViewModel.BusyCounter = 1;
                // Exactly one of the four status flags ends up true, the other three are cleared
                // in the next line.
                _auditsAndActionsViewModel.IsOverDue = true;
                _auditsAndActionsViewModel.IsNotStarted = _auditsAndActionsViewModel.IsInProgress = _auditsAndActionsViewModel.IsCompleted = false;

                // Every entry in the status filter group at index 1 is reset to unchecked, both
                // its image and its IsChecked value. The matching entry is then set back on, so
                // only one status stays checked.
                _auditsAndActionsViewModel.FiltersList[1].ForEach(x => x.CheckedImage = "uncheckFilter.png");
                _auditsAndActionsViewModel.FiltersList[1].ForEach(x => x.IsChecked = false);
                // Names are compared after ToLower on both sides, so the match ignores case. If
                // FiltersList[1] has no entry named Overdue, FirstOrDefault returns null and the
                // property access throws; that exception is then logged by the catch below.
                _auditsAndActionsViewModel.FiltersList[1].FirstOrDefault(x => x.Name.ToLower() == "Overdue".ToLower()).IsChecked = true;
                _auditsAndActionsViewModel.FiltersList[1].FirstOrDefault(x => x.Name.ToLower() == "Overdue".ToLower()).CheckedImage = "checkFilter.png";

                // The reload is awaited only after the flags and filter entries are updated, so it
                // runs with the new selection already in place.
                await _auditsAndActionsViewModel.LoadAuditList();

            }
            catch (Exception ex)
            {
                LoggingManager.Error(ex);
            }
            finally
            {
                // Runs after success or a caught error, clearing the busy state set at the start.
                _auditsAndActionsViewModel.BusyCounter = 0;
            }
        }

        /// <summary>
        /// Shortcut that switches the list to the Not Started status filter, following the same
        /// steps as the Overdue handler.
        /// </summary>
        async void OnNotStartedSelected(object sender, EventArgs e)
        {
            try
            {

                SetBindingContext();
                _auditsAndActionsViewModel.BusyCounter = 1;
                _auditsAndActionsViewModel.IsNotStarted = true;
                // Clears the other three status flags so that only Not Started is set.
                _auditsAndActionsViewModel.IsOverDue = _auditsAndActionsViewModel.IsInProgress = _auditsAndActionsViewModel.IsCompleted = false;

                _auditsAndActionsViewModel.FiltersList[1].ForEach(x => x.CheckedImage = "uncheckFilter.png");

                // Here the checked image is set before the IsChecked values are reset. The end
                // state is the same, because that reset touches only IsChecked and not the images.
                _auditsAndActionsViewModel.FiltersList[1].FirstOrDefault(x => x.Name.ToLower() == "Not Started".ToLower()).CheckedImage = "checkFilter.png";

                _auditsAndActionsViewModel.FiltersList[1].ForEach(x => x.IsChecked = false);
                // Case-insensitive lookup by name; it relies on an entry named "Not Started"
                // existing in FiltersList[1].
                _auditsAndActionsViewModel.FiltersList[1].FirstOrDefault(x => x.Name.ToLower() == "Not Started".ToLower()).IsChecked = true;

                // Reloads the audit list after the filter state has changed.
                await _auditsAndActionsViewModel.LoadAuditList();
            }
            catch (Exception ex)
            {
                LoggingManager.Error(ex);
            }
            finally
            {
                _auditsAndActionsViewModel.BusyCounter = 0;
            }
        }

        /// <summary>
        /// Shortcut that switches the list to the In Progress status filter, with the same sequence
        /// as the other status handlers.
        /// </summary>
        async void OnInProgressSelected(object sender, EventArgs e)
        {
            try
            {

                SetBindingContext();
                _auditsAndActionsViewModel.BusyCounter = 1;
                _auditsAndActionsViewModel.IsInProgress = true;
                // Clears the other three status flags so that only In Progress is set.
                _auditsAndActionsViewModel.IsNotStarted = _auditsAndActionsViewModel.IsOverDue = _auditsAndActionsViewModel.IsCompleted = false;

                _auditsAndActionsViewModel.FiltersList[1].ForEach(x => x.CheckedImage = "uncheckFilter.png");

                _auditsAndActionsViewModel.FiltersList[1].FirstOrDefault(x => x.Name.ToLower() == "In Progress".ToLower()).CheckedImage = "checkFilter.png";

                _auditsAndActionsViewModel.FiltersList[1].ForEach(x => x.IsChecked = false);
                // Relies on an entry named "In Progress" existing in FiltersList[1]; if there is
                // none, the resulting exception is logged.
                _auditsAndActionsViewModel.FiltersList[1].FirstOrDefault(x => x.Name.ToLower() == "In Progress".ToLower()).IsChecked = true;

                await _auditsAndActionsViewModel.LoadAuditList();

            }
            catch (Exception ex)
            {
                LoggingManager.Error(ex);
            }
            finally
            {
                _auditsAndActionsViewModel.BusyCounter = 0;
            }
        }

        /// <summary>
        /// Shortcut that switches the list to the Completed status filter, with the same sequence
        /// as the other status handlers.
        /// </summary>
        async void OnCompletedSelected(object sender, EventArgs e)
        {
            try
            {

                SetBindingContext();
                _auditsAndActionsViewModel.BusyCounter = 1;
                _auditsAndActionsViewModel.IsCompleted = true;
                // Clears the other three status flags so that only Completed is set.
                _auditsAndActionsViewModel.IsNotStarted = _auditsAndActionsViewModel.IsInProgress = _auditsAndActionsViewModel.IsOverDue = false;

                _auditsAndActionsViewModel.FiltersList[1].ForEach(x => x.CheckedImage = "uncheckFilter.png");

                _auditsAndActionsViewModel.FiltersList[1].FirstOrDefault(x => x.Name.ToLower() == "Completed".ToLower()).CheckedImage = "checkFilter.png";

                _auditsAndActionsViewModel.FiltersList[1].ForEach(x => x.IsChecked = false);
                // Relies on an entry named "Completed" existing in FiltersList[1]; if there is
                // none, the resulting exception is logged.
                _auditsAndActionsViewModel.FiltersList[1].FirstOrDefault(x => x.Name.ToLower() == "Completed".ToLower()).IsChecked = true;

                await _auditsAndActionsViewModel.LoadAuditList();

            }
            catch (Exception ex)
            {
                LoggingManager.Error(ex);
            }
            finally
            {
                _auditsAndActionsViewModel.BusyCounter = 0;
            }
        }

        /// <summary>
        /// Called at the start of each status handler so that it works on the current
        /// BindingContext rather than the value cached in the constructor.
        /// </summary>
        private void SetBindingContext()
        {
            _auditsAndActionsViewModel = BindingContext as AuditsAndActionsViewModel;
        }
    }
}
