/*
 * Creates a new audit instance in the on-device database from an audit type's template and returns
 * the instance's GUID. It reads the audit type, the template questions for the current home and
 * the home's record. It writes one details row and one overview row that share a fresh GUID, then
 * copies each template question into a question instance with its answer rows and section.
 * Top-level questions are copied in a first pass and child questions in a second, so each child
 * can find its parent's saved instance. It reads the current home and user from
 * ApplicationContext, rewrites the class field userRoles for each question, and turns any
 * exception into a logged null result.
 */
using Evsavik.Dal;
using Evsavik.Dal.Entities;
using Evsavik.Dal.Entities.Audits;
using Evsavik.Dtos.Audits;
using Evsavik.Helpers;
using Evsavik.Models;
using Evsavik.Models.Audit;
using Microsoft.AppCenter.Analytics;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace Evsavik.Services.Local.AuditLocalServices
{
    public partial class GenericAuidtInstanceLocalService
    {
        /// <summary>
        /// roomDetails and selectedAudit are both optional. A room narrows the template questions
        /// to its mattress type and fills the room fields. A selected audit supplies the start, due
        /// and active dates and the frequency. The result is the new instance's GUID, or null when
        /// any step throws.
        /// </summary>
        public async Task<string> CreateNewAuditInstanceInLocal(int auditTypeId, RoomDetailsModel roomDetails = null, GenericAuditsModel selectedAudit = null)
        {
           
            // This is assigned only on the success path at the end of the try block; the catch
            // returns null directly instead.
            string auditInstanceGuid;
            try
            {

                // This pairs with the Exit call near the end, which is skipped when an exception
                // jumps to the catch.
                LoggingManager.Enter("CreateNewAuditInstanceInLocal");


                // Both entities are built up front. If the audit type is missing or no question
                // matches, neither is filled or saved, yet the details entity's GUID is still
                // returned. It then holds whatever value a newly constructed entity has.
                AuditInstanceDetailsEntity auditInstanceDetailsEntity = new AuditInstanceDetailsEntity();
                AuditInstaceOverViewEntity auditInstaceOverViewEntity = new AuditInstaceOverViewEntity();

                // FirstOrDefaultAsync yields null when no audit type has this id; the guard below
                // then skips all writes.
                var auditTypeInLocal = await LocalDatabaseService.Instance.GenericAuditTypesTable.Where(x => x.Id == auditTypeId).FirstOrDefaultAsync();

                List<AuditQuestionsEntity> 
                    questionsInLocalDb = new List<AuditQuestionsEntity>();
                // Only top-level templates (ParentId null) are loaded here. Child templates are
                // loaded later, after their parents have been saved as instances. With a room, the
                // query also requires the room's mattress type.
                if (roomDetails != null)
                {
                     questionsInLocalDb = await LocalDatabaseService.Instance.GenericAuditQuestionsTable.Where(x =>
                    x.GenericAuditTypeId == auditTypeId && x.MattressTypeId == roomDetails.MattressTypeId && x.HomeId == ApplicationContext.CurrentHomeId && x.ParentId==null).ToListAsync();

                }
                else
                {
                    // Without a room, templates for every mattress type, plus those with none, are
                    // loaded; the RequiresRoom filter below narrows them.
                    questionsInLocalDb = await LocalDatabaseService.Instance.GenericAuditQuestionsTable.Where(x =>
                    x.GenericAuditTypeId == auditTypeId && x.HomeId == ApplicationContext.CurrentHomeId && x.ParentId == null).ToListAsync();

                }
                // The village row is keyed by the current home id. Its Name is read without a null
                // check, so a missing row throws there and the caller gets null.
                var villageInLocal = await LocalDatabaseService.Instance.VillageTable.Where(x => x.Id == ApplicationContext.CurrentHomeId).FirstOrDefaultAsync();

                // The count is taken before the RequiresRoom filter. That filter can therefore
                // leave zero questions, and the instance is still saved with no question rows.
                if (auditTypeInLocal != null && questionsInLocalDb.Count > 0)
                {
                    // Room audits keep only mattress-specific templates and other audits only
                    // generic ones. When RequiresRoom is set but no roomDetails was passed, the
                    // query above did not narrow by mattress type. Templates of every mattress
                    // type then survive this filter.
                    if (auditTypeInLocal.RequiresRoom)
                    {
                        questionsInLocalDb = questionsInLocalDb.Where(x => x.MattressTypeId!=null).ToList();
                    }
                    else if (!auditTypeInLocal.RequiresRoom)
                    {
                        questionsInLocalDb = questionsInLocalDb.Where(x => x.MattressTypeId == null).ToList();
                    }
                    // This GUID is the key that ties together the details row, the overview row,
                    // the question instances, the answer rows and the section rows. The numeric
                    // ids (Id, AuditInstanceId, QuestionInstanceId) are all set to 0 here rather
                    // than used for linking.
                    auditInstanceDetailsEntity.AuditInstanceGuid = Guid.NewGuid().ToString();
                    auditInstanceDetailsEntity.Id = 0;
                    auditInstanceDetailsEntity.HomeId = ApplicationContext.CurrentHomeId;
                    auditInstanceDetailsEntity.HomeName = villageInLocal.Name;
                    auditInstanceDetailsEntity.CreatedByEmployeeId = ApplicationContext.CurrentLoggedInUsedId;
                    auditInstanceDetailsEntity.CreatedBy = ApplicationContext.CurrentLoggedUserName;
                    auditInstanceDetailsEntity.CreatedDate = DateTime.Now;
                    auditInstanceDetailsEntity.GenericAuditTypeId = auditTypeId;
                    auditInstanceDetailsEntity.GenericAuditTypeName = auditTypeInLocal.Name;
                    auditInstanceDetailsEntity.IsActive = auditTypeInLocal.IsActive;
                    auditInstanceDetailsEntity.IsEditable = true;
                    // The null-conditional chain gives null when either the audit or its date is
                    // missing. Otherwise the date is formatted with ToString's default,
                    // culture-dependent format.
                    auditInstanceDetailsEntity.AuditFromDate = selectedAudit?.AuditStartDate?.ToString();
                    auditInstanceDetailsEntity.AuditToDate = selectedAudit?.AuditDueDate?.ToString();
                    if (selectedAudit != null)
                    {
                        // The frequency is stored as JSON text and is set only when an audit was
                        // selected.
                        auditInstanceDetailsEntity.AuditHomeFrequencyString 
                            = JsonConvert.SerializeObject(selectedAudit.AuditHomeFrequency);

                    }
                    // The status blocks run in sequence; a later requirement overrides an earlier
                    // one, and In Progress is written only when no requirement is set.
                    if (auditTypeInLocal.RequiresResident)
                    {
                        // Worked example, where R, E and D stand for RequiresResident,
                        // RequiresEmployee and RequiresDate. With R and E true and D false, the
                        // first block writes Requires Resident and the second overwrites it with
                        // Requires Employee. The third block's else-if is false, so Requires
                        // Employee stays. Overall precedence is Date over Employee over Resident
                        // over In Progress.
                        auditInstanceDetailsEntity.AuditInstanceStatusId = (int)AuditInstanceStatusEnum.RequiresResident;
                        auditInstanceDetailsEntity.AuditInstanceStatusName = "Requires Resident";
                        auditInstanceDetailsEntity.StateId = (int?)AuditInstanceStatusEnum.RequiresResident;
                        auditInstanceDetailsEntity.StateName = "Requires Resident";
                        auditInstanceDetailsEntity.StateKey = "RequiresResident";
                    }
                    else
                    {
                        auditInstanceDetailsEntity.AuditInstanceStatusId = (int)AuditInstanceStatusEnum.InProgress;
                        auditInstanceDetailsEntity.AuditInstanceStatusName = "In Progress";
                        auditInstanceDetailsEntity.StateId = (int?)AuditInstanceStatusEnum.InProgress;
                        auditInstanceDetailsEntity.StateName = "In Progress";
                        auditInstanceDetailsEntity.StateKey = "InProgress";
                    }
                    // The else-if only resets to In Progress when RequiresResident is also false,
                    // so a Requires Resident status from the block above is not undone.
                    if (auditTypeInLocal.RequiresEmployee)
                    {
                        auditInstanceDetailsEntity.AuditInstanceStatusId = (int)AuditInstanceStatusEnum.RequiresEmployee;
                        auditInstanceDetailsEntity.AuditInstanceStatusName = "Requires Employee";
                        auditInstanceDetailsEntity.StateId = (int?)AuditInstanceStatusEnum.RequiresEmployee;
                        auditInstanceDetailsEntity.StateName = "Requires Employee";
                        auditInstanceDetailsEntity.StateKey = "RequiresEmployee";
                    }
                    else if (!auditTypeInLocal.RequiresResident)
                    {
                        auditInstanceDetailsEntity.AuditInstanceStatusId = (int)AuditInstanceStatusEnum.InProgress;
                        auditInstanceDetailsEntity.AuditInstanceStatusName = "In Progress";
                        auditInstanceDetailsEntity.StateId = (int?)AuditInstanceStatusEnum.InProgress;
                        auditInstanceDetailsEntity.StateName = "In Progress";
                        auditInstanceDetailsEntity.StateKey = "InProgress";
                    }
                    // When RequiresDate is false, the else-if writes In Progress only if neither
                    // earlier requirement is set, which keeps Requires Employee or Requires
                    // Resident in place.
                    if (auditTypeInLocal.RequiresDate)
                    {
                        auditInstanceDetailsEntity.AuditInstanceStatusId = (int)AuditInstanceStatusEnum.RequiresDate;
                        auditInstanceDetailsEntity.AuditInstanceStatusName = "Requires Date";
                        auditInstanceDetailsEntity.StateId = (int?)AuditInstanceStatusEnum.RequiresDate;
                        auditInstanceDetailsEntity.StateName = "Requires Date";
                        auditInstanceDetailsEntity.StateKey = "RequiresDate";
                    }
                    else if (!auditTypeInLocal.RequiresResident && !auditTypeInLocal.RequiresEmployee)
                    {
                        auditInstanceDetailsEntity.AuditInstanceStatusId = (int)AuditInstanceStatusEnum.InProgress;
                        auditInstanceDetailsEntity.AuditInstanceStatusName = "In Progress";
                        auditInstanceDetailsEntity.StateId = (int?)AuditInstanceStatusEnum.InProgress;
                        auditInstanceDetailsEntity.StateName = "In Progress";
                        auditInstanceDetailsEntity.StateKey = "InProgress";
                    }
                    // Room fields are filled only for room audits and stay null when roomDetails
                    // is null. The In Progress assignment in both branches repeats the
                    // all-requirements-false case, so the status reached above never changes here.
                    if (auditTypeInLocal.RequiresRoom)
                    {
                        auditInstanceDetailsEntity.RoomId = roomDetails?.RoomId;
                        // When roomDetails is null, the null-conditional leaves RoomNumber null
                        // rather than calling ToString.
                        auditInstanceDetailsEntity.RoomNumber =  roomDetails?.RoomNumber.ToString();
                        auditInstanceDetailsEntity.MattressTypeId = roomDetails?.MattressTypeId;
                        auditInstanceDetailsEntity.MattressTypeName = roomDetails?.MattressName;
                        auditInstanceDetailsEntity.RoomSetUpId = roomDetails?.RoomSetUpId;

                        if (!auditTypeInLocal.RequiresResident && !auditTypeInLocal.RequiresEmployee && !auditTypeInLocal.RequiresDate)
                        {
                            auditInstanceDetailsEntity.AuditInstanceStatusId = (int)AuditInstanceStatusEnum.InProgress;
                            auditInstanceDetailsEntity.AuditInstanceStatusName = "In Progress";
                            auditInstanceDetailsEntity.StateId = (int?)AuditInstanceStatusEnum.InProgress;
                            auditInstanceDetailsEntity.StateName = "In Progress";
                            auditInstanceDetailsEntity.StateKey = "InProgress";
                        }
                    }
                    else if (!auditTypeInLocal.RequiresResident && !auditTypeInLocal.RequiresEmployee && !auditTypeInLocal.RequiresDate)
                    {
                        auditInstanceDetailsEntity.AuditInstanceStatusId = (int)AuditInstanceStatusEnum.InProgress;
                        auditInstanceDetailsEntity.AuditInstanceStatusName = "In Progress";
                        auditInstanceDetailsEntity.StateId = (int?)AuditInstanceStatusEnum.InProgress;
                        auditInstanceDetailsEntity.StateName = "In Progress";
                        auditInstanceDetailsEntity.StateKey = "InProgress";
                    }
                    // The requirement and display flags are copied onto the instance, so it
                    // carries them without another read of the audit type row.
                    auditInstanceDetailsEntity.RequiresResident = auditTypeInLocal.RequiresResident;
                    auditInstanceDetailsEntity.RequiresEmployee = auditTypeInLocal.RequiresEmployee;
                    auditInstanceDetailsEntity.RequiresRoom = auditTypeInLocal.RequiresRoom;
                    auditInstanceDetailsEntity.RequiresDate = auditTypeInLocal.RequiresDate;
                    auditInstanceDetailsEntity.HideCQCRating = auditTypeInLocal.HideCQCRating;
                    auditInstanceDetailsEntity.ShowKloes = auditTypeInLocal.ShowKloes;
                    auditInstanceDetailsEntity.HideRisksOrHazards = auditTypeInLocal.HideRisksOrHazards;

                    // The details row is saved before the overview and the questions. No
                    // transaction is opened here, so rows written before a later exception remain
                    // while the method returns null.
                    await LocalDatabaseService.Instance.InsertOrReplaceAsync(auditInstanceDetailsEntity);

                    // The overview row reuses the details GUID and copies only the status name,
                    // not the status id or state fields.
                    auditInstaceOverViewEntity.AuditInstanceGuid = auditInstanceDetailsEntity.AuditInstanceGuid;
                    auditInstaceOverViewEntity.AuditTypeId = auditTypeId;
                    auditInstaceOverViewEntity.HomeId = ApplicationContext.CurrentHomeId;
                    auditInstaceOverViewEntity.AuditInstanceStatus = auditInstanceDetailsEntity.AuditInstanceStatusName;
                    // This is a second DateTime.Now call, so it can differ slightly from the
                    // details row's CreatedDate.
                    auditInstaceOverViewEntity.CreatedDate = DateTime.Now;
                    auditInstaceOverViewEntity.HomeName = auditInstanceDetailsEntity.HomeName;
                    auditInstaceOverViewEntity.AuditTypeName = auditInstanceDetailsEntity.GenericAuditTypeName;
                    auditInstaceOverViewEntity.UserId = ApplicationContext.CurrentLoggedInUsedId;
                    // Non-room audits, whose RoomId is null, get 0 here.
                    auditInstaceOverViewEntity.RoomId = auditInstanceDetailsEntity.RoomId ?? 0;
                    auditInstaceOverViewEntity.RoomGuid = roomDetails?.RoomGuId;
                    // The dates are stored both as nullable values here and as strings below.
                    auditInstaceOverViewEntity.StartDate = selectedAudit?.AuditStartDate;
                    auditInstaceOverViewEntity.DueDate = selectedAudit?.AuditDueDate;
                    auditInstaceOverViewEntity.ActiveFromDate = selectedAudit?.ActiveFromDate;
                    auditInstaceOverViewEntity.ActiveToDate = selectedAudit?.ActiveToDate;
                    auditInstaceOverViewEntity.FrequencyId = selectedAudit?.FrequencyId;

                    // Each string copy is written only for a non-null date; a missing date leaves
                    // the string property unset.
                    if (selectedAudit != null)
                    {
                        if (selectedAudit.AuditStartDate != null)
                        {
                            auditInstaceOverViewEntity.StartDateStr = selectedAudit.AuditStartDate.ToString();
                        }
                        if (selectedAudit.AuditDueDate != null)
                        {
                            auditInstaceOverViewEntity.DueDateStr = selectedAudit.AuditDueDate.ToString();

                        }
                        if (selectedAudit.ActiveFromDate != null)
                        {
                            auditInstaceOverViewEntity.ActiveFromDateStr = selectedAudit.ActiveFromDate.ToString();

                        }
                        if (selectedAudit.ActiveToDate != null)
                        {
                            auditInstaceOverViewEntity.ActiveToDateStr = selectedAudit.ActiveToDate.ToString();

                        }

                    }

                    await LocalDatabaseService.Instance.InsertOrReplaceAsync(auditInstaceOverViewEntity);

                    LoggingManager.Info("Created Audit Instance Details in local");
                    LoggingManager.Info("Creating Questions Instances in local");
                    // This is the first pass, over top-level templates only. Each template costs
                    // several queries: its answer set, the user's roles, its answers and its
                    // section.
                    foreach (var questionInLocal in questionsInLocalDb)
                    {
                        
                        // A template whose AnswerSetId matches no answer set row, including a null
                        // AnswerSetId, is skipped entirely. It gets no instance, no answers and no
                        // section copy.
                        var answerEntityInLocal = await LocalDatabaseService.Instance.AnswersSetTable.Where(x => x.Id == questionInLocal.AnswerSetId).FirstOrDefaultAsync();
                        var questionInstanceDetails = new QuestionInstanceDetailsEntity();
                      
                        if (answerEntityInLocal != null)
                        {
                            // Every instance gets a fresh GUID. QuestionTypeId keeps the
                            // template's Id, which the second pass uses to locate a child's parent
                            // instance.
                            questionInstanceDetails.QuestionInstanceGuid = Guid.NewGuid().ToString();
                            questionInstanceDetails.AuditInstanceGuid = auditInstanceDetailsEntity.AuditInstanceGuid;
                            questionInstanceDetails.QuestionInstanceCustomId = questionInLocal.QId;
                            questionInstanceDetails.AnswerTypeDescription = answerEntityInLocal.Description;
                            questionInstanceDetails.AnswerType = answerEntityInLocal.Description;
                            questionInstanceDetails.AuditInstanceId =0;    
                            questionInstanceDetails.QuestionHeading = questionInLocal.QuestionHeading;
                            questionInstanceDetails.Question = questionInLocal.Description;
                            questionInstanceDetails.ParentId = questionInLocal.ParentId;
                            questionInstanceDetails.QuestionTypeId =questionInLocal.Id;
                            questionInstanceDetails.IsAnswerRequired = Convert.ToBoolean(questionInLocal.IsAnswerRequired);

                            questionInstanceDetails.HasComment = questionInLocal.HasComment ?? false;
                            questionInstanceDetails.SectionId = questionInLocal.SectionId;
                            questionInstanceDetails.DefinitionOrTerms = questionInLocal.DefinitionOrTerms;
                            // The room and mattress fields come from the details entity, so they
                            // are null on non-room audits.
                            questionInstanceDetails.MattressTypeId = auditInstanceDetailsEntity.MattressTypeId;
                            questionInstanceDetails.RoomId = auditInstanceDetailsEntity.RoomId;
                            questionInstanceDetails.RoomNumber = auditInstanceDetailsEntity.RoomNumber;
                            questionInstanceDetails.MattressTypeName = auditInstanceDetailsEntity.MattressTypeName;
                            questionInstanceDetails.SelectedMattressTypeId = auditInstanceDetailsEntity.MattressTypeId;
                            // The answer set row was found by this same id, so the value is
                            // non-null here.
                            questionInstanceDetails.AnswerSetId = Convert.ToInt32(questionInLocal.AnswerSetId);
                            questionInstanceDetails.RoleIds = questionInLocal.RoleIds;
                            questionInstanceDetails.AnswerScoresString = questionInLocal.AnswerScoreString;

                           

                            // The user's manager roles for this home are appended to a field that
                            // lives on the class as comma-separated ids, for example "3,7,". Each
                            // role id is then looked up among the question's comma-separated RoleIds.
                            var roleIdsOfUser = await LocalDatabaseService.Instance.ManagerRoleTable.Where(x =>
                            x.HomeId == ApplicationContext.CurrentHomeId && x.UserId == ApplicationContext.CurrentLoggedInUsedId).ToListAsync();

                            // The field is reset before appending so ids do not pile up across
                            // questions. The role query does not depend on the question, so every
                            // iteration rebuilds the same string. After the method ends, the field
                            // holds the value from the last question processed.
                            this.userRoles = string.Empty;
                            foreach (var dto in roleIdsOfUser)
                            {
                                this.userRoles += dto.Id.ToString() + ",";
                            }

                            // A null RoleIds means the question is open to everyone. Otherwise the
                            // match is by exact string. For RoleIds "2,5", a user holding role 5
                            // matches "5" and gets access, while a user holding only role 3 does
                            // not. An empty string splits to a single empty entry that no id
                            // matches, and "2, 5" yields " 5", which does not equal "5".
                            questionInstanceDetails.IsAccessible = questionInLocal.RoleIds == null || roleIdsOfUser.Any(r => questionInLocal.RoleIds.Split(',').Contains(r.Id.ToString()));
                                                        

                            // The question instance is saved before its answers, which point back
                            // to it through QuestionInstanceGuid.
                            await LocalDatabaseService.Instance.InsertOrReplaceAsync(questionInstanceDetails);

                            // The dropdown branch runs only when Options is non-blank and the
                            // answer type equals "dropdown" ignoring case. Any other question,
                            // including a non-dropdown one with Options, takes the generic answer
                            // branch. A null answer type with non-blank Options throws at ToLower.
                            if (!string.IsNullOrWhiteSpace(questionInLocal.Options) && questionInstanceDetails.AnswerType.ToLower() == "Dropdown".ToLower())
                            {
                                // JSON text "null" deserializes to a null list; the check below
                                // skips it.
                                List<Option> options = JsonConvert.DeserializeObject<List<Option>>(questionInLocal.Options);
                                List<AnswerScore> answerScores = new List<AnswerScore>();
                                // Blank score text leaves an empty list, so no answer gets
                                // score-based settings.
                                if (!string.IsNullOrWhiteSpace(questionInstanceDetails.AnswerScoresString))
                                {
                                    answerScores = JsonConvert.DeserializeObject<List<AnswerScore>>(questionInstanceDetails.AnswerScoresString);
                                }
                                if (options != null && options.Count > 0)
                                {
                                    // Every dropdown answer takes its AnswerSetId from the answer
                                    // set whose Description is "Dropdown". If no such row exists,
                                    // the id is null.
                                    var answerSetInLocal = await LocalDatabaseService.Instance.AnswersSetTable.Where(x => x.Description == "Dropdown").FirstOrDefaultAsync();

                                    foreach (var item in options)
                                    {
                                        // Dropdown answers carry only text and ids. Value, colour
                                        // and the action flags keep their defaults, unlike answers
                                        // from the generic answer table.
                                        var auditQuestionAnswerEntity = new AsnwersListEntity
                                        {
                                            AnswerListGuid = Guid.NewGuid().ToString(),
                                            QuestionInstanceGuid = questionInstanceDetails.QuestionInstanceGuid,
                                            AnswerDescription = item.Description,
                                            AnswerSetId = answerSetInLocal?.Id,
                                            QuestionInstanceId =0,
                                            QuestionTypeId = questionInstanceDetails.QuestionTypeId,
                                            TextValue = null,
                                            Comment = null,
                                            AnswerId = item.Id,

                                        };

                                        if (answerScores != null && answerScores.Count > 0)
                                        {
                                            // The first score whose AnswerId matches is used, and
                                            // answers with no matching score are saved unchanged.
                                            // GetActionRequiredOrNot's return value replaces the
                                            // entity, so the row saved is the one it returns.
                                            var answerScore = answerScores.FirstOrDefault(x => x.AnswerId == auditQuestionAnswerEntity.AnswerId);
                                            if (answerScore != null)
                                            {
                                                auditQuestionAnswerEntity = this.GetActionRequiredOrNot(auditQuestionAnswerEntity, answerScore);
                                            }
                                        }
                                        // A plain insert is used because each answer row has a
                                        // fresh GUID.
                                        await LocalDatabaseService.Instance.InsertAsync(auditQuestionAnswerEntity);
                                    }
                                }
                            }
                            else
                            {
                                // The generic answers are every answer row belonging to the
                                // question's answer set.
                                var answerListInLocal = await LocalDatabaseService.Instance.GenericAnswersTable.Where(x => x.AnswerSetId == answerEntityInLocal.Id).ToListAsync();
                                if (answerListInLocal != null && answerListInLocal.Count > 0)
                                {
                                    List<AnswerScore> answerScores = new List<AnswerScore>();
                                    if (!string.IsNullOrWhiteSpace(questionInstanceDetails.AnswerScoresString))
                                    {
                                        answerScores = JsonConvert.DeserializeObject<List<AnswerScore>>(questionInstanceDetails.AnswerScoresString);
                                    }
                                    foreach (var item in answerListInLocal)
                                    {
                                        // IncorporateIntoHomeActionPlan starts equal to
                                        // ShowIncorporateIntoHomeActionPlan, so the option starts
                                        // switched on wherever it is shown.
                                        var auditQuestionAnswerEntity = new AsnwersListEntity
                                        {
                                            AnswerListGuid = Guid.NewGuid().ToString(),
                                            QuestionInstanceGuid = questionInstanceDetails.QuestionInstanceGuid,
                                            AnswerDescription = item.Description,
                                            Value = item.Value,
                                            AnswerSetId = item.AnswerSetId,
                                            ShowSubQuestion = item.ShowSubQuestion,
                                            ProduceAction = item.ProduceAction,
                                            HexColor = item.HexColor,
                                            ShowIncorporateIntoHomeActionPlan = item.ShowIncorporateIntoHomeActionPlan,
                                            AnswerId = item.Id,
                                            QuestionInstanceId = 0,
                                            QuestionTypeId = questionInstanceDetails.QuestionTypeId,
                                            TextValue = null,
                                            IncorporateIntoHomeActionPlan = item.ShowIncorporateIntoHomeActionPlan,
                                            ShowScore = item.ShowScore,
                                            PredefineActionCreation = item.PredefineActionCreation,
                                            Comment = null,
                                        };


                                        if (answerScores != null && answerScores.Count > 0)
                                        {
                                            var answerScore = answerScores.FirstOrDefault(x=>x.AnswerId==auditQuestionAnswerEntity.AnswerId);
                                            if (answerScore!=null)
                                            {
                                                auditQuestionAnswerEntity= this.GetActionRequiredOrNot(auditQuestionAnswerEntity, answerScore);
                                            }
                                        }
                                        await LocalDatabaseService.Instance.InsertAsync(auditQuestionAnswerEntity);
                                    }

                                }

                            }
                            // Sections are copied as questions reference them. The existence check
                            // keeps one section row per section id per instance. For example,
                            // three questions in the same section produce a single SectionsEntity.
                            if (questionInLocal.SectionId != null)
                            {

                                var sectionInLocal = await LocalDatabaseService.Instance.GenericAuditSectionsTable.Where(x => x.Id == questionInLocal.SectionId).FirstOrDefaultAsync();
                                if (sectionInLocal != null)
                                {
                                    var existSectionInAudit = await LocalDatabaseService.Instance.AuditSectionsTable.Where(x => x.Id == sectionInLocal.Id && x.AuditInstanceGuid == auditInstanceDetailsEntity.AuditInstanceGuid).FirstOrDefaultAsync();
                                    if (existSectionInAudit == null)
                                    {
                                        // Id keeps the template section's id so the existence
                                        // check above matches it for later questions; SectionGuid
                                        // is new.
                                        var sectionEntity = new SectionsEntity
                                        {
                                            SectionGuid = Guid.NewGuid().ToString(),
                                            Id = sectionInLocal.Id,
                                            Name = sectionInLocal.Name,
                                            Description = sectionInLocal.Description,
                                            IsActive = sectionInLocal.IsActive,
                                            AuditInstanceGuid = auditInstanceDetailsEntity.AuditInstanceGuid,
                                            FolderId =sectionInLocal.FolderId,
                                            OrderIndex = sectionInLocal.OrderIndex,
                                            ActionRulesString=sectionInLocal.ActionRulesString
                                        };
                                        await LocalDatabaseService.Instance.InsertOrReplaceAsync(sectionEntity);

                                    }

                                }

                            }
                        }


                    }

                    // This is the second pass, over child templates (ParentId set), with the same
                    // home, type and mattress narrowing as the first query.
                    if (roomDetails != null)
                    {
                        questionsInLocalDb = await LocalDatabaseService.Instance.GenericAuditQuestionsTable.Where(x =>
                                       x.GenericAuditTypeId == auditTypeId && x.MattressTypeId == roomDetails.MattressTypeId && x.HomeId == ApplicationContext.CurrentHomeId && x.ParentId!=null).ToListAsync();

                    }
                    else
                    {
                        questionsInLocalDb = await LocalDatabaseService.Instance.GenericAuditQuestionsTable.Where(x =>
                                                x.GenericAuditTypeId == auditTypeId && x.HomeId == ApplicationContext.CurrentHomeId && x.ParentId != null).ToListAsync();
                    }


                    if (questionsInLocalDb != null && questionsInLocalDb.Count > 0)
                    {
                        // This is the same room filter as for the top-level templates.
                        if (auditTypeInLocal.RequiresRoom)
                        {
                            questionsInLocalDb = questionsInLocalDb.Where(x => x.MattressTypeId != null).ToList();
                        }
                        else if (!auditTypeInLocal.RequiresRoom)
                        {
                            questionsInLocalDb = questionsInLocalDb.Where(x => x.MattressTypeId == null).ToList();
                        }
                        // This mirrors the first pass, except that each child also records its
                        // parent instance's GUID.
                        foreach (var questionInLocal in questionsInLocalDb)
                        {

                            var answerEntityInLocal = await LocalDatabaseService.Instance.AnswersSetTable.Where(x => x.Id == questionInLocal.AnswerSetId).FirstOrDefaultAsync();
                            var questionInstanceDetails = new QuestionInstanceDetailsEntity();

                            if (answerEntityInLocal != null)
                            {
                                questionInstanceDetails.QuestionInstanceGuid = Guid.NewGuid().ToString();
                                questionInstanceDetails.AuditInstanceGuid = auditInstanceDetailsEntity.AuditInstanceGuid;
                                questionInstanceDetails.QuestionInstanceCustomId = questionInLocal.QId;
                                questionInstanceDetails.AnswerTypeDescription = answerEntityInLocal.Description;
                                questionInstanceDetails.AnswerType = answerEntityInLocal.Description;
                                questionInstanceDetails.AuditInstanceId = 0;
                                questionInstanceDetails.QuestionHeading = questionInLocal.QuestionHeading;
                                questionInstanceDetails.Question = questionInLocal.Description;
                                questionInstanceDetails.ParentId = questionInLocal.ParentId;
                                questionInstanceDetails.QuestionTypeId = questionInLocal.Id;
                                questionInstanceDetails.IsAnswerRequired = Convert.ToBoolean(questionInLocal.IsAnswerRequired);

                                if (questionInLocal.ParentId != null)
                                {
                                    await LocalDatabaseService.Instance.GenericAuditQuestionsTable
                                        .Where(x => x.Id == questionInLocal.ParentId && x.GenericAuditTypeId == questionInLocal.GenericAuditTypeId).FirstOrDefaultAsync();

                                    // The parent instance is the one under this audit GUID whose
                                    // QuestionTypeId equals the child's ParentId. Top-level
                                    // parents were saved in the first pass. A parent that is
                                    // itself a child is found only if it came earlier in this
                                    // list. Otherwise ParentQuestionInstanceGuid stays unset.
                                    var parentQuestionInstanceInLocal = await LocalDatabaseService.Instance.GenericAuditQuestionInstancesTable.Where(x => x.AuditInstanceGuid ==
                                        questionInstanceDetails.AuditInstanceGuid && x.QuestionTypeId == questionInLocal.ParentId).FirstOrDefaultAsync();
                                    if (parentQuestionInstanceInLocal != null)
                                    {
                                        questionInstanceDetails.ParentQuestionInstanceGuid = parentQuestionInstanceInLocal.QuestionInstanceGuid;
                                    }
                                }

                                questionInstanceDetails.HasComment = questionInLocal.HasComment ?? false;
                                questionInstanceDetails.SectionId = questionInLocal.SectionId;
                                questionInstanceDetails.DefinitionOrTerms = questionInLocal.DefinitionOrTerms;
                                questionInstanceDetails.MattressTypeId = auditInstanceDetailsEntity.MattressTypeId;
                                questionInstanceDetails.RoomId = auditInstanceDetailsEntity.RoomId;
                                questionInstanceDetails.RoomNumber = auditInstanceDetailsEntity.RoomNumber;
                                questionInstanceDetails.MattressTypeName = auditInstanceDetailsEntity.MattressTypeName;
                                questionInstanceDetails.SelectedMattressTypeId = auditInstanceDetailsEntity.MattressTypeId;
                                questionInstanceDetails.AnswerSetId = Convert.ToInt32(questionInLocal.AnswerSetId);
                                questionInstanceDetails.RoleIds = questionInLocal.RoleIds;
                                questionInstanceDetails.AnswerScoresString = questionInLocal.AnswerScoreString;

                                var rolesOfUser = await LocalDatabaseService.Instance.ManagerRoleTable.Where(x =>
                                x.HomeId == ApplicationContext.CurrentHomeId && x.UserId == ApplicationContext.CurrentLoggedInUsedId).ToListAsync();

                                // As in the first pass, this rebuilds the same comma-separated
                                // role string for every child.
                                this.userRoles = string.Empty;
                                foreach (var role in rolesOfUser)
                                {
                                    this.userRoles += role.Id.ToString() + ",";
                                }

                                // The same access rule applies as for top-level questions: null
                                // RoleIds grants access, otherwise an exact match on one of the
                                // user's role ids is needed.
                                questionInstanceDetails.IsAccessible = questionInLocal.RoleIds == null || rolesOfUser.Any(r => questionInLocal.RoleIds.Split(',').Contains(r.Id.ToString()));

                           // Each child is saved before the next one is processed, which lets a
                           // later child in this loop find it as its parent.
                           await LocalDatabaseService.Instance.InsertOrReplaceAsync(questionInstanceDetails);

                                // The dropdown test is the same as in the first pass: non-blank
                                // Options and a case-insensitive "dropdown" answer type.
                                if (!string.IsNullOrWhiteSpace(questionInLocal.Options) && questionInstanceDetails.AnswerType.ToLower() == "Dropdown".ToLower())
                                {
                                    List<Option> options = JsonConvert.DeserializeObject<List<Option>>(questionInLocal.Options);
                                    List<AnswerScore> answerScores = new List<AnswerScore>();
                                    if (!string.IsNullOrWhiteSpace(questionInstanceDetails.AnswerScoresString))
                                    {
                                        answerScores = JsonConvert.DeserializeObject<List<AnswerScore>>(questionInstanceDetails.AnswerScoresString);
                                    }
                                    if (options != null && options.Count > 0)
                                    {
                                        var answerSetInLocal = await LocalDatabaseService.Instance.AnswersSetTable.Where(x => x.Description == "Dropdown").FirstOrDefaultAsync();

                                        foreach (var item in options)
                                        {
                                            var auditQuestionAnswerEntity = new AsnwersListEntity
                                            {
                                                AnswerListGuid = Guid.NewGuid().ToString(),
                                                QuestionInstanceGuid = questionInstanceDetails.QuestionInstanceGuid,
                                                AnswerDescription = item.Description,
                                                AnswerSetId = answerSetInLocal?.Id,
                                                QuestionInstanceId = 0,
                                                QuestionTypeId = questionInstanceDetails.QuestionTypeId,
                                                TextValue = null,
                                                Comment = null,
                                                AnswerId = item.Id,

                                            };

                                            // The same score matching applies: the first score
                                            // with a matching AnswerId, with the returned entity
                                            // replacing the original.
                                            if (answerScores != null && answerScores.Count > 0)
                                            {
                                                var answerScore = answerScores.FirstOrDefault(x => x.AnswerId == auditQuestionAnswerEntity.AnswerId);
                                                if (answerScore != null)
                                                {
                                                    auditQuestionAnswerEntity = this.GetActionRequiredOrNot(auditQuestionAnswerEntity, answerScore);
                                                }
                                            }


                                            await LocalDatabaseService.Instance.InsertAsync(auditQuestionAnswerEntity);
                                        }
                                    }
                                }
                                else
                                {
                                    // Non-dropdown children take their answers from the generic
                                    // answer rows of their answer set.
                                    var answerListInLocal = await LocalDatabaseService.Instance.GenericAnswersTable.Where(x => x.AnswerSetId == answerEntityInLocal.Id).ToListAsync();
                                    if (answerListInLocal != null && answerListInLocal.Count > 0)
                                    {
                                        List<AnswerScore> answerScores = new List<AnswerScore>();
                                        if (!string.IsNullOrWhiteSpace(questionInstanceDetails.AnswerScoresString))
                                        {
                                            answerScores = JsonConvert.DeserializeObject<List<AnswerScore>>(questionInstanceDetails.AnswerScoresString);
                                        }
                                        foreach (var item in answerListInLocal)
                                        {
                                            var auditQuestionAnswerEntity = new AsnwersListEntity
                                            {
                                                AnswerListGuid = Guid.NewGuid().ToString(),
                                                QuestionInstanceGuid = questionInstanceDetails.QuestionInstanceGuid,
                                                AnswerDescription = item.Description,
                                                Value = item.Value,
                                                AnswerSetId = item.AnswerSetId,
                                                ShowSubQuestion = item.ShowSubQuestion,
                                                ProduceAction = item.ProduceAction,
                                                HexColor = item.HexColor,
                                                ShowIncorporateIntoHomeActionPlan = item.ShowIncorporateIntoHomeActionPlan,
                                                AnswerId = item.Id,
                                                QuestionInstanceId = 0,
                                                QuestionTypeId = questionInstanceDetails.QuestionTypeId,
                                                TextValue = null,
                                                IncorporateIntoHomeActionPlan = item.ShowIncorporateIntoHomeActionPlan,
                                                ShowScore = item.ShowScore,
                                                PredefineActionCreation = item.PredefineActionCreation,
                                                Comment = null,
                                            };


                                            if (answerScores != null && answerScores.Count > 0)
                                            {
                                                var answerScore = answerScores.FirstOrDefault(x => x.AnswerId == auditQuestionAnswerEntity.AnswerId);
                                                if (answerScore != null)
                                                {
                                                    auditQuestionAnswerEntity = this.GetActionRequiredOrNot(auditQuestionAnswerEntity, answerScore);
                                                }
                                            }


                                            await LocalDatabaseService.Instance.InsertAsync(auditQuestionAnswerEntity);
                                        }

                                    }

                                }

                                // A section first created in this pass carries no FolderId or
                                // OrderIndex. A section already created for a top-level question
                                // is found by the check and reused as it is.
                                if (questionInLocal.SectionId != null)
                                {
                                    var sectionInLocal = await LocalDatabaseService.Instance.GenericAuditSectionsTable.Where(x => x.Id == questionInLocal.SectionId).FirstOrDefaultAsync();
                                    if (sectionInLocal != null)
                                    {
                                        var existSectionInAudit = await LocalDatabaseService.Instance.AuditSectionsTable.Where(x => x.Id == sectionInLocal.Id && x.AuditInstanceGuid == auditInstanceDetailsEntity.AuditInstanceGuid).FirstOrDefaultAsync();
                                        if (existSectionInAudit == null)
                                        {
                                            var sectionEntity = new SectionsEntity
                                            {
                                                SectionGuid = Guid.NewGuid().ToString(),
                                                Id = sectionInLocal.Id,
                                                Name = sectionInLocal.Name,
                                                Description = sectionInLocal.Description,
                                                IsActive = sectionInLocal.IsActive,
                                                AuditInstanceGuid = auditInstanceDetailsEntity.AuditInstanceGuid,
                                                ActionRulesString = sectionInLocal.ActionRulesString,
                                            };
                                            await LocalDatabaseService.Instance.InsertOrReplaceAsync(sectionEntity);

                                        }

                                    }

                                }
                            }


                        }

                    }

                    LoggingManager.Info("Created Questions Instances in local");

                }


                // This is reached both after a full creation and when the type or questions were
                // missing, but not after an exception.
                LoggingManager.Exit("CreateNewAuditInstanceInLocal");
                 // When nothing was created, this returns the unset GUID of the new entity rather
                 // than null.
                 auditInstanceGuid = auditInstanceDetailsEntity.AuditInstanceGuid;
                return auditInstanceGuid;
            }
            catch (Exception ex)
            {

                // Any failure, including one after the details, overview or some questions were
                // saved, is logged and reported as null.
                LoggingManager.Error(ex);
                return null;
            }
        }
    }
}
