/*
 * Moves audit data between the local database and the audit DTOs, in both directions.
 * LoadAnswersInLocal turns answer DTOs for one question instance into answer rows and writes them
 * in a single batch. GetAuditInstanceDetailsFromLocalBasedOnId rebuilds an audit instance DTO from
 * the stored instance row. It then adds its sections, its top-level questions, one level of
 * sub-questions and each question's answer lists, all tied together by the instance's
 * AuditInstanceGuid and each question's QuestionInstanceGuid. Both methods read and write through
 * the shared LocalDatabaseService.Instance.
 */
using Evsavik.Dal;
using Evsavik.Dal.Entities.Audits;
using Evsavik.Dtos.Audits;
using Evsavik.Helpers;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Evsavik.Services.Local.AuditLocalServices
{
    public partial class GenericAuditLocalServices
    {
        /// <summary>
        /// Builds one answer entity per non-dropdown answer, all keyed to the given question
        /// instance's QuestionInstanceGuid, and writes the whole set with one
        /// InsertOrReplaceAllAsync call. Any exception, including a null answers argument failing
        /// in ToList, is logged and swallowed, so the awaiting caller never sees a failure and
        /// cannot tell whether anything was written.
        /// </summary>
        private async Task LoadAnswersInLocal(IEnumerable<AnswerListDto> answers, QuestionInstanceDetailsEntity questionInstanceDetailsEntity)
        {
            try
            {
                LoggingManager.Enter("LoadAnswersInLocal");
                // Materialising once lets the count check and the loop below run over the same
                // snapshot. An empty list skips the database write entirely.
                List<AnswerListDto> listAnswers = answers.ToList();
                if (listAnswers != null && listAnswers.Count > 0)
                {
                    List<AsnwersListEntity> listAnswerEntities = new List<AsnwersListEntity>();
                    foreach (var answer in listAnswers)
                    {
                        // Only the exact spellings "dropdown" and "Dropdown" are skipped, so a
                        // value such as "DROPDOWN" would still be stored. Skipped answers are
                        // neither written nor removed from the table.
                        if (answer.AnswerDescription != "dropdown" && answer.AnswerDescription != "Dropdown")
                        {
                            // One query per answer finds the row already stored for this question
                            // instance and AnswerId. The lookup reads the table only, not
                            // listAnswerEntities, so two inputs sharing an AnswerId in one call
                            // both miss and each get a fresh Guid.
                            var existingAnswer = await LocalDatabaseService.Instance.GenericAuditAnswersListTable.Where(x => x.QuestionInstanceGuid == questionInstanceDetailsEntity.QuestionInstanceGuid && x.AnswerId == answer.AnswerId).FirstOrDefaultAsync();
                            if (existingAnswer == null)
                            {
                                // With no stored row, a new random AnswerListGuid is minted. The
                                // SuggestedAction fields use null-conditional access, so an answer
                                // without a suggested action stores nulls for its title,
                                // description, priority and category.
                                listAnswerEntities.Add(new AsnwersListEntity()
                                {
                                    AnswerListGuid = Guid.NewGuid().ToString(),
                                    QuestionInstanceGuid = questionInstanceDetailsEntity.QuestionInstanceGuid,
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
                                    SuggestedActionTitle = answer.SuggestedAction?.Title,
                                    SuggestedActionDescription = answer.SuggestedAction?.Description,
                                    PriorityFk = answer.SuggestedAction?.PriorityFk,
                                    PriorityDesc = answer.SuggestedAction?.PriorityDesc,
                                    CategoryFk = answer.SuggestedAction?.CategoryFk
                                });
                            }
                            else
                            {
                                // With a stored row, its AnswerListGuid is kept and every other
                                // field is overwritten from the DTO. Re-loading the same answers
                                // therefore keeps the identifier already on record for each
                                // question and answer pair.
                                listAnswerEntities.Add(new AsnwersListEntity()
                                {
                                    AnswerListGuid = existingAnswer.AnswerListGuid,
                                    QuestionInstanceGuid = questionInstanceDetailsEntity.QuestionInstanceGuid,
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
                                    SuggestedActionTitle = answer.SuggestedAction?.Title,
                                    SuggestedActionDescription = answer.SuggestedAction?.Description,
                                    PriorityFk = answer.SuggestedAction?.PriorityFk,
                                    PriorityDesc = answer.SuggestedAction?.PriorityDesc,
                                    CategoryFk = answer.SuggestedAction?.CategoryFk
                                });
                            }
                        }
                    }
                    // The batch is written only after the loop finishes. If any lookup throws
                    // part-way through, nothing from this call is written.
                    await LocalDatabaseService.Instance.InsertOrReplaceAllAsync(listAnswerEntities);
                }
                // Exit is logged only on success. When an exception is caught, only the Error
                // entry appears.
                LoggingManager.Exit("LoadAnswersInLocal");
            }
            catch (Exception ex)
            {
                LoggingManager.Error(ex);
            }
        }
        /// <summary>
        /// Returns a freshly built DTO every time. When no row has the given Id, the DTO comes back
        /// with default property values: no sections, no questions and no ActionQuestions list.
        /// Date-parse failures are not caught here and reach the caller.
        /// </summary>
        public async Task<AuditInstanceDetailsDto> GetAuditInstanceDetailsFromLocalBasedOnId(int auditInstanceId)
        {
            AuditInstanceDetailsDto auditInstanceDetailsDtoFromLocal = new AuditInstanceDetailsDto();
            // Takes the first row whose Id matches. The Guid read from it is the key for every
            // later query in this method.
            var auditInstanceDetailsEntity = await LocalDatabaseService.Instance.GenericAuditInstanceDetailsTable.Where(x => x.Id == auditInstanceId).FirstOrDefaultAsync();
            string auditInstanceGuid = auditInstanceDetailsEntity?.AuditInstanceGuid;
            if (auditInstanceDetailsEntity != null)
            {
                DateTime? auditFromDate = null;
                DateTime? auditToDate = null;
                // Blank or whitespace-only stored dates become null. For example, "" or "   "
                // gives a null AuditFromDate, while a parseable string is converted with
                // Convert.ToDateTime, which uses the current culture.
                if (!string.IsNullOrWhiteSpace(auditInstanceDetailsEntity.AuditFromDate))
                {
                    auditFromDate = Convert.ToDateTime(auditInstanceDetailsEntity.AuditFromDate);
                }
                if (!string.IsNullOrWhiteSpace(auditInstanceDetailsEntity.AuditToDate))
                {
                    auditToDate = Convert.ToDateTime(auditInstanceDetailsEntity.AuditToDate);
                }
                auditInstanceDetailsDtoFromLocal.Id = auditInstanceDetailsEntity.Id;
                auditInstanceDetailsDtoFromLocal.HomeId = auditInstanceDetailsEntity.HomeId;
                auditInstanceDetailsDtoFromLocal.HomeName = auditInstanceDetailsEntity.HomeName;
                auditInstanceDetailsDtoFromLocal.Frequency = auditInstanceDetailsEntity.Frequency;
                auditInstanceDetailsDtoFromLocal.CreatedByEmployeeId = auditInstanceDetailsEntity.CreatedByEmployeeId;
                auditInstanceDetailsDtoFromLocal.CreatedBy = auditInstanceDetailsEntity.CreatedBy;
                auditInstanceDetailsDtoFromLocal.CreatedDate = auditInstanceDetailsEntity.CreatedDate;
                auditInstanceDetailsDtoFromLocal.SubmittedDate = auditInstanceDetailsEntity.SubmittedDate;
                auditInstanceDetailsDtoFromLocal.GenericAuditTypeId = auditInstanceDetailsEntity.GenericAuditTypeId;
                auditInstanceDetailsDtoFromLocal.GenericAuditTypeName = auditInstanceDetailsEntity.GenericAuditTypeName;
                auditInstanceDetailsDtoFromLocal.IsActive = auditInstanceDetailsEntity.IsActive;
                auditInstanceDetailsDtoFromLocal.AuditDate = auditInstanceDetailsEntity.AuditDate;
                auditInstanceDetailsDtoFromLocal.AuditedByEmployeeId = auditInstanceDetailsEntity.AuditedByEmployeeId;
                auditInstanceDetailsDtoFromLocal.AuditInstanceStatusId = auditInstanceDetailsEntity.AuditInstanceStatusId;
                // The status name is filled from the stored AuditInstanceStatusName.
                auditInstanceDetailsDtoFromLocal.AuditInstanceStatusName = auditInstanceDetailsEntity.AuditInstanceStatusName;
                auditInstanceDetailsDtoFromLocal.AuditOutcomeStatusId = auditInstanceDetailsEntity.AuditOutcomeStatusId;
                auditInstanceDetailsDtoFromLocal.AuditOutcomeStatusName = auditInstanceDetailsEntity.AuditOutcomeStatusName;
                auditInstanceDetailsDtoFromLocal.AuditInstanceRatingComment = auditInstanceDetailsEntity.AuditInstanceRatingComment;
                auditInstanceDetailsDtoFromLocal.AuditFunctionalityTypeDescription = auditInstanceDetailsEntity.AuditFunctionalityTypeDescription;
                auditInstanceDetailsDtoFromLocal.PdfType = auditInstanceDetailsEntity.PdfType;
                auditInstanceDetailsDtoFromLocal.ResidentId = auditInstanceDetailsEntity.ResidentId;
                auditInstanceDetailsDtoFromLocal.EmployeeId = auditInstanceDetailsEntity.EmployeeId;
                auditInstanceDetailsDtoFromLocal.EmployeeFullName = auditInstanceDetailsEntity.EmployeeFullName;
                auditInstanceDetailsDtoFromLocal.RequiresResident = auditInstanceDetailsEntity.RequiresResident;
                auditInstanceDetailsDtoFromLocal.RequiresEmployee = auditInstanceDetailsEntity.RequiresEmployee;
                auditInstanceDetailsDtoFromLocal.RequiresRoom = auditInstanceDetailsEntity.RequiresRoom;
                auditInstanceDetailsDtoFromLocal.StateId = auditInstanceDetailsEntity.StateId;
                auditInstanceDetailsDtoFromLocal.StateName = auditInstanceDetailsEntity.StateName;
                auditInstanceDetailsDtoFromLocal.StateKey = auditInstanceDetailsEntity.StateKey;
                auditInstanceDetailsDtoFromLocal.IsEditable = auditInstanceDetailsEntity.IsEditable;
                auditInstanceDetailsDtoFromLocal.RoomId = auditInstanceDetailsEntity.RoomId;
                auditInstanceDetailsDtoFromLocal.RoomNumber = auditInstanceDetailsEntity.RoomNumber;
                auditInstanceDetailsDtoFromLocal.MattressTypeId = auditInstanceDetailsEntity.MattressTypeId;
                auditInstanceDetailsDtoFromLocal.MattressTypeName = auditInstanceDetailsEntity.MattressTypeName;
                auditInstanceDetailsDtoFromLocal.Sections = new List<SectionDto>();
                auditInstanceDetailsDtoFromLocal.AuditInstanceGuid = auditInstanceGuid;
                auditInstanceDetailsDtoFromLocal.RequiresDate = auditInstanceDetailsEntity.RequiresDate;
                auditInstanceDetailsDtoFromLocal.AuditMonth = auditInstanceDetailsEntity.AuditMonth;
                auditInstanceDetailsDtoFromLocal.AuditFromDate = auditFromDate;
                auditInstanceDetailsDtoFromLocal.AuditToDate = auditToDate;
                // Sections belong to the instance through AuditInstanceGuid, not through the
                // numeric Id.
                var sectionsListInLocal = await LocalDatabaseService.Instance.AuditSectionsTable.Where(x => x.AuditInstanceGuid == auditInstanceGuid).ToListAsync();
                List<SectionDto> sectionsListTemp = new List<SectionDto>();
                if (sectionsListInLocal != null && sectionsListInLocal.Count > 0)
                {
                    for (int k = 0; k < sectionsListInLocal.Count; k++)
                    {
                        // Each stored section is copied into a SectionDto by a JSON round trip.
                        // Properties whose names match are copied, and entity fields with no
                        // matching DTO property are ignored by Newtonsoft's default settings.
                        var value = JsonConvert.SerializeObject(sectionsListInLocal[k]);
                        SectionDto sectionDto = new SectionDto();
                        sectionDto = JsonConvert.DeserializeObject<SectionDto>(value);
                        sectionsListTemp.Add(sectionDto);
                    }
                }
                // OrderBy is deferred and stable, so sections with equal OrderIndex keep their
                // table order. For example, indexes 2, 1, 2 come out as 1, then the first 2, then
                // the second 2. The sort runs again each time Sections is enumerated.
                auditInstanceDetailsDtoFromLocal.Sections = sectionsListTemp.OrderBy(x => x.OrderIndex);
                // A null ParentQuestionInstanceGuid marks a top-level question. Sub-questions are
                // loaded separately per parent below. When this list is empty, Questions and
                // PendingActionQuestions are left untouched.
                var localQuestionsList = await LocalDatabaseService.Instance.GenericAuditQuestionInstancesTable.Where(x => x.AuditInstanceGuid == auditInstanceGuid && x.ParentQuestionInstanceGuid == null).ToListAsync();
                if (localQuestionsList != null && localQuestionsList.Count > 0)
                {
                    List<QuestionInstanceDetailsDto> questionsList = new List<QuestionInstanceDetailsDto>();
                    int count = 0;
                    while (count < localQuestionsList.Count)
                    {

                        // Same JSON round-trip copy as for sections. The entity's
                        // QuestionInstanceGuid carries over and is used to find the children.
                        var questionValue = JsonConvert.SerializeObject(localQuestionsList[count]);
                        QuestionInstanceDetailsDto question = new QuestionInstanceDetailsDto();
                        question = JsonConvert.DeserializeObject<QuestionInstanceDetailsDto>(questionValue);
                        // Children are matched by parent Guid alone. Only one level is loaded, so
                        // a sub-question's own children never appear in the result.
                        var subQuestionsListInLocal = await LocalDatabaseService.Instance.GenericAuditQuestionInstancesTable.Where(x => x.ParentQuestionInstanceGuid == question.QuestionInstanceGuid).ToListAsync();
                        List<QuestionInstanceDetailsDto> subQuestionsList = new List<QuestionInstanceDetailsDto>();
                        if (subQuestionsListInLocal != null && subQuestionsListInLocal.Count > 0)
                        {
                            int subQuestionCount = 0;
                            while (subQuestionCount < subQuestionsListInLocal.Count)
                            {
                                var subQuestionValue = JsonConvert.SerializeObject(subQuestionsListInLocal[subQuestionCount]);
                                QuestionInstanceDetailsDto subQuestion = new QuestionInstanceDetailsDto();
                                subQuestion = JsonConvert.DeserializeObject<QuestionInstanceDetailsDto>(subQuestionValue);
                                // Each sub-question's answer lists are read with the stored
                                // entity's QuestionInstanceGuid. These are two more awaited
                                // queries per sub-question, so the cost grows with the total
                                // number of questions.
                                subQuestion.SelectedAnswers = await GetQuestionAnswersListFromLocal(subQuestionsListInLocal[subQuestionCount].QuestionInstanceGuid);
                                subQuestion.Answers = await GetSelectedAnswersListFromLocal(subQuestionsListInLocal[subQuestionCount].QuestionInstanceGuid);
                                subQuestionsList.Add(subQuestion);
                                subQuestionCount++;
                            }
                        }
                        // Sub-questions are ordered by OrderIndex with the same stable, deferred
                        // sort used for sections.
                        question.SubQuestions = subQuestionsList.OrderBy(x => x.OrderIndex);
                        // The top-level question's answer lists are filled after its
                        // sub-questions, using the same two helpers and the same Guid-based
                        // lookup.
                        question.SelectedAnswers = await GetQuestionAnswersListFromLocal(localQuestionsList[count].QuestionInstanceGuid);
                        question.Answers = await GetSelectedAnswersListFromLocal(localQuestionsList[count].QuestionInstanceGuid);
                        questionsList.Add(question);
                        count++;
                    }
                    // Questions is exposed sorted. The pending-action scan below walks the
                    // unsorted questionsList, so PendingActionQuestions follows the table's row
                    // order, not OrderIndex.
                    auditInstanceDetailsDtoFromLocal.Questions = questionsList.OrderBy(x => x.OrderIndex);
                    List<QuestionInstanceDetailsDto> pendingActionQuesList = new List<QuestionInstanceDetailsDto>();
                    foreach (var item in questionsList)
                    {
                        // A question counts as pending when any selected answer has the exact
                        // description "No" and ActionCreated is false. For example, selected
                        // answers "No" with ActionCreated true, and "Yes", do not qualify. Only
                        // top-level questions are checked, so a sub-question answered "No" never
                        // adds its parent or itself.
                        var value = item.SelectedAnswers.Where(x => x.AnswerDescription == "No" && x.ActionCreated == false).FirstOrDefault();
                        if (value != null)
                        {
                            pendingActionQuesList.Add(item);
                        }
                    }
                    auditInstanceDetailsDtoFromLocal.PendingActionQuestions = pendingActionQuesList;
                }
                // Whenever the instance row exists, ActionQuestions is always set to an empty
                // list, whether or not any questions were found.
                auditInstanceDetailsDtoFromLocal.ActionQuestions = new List<QuestionInstanceDetailsDto>();
            }
            return auditInstanceDetailsDtoFromLocal;
        }
    }
}
