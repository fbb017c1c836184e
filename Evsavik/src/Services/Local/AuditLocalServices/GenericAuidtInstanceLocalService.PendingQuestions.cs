/*
 * Builds the action summary for a locally stored audit. It loads the audit instance from local
 * storage and flattens its questions one level into sub-questions. It then splits them into
 * questions still awaiting an action and questions whose action is created or commented, judged by
 * each question's first selected answer. Next it scores each section's action rules, preferring a
 * mandatory rule to a recommended one, and sorts sections with a chosen rule into ready and
 * pending lists. Filter priorities and categories are read once and shared by all sections; any
 * exception is logged and the result becomes null.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography.X509Certificates;
using System.Threading.Tasks;
using Evsavik.Common;
using Evsavik.Dtos.Audits;
using Evsavik.Helpers;
using Evsavik.Models;
using Evsavik.Services.GenericAudit;
using Newtonsoft.Json;

namespace Evsavik.Services.Local.AuditLocalServices
{
    public partial class GenericAuidtInstanceLocalService
    {
       
        /// <summary>
        /// Returns a DTO whose question lists are assigned only when they have entries, and whose
        /// section lists are assigned whenever the instance has questions. When the instance is
        /// missing or has no questions, an empty DTO comes back.
        /// </summary>
        public async Task<GenericAuditDetailsDto> GetPendingQuestionsListFromLocal(AuditInstanceModel auditInstanceDetails)
            {
                  try
                  {
                      LoggingManager.Enter(nameof(GetPendingQuestionsListFromLocal));
                      var auditDetails = new GenericAuditDetailsDto();
                  var pendingQuestions = new List<GenericQuestionDto>();
                // The GUID string is parsed with new Guid; a null string falls back to
                // Guid.Empty's text, while a non-null string that is not in GUID format makes the
                // constructor throw, which the catch below turns into a null result.
                var auditInstance = await GenericAuditInstanceService.Instance.AuditInstanceDetailsFromLocal(
                        auditInstanceDetails.AuditInstanceId, new Guid(auditInstanceDetails?.AuditInstanceGuid ??
                        System.Guid.Empty.ToString()));
                if (auditInstance != null && auditInstance.Questions != null && auditInstance.Questions.ToList().Count > 0)
                {
                    // Top-level questions come first, followed by each parent's sub-questions in
                    // parent order. Only one level is flattened, so sub-questions of sub-questions
                    // are left out. Both question filters and the section scoring read this list.
                    var flattenedQuestions = new List<QuestionInstanceDetailsDto>();
                    flattenedQuestions.AddRange(auditInstance.Questions);
                    foreach (var question in auditInstance.Questions)
                    {
                        if (question.SubQuestions != null && question.SubQuestions.ToList().Count > 0)
                        {
                            flattenedQuestions.AddRange(question.SubQuestions);
                        }

                    }
                  
                    // Only the first selected answer is inspected. A question is pending when that
                    // answer produces or recommends an action and is not yet resolved, where
                    // resolved means ActionCreated true with an ActionId, or ActionCreated
                    // explicitly false with a non-null Comment. Example: ProduceAction true,
                    // ActionCreated null, Comment "n/a" stays pending, because the comment only
                    // counts when ActionCreated is false.
                    var pendingActionQuestions = flattenedQuestions.Where(x => x.SelectedAnswers?.ToList().Count > 0 && (x.SelectedAnswers.ToList()[0].ProduceAction == true ||
                     x.SelectedAnswers.ToList()[0].ActionRecommended == true) &&
                     !(x.SelectedAnswers.ToList()[0].ActionCreated == true && x.SelectedAnswers.ToList()[0].ActionId.HasValue) &&
                     !(x.SelectedAnswers.ToList()[0].ActionCreated == false && x.SelectedAnswers.ToList()[0].Comment != null))?.ToList();
                    // When nothing matches, PendingActionQuestions is not assigned and keeps
                    // whatever value the new DTO started with.
                    if (pendingActionQuestions.Count > 0)
                    {
                        foreach (var questionInstanceDetailsDto in pendingActionQuestions)
                        {
                            if (questionInstanceDetailsDto != null)
                            {
                                // The question fields are copied one by one into a new
                                // GenericQuestionDto; AnswerScores is copied here but not in the
                                // ready list's copy further down.
                                var personalQuestion = new GenericQuestionDto
                                {
                                    Id = questionInstanceDetailsDto.Id,
                                    QuestionInstanceCustomId = questionInstanceDetailsDto.QuestionInstanceCustomId,
                                    AnswerTypeDescription = questionInstanceDetailsDto.AnswerTypeDescription,
                                    AnswerType = questionInstanceDetailsDto.AnswerType,
                                    AuditInstanceId = questionInstanceDetailsDto.AuditInstanceId,
                                    QuestionTypeId = questionInstanceDetailsDto.QuestionTypeId,
                                    QuestionHeading = questionInstanceDetailsDto.QuestionHeading,
                                    Question = questionInstanceDetailsDto.Question,
                                    IsAnswerRequired = questionInstanceDetailsDto.IsAnswerRequired,
                                    QuestionInstanceStatusId = questionInstanceDetailsDto.QuestionInstanceStatusId,
                                    QuestionInstanceStatusDescription = questionInstanceDetailsDto.QuestionInstanceStatusDescription,
                                    ParentId = questionInstanceDetailsDto.ParentId,
                                    HasComment = questionInstanceDetailsDto.HasComment,
                                    QuestionComment = questionInstanceDetailsDto.QuestionComment,
                                    InfectionControlQuestionTypeId = questionInstanceDetailsDto.InfectionControlQuestionTypeId,
                                    RequiresDateAudited = questionInstanceDetailsDto.RequiresDateAudited,
                                    AuditedDate = questionInstanceDetailsDto.AuditedDate,
                                    DefinitionOrTerms = questionInstanceDetailsDto.DefinitionOrTerms,
                                    SelectedMattressTypeId = questionInstanceDetailsDto.SelectedMattressTypeId,
                                    MattressTypeName = questionInstanceDetailsDto.MattressTypeName,
                                    QuestionInstanceGuid = questionInstanceDetailsDto.QuestionInstanceGuid,
                                    AuditInstanceGild = questionInstanceDetailsDto.AuditInstanceGuid,
                                    AnswerScores = questionInstanceDetailsDto.AnswerScores
                                };
                               
                                // The filter guarantees at least one selected answer, so index 0
                                // exists; the element itself can still be null, which the next
                                // check handles.
                                var answer = questionInstanceDetailsDto.SelectedAnswers.ToList()[0];
                                if (answer != null)
                                {
                                    var selectedAnswer = new AnswerDto
                                    {
                                        AnswerDescription = answer.AnswerDescription,
                                        Value = answer.Value,
                                        AnswerSetId = answer.AnswerSetId,
                                        ShowSubQuestion = answer.ShowSubQuestion,
                                        ProduceAction = answer.ProduceAction,
                                        HexColor = answer.HexColor,
                                        ShowIncorporateIntoHomeActionPlan = answer.ShowIncorporateIntoHomeActionPlan,
                                        AnswerId = answer.AnswerId,
                                        QuestionInstanceId = answer.QuestionInstanceId,
                                        QuestionTypeId = answer.QuestionTypeId,
                                        TextValue = answer.TextValue,
                                        ActionCreated = answer.ActionCreated,
                                        ActionId = answer.ActionId,
                                        IncorporateIntoHomeActionPlan = answer.IncorporateIntoHomeActionPlan,
                                        ShowScore = answer.ShowScore,
                                        PredefineActionCreation = answer.PredefineActionCreation,
                                        QuestionScoreId = answer.QuestionScoreId,
                                        Comment = answer.Comment,
                                        ActionRecommended = answer.ActionRecommended,
                                        SuggestedActionTitle = answer.SuggestedActionTitle,
                                        SuggestedActionDescription = answer.SuggestedActionDescription,
                                        PriorityFk = answer.PriorityFk,
                                        PriorityDesc = answer.PriorityDesc
                                    };
                                    // In this list the suggestion flag, title, description,
                                    // priority and category all come from the answer's
                                    // SuggestedAction object. The ready list below derives its
                                    // flag from the answer's own title and description strings
                                    // instead.
                                    personalQuestion.IsActionSuggested = answer.SuggestedAction != null;
                                    if (answer.SuggestedAction != null)
                                    {
                                        personalQuestion.SuggestedActionTitle = answer.SuggestedAction.Title;
                                        personalQuestion.SuggestedActoionDescription = answer.SuggestedAction.Description;
                                        personalQuestion.PriorityFk = answer.SuggestedAction.PriorityFk;
                                        personalQuestion.CategoryFk = answer.SuggestedAction?.CategoryFk;
                                    }

                                    // The rebuilt question carries only the first answer, wrapped
                                    // in a one-element list, so any further selected answers are
                                    // not passed on.
                                    personalQuestion.SelectedAnswers = new List<AnswerDto> { selectedAnswer };
                                }
                                else
                                {
                                    // A null first answer gives the question an empty answer list
                                    // rather than dropping it from the result.
                                    personalQuestion.SelectedAnswers = new List<AnswerDto>();
                                }

                                pendingQuestions.Add(personalQuestion);
                            }
                        }
                        // Assigned only after at least one question matched; a null entry in the
                        // filtered list is skipped, so this list can be shorter than the filter
                        // result.
                        auditDetails.PendingActionQuestions = pendingQuestions;
                    }
                    // Ready questions need ProduceAction true, so ActionRecommended alone is not
                    // enough, plus the same resolved condition that the pending filter excludes.
                    // An answer with only ActionRecommended true therefore lands in the pending
                    // list while unresolved and in neither list once resolved.
                    var readyActionQuestions = flattenedQuestions.Where(x => x.SelectedAnswers?.ToList().Count > 0 && x.SelectedAnswers.ToList()[0].ProduceAction == true && ((x.SelectedAnswers.ToList()[0].ActionCreated == true && x.SelectedAnswers.ToList()[0].ActionId.HasValue) || (x.SelectedAnswers.ToList()[0].ActionCreated == false && x.SelectedAnswers.ToList()[0].Comment != null)))?.ToList();
                    if (readyActionQuestions.Count > 0)
                    {
                        var readyQuestions = new List<GenericQuestionDto>();
                        foreach (var questionInstanceDetailsDto in readyActionQuestions)
                        {
                            if (questionInstanceDetailsDto != null)
                            {
                                var personalQuestion = new GenericQuestionDto
                                {
                                    Id = questionInstanceDetailsDto.Id,
                                    QuestionInstanceCustomId = questionInstanceDetailsDto.QuestionInstanceCustomId,
                                    AnswerTypeDescription = questionInstanceDetailsDto.AnswerTypeDescription,
                                    AnswerType = questionInstanceDetailsDto.AnswerType,
                                    AuditInstanceId = questionInstanceDetailsDto.AuditInstanceId,
                                    QuestionTypeId = questionInstanceDetailsDto.QuestionTypeId,
                                    QuestionHeading = questionInstanceDetailsDto.QuestionHeading,
                                    Question = questionInstanceDetailsDto.Question,
                                    IsAnswerRequired = questionInstanceDetailsDto.IsAnswerRequired,
                                    QuestionInstanceStatusId = questionInstanceDetailsDto.QuestionInstanceStatusId,
                                    QuestionInstanceStatusDescription = questionInstanceDetailsDto.QuestionInstanceStatusDescription,
                                    ParentId = questionInstanceDetailsDto.ParentId,
                                    HasComment = questionInstanceDetailsDto.HasComment,
                                    QuestionComment = questionInstanceDetailsDto.QuestionComment,
                                    InfectionControlQuestionTypeId = questionInstanceDetailsDto.InfectionControlQuestionTypeId,
                                    RequiresDateAudited = questionInstanceDetailsDto.RequiresDateAudited,
                                    AuditedDate = questionInstanceDetailsDto.AuditedDate,
                                    DefinitionOrTerms = questionInstanceDetailsDto.DefinitionOrTerms,
                                    SelectedMattressTypeId = questionInstanceDetailsDto.SelectedMattressTypeId,
                                    MattressTypeName = questionInstanceDetailsDto.MattressTypeName,
                                    QuestionInstanceGuid = questionInstanceDetailsDto.QuestionInstanceGuid,
                                    AuditInstanceGild = questionInstanceDetailsDto.AuditInstanceGuid
                                    
                                };
                                // As in the pending loop, index 0 exists because of the filter,
                                // but the answer may be null.
                                var answer = questionInstanceDetailsDto.SelectedAnswers.ToList()[0];
                                if (answer != null)
                                {
                                    // This answer copy carries the question's QuestionInstanceGuid
                                    // but not PriorityFk and PriorityDesc, which the pending copy
                                    // includes.
                                    var selectedAnswer = new AnswerDto
                                    {
                                        AnswerDescription = answer.AnswerDescription,
                                        Value = answer.Value,
                                        AnswerSetId = answer.AnswerSetId,
                                        ShowSubQuestion = answer.ShowSubQuestion,
                                        ProduceAction = answer.ProduceAction,
                                        HexColor = answer.HexColor,
                                        ShowIncorporateIntoHomeActionPlan = answer.ShowIncorporateIntoHomeActionPlan,
                                        AnswerId = answer.AnswerId,
                                        QuestionInstanceId = answer.QuestionInstanceId,
                                        QuestionTypeId = answer.QuestionTypeId,
                                        TextValue = answer.TextValue,
                                        ActionCreated = answer.ActionCreated,
                                        ActionId = answer.ActionId,
                                        IncorporateIntoHomeActionPlan = answer.IncorporateIntoHomeActionPlan,
                                        ShowScore = answer.ShowScore,
                                        PredefineActionCreation = answer.PredefineActionCreation,
                                        QuestionScoreId = answer.QuestionScoreId,
                                        Comment = answer.Comment,
                                        QuestionInstanceGuid =  questionInstanceDetailsDto.QuestionInstanceGuid,
                                        ActionRecommended = answer.ActionRecommended,
                                        SuggestedActionTitle = answer.SuggestedActionTitle,
                                        SuggestedActionDescription = answer.SuggestedActionDescription
                                    };
                                    // The flag is true when either the suggested title or the
                                    // description has non-whitespace text; for example, a null
                                    // title with the description "Replace" gives true, while two
                                    // blank strings give false.
                                    personalQuestion.IsActionSuggested = !String.IsNullOrWhiteSpace(selectedAnswer.SuggestedActionTitle) || !String.IsNullOrWhiteSpace(selectedAnswer.SuggestedActionDescription);
                                    personalQuestion.SuggestedActionTitle = selectedAnswer.SuggestedActionTitle;
                                    personalQuestion.SuggestedActoionDescription = selectedAnswer.SuggestedActionDescription;
                                    personalQuestion.SelectedAnswers = new List<AnswerDto> { selectedAnswer };
                                }
                                else
                                {
                                    personalQuestion.SelectedAnswers = new List<AnswerDto>();
                                }

                                readyQuestions.Add(personalQuestion);
                            }
                        }
                        // Assigned only when at least one ready question was found; otherwise
                        // ActionQuestions keeps its initial value.
                        auditDetails.ActionQuestions = readyQuestions;
                    }
                    // Both section lists are created for every audit that has questions, so they
                    // are assigned below even when they stay empty.
                    var pendingActionSections = new List<SectionDto>();
                    var readyActionSections = new List<SectionDto>();
                    var sections = auditInstance.Sections.ToList();
                    if (sections.Any())
                    {
                        // Filters are fetched once per call. Their priorities and categories, both
                        // null when the result is null, are handed to the rule evaluation of every
                        // section.
                        var dtoData = await HomeVisitLocalService.Instance.GetFiltersFromLocal();
                        var sectionList = sections;
                        var priorities = dtoData?.Priorities;
                        var categories = dtoData?.Categories;
                        foreach (var parent in sections)
                        {
                            var section = parent;
                            // Sections without action rules are skipped and appear in neither
                            // section list.
                            if (section.ActionRules != null && section.ActionRules.Any())
                            {
                                SectionActionRule sectionActionRule = null;
                                var matchedSectionRule = new List<SectionActionRule>();
                                // The section's score is computed once from the flattened
                                // questions and the section Id. It is then tested against every
                                // rule in turn, and all matching rules are collected, not just the
                                // first one.
                                var score = GetAuditAnswersWithScores(flattenedQuestions, parent.Id);
                                foreach (var sectionActionRule1 in section.ActionRules)
                                {
                                    if (IsInputMatchedRuleValue(score, sectionActionRule1.ActionRule,
                                        sectionActionRule1.Score))
                                    {
                                        matchedSectionRule.Add(sectionActionRule1);
                                    }
                                }

                                if (matchedSectionRule.Any())
                                {
                                    // Among the matched rules a Mandatory one wins over any
                                    // Recommended one, and within a type the first in the
                                    // section's rule order is chosen. If rules match but none has
                                    // either required type, sectionActionRule stays null and the
                                    // section is skipped.
                                    if (matchedSectionRule.Where(x => x.RequiredType == (int)Constant.EActionRequired.Mandatory).ToList().Any())
                                    {
                                        sectionActionRule = matchedSectionRule
                                            .Where(x => x.RequiredType == (int)Constant.EActionRequired.Mandatory)
                                            .FirstOrDefault();
                                    }
                                    else if (matchedSectionRule.Where(x => x.RequiredType == (int)Constant.EActionRequired.Recommended).ToList().Any())
                                    {
                                        sectionActionRule = matchedSectionRule.Where(x => x.RequiredType == (int)Constant.EActionRequired.Recommended)
                                            .FirstOrDefault();
                                    }
                                }

                                if (sectionActionRule != null)
                                {
                                    // sectionList is the same list being iterated, so this finds
                                    // the first section with parent's Id, which is parent itself
                                    // unless Ids repeat.
                                    var sectionGot = sectionList.FirstOrDefault(x => x.Id == parent.Id);
                                   
                                    // AuditInstanceId comes from the loaded instance, while
                                    // AuditInstanceGuid is taken from the caller's argument.
                                    var sectionDetail = new SectionDto
                                    {
                                        Id = parent.Id,
                                        Name = sectionGot?.Name,
                                        Score = score,
                                        ActionId = parent.ActionId,
                                        Comment = parent.Comment,
                                        ActionGuid = parent.ActionGuid,
                                        AuditInstanceId =auditInstance.Id,
                                        AuditInstanceGuid = auditInstanceDetails.AuditInstanceGuid,
                                        SectionActionRule = sectionActionRule
                                    };
                                    // The ready and pending test below reads ActionId and Comment
                                    // after this call, so any change the call makes to
                                    // sectionDetail decides which list the section joins.
                                    GetSectionActionRequiredOrNot(sectionDetail, sectionActionRule,priorities,categories);
                                    // A section with an action id or a comment counts as ready
                                    // whether or not its questions are complete.
                                    if (sectionDetail.ActionId != null || sectionDetail.Comment != null) 
                                    {
                                        readyActionSections.Add(sectionDetail);
                                    }
                                    else if (!auditInstance.Questions.Where(x => x.SectionId == parent.Id &&
                                                                                (!(x.IsAnswerRequired == false ||
                                                                                  x.SelectedAnswers?.Any() == true) ||
                                                                                 (x.SelectedAnswers?.Any() == true && x.SubQuestions != null &&
                                                                                  x.SubQuestions.Where(y => y.IsAnswerRequired && y.SelectedAnswers?.Any() != true)
                                                                                        .Any()) ||
                                                                                 x.AnswerType == "MultiAnswer" && x.SubQuestions != null &&
                                                                                 x.SubQuestions.Where(z => z.IsAnswerRequired && z.SelectedAnswers?.Any() != true).Any()
                                                                                )).Any())
                                    {
                                        // Reached only when no top-level question of the section
                                        // is incomplete. A question is incomplete when it is
                                        // required but unanswered, when it is answered but has a
                                        // required unanswered sub-question, or when its AnswerType
                                        // is "MultiAnswer" and it has a required unanswered
                                        // sub-question. Example: one required, unanswered question
                                        // keeps the section out of both lists.
                                        pendingActionSections.Add(sectionDetail);
                                    }
                                }
                            }
                        }
                    }
                    auditDetails.PendingActionSections = pendingActionSections;
                    auditDetails.ActionSections = readyActionSections;
                }

                // Without a loaded instance, or with no questions, this is the empty DTO created
                // at the start with none of its lists assigned.
                return auditDetails;
            }
            catch (Exception exception)
            {
                // Any exception, including a bad GUID string or a failing local load, is logged
                // and the method returns null. A null result therefore means an error, while an
                // empty DTO means there was nothing to list.
                LoggingManager.Error(exception);
                return null;
            }
        }
      
        /// <summary>
        /// Writes only an entry and an exit log record. It loads and stores nothing and returns no
        /// data.
        /// </summary>
        public async Task LoadActionFiltersToLocal()
        {
            try
            {
                LoggingManager.Enter(nameof(LoadActionFiltersToLocal));
            
                // The exit record is written only when the entry logging did not throw; a logging
                // failure goes to the catch instead.
                LoggingManager.Exit(nameof(LoadActionFiltersToLocal));
            }
            catch (Exception exception)
            {
                LoggingManager.Error(exception);
            }
        }
  

       
    }
}
