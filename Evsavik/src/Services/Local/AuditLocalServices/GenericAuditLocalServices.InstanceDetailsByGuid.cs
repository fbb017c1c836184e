/*
 * Builds an AuditInstanceDetailsDto for one audit instance from the local database, keyed by the
 * audit instance GUID. Both public methods read the instance row, copy its columns onto the DTO,
 * parse the stored from and to dates, and attach the instance's sections sorted by OrderIndex.
 * They then load the top-level questions with their answers, sub-questions and answer scores.
 * GetAuditInstanceDetailsFromLocal loads every top-level question and the section folders, while
 * GetAuditInstanceDetailsFromLocalForSelectedSection loads only the questions of one section
 * through conversion helpers. Both build a pending-action list from questions that have an
 * unactioned "No" answer, and LoadSubQuestionsList yields one conversion task per child of a
 * parent question.
 */
using Evsavik.Dal.Entities.Audits;
using Evsavik.Dtos.Audits;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Evsavik.Helpers;
using Evsavik.Dal;

namespace Evsavik.Services.Local.AuditLocalServices
{
    public partial class GenericAuditLocalServices
    {
        /// <summary>
        /// Gets the Audit Instance Details from local.
        /// </summary>
        /// <param name="auditInstanceGuid">The audit instance unique identifier.</param>
        /// <returns>Read more from Dtos.Audits.AuditInstanceDetailsDto /></returns>
        public async Task<AuditInstanceDetailsDto> GetAuditInstanceDetailsFromLocal(string auditInstanceGuid)
        {
            // Created before the lookup, so an unknown GUID yields an empty DTO with default
            // property values rather than null. A non-null result therefore does not prove that
            // the instance exists.
            AuditInstanceDetailsDto auditInstanceDetailsDtoFromLocal = new AuditInstanceDetailsDto();
            // Returns null when no local row has this GUID, and in that case all further loading
            // is skipped.
            AuditInstanceDetailsEntity auditInstanceDetailsEntity =  await LocalDatabaseService.Instance.GenericAuditInstanceDetailsTable
                                                                    .Where(x => x.AuditInstanceGuid == auditInstanceGuid).FirstOrDefaultAsync();

            if (auditInstanceDetailsEntity != null)
            {
                // The entity stores these dates as strings. Blank or whitespace-only values stay
                // null instead of being parsed.
                DateTime? one = null;
                DateTime? two = null;

                if(!String.IsNullOrWhiteSpace(auditInstanceDetailsEntity.AuditFromDate))
                {
                    // Convert.ToDateTime parses with the current culture, so a string written
                    // under another culture may parse differently or throw FormatException, and
                    // that exception leaves this method.
                    one = Convert.ToDateTime(auditInstanceDetailsEntity.AuditFromDate);
                }
                if (!String.IsNullOrWhiteSpace(auditInstanceDetailsEntity.AuditToDate))
                {
                    two = Convert.ToDateTime(auditInstanceDetailsEntity.AuditToDate);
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
                // This is only a placeholder, because the sorted sections loaded below replace it.
                auditInstanceDetailsDtoFromLocal.Sections = new List<SectionDto>();
                // Taken from the argument rather than the entity. The two are equal, because the
                // row was matched on this value.
                auditInstanceDetailsDtoFromLocal.AuditInstanceGuid = auditInstanceGuid;

                auditInstanceDetailsDtoFromLocal.RequiresDate = auditInstanceDetailsEntity.RequiresDate;
                auditInstanceDetailsDtoFromLocal.AuditMonth = auditInstanceDetailsEntity.AuditMonth;
                auditInstanceDetailsDtoFromLocal.HideCQCRating = auditInstanceDetailsEntity.HideCQCRating;
                auditInstanceDetailsDtoFromLocal.ShowKloes = auditInstanceDetailsEntity.ShowKloes;
                auditInstanceDetailsDtoFromLocal.HideRisksOrHazards = auditInstanceDetailsEntity.HideRisksOrHazards;
                auditInstanceDetailsDtoFromLocal.AuditFromDate = one;
                auditInstanceDetailsDtoFromLocal.AuditToDate = two;

                // Sections are linked to the instance through their AuditInstanceGuid column.
                List<SectionsEntity> sectionsList = await LocalDatabaseService.Instance.AuditSectionsTable
                                                       .Where(x => x.AuditInstanceGuid == auditInstanceGuid).ToListAsync();

                List<SectionDto> list = new List<SectionDto>();                

                if (sectionsList != null && sectionsList.Count > 0)
                {
                    for (int i = 0; i < sectionsList.Count; i++)
                    {
                        // Copies the entity to the DTO by a JSON round trip. Properties are
                        // matched by name, DTO properties with no matching entity member keep
                        // their defaults, and entity members the DTO lacks are dropped. The new
                        // SectionDto created on the next line is replaced by the deserialized one.
                        string serialized = JsonConvert.SerializeObject(sectionsList[i]);
                        SectionDto sec = new SectionDto();
                        sec = JsonConvert.DeserializeObject<SectionDto>(serialized);

                        list.Add(sec);
                    }
                }

                // OrderBy is deferred, so Sections holds a sorted view over list that is re-sorted
                // each time it is enumerated. For example, sections with OrderIndex 2, 0, 1 come
                // out as 0, 1, 2.
                auditInstanceDetailsDtoFromLocal.Sections = list.OrderBy(x => x.OrderIndex);

                // A null ParentQuestionInstanceGuid marks a top-level question. Children are
                // fetched separately for each parent inside the loop.
                List<QuestionInstanceDetailsEntity> localQuestionsList = await LocalDatabaseService.Instance.GenericAuditQuestionInstancesTable
                                                            .Where(x => x.AuditInstanceGuid == auditInstanceGuid && x.ParentQuestionInstanceGuid == null)
                                                            .ToListAsync();
                if (localQuestionsList != null && localQuestionsList.Count > 0)
                {
                    List<QuestionInstanceDetailsDto> questionsList = new List<QuestionInstanceDetailsDto>();

                    for (int i = 0; i < localQuestionsList.Count; i++)
                    {
                        string serialized = JsonConvert.SerializeObject(localQuestionsList[i]);
                        QuestionInstanceDetailsDto question = new QuestionInstanceDetailsDto();
                        question = JsonConvert.DeserializeObject<QuestionInstanceDetailsDto>(serialized);
                        // AnswerScores is stored as a JSON array string in AnswerScoresString and
                        // is parsed only when that string is present. Otherwise the value produced
                        // by the round trip stays.
                        if (!String.IsNullOrWhiteSpace(localQuestionsList[i].AnswerScoresString))
                        {
                            question.AnswerScores = JsonConvert.DeserializeObject<List<AnswerScore>>(localQuestionsList[i].AnswerScoresString);
                        }

                        // Runs one extra query per top-level question. The child query filters
                        // only on the parent GUID, not on the audit instance.
                        List<QuestionInstanceDetailsEntity> subQuestionsListInLocal = await LocalDatabaseService.Instance.GenericAuditQuestionInstancesTable
                                                            .Where(x => x.ParentQuestionInstanceGuid == question.QuestionInstanceGuid)
                                                            .ToListAsync();

                        List<QuestionInstanceDetailsDto> subQuestionsList = new List<QuestionInstanceDetailsDto>();

                        if (subQuestionsListInLocal != null && subQuestionsListInLocal.Count > 0)
                        {
                            for (int subQuestionCount = 0; subQuestionCount < subQuestionsListInLocal.Count; subQuestionCount++)
                            {
                                string subQuestionSerialized = JsonConvert.SerializeObject(subQuestionsListInLocal[subQuestionCount]);
                                QuestionInstanceDetailsDto subQuestion = new QuestionInstanceDetailsDto();
                                subQuestion = JsonConvert.DeserializeObject<QuestionInstanceDetailsDto>(subQuestionSerialized);
                                // Each sub-question needs two more answer loads. A question with
                                // three children therefore costs one child query plus eight answer
                                // loads, counting the parent's own two.
                                subQuestion.SelectedAnswers = await GetQuestionAnswersListFromLocal
                                    (subQuestionsListInLocal[subQuestionCount].QuestionInstanceGuid);

                                subQuestion.Answers = await GetSelectedAnswersListFromLocal
                                    (subQuestionsListInLocal[subQuestionCount].QuestionInstanceGuid);
                                
                                if (!String.IsNullOrWhiteSpace(subQuestionsListInLocal[subQuestionCount].AnswerScoresString))
                                {
                                    subQuestion.AnswerScores = JsonConvert.DeserializeObject<List<AnswerScore>>(subQuestionsListInLocal[subQuestionCount].AnswerScoresString);
                                }

                                subQuestionsList.Add(subQuestion);
                            }
                        }

                        // Sub-questions are sorted by their own OrderIndex, independently of the
                        // order of the parent questions.
                        question.SubQuestions = subQuestionsList.OrderBy(x => x.OrderIndex);

                        // The parent's answers are loaded after its sub-questions, using the same
                        // two helpers that filled each child.
                        question.SelectedAnswers = await GetQuestionAnswersListFromLocal(localQuestionsList[i].QuestionInstanceGuid);
                        question.Answers = await GetSelectedAnswersListFromLocal(localQuestionsList[i].QuestionInstanceGuid);

                        questionsList.Add(question);
                    }
                    
                    // Questions is a sorted view, but questionsList itself stays in query order,
                    // so the pending loop below sees the questions unsorted.
                    auditInstanceDetailsDtoFromLocal.Questions = questionsList.OrderBy(x => x.OrderIndex);
                    List<QuestionInstanceDetailsDto> pendingQuestions = new List<QuestionInstanceDetailsDto>();
                    foreach (QuestionInstanceDetailsDto item in questionsList)
                    {
                        // A question is pending when at least one selected answer has the exact,
                        // case-sensitive description "No" and ActionCreated is false. A question
                        // with a "Yes" answer and an unactioned "No" answer is added once, and a
                        // question whose every "No" answer is already actioned is not added.
                        if (item.SelectedAnswers.Where(x => x.AnswerDescription == "No" && x.ActionCreated == false).FirstOrDefault() != null)
                        {
                            pendingQuestions.Add(item);
                        }
                    }
                    // This list keeps query order, not OrderIndex order.
                    auditInstanceDetailsDtoFromLocal.PendingActionQuestions = pendingQuestions;

                }
                else
                {
                    // With no top-level questions, PendingActionQuestions is not assigned and
                    // keeps the DTO's default.
                    auditInstanceDetailsDtoFromLocal.Questions = new List<QuestionInstanceDetailsDto>();
                }
                // Always reset to an empty list here, because nothing in this method fills it.
                auditInstanceDetailsDtoFromLocal.ActionQuestions = new List<QuestionInstanceDetailsDto>();

                // ToList forces the deferred sort only to count the sections. Folders are fetched
                // by GenericAuditTypeId only when the instance has at least one section row.
                if (auditInstanceDetailsDtoFromLocal.Sections.ToList().Count > 0)
                {
                    auditInstanceDetailsDtoFromLocal.SectionFolders = await GetAllAuditSectionFoldersFromLocal(auditInstanceDetailsDtoFromLocal.GenericAuditTypeId);
                }
            }

            // This is the empty default DTO when the instance row was not found.
            return auditInstanceDetailsDtoFromLocal;
        }

        /// <summary>
        /// Performs the same lookup as GetAuditInstanceDetailsFromLocal but keeps only the
        /// top-level questions whose SectionId equals sectionId. Questions are converted by
        /// ConvertQuestionInstanceEntityToDtoAsync and section folders are not loaded.
        /// HideCQCRating, ShowKloes and HideRisksOrHazards are not copied, so they keep the DTO's
        /// defaults.
        /// </summary>
        public async Task<AuditInstanceDetailsDto> GetAuditInstanceDetailsFromLocalForSelectedSection(string auditInstanceGuid, int sectionId)
        {
            // Returned with default values when no row matches the GUID.
            AuditInstanceDetailsDto auditInstanceDetailsDtoFromLocal = new AuditInstanceDetailsDto();
            AuditInstanceDetailsEntity auditInstanceDetailsEntity = await LocalDatabaseService.Instance.GenericAuditInstanceDetailsTable
                                                                    .Where(x => x.AuditInstanceGuid == auditInstanceGuid).FirstOrDefaultAsync();

            if (auditInstanceDetailsEntity != null)
            {
                DateTime? one = null;
                DateTime? two = null;

                // Uses the same blank-means-null rule and culture-dependent parsing as the full
                // loader.
                if (!String.IsNullOrWhiteSpace(auditInstanceDetailsEntity.AuditFromDate))
                {
                    one = Convert.ToDateTime(auditInstanceDetailsEntity.AuditFromDate);
                }
                if (!String.IsNullOrWhiteSpace(auditInstanceDetailsEntity.AuditToDate))
                {
                    two = Convert.ToDateTime(auditInstanceDetailsEntity.AuditToDate);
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
                auditInstanceDetailsDtoFromLocal.AuditFromDate = one;
                auditInstanceDetailsDtoFromLocal.AuditToDate = two;

                // All sections of the instance are loaded even though only one section's questions
                // are, so the DTO still lists every section.
                List<SectionsEntity> sectionsList = await LocalDatabaseService.Instance.AuditSectionsTable
                                                       .Where(x => x.AuditInstanceGuid == auditInstanceGuid).ToListAsync();

                List<SectionDto> list = new List<SectionDto>();
                if (sectionsList != null && sectionsList.Count > 0)
                {
                   // ConvertSectionEntityToDto performs the entity-to-DTO mapping here, instead of
                   // the JSON round trip used by the full loader.
                   list =  sectionsList.Select(ConvertSectionEntityToDto).ToList();
                }
                // A deferred sort by OrderIndex, as in the full loader.
                auditInstanceDetailsDtoFromLocal.Sections = list.OrderBy(x => x.OrderIndex);

                // The extra SectionId filter limits the result to the chosen section.
                // Sub-questions are not queried directly in this method.
                List<QuestionInstanceDetailsEntity> localQuestionsList = await LocalDatabaseService.Instance.GenericAuditQuestionInstancesTable
                                                            .Where(x => x.AuditInstanceGuid == auditInstanceGuid && x.ParentQuestionInstanceGuid == null && x.SectionId == sectionId)
                                                            .ToListAsync();
                if (localQuestionsList != null && localQuestionsList.Count > 0)
                {
                    // ToList calls ConvertQuestionInstanceEntityToDtoAsync once per entity
                    // straight away, so every conversion is started before any is awaited, and
                    // several may be in progress at once.
                    List<Task<QuestionInstanceDetailsDto>> tasklist = localQuestionsList.Select(ConvertQuestionInstanceEntityToDtoAsync).ToList();
                    List<QuestionInstanceDetailsDto> questionsList = new List<QuestionInstanceDetailsDto>();
                    if (tasklist.Count > 0)
                    {
                        foreach (var item in tasklist)
                        {
                            // Result blocks the calling thread until that task finishes, and it
                            // rethrows a failure wrapped in AggregateException. Results are
                            // collected in query order.
                            questionsList.Add(item.Result);
                        }
                    }
                    
                    // A sorted view over questionsList, which itself stays in query order.
                    auditInstanceDetailsDtoFromLocal.Questions = questionsList.OrderBy(x => x.OrderIndex);

                    List<QuestionInstanceDetailsDto> pendingQuestions = new List<QuestionInstanceDetailsDto>();
                    // Reads Result again from tasks that have already completed, so no conversion
                    // runs a second time.
                    foreach (var item in tasklist)
                    {
                        // Applies the same pending rule as the full loader: any selected answer
                        // described exactly "No" with ActionCreated false.
                        if (item.Result.SelectedAnswers.Where(x => x.AnswerDescription == "No" && x.ActionCreated == false).FirstOrDefault() != null)
                        {
                            pendingQuestions.Add(item.Result);
                        }
                    }
                    auditInstanceDetailsDtoFromLocal.PendingActionQuestions = pendingQuestions;

                }
                // Always set to an empty list. When no question matches the section, Questions and
                // PendingActionQuestions keep the DTO's defaults.
                auditInstanceDetailsDtoFromLocal.ActionQuestions = new List<QuestionInstanceDetailsDto>();

            }

            return auditInstanceDetailsDtoFromLocal;
        }

        /// <summary>
        /// Looks up the direct children of one question instance and returns one started conversion
        /// task per child without awaiting them. The caller must await each task, or read its
        /// result, to get the DTOs.
        /// </summary>
        private async Task<List<Task<QuestionInstanceDetailsDto>>> LoadSubQuestionsList(string questionInstanceGuid)
        {
            List<QuestionInstanceDetailsEntity> subQuestionsListInLocal = await LocalDatabaseService.Instance.GenericAuditQuestionInstancesTable
                                                          .Where(x => x.ParentQuestionInstanceGuid == questionInstanceGuid)
                                                          .ToListAsync();
            // With no children an empty list is returned, so callers can iterate the result
            // without a null check.
            if(subQuestionsListInLocal.Count > 0)
            {
                // ToList starts every conversion now, so the tasks are already running when the
                // caller decides when to await them.
                List<Task<QuestionInstanceDetailsDto>> subTasklist = subQuestionsListInLocal.Select(ConvertQuestionInstanceEntityToDtoAsync).ToList();
                return subTasklist;
            }
             
            return new List<Task<QuestionInstanceDetailsDto>>();
        }

    }
}
