/*
 * Keeps answers and action suggestions for audit instances in the local database while the user
 * fills in an audit. SaveAnswerInLocal finds the overview row and the cached audit details,
 * recomputes action fields for numeric answers, writes the answer into the matching question or
 * sub-question and stores the whole audit back as JSON. Rule helpers turn a required type and a
 * comparison rule into ProduceAction and ActionRecommended flags plus suggested action fields, for
 * both answers and sections. Other members replace the cached answer sets and map a stored action
 * row to a dto.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Evsavik.Common;
using Evsavik.Controls;
using Evsavik.Dal;
using Evsavik.Dal.Entities.Audits;
using Evsavik.Dtos;
using Evsavik.Dtos.Audits;
using Evsavik.Dtos.SelectedPickerItem;
using Evsavik.Helpers;
using Evsavik.Models;
using Evsavik.Models.Audit;
using Evsavik.Services.GenericAudit;
using Newtonsoft.Json;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace Evsavik.Services.Local.AuditLocalServices
{
    public partial class GenericAuidtInstanceLocalService
    {
        /// <summary>
        /// Fill actions for selected answer if the selected answer off action is yes
        /// </summary>
        /// <param name="row"></param>
        /// <param name="answerScore"></param>
        /// <returns></returns>
        public AsnwersListEntity GetActionRequiredOrNot(AsnwersListEntity row, AnswerScore answerScore)
        {
            // Null when either the score or its ActionRequired part is missing, and then the row
            // only gets the fallback flag copy below.
            var requiredTypeId = answerScore?.ActionRequired?.Type;

            // Default used when no required type is given, or when the type matches none of the
            // three known values. In both cases ActionRecommended simply mirrors the incoming
            // ProduceAction.
            row.ActionRecommended = row.ProduceAction;
            if (requiredTypeId != null)
            {
                // Mandatory means an action must be produced and is not merely suggested, so the
                // two flags are set differently. Recommended sets both flags, and NotRequired
                // clears both.
                if (requiredTypeId == (int)Constant.EActionRequired.Mandatory)
                {
                    row.ProduceAction = true;
                    row.ActionRecommended = false;
                }
                else if (requiredTypeId == (int)Constant.EActionRequired.Recommended)
                {
                    row.ProduceAction = true;
                    row.ActionRecommended = true;
                }
                else if (requiredTypeId == (int)Constant.EActionRequired.NotRequired)
                {
                    row.ProduceAction = false;
                    row.ActionRecommended = false;
                }
                // Suggested action fields are copied only when some action is produced or
                // recommended. Otherwise the row keeps whatever suggestion values it already had.
                // For example, a Recommended type with a suggested action of priority High fills
                // the title, description, category and the text "High".
                if (row.ProduceAction == true || row.ActionRecommended == true)
                {
                    row.SuggestedActionTitle = answerScore.SuggestedAction?.Title;
                    row.SuggestedActionDescription = answerScore.SuggestedAction?.Description;
                    row.PriorityFk = answerScore.SuggestedAction?.PriorityFk;
                    row.CategoryFk = answerScore.SuggestedAction?.CategoryFk;
                    // The priority text is resolved from the fixed local mapping below, not from
                    // the downloaded priority filters that the numeric path uses.
                    row.PriorityDesc = GetPrioryFromLocal(answerScore.SuggestedAction?.PriorityFk);
                }
            }
            return row;
        }

        /// <summary>
        /// Get priority description based on priority id
        /// </summary>
        /// <param name="priorityFk"></param>
        /// <returns></returns>
        public string GetPrioryFromLocal(int? priorityFk)
        {
            // Returns an empty string for a null id or for any id outside High, Medium and Low,
            // never null.
            var priorityDesc = string.Empty;
            if (priorityFk != null)
            {
                if (priorityFk == (int)Constant.EAuditPriority.High)
                {
                    priorityDesc = "High";
                }
                else if (priorityFk == (int)Constant.EAuditPriority.Medium)
                {
                    priorityDesc = "Medium";
                }
                else if (priorityFk == (int)Constant.EAuditPriority.Low)
                {
                    priorityDesc = "Low";
                }
            }
            return priorityDesc;
        }

        /// <summary>
        /// Save answer in local
        /// </summary>
        /// <param name="questionInstanceDetailsDto"></param>
        public async Task SaveAnswerInLocal(QuestionInstanceDetailsDto questionInstanceDetailsDto)
        {
            try
            {
                // The whole save runs inside one try block, so any failure is logged and swallowed
                // and the caller gets a completed task either way.
                LoggingManager.Enter("SaveAnswerInLocal");
                AuditInstaceOverViewEntity auditInstanceOverViewEntity = new AuditInstaceOverViewEntity();

                // When either guid is blank, the overview row is looked up by numeric audit
                // instance id. Otherwise it is looked up by audit instance guid.
                if (String.IsNullOrWhiteSpace(questionInstanceDetailsDto.QuestionInstanceGuid) ||
                    String.IsNullOrWhiteSpace(questionInstanceDetailsDto.AuditInstanceGuid))
                {
                    auditInstanceOverViewEntity = await LocalDatabaseService.Instance.GenericAuditInstanceOverViewTable
                       .Where(x => x.AuditInstanceId == questionInstanceDetailsDto.AuditInstanceId)
                       .FirstOrDefaultAsync();
                }
                else
                {
                    auditInstanceOverViewEntity = await LocalDatabaseService.Instance.GenericAuditInstanceOverViewTable
                       .Where(x => x.AuditInstanceGuid == questionInstanceDetailsDto.AuditInstanceGuid)
                       .FirstOrDefaultAsync();
                }

                // The overview row is written back only when it exists and the dto carries a
                // nonzero instance id.
                if (auditInstanceOverViewEntity != null && questionInstanceDetailsDto.AuditInstanceId != 0)
                {
                    // When offline, the instance is flagged as updated before the write, so later
                    // processing can tell that this audit changed locally. Online, the row is
                    // written back unchanged.
                    if (NetworkConnectionIdentifier.NetworkConnectionStatus() == false)
                    {
                        auditInstanceOverViewEntity.IsAuditInstanceUpdated = true;
                    }

                    await LocalDatabaseService.Instance.UpdateAsync<AuditInstaceOverViewEntity>(auditInstanceOverViewEntity);
                }

                // Loads the full audit details from local storage. These are modified and
                // re-serialized at the end of this method.
                var auditInstanceDetails = await GenericAuditInstanceService.Instance
                    .AuditInstanceDetailsFromLocal(questionInstanceDetailsDto.AuditInstanceId,
                                                    new Guid(questionInstanceDetailsDto.AuditInstanceGuid));

                // Numeric answers get their action flags recomputed from the entered number before
                // being stored. Other answer types keep the action fields they already carry.
                if (questionInstanceDetailsDto?.AnswerType.ToLower() == "numericInput".ToLower())
                {
                    if (questionInstanceDetailsDto.SelectedAnswers == null)
                    {
                        questionInstanceDetailsDto.SelectedAnswers = null;
                    }
                    else
                    {
                        var selectedAnswer = questionInstanceDetailsDto.SelectedAnswers.ToList();
                        // Recomputes the first selected answer's action flags and suggestion from
                        // the score band that contains AnswerNumeric. The private overload below
                        // does this work.
                        var answerList = await GetActionRequiredOrNot(questionInstanceDetailsDto);
                        if (selectedAnswer.Count > 0)
                        {
                            selectedAnswer[0] = answerList;
                        }
                    }
                }
                if (auditInstanceDetails != null)
                {
                    // Searches top-level questions first by QuestionInstanceGuid. The
                    // sub-questions of each question are searched only when no top-level question
                    // matches.
                    var question = auditInstanceDetails.Questions.ToList().FirstOrDefault(x => x.QuestionInstanceGuid == questionInstanceDetailsDto.QuestionInstanceGuid);
                    if (question == null)
                    {
                        foreach (var subQuestion in auditInstanceDetails.Questions)
                        {
                            // Only one level of sub-questions is searched, and the loop stops at
                            // the first match. A sub-question receives the selected answers and
                            // comment but not its own sub-questions.
                            var subSubQuestion = subQuestion.SubQuestions.ToList().FirstOrDefault(x => x.QuestionInstanceGuid == questionInstanceDetailsDto.QuestionInstanceGuid);
                            if (subSubQuestion != null)
                            {
                                subQuestion.SubQuestions.ToList()[subQuestion.SubQuestions.IndexOf(subSubQuestion)].SelectedAnswers = questionInstanceDetailsDto.SelectedAnswers;
                                subQuestion.SubQuestions.ToList()[subQuestion.SubQuestions.IndexOf(subSubQuestion)].QuestionComment = questionInstanceDetailsDto.QuestionComment;
                                auditInstanceDetails.Questions.ToList()[auditInstanceDetails.Questions.IndexOf(subQuestion)] = subQuestion;
                                break;
                            }
                        }
                    }
                    else
                    {
                        // A top-level match takes the dto's selected answers, sub-questions and
                        // comment, so sub-question answers held by the dto replace the stored
                        // ones.
                        auditInstanceDetails.Questions.ToList()[auditInstanceDetails.Questions.IndexOf(question)].SelectedAnswers = questionInstanceDetailsDto.SelectedAnswers;
                        auditInstanceDetails.Questions.ToList()[auditInstanceDetails.Questions.IndexOf(question)].SubQuestions = questionInstanceDetailsDto.SubQuestions;
                        auditInstanceDetails.Questions.ToList()[auditInstanceDetails.Questions.IndexOf(question)].QuestionComment = questionInstanceDetailsDto.QuestionComment;
                    }

                    // The cached JSON copy of the audit is keyed by guid. The stored details
                    // object is re-serialized into it in full.
                    var auditInstanceGuid = new Guid(questionInstanceDetailsDto.AuditInstanceGuid);
                    var instanceStringEntity = await LocalDatabaseService.Instance.GenericAuditInstanceStringTable
                        .Where(x => x.AuditInstanceGuid == auditInstanceGuid)
                        .FirstOrDefaultAsync();

                    // The JSON is overwritten only when a cached row exists and already holds
                    // non-blank content. A missing or empty cache row is left as it is.
                    if(instanceStringEntity != null && !String.IsNullOrWhiteSpace(instanceStringEntity.GenericAuditString))
                    {
                        instanceStringEntity.GenericAuditString = JsonConvert.SerializeObject(auditInstanceDetails);
                        await LocalDatabaseService.Instance.UpdateAsync<GenericAuditInstanceStringEntity>(instanceStringEntity);
                    }
                }
                LoggingManager.Exit("SaveAnswerInLocal");
            }
            catch (Exception exception)
            {
                LoggingManager.Error(exception);
            }

        }

        /// <summary>
        /// Works out the action state of a numeric answer. The matching score depends both on the
        /// selected answer and on whether the entered number falls inside the score's range.
        /// </summary>
        private async Task<AnswerListDto> GetActionRequiredOrNot(QuestionInstanceDetailsDto questionInstanceDetailsDto)
        {
            var selectedAnswer = questionInstanceDetailsDto.SelectedAnswers.ToList();
            // With no selected answer, only scores without an AnswerId qualify. Otherwise the
            // score's AnswerId must equal the first selected answer's. In both cases MinValue ≤
            // AnswerNumeric ≤ MaxValue, both ends inclusive; for example, 7 matches a 5–10 band
            // and so does 10.
            var results = questionInstanceDetailsDto.AnswerScores
                          .Where(x => ((selectedAnswer.Count == 0 && x.AnswerId == null) || (selectedAnswer.Count > 0 && x.AnswerId == selectedAnswer[0].AnswerId))
                          && x.MinValue <= questionInstanceDetailsDto.AnswerNumeric
                          && x.MaxValue >= questionInstanceDetailsDto.AnswerNumeric)
                          .ToList();
            // When several scores match, only the first one in AnswerScores order decides the
            // action.
            var actionResult = results.FirstOrDefault()?.ActionRequired;

            // Resets the first answer before applying the rule. If no score matches, it stays with
            // ActionRecommended true, ProduceAction false and empty suggestion fields.
            if (selectedAnswer.Count > 0)
            {
                selectedAnswer[0].ActionRecommended = true;
                selectedAnswer[0].ProduceAction = false;
                selectedAnswer[0].SuggestedActionTitle = string.Empty;
                selectedAnswer[0].SuggestedActionDescription = string.Empty;
                selectedAnswer[0].PriorityFk = 0;
                selectedAnswer[0].PriorityDesc = string.Empty;
                selectedAnswer[0].CategoryFk = 0;
            }

            if (actionResult != null)
            {
                // This switch compares against EAnswerActionType values, whereas the public
                // overload compares against EActionRequired.
                switch (actionResult.Type)
                {
                    case (int)Constant.EAnswerActionType.Recommended:
                        if (selectedAnswer.Count > 0)
                        {
                            selectedAnswer[0].ActionRecommended = true;
                            selectedAnswer[0].ProduceAction = true;
                            // Suggestion fields are filled only when the matching score has a
                            // SuggestedAction. Otherwise they keep the empty values from the reset
                            // above.
                            var value = results.FirstOrDefault().SuggestedAction;
                            if (value != null)
                            {
                                selectedAnswer[0].SuggestedActionTitle = value.Title;
                                selectedAnswer[0].SuggestedActionDescription = value.Description;
                                selectedAnswer[0].PriorityFk = value.PriorityFk;
                                // The priority text comes from the downloaded ActionFilters
                                // priorities and is null when those filters or a matching id are
                                // absent.
                                selectedAnswer[0].PriorityDesc = ApplicationContext.ActionFilters?.Priorities?.Where(x => x.Id == value.PriorityFk).Select(x => x.ActionPriorityDescription).FirstOrDefault();
                                selectedAnswer[0].CategoryFk = value.CategoryFk;
                            }
                        }

                        break;

                    // Mandatory produces an action that is not merely recommended. Apart from
                    // that, it copies the suggestion in the same way as the Recommended case.
                    case (int)Constant.EAnswerActionType.Mandatory:
                        if (selectedAnswer.Count > 0)
                        {
                            selectedAnswer[0].ActionRecommended = false;
                            selectedAnswer[0].ProduceAction = true;
                            var value = results.FirstOrDefault().SuggestedAction;
                            if (value != null)
                            {
                                selectedAnswer[0].SuggestedActionTitle = value.Title;
                                selectedAnswer[0].SuggestedActionDescription = value.Description;
                                selectedAnswer[0].PriorityFk = value.PriorityFk;

                                selectedAnswer[0].PriorityDesc = ApplicationContext.ActionFilters?.Priorities?.Where(x => x.Id == value.PriorityFk).Select(x => x.ActionPriorityDescription).FirstOrDefault();
                                selectedAnswer[0].CategoryFk = value.CategoryFk;
                            }
                        }

                        break;

                    // Any other action type clears both flags and all suggestion fields, so no
                    // action is produced.
                    default:
                        if (selectedAnswer.Count > 0)
                        {
                            selectedAnswer[0].ActionRecommended = false;
                            selectedAnswer[0].ProduceAction = false;
                            selectedAnswer[0].SuggestedActionTitle = string.Empty;
                            selectedAnswer[0].SuggestedActionDescription = string.Empty;
                            selectedAnswer[0].PriorityFk = 0;
                            selectedAnswer[0].PriorityDesc = string.Empty;
                            selectedAnswer[0].CategoryFk = 0;
                        }

                        break;
                }
            }

            // Returns null when there is no selected answer. Otherwise it returns the first
            // answer, after the changes made above.
            return selectedAnswer.FirstOrDefault();
        }

        public async Task LoadAnswersTypesInLocal(List<AnswersSetDto> answerTypesListFromServer)
        {
            try
            {
                // A null or empty server list leaves the stored answer sets untouched rather than
                // clearing them.
                if (answerTypesListFromServer != null && answerTypesListFromServer.Count > 0)
                {
                    var answerSetsList = answerTypesListFromServer.Select(x => ConvertAnswerTypeDtoToAnswerSetEntity(x)).ToList();

                    // Clears the table before inserting, so the stored answer sets become an exact
                    // copy of the server list rather than a merge. Both steps go through the
                    // second database connection.
                    await LocalDatabaseService.Instance.ClearAllContentInSecondConnectionString<AnswerSetEntity>();
                    await LocalDatabaseService.Instance.InsertAllInSecondConnectionAsync(answerSetsList);
                }
            }
            catch (Exception exception)
            {
                LoggingManager.Error(exception);
            }
        }

        /// <summary>
        /// Field-by-field copy of a server answer set into its local entity. No other properties
        /// are carried over.
        /// </summary>
        private AnswerSetEntity ConvertAnswerTypeDtoToAnswerSetEntity(AnswersSetDto answersSetDto)
        {
            var answerSetEntity = new AnswerSetEntity()
            {
                Id = answersSetDto.Id,
                Description = answersSetDto.Description,
                IsActive = answersSetDto.IsActive,
                AnswerTypeId = answersSetDto.AnswerTypeId,
                LookupKey = answersSetDto.LookupKey
            };
            return answerSetEntity;
        }

        /// <summary>
        /// Sums, over the questions of one section, the Score of the answer score that matches each
        /// question's first selected answer. For example, two answered questions scoring 3 and 5
        /// give 8.
        /// </summary>
        private int GetAuditAnswersWithScores(List<QuestionInstanceDetailsDto> questionsList, int sectionId)
        {
            var sectionScore = 0;
            foreach (var question in questionsList.Where(x => x.SectionId == sectionId))
            {
                // Questions with no selected answer, or with no answer scores, add nothing. A
                // selected answer with no matching score adds 0 through the null-coalescing
                // fallback.
                if (question.SelectedAnswers?.ToList().Any() == true && question.AnswerScores.ToList().Any())
                {
                    sectionScore = sectionScore + (question.AnswerScores.FirstOrDefault(x => x.AnswerId == question.SelectedAnswers.ToList()[0].AnswerId)?.Score ?? 0);
                }
            }
            return sectionScore;
        }

        /// <summary>
        /// Decides whether a section's score triggers an action under its section rule, and sets
        /// the section's flags and suggested action in place.
        /// </summary>
        private void GetSectionActionRequiredOrNot(SectionDto row,
                                                  SectionActionRule sectionActionRule,
                                                  IEnumerable<ActionPriority> actionPriorities = null,
                                                  IEnumerable<ActionCategory> actionCategories = null)
        {
            var requiredTypeId = sectionActionRule.RequiredType;
            bool value = false;
            // Flags start cleared, so a section whose rule does not match ends with no action at
            // all.
            row.ProduceAction = false;
            row.ActionRecommended = false;
            // The rule is tested only when the section score, the required type and the rule score
            // are all present. A missing value leaves the result false.
            if (row.Score != null && requiredTypeId != null)
            {
                if (sectionActionRule.Score != null)
                {
                    // For example, a section score of 4 with a LessThan rule against 5 matches. A
                    // Mandatory required type then sets ProduceAction true and ActionRecommended
                    // false.
                    value = IsInputMatchedRuleValue(row.Score, sectionActionRule.ActionRule, sectionActionRule.Score);
                }
            }

            if (value)
            {
                if (requiredTypeId == (int)Constant.EActionRequired.Mandatory)
                {
                    row.ProduceAction = true;
                    row.ActionRecommended = false;
                }
                else if (requiredTypeId == (int)Constant.EActionRequired.Recommended)
                {
                    row.ProduceAction = true;
                    row.ActionRecommended = true;
                }
                else if (requiredTypeId == (int)Constant.EActionRequired.NotRequired)
                {
                    row.ProduceAction = false;
                    row.ActionRecommended = false;
                }
                if (row.ProduceAction == true || row.ActionRecommended == true)
                {
                    // SuggestedAction is replaced only when an action is produced and the rule has
                    // a suggestion. In every other case the row's existing SuggestedAction is left
                    // as it is.
                    if (sectionActionRule.SuggestedAction != null)
                    {
                        row.SuggestedAction = new SuggestedAction
                        {
                            Title = sectionActionRule.SuggestedAction.Title,
                            Description = sectionActionRule.SuggestedAction.Description,
                            PriorityFk = sectionActionRule.SuggestedAction.PriorityFk,
                            PriorityDesc = actionPriorities != null ? actionPriorities.FirstOrDefault(x => x.Id == sectionActionRule.SuggestedAction.PriorityFk)?.ActionPriorityDescription : null,
                            CategoryFk = sectionActionRule.SuggestedAction.CategoryFk
                        };
                    }
                }
            }
        }

        /// <summary>
        /// Compares a nullable input with a nullable rule value using the operator selected by the
        /// rule id. A null rule or an unknown rule id gives false.
        /// </summary>
        private bool IsInputMatchedRuleValue(int? input, int? rule, int? value)
        {
            bool result = false;
            if (rule != null)
            {
                switch (rule)
                {
                    case (int)Constant.EAnswerActionRules.EqualTo:
                        // Lifted nullable equality treats two nulls as equal. The relational cases
                        // below give false whenever either side is null.
                        result = input == value ? true : false;
                        break;

                    case (int)Constant.EAnswerActionRules.NotEqualTo:
                        result = input != value ? true : false;
                        break;

                    case (int)Constant.EAnswerActionRules.GreaterThan:
                        // For example, an input of 4 against a value of 3 gives true here and
                        // false under LessThan.
                        result = input > value ? true : false;
                        break;

                    case (int)Constant.EAnswerActionRules.LessThan:
                        result = input < value ? true : false;
                        break;

                    case (int)Constant.EAnswerActionRules.GreaterThanOrEqualTo:
                        result = input >= value ? true : false;
                        break;

                    case (int)Constant.EAnswerActionRules.LessThanOrEqualTo:
                        result = input <= value ? true : false;
                        break;

                    default:
                        break;
                }
            }
            return result;
        }

        /// <summary>
        /// Gets action old details from local
        /// </summary>
        /// <param name="questionInstanceGuid"></param>
        /// <returns></returns>
        public async Task<ActionOverviewDto> GetActionDetails(string questionInstanceGuid)
        {
            try
            {
                // Created before the lookup, so when no action row exists the caller gets an empty
                // dto, not null.
                ActionOverviewDto actionDetails = new ActionOverviewDto();
                LoggingManager.Enter("GetActionDetails");
                // Only the first action stored for the question instance guid is used.
                var action = await LocalDatabaseService.Instance.GenericAuditActionTable.Where(x => x.QuestionInstanceGuid == questionInstanceGuid)
                                                                .FirstOrDefaultAsync();
                if (action != null)
                {
                    DateTime? endDate = null;
                    // DateDue is kept as text locally and is converted with Convert.ToDateTime,
                    // which parses using the current culture. A blank value leaves the due date
                    // null.
                    if (!String.IsNullOrWhiteSpace(action.DateDue))
                    {
                        endDate = Convert.ToDateTime(action.DateDue);
                    }
                    // Straight copy of every stored field into the dto. Apart from DateDue, no
                    // value is converted or checked.
                    actionDetails.ActionDescription = action.ActionDescription;
                    actionDetails.ActionId = action.ActionId;
                    actionDetails.ActionIdView = action.ActionIdView;
                    actionDetails.ActionOwnerFullName = action.ActionOwnerFullName;
                    actionDetails.ActionOwnerGradeId = action.ActionOwnerGradeId;
                    actionDetails.ActionOwnerGradeName = action.ActionOwnerGradeName;
                    actionDetails.ActionResponsibleEmpFullName = action.ActionResponsibleEmpFullName;
                    actionDetails.ActionResponsibleEmpGradeId = action.ActionResponsibleEmpGradeId;
                    actionDetails.ActionResponsibleEmpGradeName = action.ActionResponsibleEmpGradeName;
                    actionDetails.ActionTitle = action.ActionTitle;
                    actionDetails.ArchivedDate = action.ArchivedDate;
                    actionDetails.AreaManagerEmail = action.AreaManagerEmail;
                    actionDetails.AreaManagerFullName = action.AreaManagerFullName;
                    actionDetails.AuditInstanceId = action.AuditInstanceId;
                    actionDetails.CategoryDesc = action.CategoryDesc;
                    actionDetails.CategoryFk = action.CategoryFk;
                    actionDetails.CategoryIconPath = action.CategoryIconPath;
                    actionDetails.CategoryShort = action.CategoryShort;
                    actionDetails.CompletitionPercentage = action.CompletitionPercentage;
                    actionDetails.CreatedByFk = action.CreatedByFk;
                    actionDetails.CreatedByFullName = action.CreatedByFullName;
                    actionDetails.DateDue = endDate;
                    actionDetails.EmployeeFk = action.EmployeeFk;
                    actionDetails.EndDate = action.EndDate;
                    actionDetails.ExternalReportId = action.ExternalReportId;
                    actionDetails.FirstUpdateRequest = action.FirstUpdateRequest;
                    actionDetails.FlagClearedDate = action.FlagClearedDate;
                    actionDetails.Flagged = action.Flagged;
                    actionDetails.FlagSetDate = action.FlagSetDate;
                    actionDetails.HomeId = action.HomeId;
                    actionDetails.HomeManagerEmail = action.HomeManagerEmail;
                    actionDetails.IsArchived = action.IsArchived;
                    actionDetails.KLOEDesc = action.KLOEDesc;
                    actionDetails.KLOEIconPath = action.KLOEIconPath;
                    actionDetails.KLOEId = action.KLOEId;
                    actionDetails.LastUpdateRequest = action.LastUpdateRequest;
                    actionDetails.LoggedUserEmail = action.LoggedUserEmail;
                    actionDetails.LoggedUserFullName = action.LoggedUserFullName;
                    actionDetails.ManagerRoleName = action.ManagerRoleName;
                    actionDetails.OwnerFk = action.OwnerFk;
                    actionDetails.OwnerString = action.OwnerString;
                    actionDetails.PriorityDesc = action.PriorityDesc;
                    actionDetails.PriorityFK = action.PriorityFK;
                    actionDetails.PriorityShort = action.PriorityShort;
                    actionDetails.QuestionInstanceId = action.QuestionInstanceId;
                    actionDetails.RegionName = action.RegionName;
                    actionDetails.RelatedKloes = action.RelatedKloes;
                    actionDetails.ResponsibleString = action.ResponsibleString;
                    actionDetails.SecondUpdateRequest = action.SecondUpdateRequest;
                    actionDetails.StartDate = action.StartDate;
                    actionDetails.StateDescription = action.StateDescription;
                    actionDetails.StateDescriptionShort = action.StateDescriptionShort;
                    actionDetails.StateFk = action.StateFk;
                    actionDetails.StatusDescription = action.StatusDescription;
                    actionDetails.StatusDescriptionShort = action.StatusDescriptionShort;
                    actionDetails.StatusFk = action.StatusFk;
                    actionDetails.ThirdUpdateRequest = action.ThirdUpdateRequest;
                    actionDetails.ActionTipComment = action.ActionTipComment;
                    actionDetails.TipAddedDate = action.TipAddedDate;
                    actionDetails.TipAddedByEmployeeId = action.TipAddedByEmployeeId;
                    actionDetails.TipAddedByEmployeeName = action.TipAddedByEmployeeName;
                    actionDetails.ActionGuid = action.ActionGuid;
                    actionDetails.HomeName = action.HomeName;
                    actionDetails.LessonsLearnt = action.LessonsLearnt;
                    actionDetails.IsCqcBreach = action.IsCqcBreach;
                    actionDetails.LevelId = action.LevelId;
                }

                LoggingManager.Exit("GetActionDetails");

                return actionDetails;
            }
            catch (Exception ex)
            {
                LoggingManager.Error(ex);
                // Any exception, including an unparsable due date, is logged and null is returned.
                // Callers therefore see null on failure and an empty dto when no action exists.
                return null;
            }
        }
    }
}
