/*
 * Handles the question, employee, date, comment, risk and impact-search actions of the audit
 * question view model, keeping local database rows and the server in step where both are involved.
 * Questions move between GenericQuestionModel and GenericQuestionDto: DeleteComment builds a DTO
 * with ConertModelToDto after DeleteActionCommentInLocal clears the local answer row. The employee
 * and date handlers follow one pattern: load the local audit rows, change them, set the status to
 * In Progress when the audit requires that field, then call the server when online. When the
 * device is offline, IsAuditInstanceUpdated is set on the overview row instead. The risk handler
 * turns the chosen display strings into lookup ids, and SearchImpacts filters the impacts list
 * against the saved full copy in _riskImpactsListCopy.
 */
using Evsavik.Controls;
using Evsavik.Dal;
using Evsavik.Dal.Entities.Audits;
using Evsavik.Dtos;
using Evsavik.Dtos.Audits;
using Evsavik.Models;
using Evsavik.Models.Audit;
using Evsavik.Services;
using Evsavik.Services.Local.AuditLocalServices;
using Evsavik.Views.Audit;
using Microsoft.AppCenter.Analytics;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;
using Evsavik.Services.GenericAudit;
using Evsavik.ViewModel.Base;
using Evsavik.Helpers;
using IOPath = System.IO.Path;

namespace Evsavik.ViewModel.Audit
{    
    public partial class QuestionDetailWithSectionsViewModel : ViewModelBase
    {
        #region methods

        /// <summary>
        /// Copies the DTO field by field and adds the UI flags: action options hidden, the answers
        /// stack shown, and the edit button set to the value IsEditEnable has at the moment of
        /// conversion. SelectedAnswers must hold at least one answer, because Comment is read from
        /// element 0 without a null check.
        /// </summary>
        private GenericQuestionModel ConvertActionQuestionDtoToModel(GenericQuestionDto actionQuestionDto)
        {
            var generiauditQuestionInstanceModel = new GenericQuestionModel
            {
                Id = actionQuestionDto.Id,
                QuestionInstanceCustomId = actionQuestionDto.QuestionInstanceCustomId,
                AnswerTypeDescription = actionQuestionDto.AnswerTypeDescription,
                AuditInstanceId = actionQuestionDto.AuditInstanceId,
                QuestionTypeId = actionQuestionDto.QuestionTypeId,
                QuestionHeading = actionQuestionDto.QuestionHeading,
                Question = actionQuestionDto.Question,
                IsAnswerRequired = actionQuestionDto.IsAnswerRequired,
                QuestionInstanceStatusId = actionQuestionDto.QuestionInstanceStatusId,
                QuestionInstanceStatusDescription = actionQuestionDto.QuestionInstanceStatusDescription,
                ParentId = actionQuestionDto.ParentId,
                HasComment = actionQuestionDto.HasComment,
                QuestionComment = actionQuestionDto.QuestionComment,
                InfectionControlQuestionTypeId = actionQuestionDto.InfectionControlQuestionTypeId,
                RequiresDateAudited = actionQuestionDto.RequiresDateAudited,
                AuditedDate = actionQuestionDto.AuditedDate,
                DefinitionOrTerms = actionQuestionDto.DefinitionOrTerms,
                MattressTypeName = actionQuestionDto.MattressTypeName,
                SelectedMattressTypeId= actionQuestionDto.SelectedMattressTypeId,
                Answers = actionQuestionDto.Answers,
                SubQuestions = actionQuestionDto.SubQuestions,
                SelectedAnswers= actionQuestionDto.SelectedAnswers,
                ActionOptionsVisibility = false,
                ActionRequiredDetailsVisibility = string.IsNullOrWhiteSpace(actionQuestionDto.SelectedAnswers?.ToList()[0].Comment),
                ActionNotRequiredDetailsVisibility = !string.IsNullOrWhiteSpace(actionQuestionDto.SelectedAnswers?.ToList()[0].Comment),
                Comment = actionQuestionDto.SelectedAnswers.ToList()[0].Comment,
                EditActionBtnVisibility = IsEditEnable,
                QuestionInstanceGuid= actionQuestionDto.QuestionInstanceGuid,
                AuditInstanceGild= actionQuestionDto.AuditInstanceGild,
                ActionAnswersStackVisibility=true
            };
            return generiauditQuestionInstanceModel;
        }

        /// <summary>
        /// Mapping from model back to DTO. SelectedAnswers comes from the answerDto argument and
        /// not from the model, so the caller decides which answers are sent. UI-only fields such as
        /// the visibility flags and Comment are not carried into the DTO.
        /// </summary>
        public GenericQuestionDto ConertModelToDto(GenericQuestionModel selectedaudit, List<AnswerDto> answerDto)
        {
            var action = new GenericQuestionDto
            {
                Id = selectedaudit.Id,
                QuestionInstanceCustomId = selectedaudit.QuestionInstanceCustomId,
                AnswerTypeDescription = selectedaudit.AnswerTypeDescription,
                AuditInstanceId = selectedaudit.AuditInstanceId,
                QuestionTypeId = selectedaudit.QuestionTypeId,
                QuestionHeading = selectedaudit.QuestionHeading,
                Question = selectedaudit.Question,
                IsAnswerRequired = selectedaudit.IsAnswerRequired,
                QuestionInstanceStatusId = selectedaudit.QuestionInstanceStatusId,
                QuestionInstanceStatusDescription = selectedaudit.QuestionInstanceStatusDescription,
                ParentId = selectedaudit.ParentId,
                HasComment = selectedaudit.HasComment,
                QuestionComment = selectedaudit.QuestionComment,
                InfectionControlQuestionTypeId = selectedaudit.InfectionControlQuestionTypeId,
                RequiresDateAudited = selectedaudit.RequiresDateAudited,
                AuditedDate = selectedaudit.AuditedDate,
                DefinitionOrTerms = selectedaudit.DefinitionOrTerms,
                MattressTypeName = selectedaudit.MattressTypeName,
                SelectedMattressTypeId = selectedaudit.SelectedMattressTypeId,
                SubQuestions = selectedaudit.SubQuestions,
                SelectedAnswers = answerDto,
                Answers = selectedaudit.Answers,
                QuestionInstanceGuid = selectedaudit.QuestionInstanceGuid,
                AuditInstanceGild = selectedaudit.AuditInstanceGild
            };
            return action;
        }
        /// <summary>
        /// Clears the comment on a question's answers in two places: the local answer row first,
        /// then the server through CreateNewAction. Exceptions from the server call are not caught
        /// here and reach the caller. By then the local row has already been rewritten without its
        /// comment.
        /// </summary>
        public async Task DeleteComment(GenericQuestionModel selectedItem)
        {
            var answerDtos = new List<AnswerDto>();
                foreach (var item in selectedItem.SelectedAnswers)
                {
                // Every field is copied as it is except Comment, which is set to null. The DTO
                // sent to the server therefore carries the same answers with their comments
                // removed.
                var answerDto = new AnswerDto()
                    {
                        Action = item.Action,
                        AnswerDescription = item.AnswerDescription,
                        ActionCreated = item.ActionCreated,
                        ActionId = item.ActionId,
                        AnswerId = item.AnswerId,
                        AnswerSetId = item.AnswerSetId,
                        Comment = null,
                        HexColor = item.HexColor,
                        IncorporateIntoHomeActionPlan = item.IncorporateIntoHomeActionPlan,
                        PredefineActionCreation = item.PredefineActionCreation,
                        ProduceAction = item.ProduceAction,
                        QuestionInstanceId = item.QuestionInstanceId,
                        QuestionScoreId = item.QuestionScoreId,
                        QuestionTypeId = item.QuestionTypeId,
                        ShowIncorporateIntoHomeActionPlan = item.ShowIncorporateIntoHomeActionPlan,
                        ShowScore = item.ShowScore,
                        ShowSubQuestion = item.ShowSubQuestion,
                        TextValue = item.TextValue,
                        Value = item.Value,
                        ActionRecommended = item.ActionRecommended,
                        SuggestedActionTitle = item.SuggestedActionTitle,
                        SuggestedActionDescription = item.SuggestedActionDescription
                    };
                    answerDtos.Add(answerDto);
                }
            var generiauditAction = ConertModelToDto(selectedItem, answerDtos);
            // DeleteActionCommentInLocal catches and logs its own errors, so a failed local write
            // does not stop the server call on the next line.
            await DeleteActionCommentInLocal(selectedItem);
            await GenericAuditService.Instance.CreateNewAction(generiauditAction);
        }
        /// <summary>
        /// Writes a local SelectedAnswersListEntity built from the first selected answer only, with
        /// Comment set to null and QuestionInstanceGuid taken from the question. Any other selected
        /// answers are not written. Each ToList() call enumerates SelectedAnswers again to build a
        /// new list.
        /// </summary>
        private async Task DeleteActionCommentInLocal(GenericQuestionModel questionInstanceDetailsDto)
        {
            try
            {
                SelectedAnswersListEntity itemToBeUpdated = new SelectedAnswersListEntity
                {
                    QuestionInstanceGuid = questionInstanceDetailsDto.QuestionInstanceGuid,
                    AnswerDescription = questionInstanceDetailsDto.SelectedAnswers.ToList()[0].AnswerDescription,
                    Value = questionInstanceDetailsDto.SelectedAnswers.ToList()[0].Value,
                    AnswerSetId = questionInstanceDetailsDto.SelectedAnswers.ToList()[0].AnswerSetId,
                    ShowSubQuestion = questionInstanceDetailsDto.SelectedAnswers.ToList()[0].ShowSubQuestion,
                    ProduceAction = questionInstanceDetailsDto.SelectedAnswers.ToList()[0].ProduceAction,
                    HexColor = questionInstanceDetailsDto.SelectedAnswers.ToList()[0].HexColor,
                    ShowIncorporateIntoHomeActionPlan = questionInstanceDetailsDto.SelectedAnswers.ToList()[0].ShowIncorporateIntoHomeActionPlan,
                    AnswerId = questionInstanceDetailsDto.SelectedAnswers.ToList()[0].AnswerId,
                    QuestionInstanceId = questionInstanceDetailsDto.SelectedAnswers.ToList()[0].QuestionInstanceId,
                    QuestionTypeId = questionInstanceDetailsDto.SelectedAnswers.ToList()[0].QuestionTypeId,
                    TextValue = questionInstanceDetailsDto.SelectedAnswers.ToList()[0].TextValue,
                    ActionCreated = questionInstanceDetailsDto.SelectedAnswers.ToList()[0].ActionCreated,
                    ActionId = questionInstanceDetailsDto.SelectedAnswers.ToList()[0].ActionId,
                    IncorporateIntoHomeActionPlan = questionInstanceDetailsDto.SelectedAnswers.ToList()[0].IncorporateIntoHomeActionPlan,
                    ShowScore = questionInstanceDetailsDto.SelectedAnswers.ToList()[0].ShowScore,
                    PredefineActionCreation = questionInstanceDetailsDto.SelectedAnswers.ToList()[0].PredefineActionCreation,
                    QuestionScoreId = questionInstanceDetailsDto.SelectedAnswers.ToList()[0].QuestionScoreId,
                    Comment = null,
                    ActionRecommended= questionInstanceDetailsDto.SelectedAnswers.ToList()[0].ActionRecommended,
                    SuggestedActionTitle= questionInstanceDetailsDto.SelectedAnswers.ToList()[0].SuggestedActionTitle,
                    SuggestedActionDescription= questionInstanceDetailsDto.SelectedAnswers.ToList()[0].SuggestedActionDescription                   
                };                                
                 // InsertOrReplaceAsync either overwrites the stored row that matches this entity
                 // or inserts it as a new row.
                 await LocalDatabaseService.Instance.InsertOrReplaceAsync(itemToBeUpdated);
            }
            catch(Exception ex)
            {
                // Any failure is logged and swallowed, including an index error when
                // SelectedAnswers is empty. The caller cannot tell that the local row was not
                // updated.
                LoggingManager.Error(ex);
            }            
        }
       
        /// <summary>
        /// Assigns the employee whose full name equals the SelectedEmployee string. The method
        /// switches the employee panels, updates the local audit rows, and pushes the assignment to
        /// the server when possible. Any failure outside the inner server try/catch is logged, and
        /// the user sees a generic message.
        /// </summary>
        public async Task SelectEmployeeCommandHandler()
        {
            try
            {
                LoggingManager.Enter("SelectEmployeeCommandHandler", _currentPage);
                // With nothing selected the method returns before touching any UI flag or stored
                // row.
                if (SelectedEmployee == null)
                {
                    LoggingManager.Exit("SelectEmployeeCommandHandler", _currentPage);
                    return;
                }
                NewEmployeeVisibility = false;
                // Matching is exact string equality on FullName. If two employees share a name,
                // the first one in _employeeList wins.
                var selectedEmployee = _employeeList?.FirstOrDefault(x => x.FullName == SelectedEmployee);
                if (selectedEmployee != null)
                {
                    EmployeeNameText = selectedEmployee.FullName;
                }
                IsEmployeeDetailsVisibility = true;
                IsSelectEmployeeVisibility = false;
                EmployeeSelectionVisibility = false;
                // Uses the same predicate as the lookup above, so it finds the same employee. A
                // null Id becomes 0 through GetValueOrDefault. If no employee matches, reading
                // employee.Id throws, and the outer catch shows the user message.
                var employee = _employeeList.FirstOrDefault(x => x.FullName == SelectedEmployee);
                var employeeDto = new AssignEmployeeToAuditDto
                {
                    AuditInstanceId = _auditInstance.AuditInstanceId,
                    EmployeeId = employee.Id.GetValueOrDefault()
                };
                // The local details and overview rows are only updated, and the server only
                // called, when the audit has a guid. Without one, only the UI flags change.
                if (_auditInstance.AuditInstanceGuid!= null)
                {
                    var auditInstanceDetailsInLocal = await LocalDatabaseService.Instance.GenericAuditInstanceDetailsTable.Where(x => x.AuditInstanceGuid == _auditInstance.AuditInstanceGuid).FirstOrDefaultAsync();
                    var auditInstanceOverViewDetailsInlocal = await LocalDatabaseService.Instance.GenericAuditInstanceOverViewTable.Where(x => x.AuditInstanceGuid == _auditInstance.AuditInstanceGuid).FirstOrDefaultAsync();
                    auditInstanceDetailsInLocal.EmployeeId = employee.Id;
                    auditInstanceDetailsInLocal.EmployeeFullName = employee.FullName;
                    // When the audit template requires an employee, choosing one moves the audit
                    // to In Progress. The status and state names are stored in the exact spellings
                    // written here.
                    if (_instanceDetails.RequiresEmployee)
                    {
                        auditInstanceDetailsInLocal.AuditInstanceStatusId = (int)AuditInstanceStatus.InProgress;
                        auditInstanceDetailsInLocal.AuditInstanceStatusName = "InProgress";
                        auditInstanceDetailsInLocal.StateId = (int)AuditInstanceStatus.InProgress;
                        auditInstanceDetailsInLocal.StateName = "In Progress";
                        auditInstanceOverViewDetailsInlocal.AuditInstanceStatus = "In Progress";
                    }

                    if (NetworkConnectionIdentifier.NetworkConnectionStatus())
                    {
                        // When online and _instanceDetails.Id is 0, no server call is made and the
                        // overview row is not flagged either.
                        if (_instanceDetails.Id != 0)
                        {
                            try
                            {
                                await GenericAuditService.Instance.UpdateEmployeeToAuditInstance(employeeDto);
                            }
                            catch (Exception serverEx)
                            {
                                LoggingManager.Error(serverEx);
                                auditInstanceOverViewDetailsInlocal.IsAuditInstanceUpdated = true;
                            }
                        }
                    }
                    else
                    {
                        // When offline, the overview row is flagged instead of calling the server.
                        auditInstanceOverViewDetailsInlocal.IsAuditInstanceUpdated = true;
                    }
                    // Both local rows are written whether or not the server call ran. If the
                    // server call throws, the overview row is marked as changed locally.
                    await LocalDatabaseService.Instance.UpdateAsync(auditInstanceDetailsInLocal);
                    await LocalDatabaseService.Instance.UpdateAsync(auditInstanceOverViewDetailsInlocal);
                }
                // The question list is shown even when the audit had no guid and nothing was
                // stored.
                QuestionsVisibility = true;
                LoggingManager.Exit("SelectEmployeeCommandHandler", _currentPage);
            }
            catch (Exception ex)
            {
                LoggingManager.Error(ex);                
                await Helpers.Helper.InformUser("Something went wrong while assigning the employee");
            }
           
        }

        /// <summary>
        /// Saves the audit period only when both dates are set and EndPeriod is strictly later than
        /// StartPeriod. Otherwise nothing is stored and no message is shown. One branch finds the
        /// local rows by guid and the other by AuditInstanceId. Both follow the same steps and
        /// persist the details object through its JSON string row.
        /// </summary>
        public async Task SelectDateCommandHandler()
        {
            try
            {
                LoggingManager.Enter("SelectDateCommandHandler", _currentPage);
                // If StartPeriod equals EndPeriod, the check fails and the call only logs its
                // enter and exit.
                if (StartPeriod != null && EndPeriod != null)
                {
                    if (EndPeriod > StartPeriod)
                    {
                        if (_auditInstance.AuditInstanceGuid != null)
                        {
                            // The guid is parsed from its string form. A malformed string throws
                            // FormatException, which the outer catch logs.
                            var auditInstanceGuid = new Guid(_auditInstance.AuditInstanceGuid ?? Guid.Empty.ToString());
                            var auditInstanceDetailsInLocal = await GenericAuditInstanceService.Instance.AuditInstanceDetailsFromLocal(_auditInstanceId, auditInstanceGuid);
                            var auditInstanceOverViewDetailsInlocal = await LocalDatabaseService.Instance.GenericAuditInstanceOverViewTable.Where(x => x.AuditInstanceGuid == _auditInstance.AuditInstanceGuid).FirstOrDefaultAsync();
                            // The month label uses the year of StartPeriod.
                            auditInstanceDetailsInLocal.AuditMonth = SelectedMonth + " " + Convert.ToDateTime(StartPeriod).Year.ToString();
                            auditInstanceDetailsInLocal.AuditFromDate = StartPeriod;
                            auditInstanceDetailsInLocal.AuditToDate = EndPeriod;
                            if (_instanceDetails.RequiresDate)
                            {
                                auditInstanceDetailsInLocal.AuditInstanceStatusId = (int)AuditInstanceStatus.InProgress;
                                auditInstanceDetailsInLocal.AuditInstanceStatusName = "InProgress";
                                auditInstanceDetailsInLocal.StateId = (int)AuditInstanceStatus.InProgress;
                                auditInstanceDetailsInLocal.StateName = "In Progress";
                                auditInstanceOverViewDetailsInlocal.AuditInstanceStatus = "In Progress";
                            }
                            if (NetworkConnectionIdentifier.NetworkConnectionStatus())
                            {
                                // The server DTO uses _instanceDetails.Id, not _auditInstanceId. A
                                // server failure here is not caught locally, so it reaches the
                                // outer catch and the local writes below are skipped.
                                if (_instanceDetails.Id != 0)
                                {
                                    var auditdatefills = new SaveAuditInstanceDto()
                                    {
                                        AuditInstanceId = _instanceDetails.Id,
                                        AuditMonth = auditInstanceDetailsInLocal.AuditMonth,
                                        AuditFromDate = StartPeriod != null ? Convert.ToDateTime(StartPeriod) : (DateTime?)null,
                                        AuditToDate = EndPeriod != null ? Convert.ToDateTime(EndPeriod) : (DateTime?)null
                                    };
                                    await GenericAuditService.Instance.AssignDateToAuditInstanceToServer(auditdatefills);
                                }
                            }
                            else
                            {
                                // Offline changes are flagged on the overview row. When online
                                // with Id 0, the row is not flagged.
                                auditInstanceOverViewDetailsInlocal.IsAuditInstanceUpdated = true;
                            }
                            // The changed details object is saved only by serializing it into the
                            // matching string row. If no such row exists, the new month, dates and
                            // status are not stored, and only the overview row is written.
                            var auditInstanceDetailsInLocalString = await LocalDatabaseService.Instance.GenericAuditInstanceStringTable.Where(x => x.AuditInstanceGuid == auditInstanceGuid).FirstOrDefaultAsync();
                            if (auditInstanceDetailsInLocalString != null)
                            {
                                auditInstanceDetailsInLocalString.GenericAuditString = JsonConvert.SerializeObject(auditInstanceDetailsInLocal);
                                await LocalDatabaseService.Instance.UpdateAsync(auditInstanceDetailsInLocalString);
                            }
                            await LocalDatabaseService.Instance.UpdateAsync(auditInstanceOverViewDetailsInlocal);
                        }
                        else
                        {
                            // When there is no guid, Guid.Empty is passed, and the overview and
                            // string rows are matched by AuditInstanceId instead.
                            var auditInstanceDetailsInLocal = await GenericAuditInstanceService.Instance.AuditInstanceDetailsFromLocal(_auditInstanceId, Guid.Empty);
                            var auditInstanceOverViewDetailsInlocal = await LocalDatabaseService.Instance.GenericAuditInstanceOverViewTable.Where(x => x.AuditInstanceId == _auditInstance.AuditInstanceId).FirstOrDefaultAsync();

                            auditInstanceDetailsInLocal.AuditMonth = SelectedMonth + " " + Convert.ToDateTime(StartPeriod).Year.ToString();
                            auditInstanceDetailsInLocal.AuditFromDate = StartPeriod;
                            auditInstanceDetailsInLocal.AuditToDate = EndPeriod;
                            if (_instanceDetails.RequiresDate)
                            {
                                auditInstanceDetailsInLocal.AuditInstanceStatusId = (int)AuditInstanceStatus.InProgress;
                                auditInstanceDetailsInLocal.AuditInstanceStatusName = "InProgress";
                                auditInstanceDetailsInLocal.StateId = (int)AuditInstanceStatus.InProgress;
                                auditInstanceDetailsInLocal.StateName = "In Progress";
                                auditInstanceOverViewDetailsInlocal.AuditInstanceStatus = "In Progress";
                            }
                            if (NetworkConnectionIdentifier.NetworkConnectionStatus())
                            {
                                if (_instanceDetails.Id != 0)
                                {
                                    var auditdatefills = new SaveAuditInstanceDto()
                                    {
                                        AuditInstanceId = _instanceDetails.Id,
                                        AuditMonth = auditInstanceDetailsInLocal.AuditMonth,
                                        AuditFromDate = StartPeriod != null ? Convert.ToDateTime(StartPeriod) : (DateTime?)null,
                                        AuditToDate = EndPeriod != null ? Convert.ToDateTime(EndPeriod) : (DateTime?)null
                                    };
                                    await GenericAuditService.Instance.AssignDateToAuditInstanceToServer(auditdatefills);
                                }
                            }
                            else
                            {
                                auditInstanceOverViewDetailsInlocal.IsAuditInstanceUpdated = true;
                            }
                            // The string row is matched by AuditInstanceId. As in the guid branch,
                            // nothing in it changes if the row is missing.
                            var auditInstanceDetailsInLocalString = await LocalDatabaseService.Instance.GenericAuditInstanceStringTable.Where(x => x.AuditInstanceId == _auditInstance.AuditInstanceId).FirstOrDefaultAsync();
                            if (auditInstanceDetailsInLocalString != null)
                            {
                                auditInstanceDetailsInLocalString.GenericAuditString = JsonConvert.SerializeObject(auditInstanceDetailsInLocal);
                                await LocalDatabaseService.Instance.UpdateAsync(auditInstanceDetailsInLocalString);
                            }
                            await LocalDatabaseService.Instance.UpdateAsync(auditInstanceOverViewDetailsInlocal);
                        }
                        // The questions appear only after a valid range has been processed by one
                        // of the two branches.
                        QuestionsVisibility = true;
                    }
                }
                LoggingManager.Exit("SelectDateCommandHandler", _currentPage);
            }
            catch (Exception ex)
            {
                LoggingManager.Error(ex);
            }
        }

        /// <summary>
        /// Sends the overall comment straight to the server with no connectivity check and no local
        /// copy. If the call fails, the error is only logged and the typed text stays in
        /// OverallComments.
        /// </summary>
        private async Task SaveoverAllCmdHandler()
        {
            try
            {
                LoggingManager.Enter("SaveoverAllCmdHandler", _currentPage);
                var comment = new AuditInstanceCommentDto()
                {
                    Content = OverallComments,
                    AuditInstanceId = _auditInstance.AuditInstanceId
                };
                await GenericAuditService.Instance.SaveOverAllcomment(comment);
                // The text is cleared only after the server accepted it. The summary is then
                // reloaded so the new comment appears.
                OverallComments = string.Empty;
                await LoadSummaryData();
                LoggingManager.Exit("SaveoverAllCmdHandler", _currentPage);
            }
            catch (Exception ex)
            {
                LoggingManager.Error(ex);               
            }
           
        }

        /// <summary>
        /// Builds a RiskDto from the selected display strings and saves it on the server when
        /// online, or in local storage when offline. Any lookup that finds no match makes a later
        /// .Id read throw. The outer catch then logs the error, nothing is saved, and the user gets
        /// no message.
        /// </summary>
        public async Task SaveRiskCommandhandler()
        {
            try
            {
                LoggingManager.Enter("SaveRiskCommandhandler", _currentPage);
                var impactsId = new List<int>();
                // The category, likelihood, hazard-level and impact lookup lists are fetched fresh
                // on every save.
                var riskOverViewDetailsDto  = await GenericAuditLocalServices.Instance.GetRiskOverViewDetailsFromServer();
                var riskCategory = riskOverViewDetailsDto.RiskCategories.FirstOrDefault(x => x.Description == Category);
                // riskSeverity holds the matching likelihood and fills RiskLikelihoodId.
                // riskLikelihoodSeverity holds the matching level of hazard and fills
                // RiskSeverityId.
                var riskSeverity = riskOverViewDetailsDto.RiskLikelihoods.FirstOrDefault(x => x.Description == Likelihood);
                var riskLikelihoodSeverity = riskOverViewDetailsDto.LevelOfHazards.FirstOrDefault(x => x.Description == LevelOfHazard);
                var allImpacts = riskOverViewDetailsDto.Impacts;
                // Each selected impact name is turned into its Id by exact Name match, and
                // impactsId keeps the order of ImpactSelectedList. For example, two selected names
                // give two ids in the same order.
                foreach (var item in ImpactSelectedList)
                {
                    var itemvalue = allImpacts.FirstOrDefault(x => x.Name == item);
                    impactsId.Add(itemvalue.Id);
                }
                var risks = new RiskDto
                {
                    Title = Title,
                    Description = RiskComment,
                    RiskCategoryId = riskCategory.Id,
                    RiskLikelihoodId = riskSeverity.Id,
                    RiskSeverityId = riskLikelihoodSeverity.Id,
                    AuditInstanceId = _auditInstance.AuditInstanceId,
                    ImpactsOnIds = impactsId
                };

                if (NetworkConnectionIdentifier.NetworkConnectionStatus())
                {
                    await GenericAuditService.Instance.InsertRisk(risks);
                }
                else
                {
                    // The offline store takes the impact ids in string form together with the
                    // audit guid. The boolean result decides which message the user sees.
                    var impactsIdString = await ConvertImpactsListToString(impactsId);
                    if (await GenericAuditLocalServices.Instance.LoadRiskToLocal(risks, _auditInstance.AuditInstanceGuid, impactsIdString))
                    {
                        await Helpers.Helper.InformUser("The risk is created in local");
                    }
                    else
                    {
                        await Helpers.Helper.InformUser("Something went wrong while ceating risk in local");
                    }
                }
                // The reset runs after both the online and offline paths, even when the local save
                // reported failure. Only Title, Selectedimpacts and ImpactSelectedList are reset,
                // while Category, Likelihood, LevelOfHazard and RiskComment keep their values.
                Title = string.Empty;
                Selectedimpacts = string.Empty;
                await LoadSummaryData();
                ImpactSelectedList = new List<string>();
                LoggingManager.Exit("SaveRiskCommandhandler", _currentPage);
            }
            catch (Exception ex)
            {
                LoggingManager.Error(ex);
            }
        }
        /// <summary>
        /// Filters ImpactsList to the impacts whose Description starts with ImpactsearchText,
        /// ignoring case. If the text is empty or "None", or nothing matches, the full list is
        /// restored. A search never leaves the list empty. As a side effect, it clears the timeline
        /// filter list on the view model held in ApplicationContext.
        /// </summary>
        private void SearchImpacts()
        {
           LoggingManager.Enter("SearchImpacts", _currentPage);
            // This clears the list on the ApplicationContext instance, which is not necessarily
            // the instance running this method.
            ApplicationContext.QuestionDetailWithSectionsViewModel.SelectedTimeLineFilterList.Clear();
            List<RiskImpactsModel> tempSoFarSelectedSites = new List<RiskImpactsModel>();
            // The filter below always starts from the full list in _riskImpactsListCopy.
            tempSoFarSelectedSites = _riskImpactsListCopy;
            // Filtering only runs when ImpactsList currently has items. For example, when
            // ImpactsList is null the else branch restores the copy.
            if (!string.IsNullOrEmpty(ImpactsearchText) && ImpactsList != null && ImpactsList.Any() && ImpactsearchText != "None")
            {
                // Every search filters the full copy, so a changed prefix finds all its matches.
                if (tempSoFarSelectedSites != null && tempSoFarSelectedSites.Count > 0)
                {
                    // Matching ignores case, so "fa" matches "Falls" and "FALL risk" but not
                    // "Unsafe floor".
                    var res = tempSoFarSelectedSites.Where(x => x.Description.ToLower().StartsWith(ImpactsearchText.ToLower(), StringComparison.OrdinalIgnoreCase)).ToList();
                    if (res.Count != 0)
                    {
                        ImpactsList = res;
                    }
                    else
                    {
                        // When no description matches, the full list is shown again rather than an
                        // empty list.
                        ImpactsList = _riskImpactsListCopy;
                    }
                }
            }
            else
            {
                    // Empty text or the "None" entry brings back the full impacts list.
                    ImpactsList = _riskImpactsListCopy;
            }
            LoggingManager.Exit("SearchImpacts", _currentPage);
        }
        #endregion
    }
}
