/*
 * Keeps audit instances on the device as JSON strings in the local database, next to per-type
 * reference rows and overview rows. A server-supplied instance passes through
 * LoadAuditInstancesInLocal, which keeps question instance GUIDs already stored for that instance,
 * copies answer scores from the audit type, stamps one instance GUID on every question and
 * rewrites the stored string. LoadNewAuditInstancesInLocal saves a serialized reference DTO per
 * audit type, and CreateNewAuditInstanceInLocal turns such a reference into a details row, an
 * overview row and a string row that share one new GUID, and returns that GUID.
 * AuditInstanceDetailsFromLocal reads a stored string back by Id, or by GUID when the Id is null
 * or 0. Each method catches and logs its own exceptions instead of letting them reach the caller.
 */
using E = Microsoft.AppCenter.Analytics.Analytics;
using Evsavik.Helpers;
using System;
using System.Collections.Generic;
using Evsavik.Dal.Entities.Audits;
using Evsavik.Dtos.Audits;
using Evsavik.Models.Audit;
using System.Linq;
using System.Threading.Tasks;
using System.Net.Http;
using System.Net.Http.Headers;
using Evsavik.Models;
using Newtonsoft.Json;
using Evsavik.Dal;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using SQLite;

namespace Evsavik.Services.GenericAudit
{
    /// <summary>
    /// Holds no instance fields; every piece of state it reads or writes lives in
    /// LocalDatabaseService tables, in ApplicationContext, or in the DTOs passed in.
    /// </summary>
    public class GenericAuditInstanceService
    {
        /// <summary>
        /// Single shared instance used by callers; since the class keeps no fields, sharing it
        /// carries no per-call state between calls.
        /// </summary>
        public static readonly GenericAuditInstanceService Instance = new GenericAuditInstanceService();

        /// <summary>
        /// Merges a server-supplied instance with what is already stored for the same Id, saves the
        /// result and returns the same DTO reference. On a null argument nothing is read or written
        /// and null is returned. If any step throws, the error is logged and the DTO is returned
        /// anyway, possibly with GUIDs or scores already changed but not saved.
        /// </summary>
        public async Task<AuditInstanceDetailsDto> LoadAuditInstancesInLocal(AuditInstanceDetailsDto auditInstanceDetailsDto)
        {
            try
            {
                if (auditInstanceDetailsDto != null)
                {
                    // Flat list of every stored question and sub-question of this instance, used
                    // only to look up previously issued QuestionInstanceGuid values by Id.
                    var localQuestions = new List<QuestionInstanceDetailsDto>();

                    // Audit type definition whose top-level Questions supply AnswerScores; a null
                    // result or null Questions list just leaves the scores unchanged because of
                    // the null-conditional lookups below.
                    var auditTypeDetails = await GenericAuditService.Instance.GetAuditTypeQuestions(auditInstanceDetailsDto.GenericAuditTypeId);

                    // Previously saved JSON for this instance, found by the server Id; absent on
                    // the first load, in which case every question gets a fresh GUID.
                    var genericAuditInstanceStringEntity =
                        await Evsavik.Dal.LocalDatabaseService.Instance.GenericAuditInstanceStringTable.Where(x => x.AuditInstanceId == auditInstanceDetailsDto.Id).FirstOrDefaultAsync();

                    // A missing row or a blank string leaves localQuestions empty, so no stored
                    // GUID can be reused.
                    if (genericAuditInstanceStringEntity != null && !string.IsNullOrWhiteSpace(genericAuditInstanceStringEntity.GenericAuditString))
                    {
                        var auditInstanceDetails =
                            JsonConvert.DeserializeObject<AuditInstanceDetailsDto>(genericAuditInstanceStringEntity.GenericAuditString);

                        // Questions and their sub-questions go into the same list, so the later Id
                        // lookups search both levels at once.
                        if (auditInstanceDetails != null && auditInstanceDetails.Questions != null && auditInstanceDetails.Questions.ToList().Count > 0)
                        {
                            localQuestions.AddRange(auditInstanceDetails.Questions);

                            foreach (var question in auditInstanceDetails.Questions)
                            {
                                if (question.SubQuestions != null && question.SubQuestions.ToList().Count > 0)
                                    localQuestions.AddRange(question.SubQuestions);
                            }
                        }
                    }

                    // Only questions that came with the incoming DTO are processed; an empty or
                    // null list skips straight to the instance GUID step.
                    if (auditInstanceDetailsDto.Questions != null && auditInstanceDetailsDto.Questions.ToList().Count > 0)
                    {
                        foreach (var question in auditInstanceDetailsDto.Questions)
                        {
                            // Matching is by Id. Example: stored question Id 10 with GUID G and
                            // incoming question Id 10 keeps G, while an incoming Id 11 that was
                            // never stored gets a new GUID.
                            var localQuestion = localQuestions.FirstOrDefault(x => x.Id == question.Id);

                            // Reusing the stored GUID keeps links made on the device, such as a
                            // sub-question's ParentQuestionInstanceGuid, pointing at the same
                            // value across reloads.
                            question.QuestionInstanceGuid = localQuestion == null ? Guid.NewGuid().ToString() : localQuestion.QuestionInstanceGuid;

                            // The audit type question is matched on QuestionTypeId, not on the
                            // instance question's Id.
                            var auditTypeQuestion =
                                auditTypeDetails?
                                    .Questions?.FirstOrDefault(x => x.Id == question.QuestionTypeId);

                            // Scores are replaced only when the audit type has a matching
                            // question; otherwise whatever scores the incoming question carried
                            // stay as they are.
                            if (auditTypeQuestion != null)
                                question.AnswerScores = auditTypeDetails.Questions.FirstOrDefault(x => x.Id == question.QuestionTypeId).AnswerScores;

                            // Sub-questions go through the same reuse-or-create GUID step as their
                            // parent.
                            if (question.SubQuestions != null && question.SubQuestions.ToList().Count > 0)
                            {
                                // Runs after the parent's GUID is settled, so every child points
                                // at the GUID the parent will be saved with.
                                question.SubQuestions.ForEach(x => x.ParentQuestionInstanceGuid = question.QuestionInstanceGuid);

                                foreach (var subQuestion in question.SubQuestions)
                                {
                                    // Searches the same flat list as the top-level questions, so a
                                    // stored sub-question with this Id supplies its earlier GUID.
                                    var localSubQuestion = localQuestions.FirstOrDefault(x => x.Id == subQuestion.Id);

                                    // Scores for a sub-question are looked up among the audit
                                    // type's top-level Questions by the sub-question's
                                    // QuestionTypeId.
                                    var auditTypeSubQuestion =
                                        auditTypeDetails?
                                            .Questions?.FirstOrDefault(x => x.Id == subQuestion.QuestionTypeId);

                                    if (auditTypeSubQuestion != null)
                                        subQuestion.AnswerScores = auditTypeDetails.Questions.FirstOrDefault(x => x.Id == subQuestion.QuestionTypeId).AnswerScores;

                                    // Same rule as for top-level questions: the stored GUID if the
                                    // Id was seen before, otherwise a new one.
                                    subQuestion.QuestionInstanceGuid = localSubQuestion == null ? Guid.NewGuid().ToString() : localSubQuestion.QuestionInstanceGuid;

                                    question.SubQuestions.ToList()[question.SubQuestions.IndexOf(subQuestion)] = subQuestion;
                                }
                            }

                            auditInstanceDetailsDto.Questions.ToList()[auditInstanceDetailsDto.Questions.IndexOf(question)] = question;
                        }
                    }

                    // The overview row for this server Id decides which instance GUID the stored
                    // string will carry.
                    var overViewDetails =
                        await LocalDatabaseService.Instance.GenericAuditInstanceOverViewTable.Where(x =>
                            x.AuditInstanceId == auditInstanceDetailsDto.Id).FirstOrDefaultAsync();

                    var genericAuditInstanceStringEntity2 = new GenericAuditInstanceStringEntity();

                    // With an overview row the instance keeps the GUID already known on the
                    // device, so records keyed by that GUID still match after the reload.
                    if (overViewDetails != null)
                    {
                        // new Guid(string) throws when the stored text is null or not a GUID; the
                        // catch then logs it and the string row is not rewritten.
                        genericAuditInstanceStringEntity2.AuditInstanceGuid = new Guid(overViewDetails.AuditInstanceGuid);
                    }
                    else
                    {
                        // Without an overview row a fresh GUID is issued for this instance.
                        genericAuditInstanceStringEntity2.AuditInstanceGuid = Guid.NewGuid();
                    }

                    // The returned DTO carries the same GUID as the string row being saved.
                    auditInstanceDetailsDto.AuditInstanceGuid = genericAuditInstanceStringEntity2.AuditInstanceGuid.ToString();

                    // Stamps the instance GUID on every question and sub-question so each one can
                    // be tied back to this instance by GUID.
                    if (auditInstanceDetailsDto.Questions != null && auditInstanceDetailsDto.Questions.ToList().Count > 0)
                    {
                        auditInstanceDetailsDto.Questions.ForEach(x => x.AuditInstanceGuid = genericAuditInstanceStringEntity2.AuditInstanceGuid.ToString());

                        foreach (var question in auditInstanceDetailsDto.Questions)
                        {
                            if (question.SubQuestions != null && question.SubQuestions.ToList().Count > 0)
                            {
                                question.SubQuestions.ForEach(x =>
                                    x.AuditInstanceGuid = genericAuditInstanceStringEntity2.AuditInstanceGuid.ToString()
                                );
                            }

                            auditInstanceDetailsDto.Questions.ToList()[auditInstanceDetailsDto.Questions.IndexOf(question)] = question;

                        }
                    }

                    // The string row keeps both keys: the server Id for LoadAuditInstancesInLocal
                    // and Id lookups, and the GUID for GUID lookups in
                    // AuditInstanceDetailsFromLocal.
                    genericAuditInstanceStringEntity2.AuditInstanceId = auditInstanceDetailsDto.Id;
                    // The whole DTO, including questions, sub-questions, GUIDs and scores, is
                    // stored as one JSON string.
                    genericAuditInstanceStringEntity2.GenericAuditString = JsonConvert.SerializeObject(auditInstanceDetailsDto);

                    // Removes every string row already stored for this Id before inserting, so a
                    // later lookup by AuditInstanceId finds only the row written next. Because the
                    // delete runs first, a failure in the insert leaves no string row for this Id.
                    await LocalDatabaseService.Instance.ExecuteAsync(
                        "DELETE FROM GenericAuditInstanceStringEntity where AuditInstanceId=" + auditInstanceDetailsDto.Id);

                    // Writes the merged instance as the single string row for this Id.
                    await LocalDatabaseService.Instance.InsertOrReplaceAsync(genericAuditInstanceStringEntity2);
                }
            }
            catch (Exception ex)
            {
                // Errors are only logged; the caller still gets the DTO from the return below.
                LoggingManager.Error(ex);
            }

            // The input reference is returned, carrying the GUIDs and scores set above.
            return auditInstanceDetailsDto;
        }

        /// <summary>
        /// Saves the DTO as a serialized reference row tagged with the audit type id.
        /// CreateNewAuditInstanceInLocal reads reference rows from GenericAuditReferenceTable by
        /// AuditTypeId and uses their GenericAuditString as the starting point for a new instance.
        /// A null DTO writes nothing.
        /// </summary>
        public async Task LoadNewAuditInstancesInLocal(int genericAuditTypeId, AuditInstanceDetailsDto auditInstanceDetailsDto)
        {
            try
            {
                if (auditInstanceDetailsDto != null)
                {
                    // Only AuditTypeId and the JSON are set on the new row.
                    var genericAuditTypeReferenceEntity = new GenericAuditInstanceReferenceEntity();
                    genericAuditTypeReferenceEntity.AuditTypeId = genericAuditTypeId;
                    genericAuditTypeReferenceEntity.GenericAuditString = JsonConvert.SerializeObject(auditInstanceDetailsDto);

                    // Whether an existing row is replaced or a new one added depends on the
                    // entity's primary key, since InsertOrReplace acts on key conflicts.
                    await LocalDatabaseService.Instance.InsertOrReplaceAsync(genericAuditTypeReferenceEntity);
                }
            }
            catch (Exception ex)
            {
                // Failures are logged and not rethrown, so the caller cannot tell whether the row
                // was saved.
                LoggingManager.Error(ex);
            }
        }

        /// <summary>
        /// Reads a stored instance back from its JSON string. Returns null when no row matches,
        /// when the stored JSON deserializes to null, or when anything throws.
        /// </summary>
        public async Task<AuditInstanceDetailsDto> AuditInstanceDetailsFromLocal(int? auditInstanceId,
            Guid auditInstanceGuid)
        {
            try
            {
                AuditInstanceDetailsDto auditInstanceDetailsDto = null;

                // A non-null, non-zero Id wins and the GUID is ignored. Example: Id 57 searches by
                // AuditInstanceId 57, while Id null or 0, as for instances created on the device,
                // searches by the GUID instead.
                var genericAuditInstanceStringEntity = auditInstanceId != null && auditInstanceId != 0 ?
                    await LocalDatabaseService.Instance.GenericAuditInstanceStringTable
                    .Where(x => x.AuditInstanceId == auditInstanceId)
                    .FirstOrDefaultAsync() :
                    await LocalDatabaseService.Instance.GenericAuditInstanceStringTable
                        .Where(x => x.AuditInstanceGuid == auditInstanceGuid)
                        .FirstOrDefaultAsync();

                // A matching row is deserialized as it is; nothing in it is refreshed or merged
                // here.
                if (genericAuditInstanceStringEntity != null)
                {
                    auditInstanceDetailsDto =
                        JsonConvert.DeserializeObject<AuditInstanceDetailsDto>(genericAuditInstanceStringEntity
                            .GenericAuditString);
                }

                // Null when no row matched.
                return auditInstanceDetailsDto;
            }
            catch (Exception ex)
            {
                LoggingManager.Error(ex);
                // Exceptions from the query or from deserialization both end here with null.
                return null;
            }
        }

        /// <summary>
        /// Creates a new audit instance on the device from the reference row for auditTypeId and
        /// returns the new instance GUID as a string. Returns null when the room's mattress type
        /// does not match a room-requiring reference, or when anything throws. roomDetails,
        /// selectedAudit and overDueTypeId are optional and only fill room, date, frequency and
        /// overdue fields.
        /// </summary>
        public async Task<string> CreateNewAuditInstanceInLocal(int auditTypeId, RoomDetailsModel roomDetails = null,
            GenericAuditsModel selectedAudit = null, int? overDueTypeId = null)
        {
            try
            {
                // Empty DTO used only to carry the GUID returned at the end; when no reference row
                // exists, its AuditInstanceGuid is returned as constructed.
                var auditInstanceDetailsDto = new AuditInstanceDetailsDto();
                // The reference JSON for this audit type is the source of the new instance's
                // questions; without it nothing is written.
                var genericAuditInstanceReferenceEntity = await LocalDatabaseService.Instance.GenericAuditReferenceTable
                    .Where(x => x.AuditTypeId == auditTypeId)
                    .FirstOrDefaultAsync();
                // Everything below, including all database writes, happens only when a reference
                // row exists.
                if (genericAuditInstanceReferenceEntity != null)
                {
                    var auditInstanceDetailsEntity = new AuditInstanceDetailsEntity();
                    var auditOverViewEntity = new AuditInstaceOverViewEntity();

                    // Supplies the type's name, IsActive and the Requires* and display flags
                    // copied onto the entity.
                    var auditTypeDetails = await LocalDatabaseService.Instance.GenericAuditTypesTable
                        .Where(x => x.Id == auditTypeId)
                        .FirstOrDefaultAsync();

                    // The home is the one selected in ApplicationContext; its Name is read below,
                    // so a missing home row throws and the method returns null through the catch.
                    var homeDetails = await LocalDatabaseService.Instance.VillageTable.Where(x => x.Id == ApplicationContext.CurrentHomeId).FirstOrDefaultAsync();

                    // Checked before any write, so a mattress mismatch returns null without
                    // leaving any rows behind.
                    if (!string.IsNullOrWhiteSpace(genericAuditInstanceReferenceEntity.GenericAuditString))
                    {
                        var auditData = JsonConvert.DeserializeObject<AuditInstanceDetailsDto>(genericAuditInstanceReferenceEntity.GenericAuditString);
                        // Example: reference MattressTypeId 2, room MattressTypeId 3 and
                        // RequiresRoom true returns null; with no roomDetails the check is
                        // skipped.
                        if (auditData != null && roomDetails != null && auditData.RequiresRoom && auditData.MattressTypeId != roomDetails.MattressTypeId)
                            return null;
                    }

                    // One new GUID identifies the instance across the details row, the overview
                    // row, the string row and the returned value.
                    auditInstanceDetailsEntity.AuditInstanceGuid = Guid.NewGuid().ToString();
                    // Id 0 marks an instance that exists only on the device;
                    // AuditInstanceDetailsFromLocal falls back to the GUID for Id 0.
                    auditInstanceDetailsEntity.Id = 0;

                    // Home and creator come from ApplicationContext, so the current home and user
                    // must be set before calling.
                    auditInstanceDetailsEntity.HomeId = ApplicationContext.CurrentHomeId;
                    auditInstanceDetailsEntity.HomeName = homeDetails.Name;
                    auditInstanceDetailsEntity.CreatedByEmployeeId = ApplicationContext.CurrentLoggedInUsedId;
                    auditInstanceDetailsEntity.CreatedBy = ApplicationContext.CurrentLoggedUserName;
                    auditInstanceDetailsEntity.CreatedDate = DateTime.Now;
                    auditInstanceDetailsEntity.GenericAuditTypeId = auditTypeId;
                    // A missing audit type row throws here and the method returns null through the
                    // catch.
                    auditInstanceDetailsEntity.GenericAuditTypeName = auditTypeDetails.Name;
                    auditInstanceDetailsEntity.IsActive = auditTypeDetails.IsActive;
                    auditInstanceDetailsEntity.IsEditable = true;

                    // Null-conditional chains leave both dates null when no audit was selected or
                    // the audit has no date.
                    auditInstanceDetailsEntity.AuditFromDate = selectedAudit?.AuditStartDate?.ToString();
                    auditInstanceDetailsEntity.AuditToDate = selectedAudit?.AuditDueDate?.ToString();
                    // The frequency is stored only as JSON text.
                    if (selectedAudit != null)
                        auditInstanceDetailsEntity.AuditHomeFrequencyString = JsonConvert.SerializeObject(selectedAudit.AuditHomeFrequency);

                    // These checks run in order; a later requirement overrides an earlier one, so
                    // a required resident (4), employee (6) or date (12) is kept. In Progress (1)
                    // is written only when none of them is required.
                    if (auditTypeDetails.RequiresResident)
                    {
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

                    // Example: RequiresResident false, RequiresEmployee true, RequiresDate false
                    // sets In Progress, then Requires Employee, and the final else-if is skipped
                    // because RequiresEmployee is true, so Requires Employee stays.
                    if (auditTypeDetails.RequiresEmployee)
                    {
                        auditInstanceDetailsEntity.AuditInstanceStatusId = (int)AuditInstanceStatusEnum.RequiresEmployee;
                        auditInstanceDetailsEntity.AuditInstanceStatusName = "Requires Employee";
                        auditInstanceDetailsEntity.StateId = (int?)AuditInstanceStatusEnum.RequiresEmployee;
                        auditInstanceDetailsEntity.StateName = "Requires Employee";
                        auditInstanceDetailsEntity.StateKey = "RequiresEmployee";
                    }
                    else if (!auditTypeDetails.RequiresResident)
                    {
                        auditInstanceDetailsEntity.AuditInstanceStatusId = (int)AuditInstanceStatusEnum.InProgress;
                        auditInstanceDetailsEntity.AuditInstanceStatusName = "In Progress";
                        auditInstanceDetailsEntity.StateId = (int?)AuditInstanceStatusEnum.InProgress;
                        auditInstanceDetailsEntity.StateName = "In Progress";
                        auditInstanceDetailsEntity.StateKey = "InProgress";
                    }

                    // Example: RequiresResident true and RequiresDate true ends at Requires Date,
                    // because this block runs last.
                    if (auditTypeDetails.RequiresDate)
                    {
                        auditInstanceDetailsEntity.AuditInstanceStatusId = (int)AuditInstanceStatusEnum.RequiresDate;
                        auditInstanceDetailsEntity.AuditInstanceStatusName = "Requires Date";
                        auditInstanceDetailsEntity.StateId = (int?)AuditInstanceStatusEnum.RequiresDate;
                        auditInstanceDetailsEntity.StateName = "Requires Date";
                        auditInstanceDetailsEntity.StateKey = "RequiresDate";
                    }
                    else if (!auditTypeDetails.RequiresResident && !auditTypeDetails.RequiresEmployee)
                    {
                        auditInstanceDetailsEntity.AuditInstanceStatusId = (int)AuditInstanceStatusEnum.InProgress;
                        auditInstanceDetailsEntity.AuditInstanceStatusName = "In Progress";
                        auditInstanceDetailsEntity.StateId = (int?)AuditInstanceStatusEnum.InProgress;
                        auditInstanceDetailsEntity.StateName = "In Progress";
                        auditInstanceDetailsEntity.StateKey = "InProgress";
                    }

                    // Room fields are filled only for room-requiring types; with no roomDetails
                    // every one of them ends up null.
                    if (auditTypeDetails.RequiresRoom)
                    {
                        auditInstanceDetailsEntity.RoomId = roomDetails?.RoomId;
                        // With roomDetails null the whole chain yields null rather than calling
                        // ToString.
                        auditInstanceDetailsEntity.RoomNumber = roomDetails?.RoomNumber.ToString();
                        auditInstanceDetailsEntity.MattressTypeId = roomDetails?.MattressTypeId;
                        auditInstanceDetailsEntity.MattressTypeName = roomDetails?.MattressName;
                        auditInstanceDetailsEntity.RoomSetUpId = roomDetails?.RoomSetUpId;
                    }

                    // The type's flags are copied onto the instance so it keeps them even if the
                    // type row changes later.
                    auditInstanceDetailsEntity.RequiresResident = auditTypeDetails.RequiresResident;
                    auditInstanceDetailsEntity.RequiresEmployee = auditTypeDetails.RequiresEmployee;
                    auditInstanceDetailsEntity.RequiresRoom = auditTypeDetails.RequiresRoom;
                    auditInstanceDetailsEntity.RequiresDate = auditTypeDetails.RequiresDate;
                    auditInstanceDetailsEntity.HideCQCRating = auditTypeDetails.HideCQCRating;
                    auditInstanceDetailsEntity.ShowKloes = auditTypeDetails.ShowKloes;
                    auditInstanceDetailsEntity.HideRisksOrHazards = auditTypeDetails.HideRisksOrHazards;


                    // First of three writes; the details row is saved before the overview row and
                    // the string row.
                    await LocalDatabaseService.Instance.InsertOrReplaceAsync(auditInstanceDetailsEntity);

                    // The overview row shares the instance GUID, which is how
                    // LoadAuditInstancesInLocal later reuses it for this instance.
                    auditOverViewEntity.AuditInstanceGuid = auditInstanceDetailsEntity.AuditInstanceGuid;
                    auditOverViewEntity.AuditTypeId = auditTypeId;
                    auditOverViewEntity.HomeId = ApplicationContext.CurrentHomeId;
                    // The overview shows the status name chosen by the checks above.
                    auditOverViewEntity.AuditInstanceStatus = auditInstanceDetailsEntity.AuditInstanceStatusName;
                    auditOverViewEntity.CreatedDate = DateTime.Now;
                    auditOverViewEntity.HomeName = auditInstanceDetailsEntity.HomeName;
                    auditOverViewEntity.AuditTypeName = auditInstanceDetailsEntity.GenericAuditTypeName;
                    auditOverViewEntity.UserId = ApplicationContext.CurrentLoggedInUsedId;
                    // RoomId is 0 when no room was stored on the entity.
                    auditOverViewEntity.RoomId = auditInstanceDetailsEntity.RoomId ?? 0;
                    auditOverViewEntity.RoomGuid = roomDetails?.RoomGuId;
                    auditOverViewEntity.StartDate = selectedAudit?.AuditStartDate;
                    auditOverViewEntity.DueDate = selectedAudit?.AuditDueDate;
                    auditOverViewEntity.ActiveFromDate = selectedAudit?.ActiveFromDate;
                    auditOverViewEntity.ActiveToDate = selectedAudit?.ActiveToDate;
                    auditOverViewEntity.FrequencyId = selectedAudit?.FrequencyId;
                    // Each date is also kept as text, and only when it is present; a missing date
                    // leaves its text field unset.
                    if (selectedAudit != null && selectedAudit.AuditStartDate != null)
                        auditOverViewEntity.StartDateStr = selectedAudit.AuditStartDate.ToString();
                    if (selectedAudit != null && selectedAudit.AuditDueDate != null)
                        auditOverViewEntity.DueDateStr = selectedAudit.AuditDueDate.ToString();
                    if (selectedAudit != null && selectedAudit.ActiveFromDate != null)
                        auditOverViewEntity.ActiveFromDateStr = selectedAudit.ActiveFromDate.ToString();
                    if (selectedAudit != null && selectedAudit.ActiveToDate != null)
                        auditOverViewEntity.ActiveToDateStr = selectedAudit.ActiveToDate.ToString();

                    // Second write: the overview row for the new instance.
                    await LocalDatabaseService.Instance.InsertOrReplaceAsync(auditOverViewEntity);

                    // The reference JSON is deserialized again to build the questions of the new
                    // instance; a blank string or a null result leaves only the details and
                    // overview rows saved.
                    if (!string.IsNullOrWhiteSpace(genericAuditInstanceReferenceEntity.GenericAuditString))
                    {
                        var auditInstanceDetails =
                            JsonConvert.DeserializeObject<AuditInstanceDetailsDto>(genericAuditInstanceReferenceEntity
                                .GenericAuditString);
                        if (auditInstanceDetails != null)
                        {
                            if (roomDetails != null && auditInstanceDetails.RequiresRoom && auditInstanceDetails.MattressTypeId != roomDetails.MattressTypeId)
                                return null;
                            // From here the reference DTO is turned into a fresh instance: new
                            // GUIDs, zeroed Ids, and outcome, submission, resident, employee and
                            // date fields cleared.
                            auditInstanceDetails.AuditInstanceGuid = auditInstanceDetailsEntity.AuditInstanceGuid;
                            // Outcome and audited-by values from the reference are not carried
                            // into the new instance.
                            auditInstanceDetails.AuditedByEmployeeId = null;
                            auditInstanceDetails.AuditOutcomeStatusId = null;
                            auditInstanceDetails.AuditOutcomeStatusName = string.Empty;
                            auditInstanceDetails.StateId = auditInstanceDetailsEntity.AuditInstanceStatusId;
                            auditInstanceDetails.StateName = auditInstanceDetailsEntity.StateName;
                            auditInstanceDetails.StateKey = auditInstanceDetailsEntity.StateKey;
                            auditInstanceDetails.AuditInstanceStatusName = auditInstanceDetails.AuditInstanceStatusName;
                            auditInstanceDetails.AuditInstanceStatusId = auditInstanceDetails.AuditInstanceStatusId;
                            // Same GUID as the overview and details rows.
                            auditInstanceDetails.AuditInstanceGuid = auditOverViewEntity.AuditInstanceGuid;
                            auditInstanceDetails.SubmittedDate = null;
                            auditInstanceDetails.ResidentId = null;
                            auditInstanceDetails.ServiceUserId = null;
                            auditInstanceDetails.EmployeeId = null;
                            auditInstanceDetails.AuditFromDate = null;
                            auditInstanceDetails.AuditToDate = null;

                            // The same order of checks as on the entity, so the DTO's final state
                            // matches the entity's state.
                            if (auditInstanceDetails.RequiresResident)
                            {
                                auditInstanceDetails.AuditInstanceStatusId = (int)AuditInstanceStatusEnum.RequiresResident;
                                auditInstanceDetails.AuditInstanceStatusName = "Requires Resident";
                                auditInstanceDetails.StateId = (int?)AuditInstanceStatusEnum.RequiresResident;
                                auditInstanceDetails.StateName = "Requires Resident";
                                auditInstanceDetails.StateKey = "RequiresResident";
                            }
                            else
                            {
                                auditInstanceDetails.AuditInstanceStatusId = (int)AuditInstanceStatusEnum.InProgress;
                                auditInstanceDetails.AuditInstanceStatusName = "In Progress";
                                auditInstanceDetails.StateId = (int?)AuditInstanceStatusEnum.InProgress;
                                auditInstanceDetails.StateName = "In Progress";
                                auditInstanceDetails.StateKey = "InProgress";
                            }

                            if (auditInstanceDetails.RequiresEmployee)
                            {
                                auditInstanceDetails.AuditInstanceStatusId = (int)AuditInstanceStatusEnum.RequiresEmployee;
                                auditInstanceDetails.AuditInstanceStatusName = "Requires Employee";
                                auditInstanceDetails.StateId = (int?)AuditInstanceStatusEnum.RequiresEmployee;
                                auditInstanceDetails.StateName = "Requires Employee";
                                auditInstanceDetails.StateKey = "RequiresEmployee";
                            }
                            else if (!auditInstanceDetails.RequiresResident)
                            {
                                auditInstanceDetails.AuditInstanceStatusId = (int)AuditInstanceStatusEnum.InProgress;
                                auditInstanceDetails.AuditInstanceStatusName = "In Progress";
                                auditInstanceDetails.StateId = (int?)AuditInstanceStatusEnum.InProgress;
                                auditInstanceDetails.StateName = "In Progress";
                                auditInstanceDetails.StateKey = "InProgress";
                            }

                            if (auditInstanceDetails.RequiresDate)
                            {
                                auditInstanceDetails.AuditInstanceStatusId = (int)AuditInstanceStatusEnum.RequiresDate;
                                auditInstanceDetails.AuditInstanceStatusName = "Requires Date";
                                auditInstanceDetails.StateId = (int?)AuditInstanceStatusEnum.RequiresDate;
                                auditInstanceDetails.StateName = "Requires Date";
                                auditInstanceDetails.StateKey = "RequiresDate";
                            }
                            else if (!auditInstanceDetails.RequiresResident && !auditInstanceDetails.RequiresEmployee)
                            {
                                auditInstanceDetails.AuditInstanceStatusId = (int)AuditInstanceStatusEnum.InProgress;
                                auditInstanceDetails.AuditInstanceStatusName = "In Progress";
                                auditInstanceDetails.StateId = (int?)AuditInstanceStatusEnum.InProgress;
                                auditInstanceDetails.StateName = "In Progress";
                                auditInstanceDetails.StateKey = "InProgress";
                            }


                            // Room fields on the DTO follow its own RequiresRoom flag from the
                            // reference JSON, with the same null handling as on the entity.
                            if (auditInstanceDetails.RequiresRoom)
                            {
                                auditInstanceDetails.RoomId = roomDetails?.RoomId;
                                auditInstanceDetails.RoomNumber = roomDetails?.RoomNumber.ToString();
                                auditInstanceDetails.MattressTypeId = roomDetails?.MattressTypeId;
                                auditInstanceDetails.MattressTypeName = roomDetails?.MattressName;
                                auditInstanceDetails.RoomSetUpId = roomDetails?.RoomSetUpId;
                            }

                            // Every question and sub-question gets a new QuestionInstanceGuid and
                            // zeroed Ids, so nothing refers to records of the instance the
                            // reference was built from.
                            if (auditInstanceDetails.Questions != null && auditInstanceDetails.Questions.ToList().Count > 0)
                            {
                                foreach (var question in auditInstanceDetails.Questions.ToList())
                                {
                                    // A new GUID per question; the question's answers and
                                    // sub-questions are pointed at it below.
                                    question.QuestionInstanceGuid = Guid.NewGuid().ToString();
                                    question.AuditInstanceGuid = auditInstanceDetails.AuditInstanceGuid;
                                    question.SelectedAnswers = new List<AnswerListDto>();
                                    question.ParentId = null;
                                    // Id 0 marks the question as not yet saved on the server.
                                    question.Id = 0;
                                    question.AuditInstanceId = 0;
                                    // Answers are re-keyed to the new question GUID with their
                                    // server QuestionInstanceId cleared.
                                    if (question.Answers != null && question.Answers.ToList().Count > 0)
                                    {
                                        question.Answers.ForEach(x => x.QuestionInstanceId = 0);
                                        question.Answers.ForEach(x => x.QuestionInstanceGuid = question.QuestionInstanceGuid);
                                    }

                                    // Sub-questions get the parent's new GUID as
                                    // ParentQuestionInstanceGuid and the instance GUID.
                                    if (question.SubQuestions != null && question.SubQuestions.ToList().Count > 0)
                                    {
                                        question.SubQuestions.ToList().ForEach(x => x.QuestionInstanceGuid = Guid.NewGuid().ToString());
                                        question.SubQuestions.ToList().ForEach(x => x.ParentQuestionInstanceGuid = question.QuestionInstanceGuid);
                                        question.SubQuestions.ToList().ForEach(x => x.Id = 0);
                                        question.SubQuestions.ToList().ForEach(x => x.AuditInstanceGuid = auditInstanceDetails.AuditInstanceGuid);
                                        // Each sub-question is expected to have a non-null Answers
                                        // list; a null one throws here and the call returns null,
                                        // with the details and overview rows already saved.
                                        question.SubQuestions.ForEach(x => x.Answers.ToList().ForEach(y => y.QuestionInstanceId = 0));
                                        question.SubQuestions.ForEach(x => x.AuditInstanceId = 0);

                                        // Per sub-question pass that fixes the final GUID, parent
                                        // link, instance GUID and answer links.
                                        foreach (var subQuestion in question.SubQuestions.ToList())
                                        {
                                            subQuestion.SelectedAnswers = new List<AnswerListDto>();
                                            subQuestion.AuditInstanceGuid = auditInstanceDetailsDto.AuditInstanceGuid;
                                            subQuestion.ParentQuestionInstanceGuid = question.QuestionInstanceGuid;
                                            subQuestion.AuditInstanceId = 0;
                                            subQuestion.AuditInstanceGuid = auditInstanceDetails.AuditInstanceGuid;
                                            // This is the GUID the sub-question is saved with; it
                                            // replaces the one set a few lines above, and its
                                            // answers are given this value next.
                                            subQuestion.QuestionInstanceGuid = Guid.NewGuid().ToString();
                                            subQuestion.Id = 0;

                                            // Same non-null Answers expectation as above.
                                            if (subQuestion.Answers.ToList().Count > 0)
                                            {
                                                foreach (var answer in subQuestion.Answers.ToList())
                                                {
                                                    // Each answer points at its sub-question's final
                                                    // GUID.
                                                    answer.QuestionInstanceGuid = subQuestion.QuestionInstanceGuid;
                                                    answer.QuestionInstanceId = 0;
                                                    subQuestion.Answers.ToList()[subQuestion.Answers.IndexOf(answer)] = answer;
                                                }
                                            }

                                            question.SubQuestions.ToList()[question.SubQuestions.IndexOf(subQuestion)] = subQuestion;
                                        }

                                        if (question.Answers != null && question.Answers.ToList().Count > 0)
                                        {
                                            question.Answers.ForEach(x => x.QuestionInstanceId = 0);
                                            question.Answers.ForEach(x => x.QuestionInstanceGuid = question.QuestionInstanceGuid);
                                        }
                                    }

                                    auditInstanceDetails.Questions.ToList()[
                                        auditInstanceDetails.Questions.IndexOf(question)] =
                                        question;
                                }
                            }

                            // Third write: the JSON string row for the new instance, keyed by GUID
                            // only, with no AuditInstanceId.
                            var genericAuditInstanceStringEntity = new GenericAuditInstanceStringEntity();
                            // The GUID that the method returns.
                            auditInstanceDetailsDto.AuditInstanceGuid =
                                auditInstanceDetails.AuditInstanceGuid;
                            // In this path the GUID was just set from the new overview row, so the
                            // parse receives the freshly generated value.
                            genericAuditInstanceStringEntity.AuditInstanceGuid =
                                new Guid(auditInstanceDetails.AuditInstanceGuid ?? Guid.Empty.ToString());
                            // Id 0 in the stored JSON as well, matching the details row.
                            auditInstanceDetails.Id = 0;
                            auditInstanceDetails.IsEditable = true;
                            // The optional overdue type is stored only in the JSON string.
                            auditInstanceDetails.OverdueType = overDueTypeId;
                            // The whole prepared DTO, with questions, is stored as one JSON
                            // string.
                            genericAuditInstanceStringEntity.GenericAuditString = JsonConvert.SerializeObject(auditInstanceDetails);
                            await LocalDatabaseService.Instance.InsertOrReplaceAsync(genericAuditInstanceStringEntity);
                        }
                    }
                }

                // When a reference row was processed this is the new instance GUID; otherwise it
                // is whatever the empty DTO carries.
                return auditInstanceDetailsDto.AuditInstanceGuid;
            }
            catch (Exception ex)
            {
                // Any failure is logged and reported to the caller as null, even if some rows were
                // already written.
                LoggingManager.Error(ex);
                return null;
            }
        }
    }
}
