/*
 * Holds the risk, outcome, auditor, reopen, time-period and impact-search handlers of the generic
 * audit view model. Most handlers follow one pattern: when the device is online and the instance
 * has a server id, they send the change through GenericAuditService and then pull the instance
 * details back with GetAuditInstanceDetails and LoadAuditInstancesInLocal. Otherwise they write
 * only to the local SQLite tables, and some of them set IsAuditInstanceUpdated on the overview
 * row. Several handlers also patch the JSON copy of the instance kept in
 * GenericAuditInstanceStringTable by deserialising it, changing fields, serialising it and
 * updating the row. BusyCounter is set to 1 while work runs and back to 0 afterwards, and
 * CheckComplete is often started in the background without being awaited.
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
using Evsavik.Services.GenericAudit;
using Evsavik.Services.Local;
using Evsavik.Services.Local.AuditLocalServices;
using Evsavik.ViewModel.Base;
using Newtonsoft.Json;
using Plugin.Media;
using Plugin.Media.Abstractions;
using Plugin.Toasts;
using SQLite;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace Evsavik.ViewModel.GenericAudits
{
    public partial class GenericAuditViewModel : ViewModelBase
    {
        #region Methods

        /// <summary>
        /// Creates a risk from the form fields and returns 1 on success, or 0 when validation fails
        /// or an exception is caught. Category, Likelihood and LevelOfHazard are picker texts
        /// matched by Description against the lookup lists, and each selected impact name is
        /// matched by Name to get its id. Online, the risk goes straight to the server. Offline, it
        /// is stored locally under the instance GUID with its impact ids joined into a string. In
        /// both cases the form is cleared and the summary is reloaded.
        /// </summary>
        public async Task<int> SaveRiskCommandhandler()
        {
            try
            {
                BusyCounter = 1;
                LoggingManager.Enter(nameof(SaveRiskCommandhandler), _currentPage);
                var impactsId = new List<int>();
                var riskoverviewDetails = await GenericAuditLocalServices.Instance.GetRiskOverViewDetailsFromServer();

                // These lookups compare exact Description text, so a picker value with no matching
                // entry gives null, and the null check further down then rejects the whole save
                // with "Please provide all the details".
                var categorie = riskoverviewDetails.RiskCategories.FirstOrDefault(x => x.Description == Category);
                var likelihoodd = riskoverviewDetails.RiskLikelihoods.FirstOrDefault(x => x.Description == Likelihood);
                var leveleofhazard = riskoverviewDetails.LevelOfHazards.FirstOrDefault(x => x.Description == LevelOfHazard);
                var impactss = riskoverviewDetails.Impacts;
                // Impact ids are resolved before any validation. A selected name with no entry in
                // the lookup leaves imp null, so reading imp.Id jumps to the outer catch, which
                // returns 0 without showing a message.
                foreach (var item in ImpactSelectedList)
                {
                    var imp = impactss.FirstOrDefault(x => x.Name == item);
                    impactsId.Add(imp.Id);
                }
                // Because each side ORs IsNullOrWhiteSpace with IsNullOrEmpty, only null or "" is
                // rejected. For example, Title = " " gives IsNullOrWhiteSpace true but
                // IsNullOrEmpty false, so the check passes.
                if ((!String.IsNullOrWhiteSpace(Title) || !String.IsNullOrEmpty(Title))
                    && (!String.IsNullOrWhiteSpace(RiskComment) || !String.IsNullOrEmpty(RiskComment)))
                {
                    {
                        if (categorie != null && likelihoodd != null && leveleofhazard != null)
                        {
                            // RiskSeverityId takes the level-of-hazard id. AuditInstanceId comes
                            // from the current instance, while the offline path also passes the
                            // instance GUID separately.
                            var risks = new RiskDto
                            {
                                Title = Title,
                                Description = RiskComment,
                                RiskCategoryId = categorie.Id,
                                RiskLikelihoodId = likelihoodd.Id,
                                RiskSeverityId = leveleofhazard.Id,
                                AuditInstanceId = _auditInstance.AuditInstanceId,
                                ImpactsOnIds = impactsId
                            };
                            if(NetworkConnectionIdentifier.NetworkConnectionStatus())
                            {
                                await GenericAuditService.Instance.InsertRisk(risks);
                            }
                            else
                            {
                                // The local store takes impacts as one comma-joined string, so [3,
                                // 7] is stored as "3,7".
                                var ids = await ConvertImpactsListToString(impactsId);
                                var isRiskCreated=await GenericAuditLocalServices.Instance.LoadRiskToLocal(risks, _auditInstance.AuditInstanceGuid,ids);
                                if(isRiskCreated)
                                {
                                    await Helper.InformUser("The risk is created in local");
                                }
                                else
                                {
                                    await Helper.InformUser("Something went wrong while ceating risk in local");
                                }
                            }
                            // The fields are reset only after a save attempt, whether online or
                            // local. ImpactSelectedList is replaced after the summary reload, so
                            // LoadAuditSummarydata still sees the old selection.
                            Title = string.Empty;
                            Selectedimpacts = string.Empty;
                            RiskComment = string.Empty;
                            await LoadAuditSummarydata();
                            ImpactSelectedList = new List<string>();
                        }
                        else
                        {
                            // These early returns skip the reset at the end of the method, so
                            // BusyCounter has to be cleared here as well.
                            BusyCounter = 0;
                            await Helper.InformUser("Please provide all the details");
                            return 0;
                        }
                    }
                }
                else
                {
                    BusyCounter = 0;
                    await Helper.InformUser("Please provide all the details");
                    return 0;
                }
                // Only the path that built and saved a risk reaches this point.
                LoggingManager.Exit(nameof(SaveRiskCommandhandler), _currentPage);
                BusyCounter = 0;
                return 1;
            }
            catch (Exception ex)
            {
                BusyCounter = 0;
                LoggingManager.Error(ex);
                return 0;
            }
        }

        /// <summary>
        /// Changes the audit outcome when OutcomeSelected names an entry in _outcomeListCopy whose
        /// Description differs from the stored AuditOutcomeStatusName. If they are equal, nothing
        /// is saved and no toaster appears, but SummaryHandler still runs. The server is updated
        /// only when online and _instanceDetails.Id is non-zero. The local JSON copy is patched
        /// either way, so an offline change still shows up in the cached details.
        /// </summary>
        public async Task SaveOutcome()
        {
            try
            {
                LoggingManager.Enter(nameof(SaveOutcome), _currentPage);
                BusyCounter = 1;
                if (OutcomeSelected != null)
                {
                    // Details are loaded from local storage only when no earlier call has cached
                    // them. A null GUID string becomes Guid.Empty.
                    if (_auditInstanceDetails == null)
                        _auditInstanceDetails = await GenericAuditInstanceService.Instance.AuditInstanceDetailsFromLocal(_auditInstance.AuditInstanceId, new Guid(_auditInstance.AuditInstanceGuid ?? Guid.Empty.ToString()));

                    var selectedOutcome = _outcomeListCopy.FirstOrDefault(x => x.Name == OutcomeSelected);

                    // The list entry is matched by Name but compared against the stored status by
                    // Description, so both fields of the outcome list matter here.
                    if (selectedOutcome != null && _auditInstanceDetails.AuditOutcomeStatusName != selectedOutcome?.Description)
                    {
                        var changeAuditInstanceOutcome = new ChangeAuditInstanceVMDto
                        {
                            AuditInstanceId = _auditInstanceId,
                            AuditOutcomeStatusId = selectedOutcome.Id,
                        };

                        // With Id 0, or while offline, the outcome is written only into the local
                        // JSON copy below, and no updated flag is set here.
                        if (NetworkConnectionIdentifier.NetworkConnectionStatus() && _instanceDetails.Id != 0)
                        {
                            await GenericAuditService.Instance.SaveOutcome(changeAuditInstanceOutcome);


                            var auditDetailsDto = await GenericAuditService.Instance
                                .GetAuditInstanceDetails(_auditInstance.AuditInstanceId, true);
                            if (auditDetailsDto != null)
                            {
                                await GenericAuditInstanceService.Instance.LoadAuditInstancesInLocal(auditDetailsDto);
                            }
                        }
                        // This inner try keeps a failure in the local patch, such as a GUID string
                        // that new Guid cannot parse, from stopping the completion check and the
                        // toaster.
                        try
                        {
                            var auditInstanceGuid = new Guid(_auditInstance.AuditInstanceGuid ?? Guid.Empty.ToString());
                            var audit = await LocalDatabaseService.Instance.GenericAuditInstanceStringTable
                            .Where(x => x.AuditInstanceGuid == auditInstanceGuid)
                            .FirstOrDefaultAsync();
                            if (audit != null && !string.IsNullOrWhiteSpace(audit.GenericAuditString))
                            {

                                // This runs after the server refresh, if there was one, so the
                                // chosen outcome's id and description are written over the
                                // refreshed local JSON.
                                var auditInstanceDetailsDto = JsonConvert.DeserializeObject<AuditInstanceDetailsDto>(audit.GenericAuditString);
                                auditInstanceDetailsDto.AuditOutcomeStatusId = selectedOutcome.Id;
                                auditInstanceDetailsDto.AuditOutcomeStatusName = selectedOutcome.Description;
                                audit.GenericAuditString = JsonConvert.SerializeObject(auditInstanceDetailsDto);
                                await LocalDatabaseService.Instance.UpdateAsync(audit);
                            }
                        }
                        catch (Exception e)
                        {
                            LoggingManager.Error(e);
                        }

                        // CheckComplete runs on a discarded task, so the handler does not wait for
                        // it, and its errors only reach the log inside the lambda.
                        if (NetworkConnectionIdentifier.NetworkConnectionStatus() && _auditInstance.AuditInstanceId != 0)
                        {
                            _ = Task.Run(async () =>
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
                    }
                    // SummaryHandler is started whenever an outcome is selected, even when it did
                    // not change. It runs without a try/catch, so its exceptions stay on the
                    // discarded task and never reach the catch below.
                    _ = Task.Run(async () =>
                    {
                        await SummaryHandler();
                    });
                }
                LoggingManager.Exit(nameof(SaveOutcome), _currentPage);
            }
            catch (Exception ex)
            {
                LoggingManager.Error(ex);
            }
            finally
            {
                // The finally block clears the busy state on every path, including the early-skip
                // and error paths.
                BusyCounter = 0;
            }
        }

        /// <summary>
        /// Shows a "Success" toast through the platform IToastNotificator from DependencyService,
        /// delayed one second from now. Enter and exit are logged under "ShowAuditorToaster" rather
        /// than this method's name. Errors are logged, not rethrown.
        /// </summary>
        public async Task SaveToaster()
        {
            try
            {
                LoggingManager.Enter("ShowAuditorToaster", _currentPage);
                var notificator = DependencyService.Get<IToastNotificator>();
                await notificator.Notify(new NotificationOptions
                {
                    Title = "Success",
                    Description = "Sucessfully Saved !",
                    DelayUntil = DateTime.Now.AddSeconds(1)
                });
                LoggingManager.Exit("ShowAuditorToaster", _currentPage);
            }
            catch (Exception ex)
            {
                LoggingManager.Error(ex);
            }
        }

        /// <summary>
        /// Joins the ids with commas by putting a comma before each one and then removing the first
        /// character. For example, [3, 7, 12] builds ",3,7,12", which becomes "3,7,12". An empty
        /// list leaves the builder empty and returns "". The method has no await, so it finishes
        /// synchronously and returns a completed task.
        /// </summary>
        private async Task<string> ConvertImpactsListToString(List<int> impactsList)
        {
            string ids = string.Empty;
           var sb = new StringBuilder();
            foreach(var id in impactsList)
            {
                sb.Append(",");
                sb.Append(id);
            }
            if(sb.Length>0)
            {
                sb.Remove(0, 1);
                ids= sb.ToString(); 
            }
            return ids; 
        }
        /// <summary>
        /// Changes the auditor to the employee whose FullName equals Auditor. When that employee
        /// already matches AuditedByEmployeeId, nothing is saved, but the completion check and the
        /// toaster still run. Online with a server id, the cached details get the new employee, are
        /// sent to the server, and are then reloaded locally. Offline, the overview row is flagged
        /// as updated instead. The local JSON and the overview row's display name are then patched
        /// in an awaited background task.
        /// </summary>
        public async Task UpdateAuditor()
        {
            try
            {
                LoggingManager.Enter(nameof(UpdateAuditor), _currentPage);
                BusyCounter = 1;
                if (_auditInstanceDetails == null)
                {
                    // The cached details are filled from local storage by GUID only when no
                    // earlier call has loaded them.
                    _auditInstanceDetails = await GenericAuditLocalServices.Instance.GetAuditInstanceDetailsFromLocal(_auditInstance.AuditInstanceGuid);
                }
                var selectedEmployee = _employeeList.FirstOrDefault(x => x.FullName == Auditor);


                // Both ifs are unbraced, so the change-only block is just the body of the second
                // if. The completion check and the toaster below run outside it.
                if (selectedEmployee != null)
                    if (_auditInstanceDetails.AuditedByEmployeeId != selectedEmployee?.Id)
                    {
                        // The overview row is read once, before branching. That way the offline
                        // flag set below and the display-name update in the background task change
                        // the same object, which is saved only by the UpdateAsync inside that
                        // task.
                        AuditInstaceOverViewEntity auditInstanceOverViewDetailsFromLocal = await LocalDatabaseService.Instance.GenericAuditInstanceOverViewTable.Where(x => x.AuditInstanceGuid == _auditInstance.AuditInstanceGuid)
                        .FirstOrDefaultAsync();

                        if (NetworkConnectionIdentifier.NetworkConnectionStatus() && _instanceDetails.Id != 0)
                        {

                            // Only the online path writes the new employee into
                            // _auditInstanceDetails. Offline, the change exists only in the local
                            // JSON and the overview row.
                            _auditInstanceDetails.AuditedByEmployeeId = selectedEmployee.Id;
                            await GenericAuditService.Instance.UpdateAuditor(_auditInstanceDetails);


                            var auditDetailsDto = await GenericAuditService.Instance.GetAuditInstanceDetails(_auditInstance.AuditInstanceId, true);
                            if (auditDetailsDto != null)
                                await GenericAuditInstanceService.Instance.LoadAuditInstancesInLocal(auditDetailsDto);

                        }
                        else
                        {
                            if (auditInstanceOverViewDetailsFromLocal != null) auditInstanceOverViewDetailsFromLocal.IsAuditInstanceUpdated = true;
                        }
                        // This Task.Run is awaited, so the toaster appears only after the local
                        // patch has finished or its error has been logged.
                        await Task.Run(async () =>
                          {
                              try
                              {
                                  var audit = new GenericAuditInstanceStringEntity();
                                  // The JSON row is found by GUID when the instance has one, and
                                  // by AuditInstanceId otherwise.
                                  if (!string.IsNullOrWhiteSpace(_auditInstance.AuditInstanceGuid))
                                  {
                                      var auditInstanceGuid = new Guid(_auditInstance.AuditInstanceGuid ?? Guid.Empty.ToString());
                                      audit = await LocalDatabaseService.Instance.GenericAuditInstanceStringTable
                                        .Where(x => x.AuditInstanceGuid == auditInstanceGuid)
                                        .FirstOrDefaultAsync();
                                  }
                                  else
                                  {
                                      audit = await LocalDatabaseService.Instance.GenericAuditInstanceStringTable
                                          .Where(x => x.AuditInstanceId == _auditInstance.AuditInstanceId)
                                          .FirstOrDefaultAsync();
                                  }



                                  // The overview row is saved only when a JSON row with content
                                  // exists. If there is none, the offline IsAuditInstanceUpdated
                                  // flag set above is never written.
                                  if (audit != null && !string.IsNullOrWhiteSpace(audit.GenericAuditString))
                                  {
                                      var auditInstanceDetailsDto = JsonConvert.DeserializeObject<AuditInstanceDetailsDto>(audit.GenericAuditString);
                                      auditInstanceDetailsDto.AuditedByEmployeeId = selectedEmployee.Id;
                                      audit.GenericAuditString = JsonConvert.SerializeObject(auditInstanceDetailsDto);
                                      await LocalDatabaseService.Instance.UpdateAsync(audit);
                                      if (auditInstanceOverViewDetailsFromLocal != null)
                                      {
                                          auditInstanceOverViewDetailsFromLocal.AuditedByFullName = selectedEmployee.FullName;
                                          await LocalDatabaseService.Instance.UpdateAsync(auditInstanceOverViewDetailsFromLocal);
                                      }

                                  }
                              }
                              catch (Exception ex)
                              {
                                  LoggingManager.Error(ex);
                              }
                          });
                    }
                // This check runs whether or not the auditor changed, so CheckComplete is also
                // started when the same auditor is picked again.
                if (NetworkConnectionIdentifier.NetworkConnectionStatus() && _auditInstance.AuditInstanceId != 0)
                {
                    _ = Task.Run(async () =>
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
                // The toaster depends only on a name match, so picking the current auditor still
                // shows "Sucessfully Saved !".
                if (selectedEmployee != null)
                    await SaveToaster();
                LoggingManager.Exit(nameof(UpdateAuditor), _currentPage);
            }
            catch (Exception ex)
            {
                BusyCounter = 0;
                LoggingManager.Error(ex);
            }
            finally
            {
                BusyCounter = 0;
            }
        }

        /// <summary>
        /// Sends the question back with every selected answer copied field by field, except that
        /// Comment is set to null. The result is converted through ConertModelToDto and posted with
        /// CreateNewAction. Nothing is written locally, connectivity is not checked, and errors are
        /// only logged.
        /// </summary>
        public async Task DeleteComment(GenericQuestionModel selectedItem)
        {
            try
            {
                var selectedAnswers = new List<AnswerDto>();
                foreach (var answer in selectedItem.SelectedAnswers)
                {
                    var selected = new AnswerDto
                    {
                        Action = answer.Action,
                        AnswerDescription = answer.AnswerDescription,
                        ActionCreated = answer.ActionCreated,
                        ActionId = answer.ActionId,
                        AnswerId = answer.AnswerId,
                        AnswerSetId = answer.AnswerSetId,
                        Comment = null,
                        HexColor = answer.HexColor,
                        IncorporateIntoHomeActionPlan = answer.IncorporateIntoHomeActionPlan,
                        PredefineActionCreation = answer.PredefineActionCreation,
                        ProduceAction = answer.ProduceAction,
                        QuestionInstanceId = answer.QuestionInstanceId,
                        QuestionScoreId = answer.QuestionScoreId,
                        QuestionTypeId = answer.QuestionTypeId,
                        ShowIncorporateIntoHomeActionPlan = answer.ShowIncorporateIntoHomeActionPlan,
                        ShowScore = answer.ShowScore,
                        ShowSubQuestion = answer.ShowSubQuestion,
                        TextValue = answer.TextValue,
                        Value = answer.Value,
                        ActionRecommended = answer.ActionRecommended,
                        SuggestedActionTitle = answer.SuggestedActionTitle,
                        SuggestedActionDescription = answer.SuggestedActionDescription
                    };
                    selectedAnswers.Add(selected);
                }

                var question = ConertModelToDto(selectedItem, selectedAnswers);
                await GenericAuditService.Instance.CreateNewAction(question);
            }
            catch (Exception ex)
            {
                LoggingManager.Error(ex);
            }
        }

        /// <summary>
        /// Because this is async void, the caller cannot await it or see its exceptions, so every
        /// path must clear BusyCounter itself. It needs network access, and it does nothing when
        /// _instanceDetails.Id is 0. If the user lacks the "ReOpenAudit" permission, the reopen
        /// button is hidden and the method returns.
        /// </summary>
        public async void ReopenAuditCommandHandler()
        {
            try
            {
                LoggingManager.Enter(nameof(ReopenAuditCommandHandler), _currentPage);
                if (NetworkConnectionIdentifier.NetworkConnectionStatus())
                {
                    if (_instanceDetails.Id != 0)
                    {
                        BusyCounter = 1;
                        if (!await PermissionsService.Instance.IsUserAccessableToTheFeature("ReOpenAudit"))
                        {
                            BusyCounter = 0;
                            await Helper.ShowToasterNotification("Information", "You don't have permission to reopen the audit");
                            ReopenAuditVisibility = false;
                            return;
                        }
                        var audit = new GenericAuditInstanceStringEntity();
                        if (!string.IsNullOrWhiteSpace(_auditInstance.AuditInstanceGuid))
                        {
                            var auditInstanceGuid = new Guid(_auditInstance.AuditInstanceGuid ?? Guid.Empty.ToString());
                            audit = await LocalDatabaseService.Instance.GenericAuditInstanceStringTable
                                                          .Where(x => x.AuditInstanceGuid == auditInstanceGuid)
                                                          .FirstOrDefaultAsync();
                        }
                        else
                        {
                            audit = await LocalDatabaseService.Instance.GenericAuditInstanceStringTable
                                                              .Where(x => x.AuditInstanceId == _auditInstance.AuditInstanceId)
                                                              .FirstOrDefaultAsync();
                        }
                        if (audit != null && !string.IsNullOrWhiteSpace(audit.GenericAuditString))
                        {
                            var auditInstanceDetailsDto = JsonConvert.DeserializeObject<AuditInstanceDetailsDto>(audit.GenericAuditString);
                            if (auditInstanceDetailsDto != null)
                            {
                                auditInstanceDetailsDto.SubmittedDate = null;
                                auditInstanceDetailsDto.AuditInstanceStatusId = (int)AuditInstanceStatus.InProgress;
                                auditInstanceDetailsDto.AuditInstanceStatusName = "In Progress";
                                auditInstanceDetailsDto.StateId = (int)AuditInstanceStatus.InProgress;
                                auditInstanceDetailsDto.StateName = "In Progress";
                                auditInstanceDetailsDto.StateKey = "InProgress";
                                auditInstanceDetailsDto.IsEditable = true;
                            }
                        }

                        // The reopen request carries only the server Id and StateKey "InProgress",
                        // and it is sent through the UpdateAuditor endpoint.
                        var auditDetailsForReopen = new AuditInstanceDetailsDto
                        {
                            Id = _instanceDetails.Id,
                            StateKey = "InProgress",
                        };

                        // Connectivity is checked again because it can drop during the permission
                        // and database awaits above. When offline at this point, the server is not
                        // called but the local state below is still switched to editable.
                        if (NetworkConnectionIdentifier.NetworkConnectionStatus())
                        {
                            await GenericAuditService.Instance
                                .UpdateAuditor(auditDetailsForReopen);


                            var auditDetailsDto = await GenericAuditService.Instance
                                    .GetAuditInstanceDetails(_auditInstance.AuditInstanceId, true);
                            if (auditDetailsDto != null)
                            {
                                await GenericAuditInstanceService.Instance.LoadAuditInstancesInLocal(auditDetailsDto);
                            }
                        }

                        // These flags put the page back into full edit mode, not actions-only,
                        // before the data reloads.
                        ReopenAuditVisibility = false;
                        IsEditEnable = true;
                        IsOnlyActionsRadioToggle = false;
                        _isOnlyActions = false;
                        // InitializeData and LoadAuditSummarydata each have their own try, so a
                        // failure in the first still lets the summary reload.
                        try
                        {
                            await InitializeData();
                        }
                        catch (Exception ex)
                        {
                            LoggingManager.Error(ex);
                        }
                        try
                        {
                            await LoadAuditSummarydata();
                        }
                        catch (Exception ex)
                        {
                            LoggingManager.Error(ex);
                        }
                    }
                }
                else
                {
                    // Offline, the handler only shows this message. BusyCounter was never raised
                    // on this path.
                    await Helper.InformUser("You can not reopen the audit without network connectivity!");
                }
                BusyCounter = 0;
                LoggingManager.Exit(nameof(ReopenAuditCommandHandler), _currentPage);
            }
            catch (Exception ex)
            {
                BusyCounter = 0;
                LoggingManager.Error(ex);
            }

        }
        /// <summary>
        /// Reloads the instance details, then opens the time-period popup, which is reached through
        /// ApplicationContext. The popup gets the instance's from and to dates plus the frequency's
        /// start and due dates, which are null when the model or its AuditHomeFrequency is null.
        /// BusyCounter is cleared before the popup data is set, so an exception after the reload
        /// leaves it at 0.
        /// </summary>
        public async void EditTimePeriodCommandHandler()
        {
            try
            {
                LoggingManager.Enter(nameof(EditTimePeriodCommandHandler), null);
                BusyCounter = 1;
                await ReloadAuditInstanceDetails(false);
                BusyCounter = 0;
                ApplicationContext.GenericAuditViewModelViewModel.EditTimePeriodPopupControl.SetDatesToTimePeriod(_instanceDetails.AuditFromDate, _instanceDetails.AuditToDate, _genericAuditsModel?.AuditHomeFrequency?.StartDate, _genericAuditsModel?.AuditHomeFrequency?.DueDate);
                TimePeriodPopupVisibility = true;

                LoggingManager.Exit(nameof(EditTimePeriodCommandHandler), null);
            }
            catch (Exception ex)
            {
                LoggingManager.Error(ex);
            }
        }
        /// <summary>
        /// Saves the edited period only when both dates are set and the end is not before the
        /// start. Otherwise it does nothing, shows no message, and leaves the popup open. A valid
        /// save writes both local rows. It also sends the dates to the server when online with a
        /// non-zero Id, or flags the overview row as updated when offline.
        /// </summary>
        public async void SaveTimePeriodCommandHandler()
        {
            try
            {
                LoggingManager.Enter(nameof(SaveTimePeriodCommandHandler), null);

                if ((StartPeriod != null) && (EndPeriod != null) && (EndPeriod >= StartPeriod))
                {
                    BusyCounter = 1;

                    // Both rows are looked up by GUID. If either is missing, the assignments below
                    // throw, and the catch clears BusyCounter.
                    var auditInstanceDetailsInLocal = await LocalDatabaseService.Instance.GenericAuditInstanceDetailsTable
                                .Where(x => x.AuditInstanceGuid == _auditInstance.AuditInstanceGuid)
                                .FirstOrDefaultAsync();
                    var auditInstanceOverViewDetailsInlocal = await LocalDatabaseService.Instance.GenericAuditInstanceOverViewTable
                               .Where(x => x.AuditInstanceGuid == _auditInstance.AuditInstanceGuid)
                               .FirstOrDefaultAsync();

                    // The dates are stored as text with ToString, so the stored format follows the
                    // device's current culture settings.
                    auditInstanceDetailsInLocal.AuditFromDate = StartPeriod.ToString();
                    auditInstanceDetailsInLocal.AuditToDate = EndPeriod.ToString();

                    // For instances that require a date, saving a period also moves the local
                    // status to in progress.
                    if (_instanceDetails.RequiresDate)
                    {
                        auditInstanceDetailsInLocal.AuditInstanceStatusId = (int)AuditInstanceStatus.InProgress;
                        auditInstanceDetailsInLocal.AuditInstanceStatusName = "InProgress";
                        auditInstanceDetailsInLocal.StateId = (int)AuditInstanceStatus.InProgress;
                        auditInstanceDetailsInLocal.StateName = "In Progress";
                        auditInstanceOverViewDetailsInlocal.AuditInstanceStatus = "In Progress";
                    }
                    // Online with Id 0, nothing is sent and no updated flag is set, so the change
                    // stays only in the local rows.
                    if (NetworkConnectionIdentifier.NetworkConnectionStatus())
                    {
                        if (_instanceDetails.Id != 0)
                        {
                            // AuditMonth is taken from the local row, and the dates are sent as
                            // DateTime values converted from the pickers.
                            var saveAuditInstanceDetailsDto = new SaveAuditInstanceDto
                            {
                                AuditInstanceId = _instanceDetails.Id,
                                AuditMonth = auditInstanceDetailsInLocal.AuditMonth,
                                AuditFromDate = Convert.ToDateTime(StartPeriod),
                                AuditToDate = Convert.ToDateTime(EndPeriod)

                            };
                            await GenericAuditService.Instance.AssignDateToAuditInstanceToServer(saveAuditInstanceDetailsDto);
                        }

                    }
                    else
                    {
                        auditInstanceOverViewDetailsInlocal.IsAuditInstanceUpdated = true;

                    }
                    // Both rows are saved after either branch, which also persists the offline
                    // flag set above.
                    await LocalDatabaseService.Instance.UpdateAsync(auditInstanceDetailsInLocal);
                    await LocalDatabaseService.Instance.UpdateAsync(auditInstanceOverViewDetailsInlocal);

                    BusyCounter = 0;
                    // The popup closes only after a valid save has completed.
                    TimePeriodPopupVisibility = false;
                }
                LoggingManager.Exit(nameof(SaveTimePeriodCommandHandler), null);
            }
            catch (Exception ex)
            {
                BusyCounter = 0;
                LoggingManager.Error(ex);
            }
        }

        /// <summary>
        /// Returns to the main tabbed page through App.SetTabbedPage. If that throws, the error is
        /// logged and BusyCounter is left at 1.
        /// </summary>
        public async void GoToHomeCommandHandler()
        {
            try
            {
                BusyCounter = 1;
                await App.SetTabbedPage();
                BusyCounter = 0;
            }
            catch (Exception e)
            {
                LoggingManager.Error(e);
            }
        }
        /// <summary>
        /// Filters the impact list by a case-insensitive prefix match on Description. For example,
        /// "wa" keeps "Water" and "Waste" but not "Flow". Empty text, the literal "None", or an
        /// empty source list restores the full list. A search with no hits sets ImpactsList to an
        /// empty list.
        /// </summary>
        private void SearchImpacts()
        {
            LoggingManager.Enter(nameof(SearchImpacts), _currentPage);

            List<RiskImpactsModel> riskimpacts = new List<RiskImpactsModel>();
            // This assignment points riskimpacts at the stored full list itself, so the filter
            // reads _riskImpactsListCopy directly and the new empty list above is discarded.
            riskimpacts = _riskImpactsListCopy;

            if (!string.IsNullOrEmpty(ImpactsearchText) && riskimpacts != null && riskimpacts.Any() && ImpactsearchText != "None")
            {
                if (riskimpacts != null && riskimpacts.Count > 0)
                {
                    List<RiskImpactsModel> searchList = riskimpacts.Where(x => x.Description.ToLower().StartsWith(ImpactsearchText.ToLower(), StringComparison.OrdinalIgnoreCase)).ToList();

                    if (searchList.Count != 0)
                    {
                        ImpactsList = searchList;
                    }
                    else
                    {
                        ImpactsList = searchList;
                    }
                }
            }
            else
            {
                ImpactsList = _riskImpactsListCopy;
            }
            LoggingManager.Exit(nameof(SearchImpacts), _currentPage);
        }
        #endregion
    }
}
