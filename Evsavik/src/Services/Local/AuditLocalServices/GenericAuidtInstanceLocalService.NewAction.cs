/*
 * Builds and stores new audit action records in the local database, and decides whether a
 * question's first selected answer should produce or recommend an action. CreateNewActionInLocal
 * reads the home's name from VillageTable and copies the incoming Actions fields into an
 * AuditActionsEntity, adding the current user and audit type from ApplicationContext. It then
 * fills priority, status and category texts from the cached ApplicationContext.ActionFilters lists
 * before saving. ValidateRecommendedAction reads the question's AnswerScoreString JSON to find the
 * score entry for the selected answer. For numeric-input answers it also tests the entered number
 * against a configured rule before setting ProduceAction, ActionRecommended and the suggested
 * action text on that answer.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Evsavik.Common;
using Evsavik.Dal;
using Evsavik.Dal.Entities.Audits;
using Evsavik.Dtos;
using Evsavik.Dtos.Audits;
using Evsavik.Dtos.HomeVisit;
using Evsavik.Helpers;
using Evsavik.Models;
using Newtonsoft.Json;

namespace Evsavik.Services.Local.AuditLocalServices
{
    public partial class GenericAuidtInstanceLocalService
    {
        /// <summary>
        /// Returns the saved entity; any exception along the way is logged and turned into a null
        /// result, so callers must check for null.
        /// </summary>
        public async Task<AuditActionsEntity> CreateNewActionInLocal(Actions action, int actionId, bool isFromValvodex = false)
        {
            try
            {
                LoggingManager.Enter(nameof(CreateNewActionInLocal));
                // The home row is looked up by action.HomeId, and its Name is read below; if no
                // row matches, that read throws and the catch returns null.
                var content = await LocalDatabaseService.Instance.VillageTable
                                                         .Where(x => x.Id == action.HomeId).FirstOrDefaultAsync().ConfigureAwait(continueOnCapturedContext: false);
                // Each call creates a new ActionGuid. DateDue keeps only the date part, stored
                // through ToString, so its text format follows the current culture.
                AuditActionsEntity objCurrentAction = new AuditActionsEntity()
                {
                    ActionGuid = Guid.NewGuid().ToString(),
                    ActionDescription = action.ActionDescription,
                    ActionId = actionId,
                    ActionIdView = action.ActionIdView,
                    ActionOwnerFullName = action.OwnerString,
                    ActionResponsibleEmpFullName = action.ResponsibleString,
                    ActionTitle = action.ActionTitle,
                    AuditInstanceId = action.AuditInstanceId,
                    CategoryFk = action.CategoryFk,
                    CompletitionPercentage = action.CompletedPercent,
                    CreatedByFk = ApplicationContext.CurrentLoggedInUsedId,
                    CreatedByFullName = ApplicationContext.CurrentLoggedUserName,
                    DateDue = action.DateDue?.Date.ToString(),
                    EmployeeFk = action.EmployeeFk,
                    EndDate = action.EndDate,
                    ExternalReportId = action.ExternalReportId,
                    FirstUpdateRequest = action.FirstUpdateRequest,
                    FlagClearedDate = action.FlagClearedDate,
                    Flagged = action.Flagged,
                    FlagSetDate = action.FlagSetDate,
                    HomeId = action.HomeId,
                    HomeName = content.Name,
                    IsArchived = action.IsArchived,
                    KLOEId = action.KLOEFK,
                    LastUpdateRequest = action.LastUpdateRequest,
                    OwnerFk = action.OwnerFK,
                    OwnerString = action.OwnerString,
                    PriorityFK = action.PriorityFK,
                    QuestionInstanceId = action.QuestionInstanceId,
                    RelatedKloes = action.RelatedKloes,
                    ResponsibleString = action.ResponsibleString,
                    SecondUpdateRequest = action.SecondUpdateRequest,
                    StartDate = action.StartDate,
                    StateFk = action.StateFk,
                    StatusFk = action.StatusFk,
                    ThirdUpdateRequest = action.ThirdUpdateRequest,
                    ActionTipComment = action.ActionTipComment,
                    TipAddedDate = action.TipAddedDate,
                    TipAddedByEmployeeId = action.TipAddedByEmployeeId,
                    TipAddedByEmployeeName = action.TipAddedByEmployeeName,
                    QuestionInstanceGuid = action.QuestionInstanceGuid,
                    IsNewAction = true,
                    LevelId = action.LevelId,
                    AuditTypeId = ApplicationContext.CurrentGenericAuditsModel.GenericAuditTypeId,
                    LessonsLearnt = action.LessonsLearnt,
                    IsCqcBreach = action.IsCqcBreach,
                    SectionId = action.SectionId,
                    RiskLevelLikelihoodId = action.RiskLevelLikelihoodId,
                    RiskLevelImpactDescriptorId = action.RiskLevelImpactDescriptorId
                };

                // Descriptions are resolved by matching the action's foreign-key ids against the
                // cached filter lists, filling both the long and short forms.
                ActionPlanViewFiltersDto obj = ApplicationContext.ActionFilters;
                // Priority is optional, so its descriptions are filled only when PriorityFK has a
                // value.
                if (action.PriorityFK != null)
                {
                    objCurrentAction.PriorityDesc = obj?.Priorities?.FirstOrDefault(x => x.Id == action.PriorityFK)?.ActionPriorityDescription;
                    objCurrentAction.PriorityShort = obj.Priorities.FirstOrDefault(x => x.Id == action.PriorityFK).ActionPriorityDescShort;
                }
                // Status and category lookups run unconditionally; an id absent from these lists
                // throws, and the method then returns null through the catch.
                objCurrentAction.StatusDescription = obj.Statuses.FirstOrDefault(x => x.Id == action.StatusFk).ActionStatusDescription;
                objCurrentAction.StatusDescriptionShort = obj.Statuses.FirstOrDefault(x => x.Id == action.StatusFk).ActionStatusDescShort;
                objCurrentAction.CategoryDesc = obj.Categories.FirstOrDefault(x => x.Id == action.CategoryFk).ActionCategoryDescription;
                objCurrentAction.CategoryShort = obj.Categories.FirstOrDefault(x => x.Id == action.CategoryFk).ActionCategoryDescShort;
                // The entity is only persisted after every description lookup has succeeded.
                await LocalDatabaseService.Instance.InsertOrReplaceAsync(objCurrentAction).ConfigureAwait(continueOnCapturedContext: false);
                LoggingManager.Exit(nameof(CreateNewActionInLocal));
                return objCurrentAction;
            }
            catch (Exception ex)
            {
                LoggingManager.Error(ex);
                return null;
            }
        }

        /// <summary>
        /// Mutates and returns the first selected answer. SelectedAnswers must hold at least one
        /// item, and nothing in this method catches exceptions.
        /// </summary>
        public async Task<AnswerListDto> ValidateRecommendedAction(QuestionInstanceDetailsDto questionInstanceDetailsDto)
        {
            // The question definition is matched on its Id against QuestionTypeId.
            AuditQuestionsEntity question = await Dal.LocalDatabaseService.Instance.GenericAuditQuestionsTable
                                                     .Where(x => x.Id == questionInstanceDetailsDto.QuestionTypeId).FirstOrDefaultAsync();


            // Only the first selected answer is evaluated, even when several are selected.
            AnswerListDto answerListDto = questionInstanceDetailsDto.SelectedAnswers.ToList()[0];
            AnswerScore answerScore = null;
            int? type = null;
            // When the question is not found or has no score string, type stays null and the
            // answer's flags are left at the defaults set below.
            if (!string.IsNullOrWhiteSpace(question?.AnswerScoreString))
            {
                // The string is a JSON list of AnswerScore entries; the one whose AnswerId equals
                // the first selected answer's AnswerId supplies the action type.
                answerScore = JsonConvert.DeserializeObject<List<AnswerScore>>(question.AnswerScoreString).FirstOrDefault(x => x.AnswerId == questionInstanceDetailsDto.SelectedAnswers.ToList()[0].AnswerId);
                type = answerScore?.ActionRequired?.Type;
            }
            // By default ActionRecommended mirrors the current ProduceAction; these values are
            // overwritten only when a type survives to the block below.
            answerListDto.ActionRecommended = answerListDto.ProduceAction;
            // AnswerType is compared case-insensitively, so "NumericInput" and "numericinput" both
            // take this path.
            if (questionInstanceDetailsDto?.AnswerType.ToLower() == "numericInput".ToLower())
            {
                bool canProduceAction = false;
                // A numeric answer can yield an action only when text was entered and the score
                // entry defines an action type.
                if (!string.IsNullOrEmpty(answerListDto.TextValue) && answerScore?.ActionRequired?.Type != null)
                {
                    if (!string.IsNullOrEmpty(answerScore?.ActionRequired?.TextValue))
                    {
                        var rule = answerScore?.ActionRequired?.Rule;
                        // Both the configured and the entered text are parsed as decimal numbers;
                        // when either cannot be parsed, canProduceAction stays false.
                        decimal requiredValue = 0;
                        decimal enteredValue = 0;
                        // A missing rule, or text on either side that does not parse as a decimal,
                        // leaves canProduceAction false.
                        if (rule != null
                            && decimal.TryParse(answerScore?.ActionRequired?.TextValue, out requiredValue)
                            && decimal.TryParse(answerListDto.TextValue, out enteredValue))
                        {
                            // For example, with the GreaterThan rule, a configured value of "10"
                            // and an entered value of "12.5", 12.5 > 10 sets canProduceAction to
                            // true. An entry of "8" sets it to false. A rule value matching no
                            // case also leaves it false.
                            switch (rule)
                            {
                                case (int)Constant.EAnswerActionRules.EqualTo:
                                    canProduceAction = enteredValue == requiredValue;
                                    break;
                                case (int)Constant.EAnswerActionRules.NotEqualTo:
                                    canProduceAction = enteredValue != requiredValue;
                                    break;
                                case (int)Constant.EAnswerActionRules.GreaterThan:
                                    canProduceAction = enteredValue > requiredValue;
                                    break;
                                case (int)Constant.EAnswerActionRules.LessThan:
                                    canProduceAction = enteredValue < requiredValue;
                                    break;
                                case (int)Constant.EAnswerActionRules.GreaterThanOrEqualTo:
                                    canProduceAction = enteredValue >= requiredValue;
                                    break;
                                case (int)Constant.EAnswerActionRules.LessThanOrEqualTo:
                                    canProduceAction = enteredValue <= requiredValue;
                                    break;

                            }
                        }
                    }
                }
                // When the numeric test fails, the type is cleared. The answer then keeps only the
                // default flags, as if no score entry applied.
                if (!canProduceAction)
                {
                    type = null;

                }
            }
            if (type != null)
            {
                // Mandatory sets ProduceAction without a recommendation, Recommended sets both
                // flags, and NotRequired clears both. Any other type value leaves the flags as
                // they were.
                if (type == (int)Constant.EActionRequired.Mandatory)
                {
                    answerListDto.ProduceAction = true;
                    answerListDto.ActionRecommended = false;
                }
                else if (type == (int)Constant.EActionRequired.Recommended)
                {
                    answerListDto.ProduceAction = true;
                    answerListDto.ActionRecommended = true;
                }
                else if (type == (int)Constant.EActionRequired.NotRequired)
                {
                    answerListDto.ProduceAction = false;
                    answerListDto.ActionRecommended = false;
                }
                // A non-null type can only come from answerScore, so answerScore is set here; the
                // suggested title and description are copied only when an action is produced or
                // recommended.
                if (answerListDto.ProduceAction == true || answerListDto.ActionRecommended == true)
                {
                    answerListDto.SuggestedActionTitle = answerScore.SuggestedAction?.Title;
                    answerListDto.SuggestedActionDescription = answerScore.SuggestedAction?.Description;
                }
            }
           
            // The same DTO instance from SelectedAnswers is returned, so its changes are also
            // visible through questionInstanceDetailsDto.
            return answerListDto;
            
        }
    }
}
