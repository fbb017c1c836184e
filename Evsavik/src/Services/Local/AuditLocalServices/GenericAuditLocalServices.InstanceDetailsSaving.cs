/*
 * Copies one audit instance received as a DTO into the local database: its header row, its
 * sections, its questions with their sub-questions, and, through LoadAnswersInLocal and
 * LoadSelectedAnswers, each question's answers and selected answers. Which path runs depends on
 * whether an overview row already exists for the instance Id. With one, the method may stop early
 * on a matching UpdatedOn or a set IsAuditInstanceUpdated flag; otherwise it maps by a JSON round
 * trip and writes sections and questions in batches. Without one, it builds every row field by
 * field under a freshly generated AuditInstanceGuid and writes each question as soon as it is
 * built. Locally generated guid strings link the rows: AuditInstanceGuid ties sections and
 * questions to the header, and ParentQuestionInstanceGuid ties a sub-question to its parent.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Evsavik.Dal;
using Evsavik.Dal.Entities.Audits;
using Evsavik.Dtos.Audits;
using Evsavik.Helpers;
using Newtonsoft.Json;

namespace Evsavik.Services.Local.AuditLocalServices
{
    public partial class GenericAuditLocalServices
    {
        /// <summary>
        /// Returns a Task that completes normally whether or not storing succeeded, because every
        /// exception is caught and logged below, so a caller cannot tell a failed load from a
        /// finished one. Only the path with an existing overview row stores sections; the other
        /// path writes the header and questions only.
        /// </summary>
        public async Task LoadAuditInstaceDetailsToLocal(AuditInstanceDetailsDto auditInstanceDetails)
        {
            // Everything, including the Convert.ToDateTime parsing and every database call, runs
            // inside this try, so a parse or storage exception ends the load at that point and
            // lands in the catch at the bottom with whatever rows were already written left in
            // place.
            try
            {
                LoggingManager.Enter(nameof(LoadAuditInstaceDetailsToLocal));

                // A null DTO writes nothing; the method just logs entry and exit.
                if (auditInstanceDetails != null)
                {
                    LoggingManager.Info("Loading Audit Instance Details");

                    // The overview row is matched by AuditInstanceId against the DTO's Id, and it
                    // decides both the path taken and, on the first path, the AuditInstanceGuid
                    // that every stored row for this instance will carry.
                    var auditInstanceOverView = await LocalDatabaseService.Instance.GenericAuditInstanceOverViewTable
                        .Where(x => x.AuditInstanceId == auditInstanceDetails.Id)
                        .FirstOrDefaultAsync();
                    if (auditInstanceOverView != null)
                    {
                        // The stored header is looked up by Id only to compare timestamps; its
                        // other fields are not read, because the header is rebuilt wholly from the
                        // DTO further down.
                        var auditInstanceDetailsInLocal = await LocalDatabaseService.Instance.GenericAuditInstanceDetailsTable
                            .Where(x => x.Id == auditInstanceDetails.Id)
                            .FirstOrDefaultAsync();
                        if (auditInstanceDetailsInLocal != null)
                        {
                            // Skips the whole load when the stored UpdatedOnString and the
                            // incoming UpdatedOn convert to the same DateTime. If the DTO has no
                            // UpdatedOn or the stored string is blank, nothing is skipped and
                            // everything is rewritten. The string is produced by ToString at the
                            // assignment below and read back with Convert.ToDateTime, both using
                            // the current culture. An unparseable stored string throws and goes to
                            // the catch. Returning here also skips the exit log.
                            if (auditInstanceDetails.UpdatedOn != null && !string.IsNullOrWhiteSpace(auditInstanceDetailsInLocal.UpdatedOnString) && Convert.ToDateTime(auditInstanceDetailsInLocal.UpdatedOnString) == Convert.ToDateTime(auditInstanceDetails.UpdatedOn))
                                return;
                        }

                        // When the overview row's IsAuditInstanceUpdated flag is set, the incoming
                        // data is ignored entirely: no header, section or question is written and
                        // the method falls through to the exit log.
                        if (!auditInstanceOverView.IsAuditInstanceUpdated)
                        {
                            // Serializing the DTO and deserializing it as the entity copies every
                            // property whose JSON name exists on both types; Newtonsoft ignores
                            // members the entity lacks by default, so only same-named fields carry
                            // over and the rest are set by hand below.
                            var jsonStr = JsonConvert.SerializeObject(auditInstanceDetails);
                            var auditInstanceDetailEntity = new AuditInstanceDetailsEntity();
                            auditInstanceDetailEntity = JsonConvert.DeserializeObject<AuditInstanceDetailsEntity>(jsonStr);
                            // The guid comes from the overview row rather than being generated, so
                            // the header, the overview and every section and question written
                            // below share one AuditInstanceGuid across repeated loads.
                            auditInstanceDetailEntity.AuditInstanceGuid = auditInstanceOverView.AuditInstanceGuid;
                            // ServiceUserId has no same-named property on the entity, so the JSON
                            // copy cannot fill ResidentId and it is assigned here.
                            auditInstanceDetailEntity.ResidentId = auditInstanceDetails.ServiceUserId;
                            auditInstanceDetailEntity.UpdatedOn = auditInstanceDetails.UpdatedOn;
                            // UpdatedOnString is what the timestamp check above reads on the next
                            // call; when the DTO has no UpdatedOn it is left as the JSON copy
                            // produced it, and a blank value there makes the next call reload
                            // rather than skip.
                            if (auditInstanceDetails.UpdatedOn != null)
                                auditInstanceDetailEntity.UpdatedOnString = auditInstanceDetails.UpdatedOn != null ? auditInstanceDetails.UpdatedOn.ToString() : null;
                            // The header is written before any section or question, and on its own
                            // rather than in a batch.
                            await LocalDatabaseService.Instance.InsertOrReplaceAsync(auditInstanceDetailEntity);
                            LoggingManager.Info("Loaded Audit Instance Details");

                            // Sections are stored next, then questions; the two blocks read
                            // nothing from each other, so their order only affects which rows
                            // exist if one block throws.
                            LoggingManager.Info("Loading Questions Audit Instance");
                            //Sections
                            LoggingManager.Info("Load Audit Sections In Local");
                            if (auditInstanceDetails.Sections != null)
                            {
                                // Section entities are gathered in this list and written together
                                // after the loop, so no section row changes until every section
                                // has been mapped.
                                var sectionsEntities = new System.Collections.Generic.List<SectionsEntity>();
                                foreach (var section in auditInstanceDetails.Sections)
                                {
                                    // Matches on both section Id and AuditInstanceGuid, so the
                                    // same section Id under a different audit instance is treated
                                    // as a separate row with its own SectionGuid.
                                    var sectionDetailsInLocal = await LocalDatabaseService.Instance.AuditSectionsTable
                                        .Where(x => x.Id == section.Id && x.AuditInstanceGuid == auditInstanceOverView.AuditInstanceGuid)
                                        .FirstOrDefaultAsync();
                                    // A section not yet stored gets a new SectionGuid; all other
                                    // fields come from the JSON copy of the DTO section, with
                                    // AuditInstanceGuid linking it to this instance.
                                    if (sectionDetailsInLocal == null)
                                    {
                                        var sectionJsonStr = JsonConvert.SerializeObject(section);
                                        var newSectionEntity = new SectionsEntity();
                                        newSectionEntity = JsonConvert.DeserializeObject<SectionsEntity>(sectionJsonStr);
                                        newSectionEntity.SectionGuid = Guid.NewGuid().ToString();
                                        newSectionEntity.AuditInstanceGuid = auditInstanceOverView.AuditInstanceGuid;
                                        sectionsEntities.Add(newSectionEntity);
                                    }
                                    else
                                    {
                                        // An existing section is rebuilt from the incoming data
                                        // but keeps the SectionGuid of the stored row, so writing
                                        // it replaces that row's contents while the guid stays
                                        // stable. The Id assignment restates the value the lookup
                                        // already matched on.
                                        var sectionJsonStr = JsonConvert.SerializeObject(section);
                                        var exisitngSectionEntity = new SectionsEntity();
                                        exisitngSectionEntity = JsonConvert.DeserializeObject<SectionsEntity>(sectionJsonStr);
                                        exisitngSectionEntity.SectionGuid = sectionDetailsInLocal.SectionGuid;
                                        exisitngSectionEntity.Id = sectionDetailsInLocal.Id;
                                        exisitngSectionEntity.AuditInstanceGuid = auditInstanceOverView.AuditInstanceGuid;
                                        sectionsEntities.Add(exisitngSectionEntity);
                                    }
                                }
                                // One call writes every mapped section; sections the DTO no longer
                                // lists are not touched here.
                                await LocalDatabaseService.Instance.InsertOrReplaceAllAsync(sectionsEntities);
                            }

                            //Questions
                            if(auditInstanceDetails.Questions != null)
                            {
                                // Questions and their sub-questions are collected into this one
                                // list in the order they are handled, each top-level question
                                // followed by its sub-questions, and written together after the
                                // loop.
                                var questionInstanceDetailsEntities = new System.Collections.Generic.List<QuestionInstanceDetailsEntity>();
                                foreach (var question in auditInstanceDetails.Questions)
                                {
                                    // Unlike the section lookup, this matches the
                                    // question-instance table on Id alone, so a stored row with
                                    // this Id under any audit instance supplies the guid reused
                                    // below.
                                    var questionDetailsInLocal = await LocalDatabaseService.Instance.GenericAuditQuestionInstancesTable
                                            .Where(x => x.Id == question.Id)
                                            .FirstOrDefaultAsync();
                                    // A question with no stored instance row gets a new
                                    // QuestionInstanceGuid; top-level questions always have a null
                                    // ParentQuestionInstanceGuid.
                                    if (questionDetailsInLocal == null)
                                    {
                                        var questionJsonStr = JsonConvert.SerializeObject(question);
                                        var questionEntity = new QuestionInstanceDetailsEntity();
                                        questionEntity = JsonConvert.DeserializeObject<QuestionInstanceDetailsEntity>(questionJsonStr);
                                        questionEntity.QuestionInstanceGuid = Guid.NewGuid().ToString();
                                        questionEntity.AuditInstanceGuid = auditInstanceOverView.AuditInstanceGuid;
                                        questionEntity.ParentQuestionInstanceGuid = null;
                                        // A second table, GenericAuditQuestionsTable, is read by
                                        // the same Id only to borrow its AnswerScoreString; when
                                        // that row is missing or the string is blank,
                                        // AnswerScoresString keeps whatever the JSON copy
                                        // produced.
                                        var questionDetailsInLocalTble = await LocalDatabaseService.Instance.GenericAuditQuestionsTable
                                            .Where(x => x.Id == question.Id)
                                            .FirstOrDefaultAsync();
                                        if (questionDetailsInLocalTble != null && !string.IsNullOrWhiteSpace(questionDetailsInLocalTble.AnswerScoreString))
                                        {
                                            questionEntity.AnswerScoresString = questionDetailsInLocalTble.AnswerScoreString;
                                        }
                                        // The question entity is only added to the list here; its
                                        // row is written in the batch after the loop, which means
                                        // the answer and selected-answer loads below run before
                                        // the question row itself is stored.
                                        questionInstanceDetailsEntities.Add(questionEntity);

                                        //For SubQuestions
                                        if (question.SubQuestions != null)
                                        {
                                            // Each sub-question is handled on its own: it is
                                            // found, mapped, given the score string, listed, and
                                            // has its answers loaded before the next sub-question
                                            // starts.
                                            foreach (var subQuestion in question.SubQuestions)
                                            {
                                                // Sub-questions are looked up in the same
                                                // question-instance table as top-level questions,
                                                // again by Id alone.
                                                var subQuestionDetailsInLocal = await LocalDatabaseService.Instance.GenericAuditQuestionInstancesTable
                                                    .Where(x => x.Id == subQuestion.Id)
                                                    .FirstOrDefaultAsync();
                                                if (subQuestionDetailsInLocal == null)
                                                {
                                                    var subQuestionJsonStr = JsonConvert.SerializeObject(subQuestion);
                                                    var subQuestionEntity = new QuestionInstanceDetailsEntity();
                                                    subQuestionEntity = JsonConvert.DeserializeObject<QuestionInstanceDetailsEntity>(subQuestionJsonStr);
                                                    subQuestionEntity.QuestionInstanceGuid = Guid.NewGuid().ToString();
                                                    subQuestionEntity.AuditInstanceGuid = auditInstanceOverView.AuditInstanceGuid;
                                                    // A newly seen sub-question is linked to the parent
                                                    // entity built just above, whose guid was itself
                                                    // generated a few lines earlier, so parent and child
                                                    // both get fresh guids in the same pass.
                                                    subQuestionEntity.ParentQuestionInstanceGuid = questionEntity.QuestionInstanceGuid;
                                                    var subQuestionDetailsInLocalTable = await LocalDatabaseService.Instance.GenericAuditQuestionsTable
                                                        .Where(x => x.Id == subQuestion.Id)
                                                        .FirstOrDefaultAsync();
                                                    // Same score copy as for the parent: a non-blank
                                                    // AnswerScoreString on the matching
                                                    // GenericAuditQuestionsTable row overrides the JSON
                                                    // value, otherwise the JSON value stays.
                                                    if (subQuestionDetailsInLocalTable != null)
                                                    {
                                                        if (!string.IsNullOrWhiteSpace(subQuestionDetailsInLocalTable.AnswerScoreString))
                                                        {
                                                            subQuestionEntity.AnswerScoresString = subQuestionDetailsInLocalTable.AnswerScoreString;
                                                        }
                                                    }
                                                    questionInstanceDetailsEntities.Add(subQuestionEntity);
                                                    // Answers and selected answers are loaded right away
                                                    // for this sub-question, receiving the entity with
                                                    // its guids already set and the instance's
                                                    // GenericAuditTypeId; these calls write before the
                                                    // batch write of the questions themselves.
                                                    await LoadAnswersInLocal(subQuestion.Answers, subQuestionEntity);
                                                    await LoadSelectedAnswers(subQuestion.SelectedAnswers, subQuestionEntity, auditInstanceDetails.GenericAuditTypeId);
                                                }
                                                else
                                                {
                                                    var subQuestionJsonStr = JsonConvert.SerializeObject(subQuestion);
                                                    var subQuestionEntity = new QuestionInstanceDetailsEntity();
                                                    subQuestionEntity = JsonConvert.DeserializeObject<QuestionInstanceDetailsEntity>(subQuestionJsonStr);
                                                    // An existing sub-question keeps both its stored
                                                    // QuestionInstanceGuid and its stored
                                                    // ParentQuestionInstanceGuid, so its parent link is
                                                    // taken from the stored row rather than from the
                                                    // question currently being processed.
                                                    subQuestionEntity.QuestionInstanceGuid = subQuestionDetailsInLocal.QuestionInstanceGuid;
                                                    subQuestionEntity.AuditInstanceGuid = auditInstanceOverView.AuditInstanceGuid;
                                                    subQuestionEntity.ParentQuestionInstanceGuid = subQuestionDetailsInLocal.ParentQuestionInstanceGuid;
                                                    var subQuestionDetailsInLocalTable = await LocalDatabaseService.Instance.GenericAuditQuestionsTable
                                                        .Where(x => x.Id == subQuestion.Id)
                                                        .FirstOrDefaultAsync();
                                                    if (subQuestionDetailsInLocalTable != null)
                                                    {
                                                        if (!string.IsNullOrWhiteSpace(subQuestionDetailsInLocalTable.AnswerScoreString))
                                                        {
                                                            subQuestionEntity.AnswerScoresString = subQuestionDetailsInLocalTable.AnswerScoreString;
                                                        }
                                                    }
                                                    // From here on the existing-sub-question path
                                                    // matches the new one: listed for the batch, then
                                                    // answers and selected answers loaded.
                                                    questionInstanceDetailsEntities.Add(subQuestionEntity);
                                                    await LoadAnswersInLocal(subQuestion.Answers, subQuestionEntity);
                                                    await LoadSelectedAnswers(subQuestion.SelectedAnswers, subQuestionEntity, auditInstanceDetails.GenericAuditTypeId);
                                                }
                                            }
                                        }

                                        //Answers
                                        await LoadAnswersInLocal(question.Answers, questionEntity);
                                        // Together with the answers call just above, the top-level
                                        // question's own answers are loaded only after every
                                        // sub-question has been handled.
                                        await LoadSelectedAnswers(question.SelectedAnswers, questionEntity, auditInstanceDetails.GenericAuditTypeId);
                                    }
                                    else
                                    {
                                        // An already stored question follows the same steps as a
                                        // new one except that it reuses the stored
                                        // QuestionInstanceGuid, so the batch write replaces that
                                        // row; the parent guid is still forced to null because
                                        // this is a top-level question.
                                        var questionJsonStr = JsonConvert.SerializeObject(question);
                                        var questionEntity = new QuestionInstanceDetailsEntity();
                                        questionEntity = JsonConvert.DeserializeObject<QuestionInstanceDetailsEntity>(questionJsonStr);
                                        questionEntity.QuestionInstanceGuid = questionDetailsInLocal.QuestionInstanceGuid;
                                        questionEntity.AuditInstanceGuid = auditInstanceOverView.AuditInstanceGuid;
                                        questionEntity.ParentQuestionInstanceGuid = null;
                                        // Score lookup identical to the new-question path: the
                                        // GenericAuditQuestionsTable row with the same Id supplies
                                        // AnswerScoreString when it is non-blank.
                                        var questionDetailsInLocalTble = await LocalDatabaseService.Instance.GenericAuditQuestionsTable
                                            .Where(x => x.Id == question.Id)
                                            .FirstOrDefaultAsync();
                                        if (questionDetailsInLocalTble != null && !string.IsNullOrWhiteSpace(questionDetailsInLocalTble.AnswerScoreString))
                                        {
                                            questionEntity.AnswerScoresString = questionDetailsInLocalTble.AnswerScoreString;
                                        }
                                        // Listed before its sub-questions, so in the batch each
                                        // parent precedes its children.
                                        questionInstanceDetailsEntities.Add(questionEntity);

                                        //For SubQuestions
                                        if (question.SubQuestions != null)
                                        {
                                            // Sub-question handling under an existing parent
                                            // repeats the loop above; the only difference in
                                            // effect is that a new child is linked to the parent's
                                            // reused guid instead of a fresh one.
                                            foreach (var subQuestion in question.SubQuestions)
                                            {
                                                var subQuestionDetailsInLocal = await LocalDatabaseService.Instance.GenericAuditQuestionInstancesTable
                                                    .Where(x => x.Id == subQuestion.Id)
                                                    .FirstOrDefaultAsync();
                                                if (subQuestionDetailsInLocal == null)
                                                {
                                                    var subQuestionJsonStr = JsonConvert.SerializeObject(subQuestion);
                                                    var subQuestionEntity = new QuestionInstanceDetailsEntity();
                                                    subQuestionEntity = JsonConvert.DeserializeObject<QuestionInstanceDetailsEntity>(subQuestionJsonStr);
                                                    subQuestionEntity.QuestionInstanceGuid = Guid.NewGuid().ToString();
                                                    subQuestionEntity.AuditInstanceGuid = auditInstanceOverView.AuditInstanceGuid;
                                                    // Here questionEntity carries the stored guid of the
                                                    // parent, so a sub-question appearing for the first
                                                    // time attaches to the parent row already on the
                                                    // device.
                                                    subQuestionEntity.ParentQuestionInstanceGuid = questionEntity.QuestionInstanceGuid;
                                                    var subQuestionDetailsInLocalTable = await LocalDatabaseService.Instance.GenericAuditQuestionsTable
                                                        .Where(x => x.Id == subQuestion.Id)
                                                        .FirstOrDefaultAsync();
                                                    if (subQuestionDetailsInLocalTable != null && !string.IsNullOrWhiteSpace(subQuestionDetailsInLocalTable.AnswerScoreString))
                                                    {
                                                        subQuestionEntity.AnswerScoresString = subQuestionDetailsInLocalTable.AnswerScoreString;
                                                    }
                                                    questionInstanceDetailsEntities.Add(subQuestionEntity);
                                                    await LoadAnswersInLocal(subQuestion.Answers, subQuestionEntity);
                                                    await LoadSelectedAnswers(subQuestion.SelectedAnswers, subQuestionEntity, auditInstanceDetails.GenericAuditTypeId);
                                                }
                                                else
                                                {
                                                    var subQuestionJsonStr = JsonConvert.SerializeObject(subQuestion);
                                                    var subQuestionEntity = new QuestionInstanceDetailsEntity();
                                                    subQuestionEntity = JsonConvert.DeserializeObject<QuestionInstanceDetailsEntity>(subQuestionJsonStr);
                                                    // As in the loop above, an existing sub-question
                                                    // keeps the guid and parent guid recorded on its
                                                    // stored row.
                                                    subQuestionEntity.QuestionInstanceGuid = subQuestionDetailsInLocal.QuestionInstanceGuid;
                                                    subQuestionEntity.AuditInstanceGuid = auditInstanceOverView.AuditInstanceGuid;
                                                    subQuestionEntity.ParentQuestionInstanceGuid = subQuestionDetailsInLocal.ParentQuestionInstanceGuid;
                                                    var subQuestionDetailsInLocalTable = await LocalDatabaseService.Instance.GenericAuditQuestionsTable
                                                        .Where(x => x.Id == subQuestion.Id)
                                                        .FirstOrDefaultAsync();
                                                    if (subQuestionDetailsInLocalTable != null && !string.IsNullOrWhiteSpace(subQuestionDetailsInLocalTable.AnswerScoreString))
                                                    {
                                                        subQuestionEntity.AnswerScoresString = subQuestionDetailsInLocalTable.AnswerScoreString;
                                                    }
                                                    questionInstanceDetailsEntities.Add(subQuestionEntity);
                                                    // Answers and selected answers for the sub-question
                                                    // load immediately, ahead of the batch write.
                                                    await LoadAnswersInLocal(subQuestion.Answers, subQuestionEntity);
                                                    await LoadSelectedAnswers(subQuestion.SelectedAnswers, subQuestionEntity, auditInstanceDetails.GenericAuditTypeId);
                                                }
                                            }
                                        }

                                        //Answers
                                        await LoadAnswersInLocal(question.Answers, questionEntity);
                                        // The parent's answers and selected answers follow after
                                        // all its sub-questions, matching the order used for new
                                        // questions.
                                        await LoadSelectedAnswers(question.SelectedAnswers, questionEntity, auditInstanceDetails.GenericAuditTypeId);
                                    }
                                }
                                // One call writes every question and sub-question gathered above,
                                // in list order; question-instance rows whose Id the DTO does not
                                // list are left as they are.
                                await LocalDatabaseService.Instance.InsertOrReplaceAllAsync(questionInstanceDetailsEntities);
                            }
                            LoggingManager.Info("Loading Questions Audit Instance");
                        }
                    }
                    else
                    {
                        // Without an overview row a brand-new AuditInstanceGuid is generated, and
                        // the header is built field by field rather than by JSON copy. UpdatedOn
                        // and UpdatedOnString are not set on this path, and no overview row is
                        // written, so a later call for the same Id takes this path again and
                        // generates another guid. ServiceUserId again maps to ResidentId, and the
                        // two audit range dates are stored as their ToString text.
                        var auditInstanceDetailEntity = new AuditInstanceDetailsEntity
                        {
                            AuditInstanceGuid = Guid.NewGuid().ToString(),
                            Id = auditInstanceDetails.Id,
                            HomeId = auditInstanceDetails.HomeId,
                            HomeName = auditInstanceDetails.HomeName,
                            Frequency = auditInstanceDetails.Frequency,
                            CreatedByEmployeeId = auditInstanceDetails.CreatedByEmployeeId,
                            CreatedBy = auditInstanceDetails.CreatedBy,
                            CreatedDate = auditInstanceDetails.CreatedDate,
                            SubmittedDate = auditInstanceDetails.SubmittedDate,
                            GenericAuditTypeId = auditInstanceDetails.GenericAuditTypeId,
                            GenericAuditTypeName = auditInstanceDetails.GenericAuditTypeName,
                            IsActive = auditInstanceDetails.IsActive,
                            AuditDate = auditInstanceDetails.AuditDate,
                            AuditFromDate = auditInstanceDetails.AuditFromDate.ToString(),
                            AuditToDate = auditInstanceDetails.AuditToDate.ToString(),
                            AuditedByEmployeeId = auditInstanceDetails.AuditedByEmployeeId,
                            AuditInstanceStatusId = auditInstanceDetails.AuditInstanceStatusId,
                            AuditInstanceStatusName = auditInstanceDetails.AuditInstanceStatusName,
                            AuditOutcomeStatusId = auditInstanceDetails.AuditOutcomeStatusId,
                            AuditOutcomeStatusName = auditInstanceDetails.AuditOutcomeStatusName,
                            AuditInstanceRatingComment = auditInstanceDetails.AuditInstanceRatingComment,
                            AuditFunctionalityTypeDescription = auditInstanceDetails.AuditFunctionalityTypeDescription,
                            PdfType = auditInstanceDetails.PdfType,
                            ResidentId = auditInstanceDetails.ServiceUserId,
                            EmployeeId = auditInstanceDetails.EmployeeId,
                            EmployeeFullName = auditInstanceDetails.EmployeeFullName,
                            RequiresResident = auditInstanceDetails.RequiresResident,
                            RequiresEmployee = auditInstanceDetails.RequiresEmployee,
                            RequiresRoom = auditInstanceDetails.RequiresRoom,
                            StateId = auditInstanceDetails.StateId,
                            StateName = auditInstanceDetails.StateName,
                            StateKey = auditInstanceDetails.StateKey,
                            IsEditable = auditInstanceDetails.IsEditable,
                            RoomId = auditInstanceDetails.RoomId,
                            RoomNumber = auditInstanceDetails.RoomNumber,
                            MattressTypeId = auditInstanceDetails.MattressTypeId,
                            MattressTypeName = auditInstanceDetails.MattressTypeName,
                            IsNewEmployee = auditInstanceDetails.IsNewEmployee,
                            AuditMonth = auditInstanceDetails.AuditMonth,
                            RequiresDate = auditInstanceDetails.RequiresDate,
                            IsAccessible = auditInstanceDetails.IsAccessible,
                            HideCQCRating = auditInstanceDetails.HideCQCRating,
                            ShowKloes = auditInstanceDetails.ShowKloes,
                            HideRisksOrHazards = auditInstanceDetails.HideRisksOrHazards,
                        };
                        // The header is written at once; the IsAuditInstanceUpdated check of the
                        // other path does not apply here because there is no overview row to read
                        // it from.
                        await LocalDatabaseService.Instance.InsertOrReplaceAsync(auditInstanceDetailEntity);
                        LoggingManager.Info("Loaded Audit Instance Details");

                        // This path stores no sections; it goes straight from the header to the
                        // questions.
                        LoggingManager.Info("Loading Questions Audit Instance");
                        if (auditInstanceDetails.Questions != null)
                        {
                            foreach (var question in auditInstanceDetails.Questions)
                            {
                                // Here the lookup matches both Id and the QuestionInstanceGuid
                                // carried on the DTO question, so a stored row is reused only when
                                // the incoming guid equals the stored one; otherwise a new row
                                // with a new guid is created.
                                var questionDetailsInLocal = await LocalDatabaseService.Instance.GenericAuditQuestionInstancesTable
                                            .Where(x => x.Id == question.Id && x.QuestionInstanceGuid == question.QuestionInstanceGuid)
                                            .FirstOrDefaultAsync();
                                if (questionDetailsInLocal == null)
                                {
                                    // Fields are copied one by one, so any property not listed
                                    // here stays at its default on the stored row. No
                                    // AnswerScoresString is set on this path, since
                                    // GenericAuditQuestionsTable is not consulted. The
                                    // AuditInstanceGuid is the one just generated for the header.
                                    var questionEntity = new QuestionInstanceDetailsEntity
                                    {
                                        QuestionInstanceGuid = Guid.NewGuid().ToString(),
                                        AuditInstanceGuid = auditInstanceDetailEntity.AuditInstanceGuid,
                                        Id = question.Id,
                                        QuestionInstanceCustomId = question.QuestionInstanceCustomId,
                                        AnswerTypeDescription = question.AnswerTypeDescription,
                                        AnswerType = question.AnswerType,
                                        AuditInstanceId = question.AuditInstanceId,
                                        QuestionTypeId = question.QuestionTypeId,
                                        QuestionHeading = question.QuestionHeading,
                                        Question = question.Question,
                                        IsAnswerRequired = question.IsAnswerRequired,
                                        QuestionInstanceStatusId = question.QuestionInstanceStatusId,
                                        QuestionInstanceStatusDescription = question.QuestionInstanceStatusDescription,
                                        ParentId = question.ParentId,
                                        ParentQuestionInstanceGuid = null,
                                        HasComment = question.HasComment,
                                        QuestionComment = question.QuestionComment,
                                        InfectionControlQuestionTypeId = question.InfectionControlQuestionTypeId,
                                        SectionId = question.SectionId,
                                        RequiresDateAudited = question.RequiresDateAudited,
                                        AuditedDate = question.AuditedDate,
                                        DefinitionOrTerms = question.DefinitionOrTerms,
                                        MattressTypeId = question.MattressTypeId,
                                        RoomId = question.RoomId,
                                        RoomNumber = question.RoomNumber,
                                        MattressTypeName = question.MattressTypeName,
                                        SelectedMattressTypeId = question.SelectedMattressTypeId,
                                        AnswerSetId = question.AnswerSetId,
                                        RoleIds = question.RoleIds,
                                        IsAccessible = question.IsAccessible,
                                        IsDisabled = question.IsDisabled,
                                        OrderIndex = question.OrderIndex,
                                    };
                                    // Unlike the batched path, each question is written as soon as
                                    // it is built, before its sub-questions and answers.
                                    await LocalDatabaseService.Instance.InsertOrReplaceAsync(questionEntity);
                                    //For SubQuestions
                                    if (question.SubQuestions != null)
                                    {
                                        foreach (var subQuestion in question.SubQuestions)
                                        {
                                            // Sub-questions are matched on Id alone, without the
                                            // guid check used for their parent, so any stored
                                            // instance row with this Id is reused.
                                            var subQuestionDetailsInLocal = await LocalDatabaseService.Instance.GenericAuditQuestionInstancesTable
                                                    .Where(x => x.Id == subQuestion.Id)
                                                    .FirstOrDefaultAsync();
                                            if (subQuestionDetailsInLocal == null)
                                            {
                                                // A new sub-question gets its own fresh guid and
                                                // points at the parent entity built just above
                                                // through ParentQuestionInstanceGuid.
                                                var subQuestionEntity = new QuestionInstanceDetailsEntity
                                                {
                                                    QuestionInstanceGuid = Guid.NewGuid().ToString(),
                                                    AuditInstanceGuid = auditInstanceDetailEntity.AuditInstanceGuid,
                                                    Id = subQuestion.Id,
                                                    QuestionInstanceCustomId = subQuestion.QuestionInstanceCustomId,
                                                    AnswerTypeDescription = subQuestion.AnswerTypeDescription,
                                                    AnswerType = subQuestion.AnswerType,
                                                    AuditInstanceId = subQuestion.AuditInstanceId,
                                                    QuestionTypeId = subQuestion.QuestionTypeId,
                                                    QuestionHeading = subQuestion.QuestionHeading,
                                                    Question = subQuestion.Question,
                                                    IsAnswerRequired = subQuestion.IsAnswerRequired,
                                                    QuestionInstanceStatusId = subQuestion.QuestionInstanceStatusId,
                                                    QuestionInstanceStatusDescription = subQuestion.QuestionInstanceStatusDescription,
                                                    ParentId = subQuestion.ParentId,
                                                    ParentQuestionInstanceGuid = questionEntity.QuestionInstanceGuid,
                                                    HasComment = subQuestion.HasComment,
                                                    QuestionComment = subQuestion.QuestionComment,
                                                    InfectionControlQuestionTypeId = subQuestion.InfectionControlQuestionTypeId,
                                                    SectionId = subQuestion.SectionId,
                                                    RequiresDateAudited = subQuestion.RequiresDateAudited,
                                                    AuditedDate = subQuestion.AuditedDate,
                                                    DefinitionOrTerms = subQuestion.DefinitionOrTerms,
                                                    MattressTypeId = subQuestion.MattressTypeId,
                                                    RoomId = subQuestion.RoomId,
                                                    RoomNumber = subQuestion.RoomNumber,
                                                    MattressTypeName = subQuestion.MattressTypeName,
                                                    SelectedMattressTypeId = subQuestion.SelectedMattressTypeId,
                                                    AnswerSetId = subQuestion.AnswerSetId,
                                                    RoleIds = subQuestion.RoleIds,
                                                    IsAccessible = subQuestion.IsAccessible,
                                                    IsDisabled = subQuestion.IsDisabled,
                                                    OrderIndex = subQuestion.OrderIndex
                                                };
                                                // Written immediately, then its answers and selected
                                                // answers are loaded with the entity whose guids
                                                // were just set.
                                                await LocalDatabaseService.Instance.InsertOrReplaceAsync(subQuestionEntity);
                                                await LoadAnswersInLocal(subQuestion.Answers, subQuestionEntity);
                                                await LoadSelectedAnswers(subQuestion.SelectedAnswers, subQuestionEntity, auditInstanceDetails.GenericAuditTypeId);
                                            }
                                            else
                                            {
                                                // An existing sub-question reuses the stored guid
                                                // and stored parent guid, but its AuditInstanceGuid
                                                // is overwritten with the newly generated header
                                                // guid, so the stored row is moved under the new
                                                // header.
                                                var subQuestionEntity = new QuestionInstanceDetailsEntity
                                                {
                                                    QuestionInstanceGuid = subQuestionDetailsInLocal.QuestionInstanceGuid,
                                                    AuditInstanceGuid = auditInstanceDetailEntity.AuditInstanceGuid,
                                                    Id = subQuestion.Id,
                                                    QuestionInstanceCustomId = subQuestion.QuestionInstanceCustomId,
                                                    AnswerTypeDescription = subQuestion.AnswerTypeDescription,
                                                    AnswerType = subQuestion.AnswerType,
                                                    AuditInstanceId = subQuestion.AuditInstanceId,
                                                    QuestionTypeId = subQuestion.QuestionTypeId,
                                                    QuestionHeading = subQuestion.QuestionHeading,
                                                    Question = subQuestion.Question,
                                                    IsAnswerRequired = subQuestion.IsAnswerRequired,
                                                    QuestionInstanceStatusId = subQuestion.QuestionInstanceStatusId,
                                                    QuestionInstanceStatusDescription = subQuestion.QuestionInstanceStatusDescription,
                                                    ParentId = subQuestion.ParentId,
                                                    ParentQuestionInstanceGuid = subQuestionDetailsInLocal.ParentQuestionInstanceGuid,
                                                    HasComment = subQuestion.HasComment,
                                                    QuestionComment = subQuestion.QuestionComment,
                                                    InfectionControlQuestionTypeId = subQuestion.InfectionControlQuestionTypeId,
                                                    SectionId = subQuestion.SectionId,
                                                    RequiresDateAudited = subQuestion.RequiresDateAudited,
                                                    AuditedDate = subQuestion.AuditedDate,
                                                    DefinitionOrTerms = subQuestion.DefinitionOrTerms,
                                                    MattressTypeId = subQuestion.MattressTypeId,
                                                    RoomId = subQuestion.RoomId,
                                                    RoomNumber = subQuestion.RoomNumber,
                                                    MattressTypeName = subQuestion.MattressTypeName,
                                                    SelectedMattressTypeId = subQuestion.SelectedMattressTypeId,
                                                    AnswerSetId = subQuestion.AnswerSetId,
                                                    RoleIds = subQuestion.RoleIds,
                                                    IsAccessible = subQuestion.IsAccessible,
                                                    IsDisabled = subQuestion.IsDisabled,
                                                    OrderIndex = subQuestion.OrderIndex
                                                };
                                                // UpdateAsync is used here because a stored row was
                                                // found; its guid comes from that row, while new
                                                // rows above use InsertOrReplaceAsync.
                                                await LocalDatabaseService.Instance.UpdateAsync(subQuestionEntity);
                                                await LoadAnswersInLocal(subQuestion.Answers, subQuestionEntity);
                                                await LoadSelectedAnswers(subQuestion.SelectedAnswers, subQuestionEntity, auditInstanceDetails.GenericAuditTypeId);
                                            }
                                        }
                                    }
                                    // The top-level question's answers and selected answers load
                                    // after all of its sub-questions.
                                    await LoadAnswersInLocal(question.Answers, questionEntity);
                                    await LoadSelectedAnswers(question.SelectedAnswers, questionEntity, auditInstanceDetails.GenericAuditTypeId);
                                }
                                else
                                {
                                    // An existing question reuses its stored guid but takes the
                                    // newly generated header's AuditInstanceGuid, so after the
                                    // update it belongs to the header written on this call; as a
                                    // top-level question its parent guid is null.
                                    var questionEntity = new QuestionInstanceDetailsEntity
                                    {
                                        QuestionInstanceGuid = questionDetailsInLocal.QuestionInstanceGuid,
                                        AuditInstanceGuid = auditInstanceDetailEntity.AuditInstanceGuid,
                                        Id = question.Id,
                                        QuestionInstanceCustomId = question.QuestionInstanceCustomId,
                                        AnswerTypeDescription = question.AnswerTypeDescription,
                                        AnswerType = question.AnswerType,
                                        AuditInstanceId = question.AuditInstanceId,
                                        QuestionTypeId = question.QuestionTypeId,
                                        QuestionHeading = question.QuestionHeading,
                                        Question = question.Question,
                                        IsAnswerRequired = question.IsAnswerRequired,
                                        QuestionInstanceStatusId = question.QuestionInstanceStatusId,
                                        QuestionInstanceStatusDescription = question.QuestionInstanceStatusDescription,
                                        ParentId = question.ParentId,
                                        ParentQuestionInstanceGuid = null,
                                        HasComment = question.HasComment,
                                        QuestionComment = question.QuestionComment,
                                        InfectionControlQuestionTypeId = question.InfectionControlQuestionTypeId,
                                        SectionId = question.SectionId,
                                        RequiresDateAudited = question.RequiresDateAudited,
                                        AuditedDate = question.AuditedDate,
                                        DefinitionOrTerms = question.DefinitionOrTerms,
                                        MattressTypeId = question.MattressTypeId,
                                        RoomId = question.RoomId,
                                        RoomNumber = question.RoomNumber,
                                        MattressTypeName = question.MattressTypeName,
                                        SelectedMattressTypeId = question.SelectedMattressTypeId,
                                        AnswerSetId = question.AnswerSetId,
                                        RoleIds = question.RoleIds,
                                        IsAccessible = question.IsAccessible,
                                        IsDisabled = question.IsDisabled,
                                        OrderIndex = question.OrderIndex,
                                    };
                                    // The matched row is updated in place before its sub-questions
                                    // are processed.
                                    await LocalDatabaseService.Instance.UpdateAsync(questionEntity);
                                    //For SubQuestions
                                    if (question.SubQuestions != null)
                                    {
                                        foreach (var subQuestion in question.SubQuestions)
                                        {
                                            var subQuestionDetailsInLocal = await LocalDatabaseService.Instance.GenericAuditQuestionInstancesTable
                                                    .Where(x => x.Id == subQuestion.Id)
                                                    .FirstOrDefaultAsync();
                                            // Same choice as above: a sub-question with no stored
                                            // row gets a fresh guid and links to this parent's
                                            // reused guid; one with a stored row keeps its stored
                                            // guid and parent guid.
                                            if (subQuestionDetailsInLocal == null)
                                            {
                                                var subQuestionEntity = new QuestionInstanceDetailsEntity
                                                {
                                                    QuestionInstanceGuid = Guid.NewGuid().ToString(),
                                                    AuditInstanceGuid = auditInstanceDetailEntity.AuditInstanceGuid,
                                                    Id = subQuestion.Id,
                                                    QuestionInstanceCustomId = subQuestion.QuestionInstanceCustomId,
                                                    AnswerTypeDescription = subQuestion.AnswerTypeDescription,
                                                    AnswerType = subQuestion.AnswerType,
                                                    AuditInstanceId = subQuestion.AuditInstanceId,
                                                    QuestionTypeId = subQuestion.QuestionTypeId,
                                                    QuestionHeading = subQuestion.QuestionHeading,
                                                    Question = subQuestion.Question,
                                                    IsAnswerRequired = subQuestion.IsAnswerRequired,
                                                    QuestionInstanceStatusId = subQuestion.QuestionInstanceStatusId,
                                                    QuestionInstanceStatusDescription = subQuestion.QuestionInstanceStatusDescription,
                                                    ParentId = subQuestion.ParentId,
                                                    ParentQuestionInstanceGuid = questionEntity.QuestionInstanceGuid,
                                                    HasComment = subQuestion.HasComment,
                                                    QuestionComment = subQuestion.QuestionComment,
                                                    InfectionControlQuestionTypeId = subQuestion.InfectionControlQuestionTypeId,
                                                    SectionId = subQuestion.SectionId,
                                                    RequiresDateAudited = subQuestion.RequiresDateAudited,
                                                    AuditedDate = subQuestion.AuditedDate,
                                                    DefinitionOrTerms = subQuestion.DefinitionOrTerms,
                                                    MattressTypeId = subQuestion.MattressTypeId,
                                                    RoomId = subQuestion.RoomId,
                                                    RoomNumber = subQuestion.RoomNumber,
                                                    MattressTypeName = subQuestion.MattressTypeName,
                                                    SelectedMattressTypeId = subQuestion.SelectedMattressTypeId,
                                                    AnswerSetId = subQuestion.AnswerSetId,
                                                    RoleIds = subQuestion.RoleIds,
                                                    IsAccessible = subQuestion.IsAccessible,
                                                    IsDisabled = subQuestion.IsDisabled,
                                                    OrderIndex = subQuestion.OrderIndex
                                                };
                                                // New sub-question rows are inserted immediately and
                                                // their answers loaded right after.
                                                await LocalDatabaseService.Instance.InsertOrReplaceAsync(subQuestionEntity);
                                                await LoadAnswersInLocal(subQuestion.Answers, subQuestionEntity);
                                                await LoadSelectedAnswers(subQuestion.SelectedAnswers, subQuestionEntity, auditInstanceDetails.GenericAuditTypeId);
                                            }
                                            else
                                            {
                                                var subQuestionEntity = new QuestionInstanceDetailsEntity
                                                {
                                                    QuestionInstanceGuid = subQuestionDetailsInLocal.QuestionInstanceGuid,
                                                    AuditInstanceGuid = auditInstanceDetailEntity.AuditInstanceGuid,
                                                    Id = subQuestion.Id,
                                                    QuestionInstanceCustomId = subQuestion.QuestionInstanceCustomId,
                                                    AnswerTypeDescription = subQuestion.AnswerTypeDescription,
                                                    AnswerType = subQuestion.AnswerType,
                                                    AuditInstanceId = subQuestion.AuditInstanceId,
                                                    QuestionTypeId = subQuestion.QuestionTypeId,
                                                    QuestionHeading = subQuestion.QuestionHeading,
                                                    Question = subQuestion.Question,
                                                    IsAnswerRequired = subQuestion.IsAnswerRequired,
                                                    QuestionInstanceStatusId = subQuestion.QuestionInstanceStatusId,
                                                    QuestionInstanceStatusDescription = subQuestion.QuestionInstanceStatusDescription,
                                                    ParentId = subQuestion.ParentId,
                                                    ParentQuestionInstanceGuid = subQuestionDetailsInLocal.ParentQuestionInstanceGuid,
                                                    HasComment = subQuestion.HasComment,
                                                    QuestionComment = subQuestion.QuestionComment,
                                                    InfectionControlQuestionTypeId = subQuestion.InfectionControlQuestionTypeId,
                                                    SectionId = subQuestion.SectionId,
                                                    RequiresDateAudited = subQuestion.RequiresDateAudited,
                                                    AuditedDate = subQuestion.AuditedDate,
                                                    DefinitionOrTerms = subQuestion.DefinitionOrTerms,
                                                    MattressTypeId = subQuestion.MattressTypeId,
                                                    RoomId = subQuestion.RoomId,
                                                    RoomNumber = subQuestion.RoomNumber,
                                                    MattressTypeName = subQuestion.MattressTypeName,
                                                    SelectedMattressTypeId = subQuestion.SelectedMattressTypeId,
                                                    AnswerSetId = subQuestion.AnswerSetId,
                                                    RoleIds = subQuestion.RoleIds,
                                                    IsAccessible = subQuestion.IsAccessible,
                                                    IsDisabled = subQuestion.IsDisabled,
                                                    OrderIndex = subQuestion.OrderIndex
                                                };
                                                // The stored sub-question row is updated with the
                                                // incoming fields and the new header's
                                                // AuditInstanceGuid.
                                                await LocalDatabaseService.Instance.UpdateAsync(subQuestionEntity);
                                                await LoadAnswersInLocal(subQuestion.Answers, subQuestionEntity);
                                                await LoadSelectedAnswers(subQuestion.SelectedAnswers, subQuestionEntity, auditInstanceDetails.GenericAuditTypeId);
                                            }
                                        }
                                    }
                                    // As in the other branches, the parent's own answers and
                                    // selected answers are loaded last.
                                    await LoadAnswersInLocal(question.Answers, questionEntity);
                                    await LoadSelectedAnswers(question.SelectedAnswers, questionEntity, auditInstanceDetails.GenericAuditTypeId);
                                }

                            }
                        }
                        LoggingManager.Info("Loading Questions Audit Instance");
                    }
                }
                // Reached only when no exception occurred and the timestamp check did not return
                // early, so a missing exit entry in the log points to one of those two cases.
                LoggingManager.Exit(nameof(LoadAuditInstaceDetailsToLocal));
            }
            catch (Exception exception)
            {
                // The exception is logged and swallowed; rows written before the failure stay
                // stored, and the caller's awaited Task still completes successfully.
                LoggingManager.Error(exception);
            }

        }
    }
}
