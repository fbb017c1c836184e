/*
 * Copies stored question rows, with their answer lists and sub-questions, into DTOs, and writes
 * server-shaped data back into local tables. On the save side, an audit type is stored with its
 * questions, a mattress room row is edited, and an audit summary is split into timeline, risk
 * overview and lookup rows tagged with an audit instance guid. Most save helpers follow one
 * pattern: find an existing row by server Id, or by audit guid and flag, keep its local Guid when
 * found, and mint a new Guid otherwise, so a repeated save rewrites rather than adds. Most methods
 * catch and log their own errors through LoggingManager, so callers get an empty list, null or no
 * change instead of an exception.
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
using Xamarin.Essentials;

namespace Evsavik.Services.Local.AuditLocalServices
{
    public partial class GenericAuditLocalServices
    {
        /// <summary>
        /// Builds one question DTO from a stored row and pulls in its two answer lists and its
        /// sub-questions, all keyed by the row's QuestionInstanceGuid. It has no try/catch of its
        /// own, so any exception from LoadSubQuestionsList reaches the caller; the two answer
        /// readers catch their own errors and give empty lists instead.
        /// </summary>
        private async Task<QuestionInstanceDetailsDto> ConvertQuestionInstanceEntityToDtoAsync(QuestionInstanceDetailsEntity questionInstanceDetailsEntity)
        {
            // A fresh DTO is filled field by field, so a property added to the entity is not
            // carried across until a matching line is added below.
            var questionInstanceDetailsDto = new QuestionInstanceDetailsDto();
            // The plain fields are copied one by one, OrderIndex included, so the sorts by
            // OrderIndex follow the stored order.
            questionInstanceDetailsDto.Id = questionInstanceDetailsEntity.Id;
            questionInstanceDetailsDto.QuestionInstanceCustomId = questionInstanceDetailsEntity.QuestionInstanceCustomId;
            questionInstanceDetailsDto.AnswerTypeDescription = questionInstanceDetailsEntity.AnswerTypeDescription;
            questionInstanceDetailsDto.AnswerType = questionInstanceDetailsEntity.AnswerType;
            questionInstanceDetailsDto.AuditInstanceId = questionInstanceDetailsEntity.AuditInstanceId;
            questionInstanceDetailsDto.QuestionTypeId = questionInstanceDetailsEntity.QuestionTypeId;
            questionInstanceDetailsDto.QuestionHeading = questionInstanceDetailsEntity.QuestionHeading;
            questionInstanceDetailsDto.Question = questionInstanceDetailsEntity.Question;
            questionInstanceDetailsDto.IsAnswerRequired = questionInstanceDetailsEntity.IsAnswerRequired;
            questionInstanceDetailsDto.QuestionInstanceStatusId = questionInstanceDetailsEntity.QuestionInstanceStatusId;
            questionInstanceDetailsDto.QuestionInstanceStatusDescription = questionInstanceDetailsEntity.QuestionInstanceStatusDescription;
            questionInstanceDetailsDto.ParentId = questionInstanceDetailsEntity.ParentId;
            questionInstanceDetailsDto.HasComment = questionInstanceDetailsEntity.HasComment;
            questionInstanceDetailsDto.QuestionComment = questionInstanceDetailsEntity.QuestionComment;
            questionInstanceDetailsDto.InfectionControlQuestionTypeId = questionInstanceDetailsEntity.InfectionControlQuestionTypeId;
            questionInstanceDetailsDto.SectionId = questionInstanceDetailsEntity.SectionId;
            questionInstanceDetailsDto.RequiresDateAudited = questionInstanceDetailsEntity.RequiresDateAudited;
            questionInstanceDetailsDto.AuditedDate = questionInstanceDetailsEntity.AuditedDate;
            questionInstanceDetailsDto.DefinitionOrTerms = questionInstanceDetailsEntity.DefinitionOrTerms;
            questionInstanceDetailsDto.MattressTypeId = questionInstanceDetailsEntity.MattressTypeId;
            questionInstanceDetailsDto.RoomId = questionInstanceDetailsEntity.RoomId;
            questionInstanceDetailsDto.RoomNumber = questionInstanceDetailsEntity.RoomNumber;
            questionInstanceDetailsDto.MattressTypeName = questionInstanceDetailsEntity.MattressTypeName;
            questionInstanceDetailsDto.SelectedMattressTypeId = questionInstanceDetailsEntity.SelectedMattressTypeId;
            questionInstanceDetailsDto.AnswerSetId = questionInstanceDetailsEntity.AnswerSetId;
            questionInstanceDetailsDto.RoleIds = questionInstanceDetailsEntity.RoleIds;
            questionInstanceDetailsDto.IsAccessible = questionInstanceDetailsEntity.IsAccessible;
            questionInstanceDetailsDto.IsDisabled = questionInstanceDetailsEntity.IsDisabled;
            questionInstanceDetailsDto.QuestionInstanceGuid = questionInstanceDetailsEntity.QuestionInstanceGuid;
            questionInstanceDetailsDto.AuditInstanceGuid = questionInstanceDetailsEntity.AuditInstanceGuid;
            questionInstanceDetailsDto.ParentQuestionInstanceGuid = questionInstanceDetailsEntity.ParentQuestionInstanceGuid;
            questionInstanceDetailsDto.OrderIndex = questionInstanceDetailsEntity.OrderIndex;

            // The answer lists and sub-questions are all loaded by the question's local guid, not
            // by its server Id. A question that was never given a guid gets no children here.
            // The two readers' names cross over their tables (GetSelectedAnswersListFromLocal reads
            // the answer options), so they are paired as in the other local question loaders.
            questionInstanceDetailsDto.Answers = await GetSelectedAnswersListFromLocal(questionInstanceDetailsEntity.QuestionInstanceGuid);

            questionInstanceDetailsDto.SelectedAnswers = await GetQuestionAnswersListFromLocal(questionInstanceDetailsEntity.QuestionInstanceGuid);

            // Each item this returns is read through its Result property below to get the
            // sub-question DTO.
            var subQuestionDetails = await LoadSubQuestionsList(questionInstanceDetailsEntity.QuestionInstanceGuid);

            // With no sub-questions, SubQuestions is never assigned and keeps whatever default the
            // DTO gives it, so code reading it must cope with that default rather than an empty
            // sorted sequence.
            if (subQuestionDetails.ToList().Count > 0)
            {
                List<QuestionInstanceDetailsDto> objSubQuestion = new List<QuestionInstanceDetailsDto>();
                foreach (var subQuestion in subQuestionDetails)
                {
                    objSubQuestion.Add(subQuestion.Result);
                }
                // OrderBy is lazy and stable: the sort runs when SubQuestions is enumerated, and
                // ties keep load order. For example, sub-questions loaded with OrderIndex 3, 1, 1
                // come out as the first 1, then the second 1, then 3.
                questionInstanceDetailsDto.SubQuestions = objSubQuestion.OrderBy(x => x.OrderIndex);
            }
            return questionInstanceDetailsDto;
        }

        /// <summary>
        /// A flat copy of seven section fields with no child loading and no awaits, unlike the
        /// question converter above.
        /// </summary>
        private SectionDto ConvertSectionEntityToDto(SectionsEntity sectonsEntity)
        {
            var questionInstanceDetailsDto = new SectionDto
            {
                Id = sectonsEntity.Id,
                Name = sectonsEntity.Name,
                Description = sectonsEntity.Description,
                IsActive = sectonsEntity.IsActive,
                TabId = sectonsEntity.TabId,
                TabName = sectonsEntity.TabName,
                Instructions = sectonsEntity.Instructions,
            };
            return questionInstanceDetailsDto;
        }

        /// <summary>
        /// Returns every row of GenericAuditAnswersListTable whose QuestionInstanceGuid matches,
        /// mapped to AnswerListDto. The rows come back in the order the table query gives them,
        /// with no sort. An empty list is returned both when nothing matches and when reading
        /// fails.
        /// </summary>
        private async Task<List<AnswerListDto>> GetSelectedAnswersListFromLocal(string questionInstanceGuid)
        {
            try
            {
                LoggingManager.Enter("GetSelectedAnswersListFromLocal", null);
                List<AnswerListDto> answersList = new List<AnswerListDto>();
                // Rows are matched on the local guid only, so answers from two questions that
                // share a guid would be returned together.
                var selectedAnswers = await LocalDatabaseService.Instance.GenericAuditAnswersListTable.Where(x => x.QuestionInstanceGuid == questionInstanceGuid).ToListAsync();
                // The null check and count guard are redundant with the loop but keep the empty
                // case as a straight return of the new list.
                if (selectedAnswers != null && selectedAnswers.Count > 0)
                {
                    for (int i = 0; i < selectedAnswers.Count; i++)
                    {
                        // A JSON round trip maps the entity to the DTO by property name.
                        // Properties the DTO lacks are ignored by Json.NET's default settings, and
                        // DTO properties missing from the entity keep their defaults, so a renamed
                        // column silently stops being copied.
                        var jsonString = JsonConvert.SerializeObject(selectedAnswers[i]);
                        AnswerListDto selectedAnswer = new AnswerListDto();
                        selectedAnswer = JsonConvert.DeserializeObject<AnswerListDto>(jsonString);
                        answersList.Add(selectedAnswer);
                    }
                }
                LoggingManager.Exit("GetSelectedAnswersListFromLocal", null);
                return answersList;
            }
            catch (Exception ex)
            {
                // Failure is logged and turned into an empty list, so a caller cannot tell a read
                // error from a question that has no answers.
                LoggingManager.Error(ex);
                return new List<AnswerListDto>();
            }
        }

        /// <summary>
        /// Same steps as the reader above, but over GenericAuditSelectedAnswersListTable, so it
        /// returns the rows matched by this question guid from that table as AnswerListDto items.
        /// </summary>
        private async Task<List<AnswerListDto>> GetQuestionAnswersListFromLocal(string questionInstanceGuid)
        {
            try
            {
                LoggingManager.Enter("GetQuestionAnswersListFromLocal", null);
                List<AnswerListDto> selectedAnswersList = new List<AnswerListDto>();


                // The filter is on QuestionInstanceGuid alone; no audit instance or home scope is
                // applied here.
                var selectedAnswers = await LocalDatabaseService.Instance.GenericAuditSelectedAnswersListTable.Where(x => x.QuestionInstanceGuid == questionInstanceGuid).ToListAsync();
                if (selectedAnswers != null && selectedAnswers.Count > 0)
                {
                    for (int i = 0; i < selectedAnswers.Count; i++)
                    {
                        // The same name-based JSON mapping as in the other reader; fields with no
                        // matching DTO property are dropped.
                        var jsonString = JsonConvert.SerializeObject(selectedAnswers[i]);
                        AnswerListDto selectedAnswer = new AnswerListDto();
                        selectedAnswer = JsonConvert.DeserializeObject<AnswerListDto>(jsonString);
                        selectedAnswersList.Add(selectedAnswer);
                    }
                }
                LoggingManager.Exit("GetQuestionAnswersListFromLocal", null);
                return selectedAnswersList;
            }
            catch (Exception ex)
            {
                // As above, any exception ends in an empty list after logging.
                LoggingManager.Error(ex);
                return new List<AnswerListDto>();
            }
        }

        //This method is used to store the Generic Audit Type Details in local 
        public async Task LoadAuditTypeQuestionsInLocal(AuditTypesDto auditTypeDetails)
        {
            // Order matters here: the type row is replaced first, then the questions for that type
            // and the current home are cleared and rewritten in one batch.
            try
            {
                // A null argument is a silent no-op, and nothing is deleted or written.
                if (auditTypeDetails != null)
                {
                    // Removing any row with this Id first lets the plain InsertAsync below leave
                    // exactly one stored copy of the type.
                    await LocalDatabaseService.Instance.ExecuteAsync("DELETE FROM AuditTypesEntity where Id=" + auditTypeDetails.Id.ToString());

                    AuditTypesEntity auditTypesEntity = new AuditTypesEntity()
                    {
                        Id = auditTypeDetails.Id,
                        ParentAuditTypeId = auditTypeDetails.ParentAuditTypeId,
                        Name = auditTypeDetails.Name,
                        Description = auditTypeDetails.Description,
                        ShowInDashboard = auditTypeDetails.ShowInDashboard,
                        IsActive = auditTypeDetails.IsActive,
                        RequiresResident = auditTypeDetails.RequiresResident,
                        RequiresEmployee = auditTypeDetails.RequiresEmployee,
                        RequiresRoom = auditTypeDetails.RequiresRoom,
                        RequiresDate = auditTypeDetails.RequiresDate,
                        RoleIds = auditTypeDetails.RoleIds,
                        HideCQCRating = auditTypeDetails.HideCQCRating,
                        ShowKloes = auditTypeDetails.ShowKloes,
                        HideRisksOrHazards = auditTypeDetails.HideRisksOrHazards,
                        FolderId = auditTypeDetails.FolderId
                    };
                    await LocalDatabaseService.Instance.InsertAsync(auditTypesEntity);
                    // Questions are only replaced when the list has items. A null or empty
                    // Questions list leaves the previously stored questions for this type
                    // untouched, not cleared.
                    if (auditTypeDetails.Questions != null && auditTypeDetails.Questions.Count > 0)
                    {
                        List<AuditQuestionsEntity> auditQuestionsEntities = new List<AuditQuestionsEntity>();
                        // The delete is scoped by the current home and by the type's Id, so
                        // questions stored for other homes or other types stay in place.
                        await LocalDatabaseService.Instance.ExecuteAsync("DELETE FROM AuditQuestionsEntity where HomeId=" + ApplicationContext.CurrentHomeId.ToString() + " and GenericAuditTypeId=" + auditTypeDetails.Id.ToString());
                        foreach (AuditQuestionsDto auditQuestionsDto in auditTypeDetails.Questions)
                        {
                            // Every reload gives each question a new QuestionGuid, so guids saved
                            // against questions by an earlier load do not carry over. A null
                            // server Id becomes 0 through GetValueOrDefault, and HomeId is taken
                            // from ApplicationContext at save time, not from the DTO.
                            AuditQuestionsEntity auditQuestions = new AuditQuestionsEntity()
                            {
                                QuestionGuid = System.Guid.NewGuid().ToString(),
                                Id = auditQuestionsDto.Id.GetValueOrDefault(),
                                QId = auditQuestionsDto.QId,
                                QuestionHeading = auditQuestionsDto.QuestionHeading,
                                Description = auditQuestionsDto.Description,
                                DefinitionOrTerms = auditQuestionsDto.DefinitionOrTerms,
                                MattressTypeId = auditQuestionsDto.MattressTypeId,
                                SectionId = auditQuestionsDto.SectionId,
                                ParentId = auditQuestionsDto.ParentId,
                                IsLibraryQuestion = auditQuestionsDto.IsLibraryQuestion,
                                KloeId = auditQuestionsDto.KloeId,
                                HasComment = auditQuestionsDto.HasComment,
                                GenericAuditTypeId = auditQuestionsDto.GenericAuditTypeId,
                                AnswerSetId = auditQuestionsDto.AnswerSetId,
                                IsAnswerRequired = auditQuestionsDto.IsAnswerRequired,
                                RoleIds = auditQuestionsDto.RoleIds,
                                HomeId = ApplicationContext.CurrentHomeId,
                                OrderIndex = auditQuestionsDto.OrderIndex,
                            };

                            // Options are stored as one JSON string column and only when
                            // non-empty, so a question with no options keeps Options unset rather
                            // than an empty JSON array.
                            if (auditQuestionsDto.Options != null && auditQuestionsDto.Options.Count > 0)
                            {
                                string options = JsonConvert.SerializeObject(auditQuestionsDto.Options);
                                auditQuestions.Options = options;
                            }
                            // Answer scores get the same treatment: a serialized string when there
                            // is at least one score, otherwise the column is left unset.
                            if (auditQuestionsDto.AnswerScores != null && auditQuestionsDto.AnswerScores.Count > 0)
                            {
                                string answerScores = JsonConvert.SerializeObject(auditQuestionsDto.AnswerScores);
                                auditQuestions.AnswerScoreString = answerScores;
                            }
                            auditQuestionsEntities.Add(auditQuestions);
                        }


                        // All questions are written in one InsertAllAsync call after the loop, so
                        // an error while building any question means none of them are inserted.
                        await LocalDatabaseService.Instance.InsertAllAsync(auditQuestionsEntities);
                    }

                }
            }
            catch (Exception ex)
            {
                // Errors are only logged. A failure after the deletes leaves the type row replaced
                // and this type's questions removed, and the caller is not told.
                LoggingManager.Error(ex);
            }
        }


        #region Mattress indication Room  methods...


        /// <summary>
        /// Looks up the room row by its local guid, overwrites its Id, RoomNumber and NumberOfBeds
        /// from roomDto, and returns the row's guid. With a null roomDto nothing is written, but
        /// the stored guid is still returned when the row exists. If no row has that guid, the
        /// property access throws, the error is logged and null is returned.
        /// </summary>
        public async Task<string> EditMattressRoomLocally(RoomsDto roomDto, string roomGuid)
        {
            try
            {
                await LocalDatabaseService.Instance.CreateMattressRoomTable.ToListAsync();
                var roomCreatedAlready = await LocalDatabaseService.Instance.CreateMattressRoomTable.Where(x => x.Guid == roomGuid).FirstOrDefaultAsync();
                if (roomDto != null)
                {
                    // The server Id from roomDto replaces the stored one, while the row keeps the
                    // guid it was found by, so later calls with the same roomGuid still reach it.
                    roomCreatedAlready.Id = roomDto.Id;
                    roomCreatedAlready.Guid = roomCreatedAlready.Guid;
                    roomCreatedAlready.RoomNumber = roomDto.RoomNumber;
                    roomCreatedAlready.NumberOfBeds = roomDto.NumberOfBeds;
                    // Only the fields set above change; any other columns of the row keep the
                    // values read from the table.
                    await LocalDatabaseService.Instance.UpdateAsync(roomCreatedAlready);
                }
                return roomCreatedAlready.Guid;
            }
            catch (Exception ex)
            {
                LoggingManager.Error(ex);
                // Null here stands for any failure, including an unknown roomGuid.
                return null;
            }
        }

        #endregion Mattress indication Room  methods...

        //Generic audit
        public async Task LoadAuditSummaryToLocal(AuditSummaryDto summaryDetails, string auditInstanceGuid)
        {
            // Sections are written in a fixed order: timeline types, timeline entries, current
            // then previous risk overview, impacts, categories, likelihoods and levels of hazard.
            // An exception at any step skips every later step, since all steps share this one
            // catch.
            try
            {
                List<RiskOverviewDto> riskOverviewDtos = new List<RiskOverviewDto>();

                // A null summaryDetails or a null list here throws, and the catch ends the whole
                // save at that point.
                if (summaryDetails.TimelineEntryTypes.Count > 0)
                {
                    // Empty lists are skipped, so stored rows from a previous save of the same
                    // kind are left as they were.
                    ConvertTimeLineTypesDtoToEntity(summaryDetails.TimelineEntryTypes, auditInstanceGuid);
                }

                if (summaryDetails.AuditTimelineEntries.Count > 0)
                {
                    await ConvertAuditTimeLineDtoToEntity(summaryDetails.AuditTimelineEntries, auditInstanceGuid);
                }

                // The current and previous overviews are saved with opposite flags, which keeps
                // them as two separate rows under the same audit guid.
                if (summaryDetails.RiskOverviewDetails.CurrentAuditLastRisk != null)
                {
                    await LoadRiskOverViewDtoEntity(summaryDetails.RiskOverviewDetails.CurrentAuditLastRisk, auditInstanceGuid, true);
                }

                if (summaryDetails.RiskOverviewDetails.PreviousAuditLastRisk != null)
                {
                    await LoadRiskOverViewDtoEntity(summaryDetails.RiskOverviewDetails.PreviousAuditLastRisk, auditInstanceGuid, false);
                }

                // Impacts, categories, likelihoods and hazards are each saved only when their list
                // has at least one item.
                if (summaryDetails.RiskOverviewDetails.Impacts.Count > 0)
                {
                    await ConvertImpactDtoToentity(summaryDetails.RiskOverviewDetails.Impacts, auditInstanceGuid);
                }

                if (summaryDetails.RiskOverviewDetails.RiskCategories.Count > 0)
                {
                    await ConvertCategoriesDtoToentity(summaryDetails.RiskOverviewDetails.RiskCategories, auditInstanceGuid);
                }

                if (summaryDetails.RiskOverviewDetails.RiskLikelihoods.Count > 0)
                {
                    await ConvertRiskLikelihoodDtoToentity(summaryDetails.RiskOverviewDetails.RiskLikelihoods, auditInstanceGuid);
                }

                if (summaryDetails.RiskOverviewDetails.LevelOfHazards.Count > 0)
                {
                    await ConvertLevelOfHazardDtoToentity(summaryDetails.RiskOverviewDetails.LevelOfHazards, auditInstanceGuid);
                }
            }
            catch (Exception ex)
            {
                LoggingManager.Error(ex);
            }
        }

        /// <summary>
        /// Upserts timeline entries one by one, matching stored rows by the entry's server Id only.
        /// A match from an earlier save keeps its local Guid but takes this audit guid and the new
        /// field values. For example, entry Id 42 first stored with guid g1 under audit A and then
        /// saved under audit B is rewritten with audit B's guid and Guid g1.
        /// </summary>
        private async Task ConvertAuditTimeLineDtoToEntity(List<AuditTimelineEntriesDto> auditTymelinedetails, string auditInstanceGuid)
        {
            try
            {
                foreach (AuditTimelineEntriesDto timelinedetails in auditTymelinedetails)
                {
                    // One query per entry, so saving n entries costs n lookups plus n writes.
                    var audittimelineEntity = await LocalDatabaseService.Instance.AuditTimelineEntriesTable.Where(x => x.Id == timelinedetails.Id).FirstOrDefaultAsync();
                    if (audittimelineEntity == null)
                    {
                        // No stored row for this Id, so a new local Guid is minted.
                        AuditTimelineEntriesEntity timelinetypeentity = new AuditTimelineEntriesEntity
                        {
                            AuditinstanceGiud = auditInstanceGuid,
                            Guid = Guid.NewGuid().ToString(),
                            ActionId = timelinedetails.ActionId,
                            ActionTitle = timelinedetails.ActionTitle,
                            AuditInstanceId = timelinedetails.AuditInstanceId,
                            CommentId = timelinedetails.CommentId,
                            CommentTitle = timelinedetails.CommentTitle,
                            EntryDescription = timelinedetails.EntryDescription,
                            EntryId = timelinedetails.EntryId,
                            EntryTypeDescription = timelinedetails.EntryTypeDescription,
                            EntryTypeId = timelinedetails.EntryTypeId,
                            Id = timelinedetails.Id,
                            Impacts = timelinedetails.Impacts,
                            QuestionInstanceId = timelinedetails.QuestionInstanceId,
                            RiskCategoryDescription = timelinedetails.RiskCategoryDescription,
                            RiskCategoryId = timelinedetails.RiskCategoryId,
                            RiskDescription = timelinedetails.RiskDescription,
                            RiskFactorDescription = timelinedetails.RiskFactorDescription,
                            RiskId = timelinedetails.RiskId,
                            RiskLikehoodDescription = timelinedetails.RiskLikehoodDescription,
                            RiskLikehoodId = timelinedetails.RiskLikehoodId,
                            RiskSeverity = timelinedetails.RiskSeverity,
                            RiskSeverityDescription = timelinedetails.RiskSeverityDescription,
                            RiskTitle = timelinedetails.RiskTitle,
                            StateId = timelinedetails.StateId,
                            StateName = timelinedetails.StateName,
                            TabId = timelinedetails.TabId,
                            TabName = timelinedetails.TabName,
                            TimeLineComment = timelinedetails.TimeLineComment,
                            TimeOfEntry = timelinedetails.TimeOfEntry,
                            UserId = timelinedetails.UserId,
                            UserName = timelinedetails.UserName,
                            TimeOfEntryString = timelinedetails.TimeOfEntry.ToString(),
                        };
                        // A new entry is written with InsertOrReplaceAsync.
                        await LocalDatabaseService.Instance.InsertOrReplaceAsync(timelinetypeentity);
                    }
                    else
                    {
                        // The stored Guid is reused so the local identity of the entry survives
                        // the refresh.
                        AuditTimelineEntriesEntity timelinetypeentity = new AuditTimelineEntriesEntity
                        {
                            AuditinstanceGiud = auditInstanceGuid,
                            Guid = audittimelineEntity.Guid,
                            ActionId = timelinedetails.ActionId,
                            ActionTitle = timelinedetails.ActionTitle,
                            AuditInstanceId = timelinedetails.AuditInstanceId,
                            CommentId = timelinedetails.CommentId,
                            CommentTitle = timelinedetails.CommentTitle,
                            EntryDescription = timelinedetails.EntryDescription,
                            EntryId = timelinedetails.EntryId,
                            EntryTypeDescription = timelinedetails.EntryTypeDescription,
                            EntryTypeId = timelinedetails.EntryTypeId,
                            Id = timelinedetails.Id,
                            Impacts = timelinedetails.Impacts,
                            QuestionInstanceId = timelinedetails.QuestionInstanceId,
                            RiskCategoryDescription = timelinedetails.RiskCategoryDescription,
                            RiskCategoryId = timelinedetails.RiskCategoryId,
                            RiskDescription = timelinedetails.RiskDescription,
                            RiskFactorDescription = timelinedetails.RiskFactorDescription,
                            RiskId = timelinedetails.RiskId,
                            RiskLikehoodDescription = timelinedetails.RiskLikehoodDescription,
                            RiskLikehoodId = timelinedetails.RiskLikehoodId,
                            RiskSeverity = timelinedetails.RiskSeverity,
                            RiskSeverityDescription = timelinedetails.RiskSeverityDescription,
                            RiskTitle = timelinedetails.RiskTitle,
                            StateId = timelinedetails.StateId,
                            StateName = timelinedetails.StateName,
                            TabId = timelinedetails.TabId,
                            TabName = timelinedetails.TabName,
                            TimeLineComment = timelinedetails.TimeLineComment,
                            TimeOfEntry = timelinedetails.TimeOfEntry,
                            UserId = timelinedetails.UserId,
                            UserName = timelinedetails.UserName,
                            TimeOfEntryString = timelinedetails.TimeOfEntry.ToString(),
                        };
                        // The existing entry is rewritten with UpdateAsync, which writes over the
                        // stored row instead of adding one.
                        await LocalDatabaseService.Instance.UpdateAsync(timelinetypeentity);
                    }
                }
            }
            catch (Exception ex)
            {
                // An exception ends the loop: entries before it stay saved and entries after it
                // are not written.
                LoggingManager.Error(ex);
            }
        }

        /// <summary>
        /// Upserts timeline entry types with the same Id-matching pattern as the entries above. A
        /// found row keeps its Guid and is tagged with the current audit guid. This method returns
        /// void, so its caller cannot await it, and its errors are handled only by its own catch.
        /// </summary>
        private async void ConvertTimeLineTypesDtoToEntity(List<TimelineEntryTypeDto> timelineTypelist, string auditInstanceGuid)
        {
            try
            {
                foreach (TimelineEntryTypeDto timelinetypes in timelineTypelist)
                {
                    var timelineTypeEntity = await LocalDatabaseService.Instance.TimeLineEntryTypetable.Where(x => x.Id == timelinetypes.Id).FirstOrDefaultAsync();

                    if (timelineTypeEntity == null)
                    {
                        TimelineEntryTypeEntity timelinetypeentity = new TimelineEntryTypeEntity
                        {
                            Description = timelinetypes.Description,
                            AuditInstanceGuid = auditInstanceGuid,
                            Guid = System.Guid.NewGuid().ToString(),
                            Id = timelinetypes.Id,
                            Name = timelinetypes.Name,
                            Color = timelinetypes.Color
                        };
                        // A type not seen before gets a new local Guid.
                        await LocalDatabaseService.Instance.InsertOrReplaceAsync(timelinetypeentity);
                    }
                    else
                    {
                        TimelineEntryTypeEntity timelinetypeentity = new TimelineEntryTypeEntity
                        {
                            AuditInstanceGuid = auditInstanceGuid,
                            Guid = timelineTypeEntity.Guid,
                            Description = timelinetypes.Description,
                            Id = timelinetypes.Id,
                            Name = timelinetypes.Name,
                            Color = timelinetypes.Color
                        };
                        // A known type keeps its Guid and takes the new Description, Name and
                        // Color.
                        await LocalDatabaseService.Instance.UpdateAsync(timelinetypeentity);
                    }
                }
            }
            catch (Exception ex)
            {
                LoggingManager.Error(ex);
            }
        }

        /// <summary>
        /// Stores one risk overview row per audit guid and flag pair: true for the current audit's
        /// last risk, false for the previous one. Lookup uses that pair, not a server Id, so saving
        /// the current risk twice for audit A rewrites the row found first, keeping its Guid, while
        /// the previous risk for A stays a separate row.
        /// </summary>
        private async Task LoadRiskOverViewDtoEntity(RiskOverviewDto riskOverViewDetails, string auditInstanceGuid, bool isFromCurrentAuditinstance)
        {
            try
            {
                // FirstOrDefault takes the first match, so if several rows share the pair, only
                // that one is rewritten.
                var riskOverViewDetailslocaldata = await LocalDatabaseService.Instance.RiskOverViewtable.Where(x => x.AuditInstanceGuid == auditInstanceGuid && x.IsFromCurrentAuditInstance == isFromCurrentAuditinstance).FirstOrDefaultAsync();

                if (riskOverViewDetailslocaldata != null)
                {
                    // A fresh entity is built with the stored Guid and the new values; fields not
                    // set here go to their defaults in the update.
                    RiskOverViewEntity riskOverViewEntity = new RiskOverViewEntity()
                    {
                        AuditInstanceGuid = auditInstanceGuid,
                        Guid = riskOverViewDetailslocaldata.Guid,
                        HomeId = riskOverViewDetails.HomeId,
                        Impacts = riskOverViewDetails.Impacts,
                        AuditInstanceId = riskOverViewDetails.AuditInstanceId,
                        Outcome2HexColor = riskOverViewDetails.Outcome2HexColor,
                        Outcome2Name = riskOverViewDetails.Outcome2Name,
                        RiskCategory = riskOverViewDetails.RiskCategory,
                        RiskFactor = riskOverViewDetails.RiskFactor,
                        RiskId = riskOverViewDetails.RiskId,
                        RiskLikelihood = riskOverViewDetails.RiskLikelihood,
                        RiskSeverity = riskOverViewDetails.RiskSeverity,
                        IsFromCurrentAuditInstance = isFromCurrentAuditinstance
                    };
                    await LocalDatabaseService.Instance.UpdateAsync(riskOverViewEntity);
                }
                else
                {

                    // No row for this pair yet, so a new Guid is minted and the row inserted.
                    RiskOverViewEntity riskOverViewEntity = new RiskOverViewEntity()
                    {
                        AuditInstanceGuid = auditInstanceGuid,
                        Guid = System.Guid.NewGuid().ToString(),
                        HomeId = riskOverViewDetails.HomeId,
                        Impacts = riskOverViewDetails.Impacts,
                        AuditInstanceId = riskOverViewDetails.AuditInstanceId,
                        Outcome2HexColor = riskOverViewDetails.Outcome2HexColor,
                        Outcome2Name = riskOverViewDetails.Outcome2Name,
                        RiskCategory = riskOverViewDetails.RiskCategory,
                        RiskFactor = riskOverViewDetails.RiskFactor,
                        RiskId = riskOverViewDetails.RiskId,
                        RiskLikelihood = riskOverViewDetails.RiskLikelihood,
                        RiskSeverity = riskOverViewDetails.RiskSeverity,
                        IsFromCurrentAuditInstance = isFromCurrentAuditinstance
                    };
                    await LocalDatabaseService.Instance.InsertOrReplaceAsync(riskOverViewEntity);
                }
            }

            catch (Exception ex)
            {
                // Failures are logged and swallowed; the caller continues with the next summary
                // section.
                LoggingManager.Error(ex);
            }
        }
        /// <summary>
        /// Upserts impacts by server Id, keeping an existing row's Guid. Both branches write
        /// through InsertOrReplaceAsync, and in each case the row is tagged with the audit guid
        /// passed in.
        /// </summary>
        private async Task ConvertImpactDtoToentity(List<ImpactsDto> impactsList, string auditInstanceGuid)
        {
            try
            {
                foreach (ImpactsDto impacts in impactsList)
                {
                    // Matching is on Id alone, so an impact stored under another audit is taken
                    // over by this audit guid.
                    var impactEntity = await LocalDatabaseService.Instance.ImpactsTable.Where(x => x.Id == impacts.Id).FirstOrDefaultAsync();

                    if (impactEntity == null)
                    {
                        ImpactsEntity timelinetypeentity = new ImpactsEntity
                        {
                            Guid = System.Guid.NewGuid().ToString(),
                            AuditInstanceGuid = auditInstanceGuid,
                            Description = impacts.Description,
                            Id = impacts.Id,
                            Name = impacts.Name
                        };
                        await LocalDatabaseService.Instance.InsertOrReplaceAsync(timelinetypeentity);
                    }
                    else
                    {
                        // Reusing the stored Guid keeps the local identity while the name,
                        // description and audit guid are refreshed.
                        ImpactsEntity timelinetypeentity = new ImpactsEntity
                        {
                            Guid = impactEntity.Guid,
                            AuditInstanceGuid = auditInstanceGuid,
                            Description = impacts.Description,
                            Id = impacts.Id,
                            Name = impacts.Name
                        };
                        await LocalDatabaseService.Instance.InsertOrReplaceAsync(timelinetypeentity);
                    }

                }
            }
            catch (Exception ex)
            {
                LoggingManager.Error(ex);
            }
        }

        /// <summary>
        /// Upserts risk categories by server Id in the same way. New rows get a fresh Guid through
        /// InsertOrReplaceAsync, and known rows keep their Guid and are written with UpdateAsync.
        /// </summary>
        private async Task ConvertCategoriesDtoToentity(List<CategoriesDto> categoriesList, string auditInstanceGuid)
        {
            try
            {
                foreach (CategoriesDto categories in categoriesList)
                {
                    // Like impacts, lookup is by Id only, so the stored category moves to the
                    // audit guid given here.
                    var riskCategory = await LocalDatabaseService.Instance.Categoriestable.Where(x => x.Id == categories.Id).FirstOrDefaultAsync();

                    if (riskCategory == null)
                    {
                        CategoriesEntity timelinetypeentity = new CategoriesEntity
                        {
                            Guid = System.Guid.NewGuid().ToString(),
                            AuditInstanceGuid = auditInstanceGuid,
                            Description = categories.Description,
                            Id = categories.Id,
                            Name = categories.Name
                        };
                        await LocalDatabaseService.Instance.InsertOrReplaceAsync(timelinetypeentity);
                    }

                    else
                    {
                        CategoriesEntity timelinetypeentity = new CategoriesEntity
                        {
                            Guid = riskCategory.Guid,
                            AuditInstanceGuid = auditInstanceGuid,
                            Description = categories.Description,
                            Id = categories.Id,
                            Name = categories.Name
                        };
                        await LocalDatabaseService.Instance.UpdateAsync(timelinetypeentity);
                    }


                }
            }
            catch (Exception ex)
            {
                // An error stops the loop partway, leaving the categories saved before it in
                // place.
                LoggingManager.Error(ex);
            }
        }

    }
}
