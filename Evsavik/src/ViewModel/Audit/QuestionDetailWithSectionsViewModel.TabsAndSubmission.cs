/*
 * Drives the tab bar and the end-of-audit actions of the audit detail screen. Each tab handler
 * disables the other tab buttons, paints its own tab white and the others transparent, swaps panel
 * visibility and loads its data. It then re-enables the buttons on both the normal and the error
 * path. Most handlers set BusyCounter to 1 during long work and back to 0 afterwards, and server
 * calls are gated by NetworkConnectionIdentifier and a non-zero instance id. Auditor change,
 * discard, mail and submit read and write the shared _auditInstance and _auditInstanceDetails, and
 * several local store writes and CheckComplete calls run in background tasks that are not awaited.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using Evsavik.Controls;
using Evsavik.Dal;
using Evsavik.Dal.Entities.Audits;
using Evsavik.Dtos.Audits;
using Evsavik.Helpers;
using Evsavik.Models;
using Evsavik.Models.Audit;
using Evsavik.Services;
using Evsavik.Services.Local.AuditLocalServices;
using Newtonsoft.Json;
using Plugin.Connectivity;
using Plugin.Toasts;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

// ReSharper disable InconsistentNaming

namespace Evsavik.ViewModel.Audit
{
    public partial class QuestionDetailWithSectionsViewModel : Base.ViewModelBase
    {
        /// <summary>
        /// Switches to the questions tab. The actions, summary and report buttons are disabled and
        /// their panels hidden while ReloadAuditInstanceDetails(false) runs, then the buttons are
        /// enabled again. The questions button itself is not touched here, and the normal path
        /// raises no busy indicator, although the catch still sets BusyCounter to zero.
        /// </summary>
        public async Task QuestionsCommandHandler()
        {
            try
            {
                LoggingManager.Enter("QuestionsCommandHandler", _currentPage);

                IsActionsButtonEnabled = false;
                IsSummaryButtonEnabled = false;
                IsReportButtonEnabled = false;
                ManageActionsVisibility = false;
                AuditSummaryVisibility = false;
                AuditReportVisibility = false;
                // The selected tab is marked white and the rest transparent; the actions and
                // summary handlers below use the same four colour properties in the same way.
                ActionsColour = Color.Transparent;
                QuestionsColour = Color.White;
                IsSummaryColour = Color.Transparent;
                ReportColor = Color.Transparent;

                AuditDetailsVisibility = true;
                QuestionsVisibility = true;

                // The summary tab reloads with true instead of false. The other tab buttons stay
                // disabled until this await finishes, so those tabs cannot be opened while the
                // reload runs.
                await ReloadAuditInstanceDetails(false);

                IsActionsButtonEnabled = true;
                IsSummaryButtonEnabled = true;
                IsReportButtonEnabled = true;

                // Visibility of the questions panel is set again after the awaited reload,
                // whatever the reload left it as.
                QuestionsVisibility = true;

                LoggingManager.Exit("QuestionsCommandHandler", _currentPage);
            }
            catch (Exception ex)
            {
                // If anything fails, the busy indicator is cleared and the other tabs are enabled again.
                BusyCounter = 0;
                IsActionsButtonEnabled = true;
                IsSummaryButtonEnabled = true;
                IsReportButtonEnabled = true;
                LoggingManager.Error(ex);
            }
        }

        /// <summary>
        /// Builds the actions tab from the local store. Pending action questions come first; then
        /// come the questions that already have actions, each enriched with its stored action
        /// details. Both sets end up in ActionsList, pending items first, and the other tab buttons
        /// stay disabled until the list is built.
        /// </summary>
        public async Task ActionsCommandHandler()
        {
            try
            {
                LoggingManager.Enter("ActionsCommandHandler", _currentPage);

                // Shows the busy indicator while the local store is read. It is cleared on both
                // the normal and the error path.
                BusyCounter = 1;

                IsQuestionsButtonEnabled = false;
                IsSummaryButtonEnabled = false;
                IsReportButtonEnabled = false;

                ActionsColour = Color.White;
                QuestionsColour = Color.Transparent;
                IsSummaryColour = Color.Transparent;
                ReportColor = Color.Transparent;

                AuditSummaryVisibility = false;
                QuestionsVisibility = false;
                AuditDetailsVisibility = false;

                ResidentSelectionVisibility = false;

                AuditReportVisibility = false;
                var actionQuestions = new GenericAuditDetailsDto();

                // The result is read from the local store for the current _auditInstance. A null
                // result skips all list building, leaving ActionsList as it was before this call.
                actionQuestions = await GenericAuidtInstanceLocalService.Instance.GetPendingQuestionsListFromLocal(_auditInstance);

                if (actionQuestions != null)
                {
                    var pendingActions = new ObservableCollection<GenericQuestionModel>();

                    // The null check guards the foreach; ToList().Count > 0 only tests for at
                    // least one element.
                    if (actionQuestions.PendingActionQuestions != null && actionQuestions.PendingActionQuestions.ToList().Count > 0)
                    {
                        foreach (var qs in actionQuestions.PendingActionQuestions)
                        {
                            pendingActions.Add(ConvertPendingQuestionDtoToModel(qs));
                        }
                    }

                    // ActionsList is replaced by a new collection, so items from an earlier visit
                    // to the tab are not carried over; the action questions are appended to this
                    // same collection further down.
                    ActionsList = pendingActions;

                    var actionQuestionsModel = new ObservableCollection<GenericQuestionModel>();

                    if (actionQuestions.ActionQuestions != null && actionQuestions.ActionQuestions.ToList().Count > 0)
                    {
                        foreach (var actionQuestion in actionQuestions.ActionQuestions)
                        {
                            var actionDetails = new ActionOverviewDto();

                            // Details are fetched one question at a time, each awaited before the
                            // next, so the wait grows with the number of action questions. When no
                            // details exist for the question guid, the model keeps only what
                            // ConvertActionQuestionDtoToModel filled in.
                            actionDetails = await GenericAuidtInstanceLocalService.Instance.GetActionDetails(actionQuestion.QuestionInstanceGuid);

                            var actionModel = ConvertActionQuestionDtoToModel(actionQuestion);

                            // Every field is copied by hand, so a new property on
                            // ActionOverviewDto reaches the list only if a line is added to this
                            // block.
                            if (actionDetails != null)
                            {
                                actionModel.ActionDescription = actionDetails.ActionDescription;

                                actionModel.ActionId = actionDetails.ActionId;

                                actionModel.ActionIdView = actionDetails.ActionIdView;

                                actionModel.ActionOwnerFullName = actionDetails.ActionOwnerFullName;

                                actionModel.ActionOwnerGradeId = actionDetails.ActionOwnerGradeId;

                                actionModel.ActionOwnerGradeName = actionDetails.ActionOwnerGradeName;

                                actionModel.ActionResponsibleEmpFullName = actionDetails.ActionResponsibleEmpFullName;

                                actionModel.ActionResponsibleEmpGradeId = actionDetails.ActionResponsibleEmpGradeId;

                                actionModel.ActionResponsibleEmpGradeName = actionDetails.ActionResponsibleEmpGradeName;

                                actionModel.ActionTipComment = actionDetails.ActionTipComment;

                                actionModel.ActionTitle = actionDetails.ActionTitle;

                                actionModel.Activities = actionDetails.Activities;

                                actionModel.AdditionalManagerEmails = actionDetails.AdditionalManagerEmails;

                                actionModel.ArchivedDate = actionDetails.ArchivedDate;

                                actionModel.AreaManagerEmail = actionDetails.AreaManagerEmail;

                                actionModel.AreaManagerFullName = actionDetails.AreaManagerFullName;

                                actionModel.CategoryDesc = actionDetails.CategoryDesc;

                                actionModel.CategoryFk = actionDetails.CategoryFk;

                                actionModel.CategoryIconPath = actionDetails.CategoryIconPath;

                                actionModel.CategoryShort = actionDetails.CategoryShort;

                                actionModel.CompletitionPercentage = actionDetails.CompletitionPercentage;

                                actionModel.ConnectedPrompts = actionDetails.ConnectedPrompts;

                                actionModel.CreatedByFk = actionDetails.CreatedByFk;

                                actionModel.CreatedByFullName = actionDetails.CreatedByFullName;

                                actionModel.DateDue = actionDetails.DateDue;

                                actionModel.EmployeeFk = actionDetails.EmployeeFk;

                                actionModel.EndDate = actionDetails.EndDate;

                                actionModel.ExternalReport = actionDetails.ExternalReport;

                                actionModel.ExternalReportId = actionDetails.ExternalReportId;

                                actionModel.FirstUpdateRequest = actionDetails.FirstUpdateRequest;

                                actionModel.FlagClearedDate = actionDetails.FlagClearedDate;

                                actionModel.Flagged = actionDetails.Flagged;

                                // IsFlagged is derived rather than copied: any non-null Flagged
                                // value counts as flagged.
                                actionModel.IsFlagged = actionDetails.Flagged != null;

                                actionModel.FlagSetDate = actionDetails.FlagSetDate;

                                actionModel.HomeId = actionDetails.HomeId;

                                actionModel.HomeManagerEmail = actionDetails.HomeManagerEmail;

                                actionModel.HomeName = actionDetails.HomeName;

                                actionModel.IsArchived = actionDetails.IsArchived;

                                actionModel.KLOEDesc = actionDetails.KLOEDesc;

                                actionModel.KLOEIconPath = actionDetails.KLOEIconPath;

                                actionModel.KLOEId = actionDetails.KLOEId;

                                actionModel.LastUpdateRequest = actionDetails.LastUpdateRequest;

                                actionModel.LoggedUserEmail = actionDetails.LoggedUserEmail;

                                actionModel.LoggedUserFullName = actionDetails.LoggedUserFullName;

                                actionModel.ManagerRoleName = actionDetails.ManagerRoleName;

                                actionModel.OwnerFk = actionDetails.OwnerFk;

                                // When OwnerString is null, the owner's full name is shown
                                // instead; ResponsibleString below uses the same fallback with the
                                // responsible employee's full name.
                                actionModel.OwnerString = actionDetails.OwnerString ?? actionDetails.ActionOwnerFullName;

                                actionModel.PriorityDesc = actionDetails.PriorityDesc;

                                actionModel.PriorityFK = actionDetails.PriorityFK;

                                actionModel.PriorityShort = actionDetails.PriorityShort;

                                actionModel.QuestionInstanceId = actionDetails.QuestionInstanceId;

                                actionModel.RegionName = actionDetails.RegionName;

                                actionModel.RelatedKloes = actionDetails.RelatedKloes;

                                actionModel.ResponsibleString = actionDetails.ResponsibleString ?? actionDetails.ActionResponsibleEmpFullName;

                                actionModel.SecondUpdateRequest = actionDetails.SecondUpdateRequest;

                                actionModel.StartDate = actionDetails.StartDate;

                                actionModel.StateDescription = actionDetails.StateDescription;

                                actionModel.StateDescriptionShort = actionDetails.StateDescriptionShort;

                                actionModel.StateFk = actionDetails.StateFk;

                                actionModel.StatusDescription = actionDetails.StatusDescription;

                                actionModel.StatusDescriptionShort = actionDetails.StatusDescriptionShort;

                                actionModel.StatusFk = actionDetails.StatusFk;

                                actionModel.ThirdUpdateRequest = actionDetails.ThirdUpdateRequest;

                                actionModel.TipAddedByEmployeeId = actionDetails.TipAddedByEmployeeId;

                                actionModel.TipAddedByEmployeeName = actionDetails.TipAddedByEmployeeName;

                                actionModel.TipAddedDate = actionDetails.TipAddedDate;

                                // The due date becomes a two-digit day, two-digit month and
                                // four-digit year; the "/" in the format string is replaced by the
                                // current culture's date separator. Without a due date the field
                                // is an empty string.
                                actionModel.DateSelected = actionDetails.DateDue != null
                                    ? Convert.ToDateTime(actionDetails.DateDue).ToString("dd/MM/yyyy") : string.Empty;

                                actionModel.CategoryFk = actionDetails.CategoryFk;
                            }
                            actionQuestionsModel.Add(actionModel);
                        }
                    }
                    // Action questions are appended after the pending ones, so the list shows
                    // pending items followed by actioned ones in the order the local store
                    // returned them.
                    foreach (var model in actionQuestionsModel)
                    {
                        ActionsList.Add(model);
                    }
                }
                ManageActionsVisibility = true;

                QuestionsVisibility = false;

                AuditDetailsVisibility = false;

                ResidentSelectionVisibility = false;

                // The list panel is shown only when ActionsList has at least one item, while
                // ManageActionsVisibility above is set to true either way.
                ActionsListVisibility = ActionsList.Any();
                IsResidentDetailsVisibility = false;
                IsQuestionsButtonEnabled = true;
                IsSummaryButtonEnabled = true;
                IsReportButtonEnabled = true;

                BusyCounter = 0;

                LoggingManager.Exit("ActionsCommandHandler", _currentPage);
            }
            catch (Exception ex)
            {
                BusyCounter = 0;
                IsQuestionsButtonEnabled = true;
                IsSummaryButtonEnabled = true;
                IsReportButtonEnabled = true;
                LoggingManager.Error(ex);
            }
        }

        /// <summary>
        /// Declared async void, so callers cannot await it or observe its exceptions; all of them
        /// are caught and logged here. It opens the summary tab, reloads instance details with true
        /// and then loads summary data. When online with a non-zero AuditInstanceId, it also starts
        /// CheckComplete in the background.
        /// </summary>
        private async void SummaryCommandHandler()
        {
            try
            {
                LoggingManager.Enter("SummaryCommandHandler", _currentPage);

                BusyCounter = 1;
                IsQuestionsButtonEnabled = false;
                IsActionsButtonEnabled = false;
                IsReportButtonEnabled = false;
                ActionsColour = Color.Transparent;
                QuestionsColour = Color.Transparent;
                IsSummaryColour = Color.White;
                ReportColor = Color.Transparent;
                AuditDetailsVisibility = false;
                QuestionsVisibility = false;
                IsResidentDetailsVisibility = false;
                ManageActionsVisibility = false;
                AuditSummaryVisibility = true;
                AuditReportVisibility = false;
                ResidentSelectionVisibility = false;

                await ReloadAuditInstanceDetails(true);
                await LoadSummaryData();
                if (NetworkConnectionIdentifier.NetworkConnectionStatus() && _auditInstance.AuditInstanceId != 0)
                {
                    // Not awaited: the handler clears the busy indicator and re-enables the tabs
                    // without waiting for CheckComplete, so the inner try/catch is the only place
                    // its errors are logged.
                    Task.Run(async () =>
                    {
                        try
                        {
                            await CheckComplete();
                        }
                        catch (Exception ex)
                        {
                            LoggingManager.Error(ex);
                        }
                    });
                }

                IsQuestionsButtonEnabled = true;
                IsReportButtonEnabled = true;
                IsActionsButtonEnabled = true;
                AuditSummaryVisibility = true;
                BusyCounter = 0;
                LoggingManager.Exit("SummaryCommandHandler", _currentPage);
            }
            catch (Exception ex)
            {
                BusyCounter = 0;
                IsQuestionsButtonEnabled = true;
                IsActionsButtonEnabled = true;
                IsReportButtonEnabled = true;
                LoggingManager.Error(ex);
            }
        }

        /// <summary>
        /// Fills the resident picker and the resident type list. Each is read from the local store
        /// first. Only when that is empty and the device is online is it downloaded, saved locally
        /// and read back from the local store, so the shown data comes from the local store in both
        /// cases. Offline with an empty store, the picker holds just the add-new entry and
        /// ResidentTypes keeps its previous value.
        /// </summary>
        private async Task LoadResidentNames()
        {
            try
            {
                LoggingManager.Enter("LoadResidentNames", _currentPage);

                var residents = new List<ResidentDto>();

                residents = await GenericAuditLocalServices.Instance.GetResidentsListFromLocal();

                if (residents == null || residents.Count == 0)
                {
                    if (NetworkConnectionIdentifier.NetworkConnectionStatus())
                    {
                        // Residents are requested for ApplicationContext.CurrentHomeId. A null or
                        // empty reply is not stored, and the local re-read then returns whatever
                        // was already there.
                        var residentsList = await GenericAuditService.Instance.GetResidentsList(ApplicationContext.CurrentHomeId);

                        if (residentsList != null && residentsList.Count > 0)
                        {
                            await GenericAuditLocalServices.Instance.LoadResidentsToLocal(residentsList);
                        }

                        residents = await GenericAuditLocalServices.Instance.GetResidentsListFromLocal();
                    }
                }

                ResidentsList = new List<string>();

                var residentListCopy = new List<string>();

                if (residents != null && residents.Count > 0)
                {
                    // Distinct relies on ResidentDto's own equality. The filtered DTOs are kept in
                    // _residentsListCopy in the same order as the names added to the picker list;
                    // the names themselves are not de-duplicated.
                    residents = residents.Distinct().ToList();

                    _residentsListCopy = residents;

                    foreach (var res in residents)
                    {
                        residentListCopy.Add(res.Name);
                    }
                }

                var residentTypes = new List<ResidentTypeDto>();

                residentTypes = await GenericAuditLocalServices.Instance.ConvertResidentTypessEntityEntityToModel();

                if (residentTypes == null || residentTypes.Count == 0)
                {
                    if (NetworkConnectionIdentifier.NetworkConnectionStatus())
                    {
                        var residentTypesList = await GenericAuditService.Instance.GetResidentsTypeList();

                        if (residentTypesList != null && residentTypesList.Count > 0)
                        {
                            await GenericAuditLocalServices.Instance.LoadResidentTypesToLocal(residentTypesList);
                        }

                        residentTypes = await GenericAuditLocalServices.Instance.ConvertResidentTypessEntityEntityToModel();
                    }
                }

                var resTypes = new List<string>();

                if (residentTypes != null && residentTypes.Count > 0)
                {
                    ResidentTypes = new List<string>();

                    _residentsTypeCopy = residentTypes;

                    foreach (var typ in residentTypes)
                    {
                        resTypes.Add(typ.Name);
                    }

                    // Type names, unlike resident names, are de-duplicated. _residentsTypeCopy
                    // keeps the full DTO list, so positions in ResidentTypes can differ from
                    // positions in it once duplicates are dropped.
                    ResidentTypes = resTypes.Distinct().ToList();
                }

                // The add-new entry goes last, after every resident name, so each real resident's
                // index still matches its position in _residentsListCopy.
                residentListCopy.Add("Add new " + ResidentLabelString);

                ResidentsList = residentListCopy;
                ResidentsCopyList = ResidentsList;

                LoggingManager.Exit("LoadResidentNames", _currentPage);
            }

            catch (Exception ex)
            {
                LoggingManager.Error(ex);
            }
        }

        /// <summary>
        /// Changes the audit's auditor to the employee whose FullName equals Auditor, loading the
        /// instance details from the local store if they are not yet in memory. The change goes to
        /// the server when online and _instanceDetails.Id is non-zero; otherwise the overview row
        /// is flagged IsAuditInstanceUpdated. In both cases the local rows are rewritten in the
        /// background, and the save toast is shown even when nothing changed.
        /// </summary>
        public async Task UpdateAuditor()
        {
            try
            {
                LoggingManager.Enter("UpdateAuditor", _currentPage);

                BusyCounter = 1;

                if (_auditInstanceDetails == null)
                {
                    _auditInstanceDetails =
                        await GenericAuditLocalServices.Instance.GetAuditInstanceDetailsFromLocal(_auditInstance
                            .AuditInstanceGuid);
                }

                // With duplicate full names the first matching employee is chosen. If no name
                // matches, nothing is written, but CheckComplete and the toast below still run.
                var selectedEmployee = _employeeList.FirstOrDefault(x => x.FullName == Auditor);

                if (selectedEmployee != null)
                {
                    // Acts only when the chosen employee differs from the current auditor, so
                    // picking the same auditor writes nothing.
                    if (_auditInstanceDetails.AuditedByEmployeeId != selectedEmployee?.Id)
                    {
                        var auditInstanceOverViewDetails =
                            await LocalDatabaseService.Instance.GenericAuditInstanceOverViewTable
                                .Where(x => x.AuditInstanceGuid == _auditInstance.AuditInstanceGuid).FirstOrDefaultAsync();
                        var auditInstanceOverViewDetailsFromLocal = auditInstanceOverViewDetails;

                        // In the online branch the in-memory details get the new id before the
                        // server call. In the offline branch they keep the old id, and only the
                        // local rows written below record the change.
                        if (NetworkConnectionIdentifier.NetworkConnectionStatus() && _instanceDetails.Id != 0)
                        {
                            _auditInstanceDetails.AuditedByEmployeeId = selectedEmployee.Id;

                            await GenericAuditService.Instance.UpdateAuditor(_auditInstanceDetails);
                        }
                        else
                        {
                            // The flag is set on the overview row read above and saved by the
                            // background UpdateAsync below. That write happens only when the
                            // details row is found.
                            auditInstanceOverViewDetailsFromLocal.IsAuditInstanceUpdated = true;
                        }

                        // Runs without being awaited, so the toast and the end of the busy state
                        // can come before the local rows are written. The overview row gets the
                        // new auditor name and is saved together with the details row.
                        Task.Run(async () =>
                        {
                            try
                            {
                                var auditInstanceDetails = await LocalDatabaseService.Instance
                                    .GenericAuditInstanceDetailsTable
                                    .Where(x => x.AuditInstanceGuid == _auditInstance.AuditInstanceGuid)
                                    .FirstOrDefaultAsync();

                                if (auditInstanceDetails != null)
                                {
                                    auditInstanceDetails.AuditedByEmployeeId = selectedEmployee.Id;

                                    auditInstanceOverViewDetailsFromLocal.AuditedByFullName = selectedEmployee.FullName;

                                    await LocalDatabaseService.Instance.UpdateAsync(auditInstanceDetails);
                                    await LocalDatabaseService.Instance.UpdateAsync(auditInstanceOverViewDetailsFromLocal);
                                }
                            }
                            catch (Exception ex)
                            {
                                LoggingManager.Error(ex);
                            }
                        });
                    }
                }

                // The same background CheckComplete as in the summary tab, started whether or not
                // the auditor changed.
                if (NetworkConnectionIdentifier.NetworkConnectionStatus() && _auditInstance.AuditInstanceId != 0)
                {
                    Task.Run(async () =>
                    {
                        try
                        {
                            await CheckComplete();
                        }
                        catch (Exception ex)
                        {
                            LoggingManager.Error(ex);
                        }
                    });
                }

                await SaveToaster();

                BusyCounter = 0;

                LoggingManager.Exit("UpdateAuditor", _currentPage);
            }
            catch (Exception ex)
            {
                BusyCounter = 0;
                LoggingManager.Error(ex);
            }
        }

        /// <summary>
        /// Discarding needs a connection and a non-zero AuditInstanceId; if either is missing, a
        /// message is shown and the method returns before the busy indicator is raised. The server
        /// call comes before the local delete, so if it throws, the local overview row is kept and
        /// the user is told the discard failed.
        /// </summary>
        private async void DiscardAuditCommandHandler()
        {
            try
            {
                LoggingManager.Enter("DiscardAuditCommandHandler", _currentPage);

                if (!NetworkConnectionIdentifier.NetworkConnectionStatus())
                {
                    await Helper.InformUser("You cannot discard the audit in offline");
                    return;
                }


                if (_auditInstance.AuditInstanceId == 0)
                {
                    await Helper.InformUser("You cannot discard this audit");
                    return;
                }

                BusyCounter = 1;

                // The instance id is sent with Status false through DiscardAuditInstance.
                var dto = new ChangeAuditInstanceStatusDto
                {
                    InstanceId = _auditInstance.AuditInstanceId,

                    Status = false
                };

                await GenericAuditService.Instance.DiscardAuditInstance(dto);

                var instanceDetails = await LocalDatabaseService.Instance.GenericAuditInstanceOverViewTable.Where(x =>
                        x.AuditInstanceGuid == _auditInstance.AuditInstanceGuid)
                    .FirstOrDefaultAsync();

                if (instanceDetails != null)
                {
                    // Runs only after the server call returned. The overview row for the instance
                    // guid is removed from the local store, and App.SetTabbedPage is awaited
                    // afterwards.
                    await LocalDatabaseService.Instance.DeleteAsync(instanceDetails);
                }

                await App.SetTabbedPage();

                BusyCounter = 0;

                LoggingManager.Exit("DiscardAuditCommandHandler", _currentPage);
            }
            catch (Exception ex)
            {
                BusyCounter = 0;
                LoggingManager.Error(ex);
                await Helper.InformUser("Unable to discard the audit");
            }
        }

        /// <summary>
        /// Sends the audit mail for AuditInstanceId with false as the second argument, where
        /// submission passes _isOnlyActions. It applies the same connection and id checks as
        /// discard.
        /// </summary>
        private async void SendMailCommandHandler()
        {
            try
            {
                LoggingManager.Enter("SendMailCommandHandler", _currentPage);

                if (!NetworkConnectionIdentifier.NetworkConnectionStatus())
                {
                    await Helper.InformUser("You cannot submit the audit in offline");
                    return;
                }


                if (_auditInstance.AuditInstanceId == 0)
                {
                    await Helper.InformUser("You cannot submit this audit");
                    return;
                }

                BusyCounter = 1;

                var mailResponse = await GenericAuditService.Instance.SendMail(_auditInstance.AuditInstanceId, false);

                // A response equal to "465" leads to ShowEmailError; any other response, null
                // included, ends without a message.
                if (mailResponse == "465") await ShowEmailError();

                BusyCounter = 0;

                LoggingManager.Exit("SendMailCommandHandler", _currentPage);
            }
            catch (Exception ex)
            {
                BusyCounter = 0;
                LoggingManager.Error(ex);
            }
        }

        /// <summary>
        /// Declared async void and does anything only while IsSubmitEnabled is true. It checks the
        /// connection, the audit type's time restriction and a non-zero _auditInstanceDetails.Id,
        /// then sends the mail. Only when the mail response is not "465" is the audit marked
        /// Submitted and the screen locked against editing.
        /// </summary>
        private async void SubmitCommandHandler()
        {
            try
            {
                LoggingManager.Enter("SubmitCommandHandler", _currentPage);

                if (IsSubmitEnabled)
                {
                    BusyCounter = 1;

                    if (!NetworkConnectionIdentifier.NetworkConnectionStatus())
                    {
                        BusyCounter = 0;
                        await Helper.InformUser("You cannot submit the audit in offline");
                        return;
                    }


                    // The home's audit types are fetched with 0 as the second argument and matched
                    // on GenericAuditTypeId. If the list is null or has no match, submission
                    // continues.
                    if (NetworkConnectionIdentifier.NetworkConnectionStatus())
                    {
                        var availableAudits =
                            await GenericAuditService.Instance.GetGenericAuditTypesForHome(
                                ApplicationContext.CurrentHomeId, 0);

                        var currentAudit =
                            availableAudits?.FirstOrDefault(x =>
                                x.GenericAuditTypeId == _auditInstanceDetails.GenericAuditTypeId);

                        // Blocks only when the type is both time restricted and not currently
                        // conductable. For example, IsTimeRestricted true with CanConduct false
                        // stops here, while IsTimeRestricted false passes whatever CanConduct is.
                        if (currentAudit != null && currentAudit.IsTimeRestricted && !currentAudit.CanConduct)
                        {
                            BusyCounter = 0;
                            await Helper.InformUser(
                                "It seems you cannot submit this audit at this time. Please contact your administrator");
                            return;
                        }
                    }

                    if (_auditInstanceDetails.Id == 0)
                    {
                        BusyCounter = 0;
                        await Helper.InformUser("You cannot submit this audit");
                        return;
                    }

                    var mailResponse = await GenericAuditService.Instance.SendMail(_auditInstanceDetails.Id, _isOnlyActions);

                    // On "465" the error is shown and nothing is marked Submitted, so the audit
                    // stays editable.
                    if (mailResponse != null && mailResponse == "465")
                    {
                        await ShowEmailError();
                    }
                    else
                    {
                        _auditInstanceDetails.StateKey = "Submitted";
                        // Only Id and StateKey are sent, through the same UpdateAuditor call used
                        // for auditor changes.
                        var dto = new AuditInstanceDetailsDto()
                        {
                            Id = _auditInstanceDetails.Id,
                            StateKey = _auditInstanceDetails.StateKey
                        };
                        await GenericAuditService.Instance.UpdateAuditor(dto);

                        await SubmitToaster();

                        // The local details row is marked not editable in a task that is not
                        // awaited, so the UI lock below does not wait for the database write.
                        Task.Run(async () =>
                        {
                            var auditInstanceDetails = await LocalDatabaseService.Instance
                                .GenericAuditInstanceDetailsTable
                                .Where(x => x.AuditInstanceGuid == _auditInstance.AuditInstanceGuid)
                                .FirstOrDefaultAsync();
                            auditInstanceDetails.IsEditable = false;
                            await LocalDatabaseService.Instance.UpdateAsync(auditInstanceDetails);
                        });

                        IsEditEnable = false;
                        IsFinalizedStackVisble = false;
                        IsPickerEnable = false;
                        IsRiskEnable = false;
                        // Each question's IsEditEnable is cleared through the ForEach extension
                        // from Xamarin.Forms.Internals on a thread-pool thread, after the
                        // page-level flags are already set.
                        Task.Run(() =>
                        {
                            Questions.ForEach(x => x.IsEditEnable = false);
                        });

                        // Taken from ApplicationContext.CurrentGenericAuditsModel, not from the
                        // currentAudit matched above.
                        CanConductAudit = ApplicationContext.CurrentGenericAuditsModel.CanConduct;
                    }
                }

                LoggingManager.Exit("SubmitCommandHandler", _currentPage);
            }
            catch (Exception ex)
            {
                BusyCounter = 0;
                LoggingManager.Error(ex);
            }
            finally
            {
                // Runs on every path, so the busy indicator is cleared after the early returns as
                // well as after the catch.
                BusyCounter = 0;
            }
        }

        /// <summary>
        /// Shows a success toast through the IToastNotificator from DependencyService, with
        /// DelayUntil set one second after the call. Failures are logged and not rethrown, so a
        /// toast problem never fails the submission that awaited it. The enter and exit log entries
        /// use the name ShowAuditorToaster.
        /// </summary>
        public async Task SubmitToaster()
        {
            try
            {
                LoggingManager.Enter("ShowAuditorToaster", _currentPage);


                var notificator = DependencyService.Get<IToastNotificator>();

                var options = new NotificationOptions
                {
                    Title = "Success",

                    Description = "Audit Submitted Successfully",

                    DelayUntil = DateTime.Now.AddSeconds(1)
                };

                await notificator.Notify(options);

                LoggingManager.Exit("ShowAuditorToaster", _currentPage);
            }
            catch (Exception ex)
            {
                LoggingManager.Error(ex);
            }
        }

    }
}
