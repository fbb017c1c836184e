using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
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
        /// Builds a new local action from the given one, fills in the priority, status and category
        /// labels, and stores it. Any failure is logged and yields null instead of an exception.
        /// </summary>
        public async Task<AuditActionsEntity> CreateNewActionInLocal(Actions action, int actionId)
        {
            try
            {
                LoggingManager.Enter(nameof(CreateNewActionInLocal));
                // The home row must exist locally, because its Name is read without a null check.
                // When it is missing, the catch below returns null.
                var content = await LocalDatabaseService.Instance.VillageTable
                                                         .Where(x => x.Id == action.HomeId).FirstOrDefaultAsync().ConfigureAwait(continueOnCapturedContext: false);
                // A fresh Guid is used for every call. The creator and audit type come from the
                // current application context, not from the action.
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

                ActionPlanViewFiltersDto obj = ApplicationContext.ActionFilters;
                // Priority is optional and its labels are filled only when set. Status and
                // category are looked up unconditionally, so their Ids must exist in ActionFilters
                // or the catch returns null.
                if (action.PriorityFK != null)
                {
                    objCurrentAction.PriorityDesc = obj?.Priorities?.FirstOrDefault(x => x.Id == action.PriorityFK)?.ActionPriorityDescription;
                    objCurrentAction.PriorityShort = obj.Priorities.FirstOrDefault(x => x.Id == action.PriorityFK).ActionPriorityDescShort;
                }
                objCurrentAction.StatusDescription = obj.Statuses.FirstOrDefault(x => x.Id == action.StatusFk).ActionStatusDescription;
                objCurrentAction.StatusDescriptionShort = obj.Statuses.FirstOrDefault(x => x.Id == action.StatusFk).ActionStatusDescShort;
                objCurrentAction.CategoryDesc = obj.Categories.FirstOrDefault(x => x.Id == action.CategoryFk).ActionCategoryDescription;
                objCurrentAction.CategoryShort = obj.Categories.FirstOrDefault(x => x.Id == action.CategoryFk).ActionCategoryDescShort;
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
        /// Merges the local answers into the audit details and puts the merged result back on the
        /// same DTO, which is then returned.
        /// </summary>
        public async Task<GenericAuditDetailsDto> GetSaveAndRetrieveQuestionInstanceDtoLocal(GenericAuditDetailsDto genericAuditDetailsDto,AuditInstanceModel auditInstanceDetails)
        {
            AuditInstanceDetailsDto auditInstanceDetailsDto = await MergeAuditAnswers(genericAuditDetailsDto.AuditInstanceDetailsDto,auditInstanceDetails);
            genericAuditDetailsDto.AuditInstanceDetailsDto = auditInstanceDetailsDto;
            return genericAuditDetailsDto;
        }

        public async Task<AnswerListDto> ValidateRecommendedAction(QuestionInstanceDetailsDto questionInstanceDetailsDto)
        {
            AuditQuestionsEntity question = await Dal.LocalDatabaseService.Instance.GenericAuditQuestionsTable
                                                     .Where(x => x.Id == questionInstanceDetailsDto.QuestionTypeId).FirstOrDefaultAsync();


            // Only the first selected answer is evaluated and returned, so at least one selected
            // answer must be present.
            AnswerListDto answerListDto = questionInstanceDetailsDto.SelectedAnswers.ToList()[0];
            AnswerScore answerScore = null;
            int? type = null;
            if (!string.IsNullOrWhiteSpace(question?.AnswerScoreString))
            {
                // The score entry is matched on the first selected answer's AnswerId. With no
                // score string, or no matching entry, type stays null and the flags are left as
                // set below.
                answerScore = JsonConvert.DeserializeObject<List<AnswerScore>>(question.AnswerScoreString).FirstOrDefault(x => x.AnswerId == questionInstanceDetailsDto.SelectedAnswers.ToList()[0].AnswerId);
                type = answerScore?.ActionRequired?.Type;
            }
            // ActionRecommended starts as the current ProduceAction value. This is the result
            // returned when no action type applies, and also when a type other than 1, 2 or 3 is
            // configured.
            answerListDto.ActionRecommended = answerListDto.ProduceAction;
            // The answer type is compared case-insensitively, so "NumericInput" and "numericinput"
            // both take this branch.
            if (questionInstanceDetailsDto?.AnswerType.ToLower() == "numericInput".ToLower())
            {
                bool canProduceAction = false;
                // An empty entered value, or a score without an action type, leaves
                // canProduceAction false, which clears type.
                if (!string.IsNullOrEmpty(answerListDto.TextValue) && answerScore?.ActionRequired?.Type != null)
                {
                    if (!string.IsNullOrEmpty(answerScore?.ActionRequired?.TextValue))
                    {
                        var rule = answerScore?.ActionRequired?.Rule;
                        // Both the configured and the entered text are parsed as Int32 here with
                        // no catch, so both must be whole numbers within Int32 range.
                        var requiredValue = Convert.ToInt32(answerScore?.ActionRequired?.TextValue);
                        var enteredValue = Convert.ToInt32(answerListDto.TextValue);
                        if (rule != null)
                        {
                            // Rules 1 to 6 map to ==, !=, >, <, >= and <=, with the entered value
                            // on the left. Any other rule value leaves canProduceAction false.
                            switch (rule)
                            {
                                case 1:
                                    canProduceAction = enteredValue == requiredValue;
                                    break;
                                case 2:
                                    canProduceAction = enteredValue != requiredValue;
                                    break;
                                case 3:
                                    canProduceAction = enteredValue > requiredValue;
                                    break;
                                case 4:
                                    canProduceAction = enteredValue < requiredValue;
                                    break;
                                case 5:
                                    canProduceAction = enteredValue >= requiredValue;
                                    break;
                                case 6:
                                    canProduceAction = enteredValue <= requiredValue;
                                    break;

                            }
                        }
                    }
                }
                // For numeric answers the scored action type only stands when the entered number
                // meets the rule against the configured value; in every other case type is
                // cleared, so the flags keep the values set just above. Example: rule 3 with
                // TextValue "10" and an entered "12" gives 12 > 10, so the action type is kept; an
                // entered "8" clears it.
                if (!canProduceAction)
                {
                    type = null;

                }
            }
            if (type != null)
            {
                // Type 1 makes the action required, type 2 makes it produced and recommended, and
                // type 3 turns both off.
                if (type == 1)
                {
                    answerListDto.ProduceAction = true;
                    answerListDto.ActionRecommended = false;
                }
                else if (type == 2)
                {
                    answerListDto.ProduceAction = true;
                    answerListDto.ActionRecommended = true;
                }
                else if (type == 3)
                {
                    answerListDto.ProduceAction = false;
                    answerListDto.ActionRecommended = false;
                }
                // answerScore is non-null here because type can only be set from it. The suggested
                // title and description are copied only when some action results.
                if (answerListDto.ProduceAction == true || answerListDto.ActionRecommended == true)
                {
                    answerListDto.SuggestedActionTitle = answerScore.SuggestedAction?.Title;
                    answerListDto.SuggestedActionDescription = answerScore.SuggestedAction?.Description;
                }
            }
           
            return answerListDto;
            
        }

        /// <summary>
        /// The summary is collected into sections, which acts as an accumulator keyed by section
        /// Id. The row itself is returned unchanged. Only top-level rows, those with
        /// ParentSectionId null, are summarised. The first call for an Id builds the full entry.
        /// Later calls for the same Id only recompute the required flag and rebuild the subsections
        /// of the existing entry.
        /// </summary>
        public async Task<SectionDto> SetSectionSummary(SectionDto row, List<SectionDto> sections)
        {
           
                if (row != null)
                {
                    if (row.ParentSectionId == null)
                    {
                        var parentSection = sections.FirstOrDefault(x => x.Id == row.Id);
                        if (parentSection == null)
                        {
                            parentSection = new SectionDto();
                            parentSection.Title = row.Title;
                            parentSection.Id = row.Id;
                            parentSection.TotalQuestion = row.Questions.Count;
                            // A question counts as completed when it is optional or answered, and
                            // no required sub-question is unanswered, whether because the question
                            // is answered or because it is MultiAnswer. Example: a required
                            // question answered with one blank required sub-question is not
                            // counted, so 3 questions with that one case give 2 completed.
                            parentSection.CompletedQuestions = row.Questions.Where(x =>
                                    (x.IsAnswerRequired == false || x.SelectedAnswers.Any()) &&
                                    (!x.SelectedAnswers.Any() ||
                                     !x.SubQuestions.Where(y => y.IsAnswerRequired && !y.SelectedAnswers.Any()).Any()) &&
                                    (x.AnswerType != "MultiAnswer" ||
                                     !x.SubQuestions.Where(y => y.IsAnswerRequired && !y.SelectedAnswers.Any()).Any()))
                                .Count();
                            parentSection.HasActions = row.Questions.Any(y => y.ActionCount > 0);
                            // Unlike the child check below, this also flags an unanswered
                            // MultiAnswer question that has a required, unanswered sub-question.
                            var hasRequiredUnanswered = row.Questions.Where(x =>
                                x.SectionId == row.Id && ((x.IsAnswerRequired && !(x.SelectedAnswers.Any())) ||
                                                          (x.SelectedAnswers.Any() &&
                                                           x.SubQuestions.Where(y =>
                                                               y.IsAnswerRequired &&
                                                               !y.SelectedAnswers.Any()).Any())||
                                                         ( x.AnswerType == "MultiAnswer" && x.SubQuestions.Where(z =>
                                                              z.IsAnswerRequired &&
                                                              !z.SelectedAnswers.Any()).Any())
                                                         ));
                            if (hasRequiredUnanswered.Any())
                            {
                                parentSection.HasRequiredQuestions = true;
                            }
                            else
                            {
                                parentSection.HasRequiredQuestions = false;
                            }

                            // Each question of this row whose SectionId equals the row Id becomes
                            // a child section, identified by its SubSectionId. Its sub-questions
                            // are counted as that child's questions.
                            var subsections = row.Questions.Where(x =>
                                x.SectionId == row.Id);
                            if (subsections.Any())
                            {
                                parentSection.Subsections = new List<SectionDto>();
                                foreach (var subsection in subsections)
                                {
                                    SectionDto childSection = new SectionDto();
                                    childSection.Title = subsection.Title;
                                    childSection.Id = subsection.SubSectionId;
                                    childSection.ParentSectionId = parentSection.Id;
                                    childSection.TotalQuestion = subsection.SubQuestions.Count;
                                    childSection.CompletedQuestions = subsection.SubQuestions.Where(x =>
                                            (x.IsAnswerRequired == false || x.SelectedAnswers.Any()) &&
                                            (!x.SelectedAnswers.Any() ||
                                             !x.SubQuestions.Where(y => y.IsAnswerRequired && !y.SelectedAnswers.Any())
                                                 .Any()) &&
                                            (x.AnswerType != "MultiAnswer" ||
                                             !x.SubQuestions.Where(y => y.IsAnswerRequired && !y.SelectedAnswers.Any())
                                                 .Any()))
                                        .Count();
                                    childSection.HasActions = subsection.SubQuestions.Any(y => y.ActionCount > 0);
                                    // The filter matches sub-questions on the parent row Id, not
                                    // the child's own Id.
                                    var childHasRequired = subsection.SubQuestions.Where(x =>
                                        x.SectionId == row.Id && ((x.IsAnswerRequired && !(x.SelectedAnswers.Any())) ||
                                                                  (x.SelectedAnswers.Any() &&
                                                                   x.SubQuestions.Where(y =>
                                                                       y.IsAnswerRequired &&
                                                                       !y.SelectedAnswers.Any()).Any())));
                                    // A child with open required questions also marks the parent.
                                    // A clean child never resets the parent, so the parent flag
                                    // can only move from false to true in this loop.
                                    if (childHasRequired.Any())
                                    {
                                        parentSection.HasRequiredQuestions = true;
                                        childSection.HasRequiredQuestions = true;
                                    }
                                    else
                                    {
                                        childSection.HasRequiredQuestions = false;
                                    }

                                    parentSection.Subsections.Add(childSection);
                                }
                            }


                            sections.Add(parentSection);
                        }
                        else
                        {
                            // A repeat call leaves the totals, completed count and HasActions from
                            // the first call as they were. Only the required flag and the
                            // subsection list are refreshed, and the flag only when the row has
                            // questions.
                            if (row.Questions.Any())
                            {
                                var hasRequiredUnanswered = row.Questions.Where(x =>
                                    x.SectionId == row.Id && ((x.IsAnswerRequired && !(x.SelectedAnswers.Any())) ||
                                                              (x.SelectedAnswers.Any() &&
                                                               x.SubQuestions.Where(y =>
                                                                   y.IsAnswerRequired &&
                                                                   !y.SelectedAnswers.Any()).Any())));
                                if (hasRequiredUnanswered.Any())
                                {
                                    parentSection.HasRequiredQuestions = true;
                                }
                                else
                                {
                                    parentSection.HasRequiredQuestions = false;
                                }
                            }
                            


                            var subsections = row.Questions.Where(x =>
                                x.SectionId == row.Id);
                            if (subsections.Any())
                            {
                                // The existing subsection list is replaced, not merged, so the
                                // children reflect this row's questions only.
                                parentSection.Subsections = new List<SectionDto>();
                                foreach (var subsection in subsections)
                                {
                                    SectionDto childSection = new SectionDto();
                                    childSection.Title = subsection.Title;
                                    childSection.Id = subsection.SubSectionId;
                                    childSection.ParentSectionId = parentSection.Id;
                                    childSection.TotalQuestion = subsection.SubQuestions.Count;
                                    childSection.CompletedQuestions = subsection.SubQuestions.Where(x =>
                                            (x.IsAnswerRequired == false || x.SelectedAnswers.Any()) &&
                                            (!x.SelectedAnswers.Any() ||
                                             !x.SubQuestions.Where(y => y.IsAnswerRequired && !y.SelectedAnswers.Any())
                                                 .Any()) &&
                                            (x.AnswerType != "MultiAnswer" ||
                                             !x.SubQuestions.Where(y => y.IsAnswerRequired && !y.SelectedAnswers.Any())
                                                 .Any()))
                                        .Count();
                                    childSection.HasActions = subsection.SubQuestions.Any(y => y.ActionCount > 0);
                                    var childHasRequired = subsection.SubQuestions.Where(x =>
                                        x.SectionId == row.Id && ((x.IsAnswerRequired && !(x.SelectedAnswers.Any())) ||
                                                                  (x.SelectedAnswers.Any() &&
                                                                   x.SubQuestions.Where(y =>
                                                                       y.IsAnswerRequired &&
                                                                       !y.SelectedAnswers.Any()).Any())));
                                    if (childHasRequired.Any())
                                    {
                                        parentSection.HasRequiredQuestions = true;
                                        childSection.HasRequiredQuestions = true;
                                    }
                                    else
                                    {
                                        childSection.HasRequiredQuestions = false;
                                    }

                                    parentSection.Subsections.Add(childSection);
                                }
                            }
                        }
                    }

                    return row;
                }

                return null;
            
           
            
        }

        public async Task<GenericAuditDetailsDto> GetAllGenericAuditSectionsAsync(GenericAuditDetailsDto genericAuditDetailsDto,AuditInstanceModel auditInstanceDetails)
        {
            AuditInstanceDetailsDto auditInstanceDetailsDto = genericAuditDetailsDto.AuditInstanceDetailsDto;
            List<QuestionInstanceDetailsDto> questions =
                auditInstanceDetailsDto.Sections.SelectMany(x => x.Questions).ToList();
            List<GenericQuestionDto> genericQuestions = CopyProperties.ConvertListType<QuestionInstanceDetailsDto, GenericQuestionDto>(questions);
            genericAuditDetailsDto.QuestionDtos = genericQuestions;

            List<SectionDto> sections = new List<SectionDto>();


            // RowForSection is summarised first when any of its questions has an answer. Its entry
            // in sections is therefore built from it, and the loop below only refreshes that
            // entry. The row also replaces the section with the same Id when one is found.
            if (auditInstanceDetails?.RowForSection?.Questions?.Where(x=>x.SelectedAnswers.Any())?.Count() > 0)
            {
                int index = genericAuditDetailsDto.AuditInstanceDetailsDto.Sections.FindIndex(a => a.Id == auditInstanceDetails.RowForSection.Id);
                auditInstanceDetails.RowForSection = await SetSectionSummary(auditInstanceDetails.RowForSection,sections);
                if (index >= 0)
                {
                    genericAuditDetailsDto.AuditInstanceDetailsDto.Sections[index]  = auditInstanceDetails.RowForSection;
                }
                
            }
            foreach (var row in genericAuditDetailsDto.AuditInstanceDetailsDto.Sections)
            {
                await this.SetSectionSummary(row,sections);
            }

            if (genericAuditDetailsDto?.AuditInstanceDetailsDto?.Sections?.Count > 0)
            {
                foreach (var row in genericAuditDetailsDto.AuditInstanceDetailsDto.Sections.ToList())
                {
                    // Values are copied back by Id from the accumulator. A section with no summary
                    // gets 0 completed and false for both flags.
                    row.CurrentCompletedQuestions = sections.FirstOrDefault(x => x.Id == row.Id)?.CompletedQuestions ?? 0;
                    row.HasRequiredQuestions = sections.FirstOrDefault(x => x.Id == row.Id)?.HasRequiredQuestions ?? false;
                    row.HasActions = sections.FirstOrDefault(x => x.Id == row.Id)?.HasActions ?? false;
                    // Every section must have a non-null Subsections list, since a null list here
                    // cannot be iterated.
                    foreach (var subsection in row?.Subsections?.ToList())
                    {
                        // A subsection is matched by Id within its parent's summary, and defaults
                        // to 0 or false when no match is found.
                        subsection.CurrentCompletedQuestions = sections.FirstOrDefault(x => x.Id == row.Id)?.Subsections.FirstOrDefault(y => y.Id == subsection.Id)?.CompletedQuestions ?? 0;
                        subsection.HasRequiredQuestions = sections.FirstOrDefault(x => x.Id == row.Id)?.Subsections.FirstOrDefault(y => y.Id == subsection.Id)?.HasRequiredQuestions ?? false;
                        subsection.HasActions = sections.FirstOrDefault(x => x.Id == row.Id)?.Subsections.FirstOrDefault(y => y.Id == subsection.Id)?.HasActions ?? false;
                    }
                }
            }

            // The action filters are loaded from the local database and attached last, after all
            // summaries are set.
            ActionPlanViewFiltersDto actionPlanViewFiltersDto =
                await LocalDatabaseService.Instance.GetActionPlanViewFiltersDtoLocal();
            genericAuditDetailsDto.ActionPlanViewFilters = actionPlanViewFiltersDto;

            return genericAuditDetailsDto;
        }
    }
}
