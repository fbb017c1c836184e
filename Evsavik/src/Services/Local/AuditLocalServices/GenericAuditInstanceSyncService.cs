using Evsavik.Dal;
using Evsavik.Dal.Entities;
using Evsavik.Dal.Entities.Audits;
using Evsavik.Dtos;
using Evsavik.Dtos.Audits;
using Evsavik.Dtos.IncidentManagement;
using Evsavik.Helpers;
using Evsavik.Services.GenericAudit;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms.Internals;

namespace Evsavik.Services.Local.AuditLocalServices
{
    /// <summary>
    /// Pushes rooms, audit instances, answers, residents, employees, section actions, attachments,
    /// suggested actions and risks that were saved offline. Local rows are then updated with the
    /// server ids.
    /// </summary>
    public class GenericAuditInstanceSyncService
    {
        /// <summary>
        /// One shared instance; the class has no fields, so calls share no state.
        /// </summary>
        public static readonly GenericAuditInstanceSyncService Instance = new GenericAuditInstanceSyncService();

        /// <summary>
        /// Synch Updated AuditInstances
        /// </summary>
        public async Task SyncUpdatedAuditInstances()
        {
            // Every failure in the steps below is logged and swallowed here, so the caller never
            // sees an exception.
            try
            {
                LoggingManager.Enter($"{nameof(SyncUpdatedAuditInstances)}");
                // Rooms that already exist on the server (RoomId is not 0) but were edited locally
                // are pushed first. After that, rooms created offline (RoomId is 0) are pushed.
                // Both steps run before any audit is sent, so the local audit details already
                // carry server room ids when SubmitNewAuditInstancesToServer copies RoomId and
                // RoomSetUpId from them at 296.
                var newRoomsListInLocal = await LocalDatabaseService.Instance.RoomMattressTable.Where(x => x.IsUpdatedLocally && x.RoomId != 0).ToListAsync();
                if (newRoomsListInLocal != null && newRoomsListInLocal.Count > 0)
                {
                    await SyncUpdatedRoomsToServer(newRoomsListInLocal);
                }
                // A RoomId of 0 marks a room the server has never seen. This query is not limited
                // to rows with IsUpdatedLocally.
                var listGenericAuditInstanceStringEntity = await LocalDatabaseService.Instance.RoomMattressTable.Where(x => x.RoomId == 0).ToListAsync();
                if (listGenericAuditInstanceStringEntity != null && listGenericAuditInstanceStringEntity.Count > 0)
                {
                    await SyncNewRoomsToServer(listGenericAuditInstanceStringEntity);
                }
                var updatedAuditInstancesInLocal = await LocalDatabaseService.Instance.GenericAuditInstanceStringTable.ToListAsync();
                // ToListAsync returns a list, which may be empty, so only the count is checked
                // here.
                if (updatedAuditInstancesInLocal.Count > 0)
                {
                    List<AuditInstanceDetailsDto> auditInstances = new List<AuditInstanceDetailsDto>();
                    foreach (var item in updatedAuditInstancesInLocal)
                    {
                        // For every updated AuditInstance from local storage..
                        var localAuditInstance = JsonConvert.DeserializeObject<AuditInstanceDetailsDto>(item.GenericAuditString);
                        // The same query runs on every pass of the loop. An instance is collected
                        // only when its overview has a server id and is flagged as updated.
                        var overview = await LocalDatabaseService.Instance.GenericAuditInstanceOverViewTable.Where(x => x.IsAuditInstanceUpdated && x.AuditInstanceId != 0).ToListAsync();
                        if (overview.Count > 0)
                        {
                            bool isUpdatedOverViewFound = overview.Any(x => x.AuditInstanceId == localAuditInstance.Id && x.IsAuditInstanceUpdated);
                            if (isUpdatedOverViewFound)
                            {
                                auditInstances.Add(localAuditInstance);
                            }
                        }

                    }

                    await SubmitAuditInstanceOverViewDetailsWithDto(auditInstances);
                    await SubmitGenericAuditQuestionsToServerWithDtos(auditInstances);
                    await GenericAuditSyncService.Instance.SubmitUpdatedInstanceRsikToServer();
                    // Queued audit actions are sent through SubmitAuditActionsToServer only when
                    // no updated instance was collected above. In the other case,
                    // SubmitGenericAuditQuestionsToServerWithDtos has already sent section actions
                    // for the collected instances.
                    if (auditInstances.Count == 0)
                    {
                        await SubmitAuditActionsToServer();
                    }
                }

                // New instances are sent after updated ones, so that the flag reset inside this
                // call does not hide updated instances from the loop above.
                await SubmitNewAuditInstancesToServer();
                // All pending overview flags are cleared at the end of the run, whether or not
                // each step before this succeeded.
                var newAuditInstancesOverView = await LocalDatabaseService.Instance.GenericAuditInstanceOverViewTable.Where(x => x.IsAuditInstanceUpdated).ToListAsync();
                foreach (var item in newAuditInstancesOverView)
                {
                    if (item != null)
                    {
                        item.IsAuditInstanceUpdated = false;
                        await LocalDatabaseService.Instance.UpdateAsync(item);
                    }
                }

                LoggingManager.Exit($"{nameof(SyncUpdatedAuditInstances)}");
            }
            catch (Exception ex)
            {
                LoggingManager.Error(ex);
            }
        }

        private async Task SyncNewRoomsToServer(List<RoomDetailsEntity> newRoomsListInLocal)
        {
            try
            {
                LoggingManager.Enter($"{nameof(SyncNewRoomsToServer)}");
                foreach (var room in newRoomsListInLocal)
                {
                    RoomsDto rooms = new RoomsDto()
                    {
                        HomeId = room.HomeId,
                        RoomNumber = room.RoomNumber,
                        NumberOfBeds = 1
                    };
                    var roomNewId = await GenericAuditService.Instance.AddRoom(rooms);
                    if (roomNewId != null)
                    {
                        
                        // The mattress type can be assigned only once the server has returned the
                        // room id.
                        var newRoomSetUpId = await GenericAuditService.Instance.AssignMatressTypetoRoom(Convert.ToInt32(roomNewId), room.MattressTypeId);
                        var roomSetUpId = Convert.ToInt32(newRoomSetUpId);
                        room.RoomId = Convert.ToInt32(roomNewId);
                        await LocalDatabaseService.Instance.UpdateAsync(room);
                        // Overviews and details are found by guid, because they were saved before
                        // the room had a server id.
                        var audits = await LocalDatabaseService.Instance.GenericAuditInstanceOverViewTable.Where(x => x.RoomGuid == room.Guid).ToListAsync();
                        if (audits != null && audits.Count > 0)
                        {

                            foreach (var audit in audits)
                            {
                                AuditInstaceOverViewEntity overview = audit;
                                AuditInstanceDetailsEntity details = await LocalDatabaseService.Instance.GenericAuditInstanceDetailsTable.Where(x => x.AuditInstanceGuid == audit.AuditInstanceGuid).FirstOrDefaultAsync();
                                if (details != null)
                                {
                                    // Details and question rows get the server room id and set-up
                                    // id, so that audits sent later refer to the server room.
                                    details.RoomId = Convert.ToInt32(roomNewId);
                                    details.RoomNumber = room.RoomNumber.ToString();
                                    details.RoomSetUpId = Convert.ToInt32(roomSetUpId);
                                    await LocalDatabaseService.Instance.UpdateAsync(details);
                                    var questionDetails = await LocalDatabaseService.Instance.GenericAuditQuestionInstancesTable.Where(x => x.AuditInstanceGuid == audit.AuditInstanceGuid).ToListAsync();
                                    if (questionDetails != null && questionDetails.Count > 0)
                                    {
                                        foreach (var dt in questionDetails)
                                        {
                                            dt.RoomId = Convert.ToInt32(roomNewId);
                                            dt.RoomNumber = room.RoomNumber.ToString();
                                            await LocalDatabaseService.Instance.UpdateAsync(dt);

                                        }
                                    }
                                }
                                // The overview is updated even when no details row exists for it.
                                overview.RoomId = Convert.ToInt32(roomNewId);
                                await LocalDatabaseService.Instance.UpdateAsync(overview);
                            }
                        }
                     
                    }
                }
                LoggingManager.Exit($"{nameof(SyncNewRoomsToServer)}");
            }
            catch (Exception ex)
            {
                LoggingManager.Error(ex);
            }
        }

        private async Task SyncUpdatedRoomsToServer(List<RoomDetailsEntity> updatedRoomsInLocal)
        {
            try
            {
                LoggingManager.Enter($"{nameof(SyncUpdatedRoomsToServer)}");
                foreach (var room in updatedRoomsInLocal)
                {
                    RoomsDto rooms = new RoomsDto()
                    {
                        Id = room.RoomId,
                        NumberOfBeds = 1,
                        RoomNumber = Convert.ToInt32(room.RoomNumber),
                        RoomSetupId = room.RoomSetUpId

                    };
                    var newId = await GenericAuditService.Instance.UpdateRooms(rooms);
                    if (newId != null)
                    {
                        room.RoomId = Convert.ToInt32(newId);
                        // The mattress type is assigned again after each update, and the returned
                        // set-up id replaces the local one.
                        room.RoomSetUpId = Convert.ToInt32(await GenericAuditService.Instance.AssignMatressTypetoRoom(Convert.ToInt32(newId), room.MattressTypeId));
                        await LocalDatabaseService.Instance.UpdateAsync(room);
                        var audits = await LocalDatabaseService.Instance.GenericAuditInstanceOverViewTable.Where(x => x.RoomGuid == room.Guid).ToListAsync();
                        if (audits != null && audits.Count > 0)
                        {
                            foreach (var audit in audits)
                            {
                                AuditInstaceOverViewEntity overview = audit;
                                AuditInstanceDetailsEntity details = await LocalDatabaseService.Instance.GenericAuditInstanceDetailsTable.Where(x => x.AuditInstanceGuid == audit.AuditInstanceGuid).FirstOrDefaultAsync();
                                if (details != null)
                                {
                                    details.RoomId = room.RoomId;
                                    details.RoomNumber = room.RoomNumber.ToString();
                                    details.RoomSetUpId = room.RoomSetUpId;
                                    await LocalDatabaseService.Instance.UpdateAsync(details);
                                    var questionDetails = await LocalDatabaseService.Instance.GenericAuditQuestionInstancesTable.Where(x => x.AuditInstanceGuid == audit.AuditInstanceGuid).ToListAsync();
                                    if (questionDetails != null && questionDetails.Count > 0)
                                    {
                                        foreach (var dt in questionDetails)
                                        {
                                            dt.RoomId = room.RoomId;
                                            dt.RoomNumber = room.RoomNumber.ToString();
                                            await LocalDatabaseService.Instance.UpdateAsync(dt);
                                        }
                                    }
                                }
                                // The room id is copied into every linked overview, details row
                                // and question row, just as for new rooms.
                                overview.RoomId = Convert.ToInt32(newId);
                                await LocalDatabaseService.Instance.UpdateAsync(overview);
                            }
                        }
                    }
                }
                LoggingManager.Exit($"{nameof(SyncUpdatedRoomsToServer)}");
            }
            catch (Exception ex)
            {
                LoggingManager.Error(ex);
            }
        }

        private async Task SubmitNewAuditInstancesToServer()
        {
            LoggingManager.Enter($"{nameof(SubmitNewAuditInstancesToServer)}");
            try
            {
                var newAuditInstancesInLocal = await LocalDatabaseService.Instance.GenericAuditInstanceStringTable.Where(x => x.AuditInstanceId == 0).ToListAsync();
                if (newAuditInstancesInLocal != null && newAuditInstancesInLocal.Count > 0)
                {
                    foreach (var newAuditInstance in newAuditInstancesInLocal)
                    {
                        // Each new instance has its own catch, so a failure in one instance does
                        // not stop the ones after it.
                        try
                        {
                            // For every new AuditInstance from local storage..
                            var localAuditInstance = JsonConvert.DeserializeObject<AuditInstanceDetailsDto>(newAuditInstance.GenericAuditString);
                            if (localAuditInstance != null)
                            {
                                // A resident created offline is pushed first only when the audit
                                // needs a resident and has none (ResidentId is 0). Its server id
                                // then goes into the instance before the instance is posted.
                                if (localAuditInstance.RequiresResident && localAuditInstance.ResidentId == 0)
                                {
                                    var newResidentInlocal = await LocalDatabaseService.Instance.ServiceUsersTable.Where(x => x.AuditInstanceGuid == localAuditInstance.AuditInstanceGuid).FirstOrDefaultAsync();
                                    if (newResidentInlocal != null)
                                    {
                                        var serviceUserDto = ConvertServiceUserEntityToDto(newResidentInlocal);
                                        var serviceUserResult = await IncidentBoardService.Instance.SaveSerivceUser(serviceUserDto);

                                        if (serviceUserResult)
                                        {
                                            var newHomeResidents = await IncidentBoardService.Instance.GetServiceUsersByHomes(localAuditInstance.HomeId.ToString());

                                            if (newHomeResidents != null && newHomeResidents.Count > 0)
                                            {
                                                newHomeResidents = newHomeResidents.OrderBy(x => x.Id).ToList();
                                                // The server call does not return an id for the
                                                // saved resident. Instead the home's residents are
                                                // sorted by Id and the last one is taken as the new
                                                // resident. This depends on the newly saved resident
                                                // having the highest Id in that home when the list
                                                // is read.
                                                var resident = newHomeResidents[newHomeResidents.Count - 1];

                                                newResidentInlocal.Id = resident.Id;
                                                localAuditInstance.ResidentId = resident.Id;
                                                await LocalDatabaseService.Instance.InsertOrReplaceAsync(newResidentInlocal);

                                            }
                                        }
                                        newResidentInlocal = null;

                                    }
                                }


                                // Only an employee row that is still unsynced (Id is 0) and tied
                                // to this audit by guid is pushed. EmployeeId is set only when the
                                // server returns a non-zero Id.
                                if (localAuditInstance.RequiresEmployee && localAuditInstance.EmployeeId == 0)
                                {
                                    var newEmployeeInLocal = await LocalDatabaseService.Instance.NewEmployeeTable.Where(x => x.AuditInstanceGuid == localAuditInstance.AuditInstanceGuid && x.Id == 0).FirstOrDefaultAsync();
                                    if (newEmployeeInLocal != null)
                                    {
                                        var employee = ConvertEmployeeEntityToDto(newEmployeeInLocal);
                                        if (!string.IsNullOrWhiteSpace(employee.EmployeeGradeIdsString))
                                        {
                                            // EmployeeGradeIdsString is a comma-separated list, so
                                            // "3,7" becomes [3, 7]. Surrounding spaces are
                                            // accepted, but an empty entry such as in "3,,7"
                                            // throws FormatException, and the per-instance catch
                                            // then logs it.
                                            var employeeGradeIds = employee.EmployeeGradeIdsString.Split(',').ToList();
                                            employee.EmployeeGradeIds = new List<int>();
                                            foreach (var item in employeeGradeIds)
                                            {
                                                employee.EmployeeGradeIds.Add(Convert.ToInt32(item));
                                            }
                                        }
                                        var serviceResult = await GenericAuditService.Instance.AddEmployee(employee);
                                        if (serviceResult != null && serviceResult.Id != 0)
                                        {
                                            localAuditInstance.EmployeeId = serviceResult.Id;
                                            newEmployeeInLocal.Id = serviceResult.Id;
                                            await LocalDatabaseService.Instance.InsertOrReplaceAsync(newEmployeeInLocal);

                                        }
                                        newEmployeeInLocal = null;

                                    }
                                }



                                if (localAuditInstance.RequiresRoom)
                                {
                                    if (localAuditInstance.RoomId == 0)
                                    {
                                        // Room ids come from the details table, not from the JSON
                                        // string, because SyncNewRoomsToServer writes the server
                                        // room id only into the details, overview and question
                                        // rows. It never writes it into the serialized instance.
                                        var roomDetails = await LocalDatabaseService.Instance.GenericAuditInstanceDetailsTable.Where(x => x.AuditInstanceGuid == localAuditInstance.AuditInstanceGuid).FirstOrDefaultAsync();
                                        if (roomDetails != null)
                                        {
                                            localAuditInstance.RoomId = roomDetails.RoomId;
                                            localAuditInstance.RoomSetUpId = roomDetails.RoomSetUpId;
                                        }
                                    }
                                }


                                var newAuditInstance1 = await GenericAuditService.Instance.SyncLocalAuditInstanceToServer(localAuditInstance);
                                if (newAuditInstance1 != null)
                                {
                                    // Only the row just sent is removed, and only once the server
                                    // returned an instance, so a failed one is sent again next time.
                                    await LocalDatabaseService.Instance.DeleteAsync(newAuditInstance);
                                    localAuditInstance.Id = newAuditInstance1.Id;

                                    var updatedAuditOverView = await LocalDatabaseService.Instance.GenericAuditInstanceOverViewTable.Where(x => x.AuditInstanceGuid == localAuditInstance.AuditInstanceGuid).FirstOrDefaultAsync();
                                    if (updatedAuditOverView != null)
                                    {
                                        updatedAuditOverView.AuditInstanceId = localAuditInstance.Id;
                                        updatedAuditOverView.IsAuditInstanceUpdated = false;
                                        await LocalDatabaseService.Instance.UpdateAsync(updatedAuditOverView);

                                    }

                                    // The new server instance Id is written into every question
                                    // and sub-question before they are sent, because each question
                                    // is posted on its own with its AuditInstanceId.
                                    localAuditInstance.Questions.ForEach(x => { x.AuditInstanceId = localAuditInstance.Id; });
                                    localAuditInstance.Questions.ForEach(x => { x.SubQuestions.ForEach(y => { y.AuditInstanceId = localAuditInstance.Id; }); });

                                    var listQuestions = new List<QuestionInstanceDetailsDto>();

                                    listQuestions.AddRange(localAuditInstance.Questions);

                                    // Add sub question
                                    foreach (var question in localAuditInstance.Questions)
                                    {
                                        if (question.SubQuestions != null && question.SubQuestions.ToList().Count > 0)
                                        {
                                            listQuestions.AddRange(question.SubQuestions);
                                        }
                                    }

                                    if (listQuestions != null && listQuestions.Count > 0)
                                    {
                                        var AuditInstanceQuestions = listQuestions;

                                        if (AuditInstanceQuestions != null && AuditInstanceQuestions.Count > 0)
                                        {
                                            foreach (var question in AuditInstanceQuestions)
                                            {
                                                // Each question has its own catch, so one failing
                                                // question does not stop the rest of the instance.
                                                try
                                                {
                                                    var getQuestionDetails = await GetAuditQuestionDetails(question);
                                                    if (getQuestionDetails != null)
                                                    {
                                                        var questionInstance = await GenericAuditService.Instance.SyncLocalQuestionInstanceToServer(getQuestionDetails);

                                                        if (questionInstance != null)
                                                        {
                                                            question.Id = questionInstance.Id;
                                                            // listQuestions holds all top-level questions before
                                                            // any sub-question, because of the AddRange at 325
                                                            // and then at 332. A parent is therefore always sent
                                                            // before its children. Once the parent's server Id
                                                            // is known, it is written into ParentId on every
                                                            // child that points at it by guid. For example, if
                                                            // the parent comes back with Id 812, each child
                                                            // whose ParentQuestionInstanceGuid matches the
                                                            // parent is sent later with ParentId 812.
                                                            if (listQuestions.Where(x => x.ParentQuestionInstanceGuid == question.QuestionInstanceGuid).ToList().Count > 0)
                                                            {
                                                                if (question.SubQuestions != null)
                                                                {
                                                                    if (question.SubQuestions != null && question.SubQuestions.ToList().Count > 0)
                                                                    {
                                                                        // The children are the same object references that
                                                                        // are held in listQuestions, so changing them here
                                                                        // changes what the later iterations of this loop
                                                                        // send.
                                                                        listQuestions.Where(x => x.ParentQuestionInstanceGuid == question.QuestionInstanceGuid).ToList().ForEach(x => { x.ParentId = questionInstance.Id; });

                                                                    }
                                                                }
                                                            }

                                                            // Failures in this action-id lookup are logged and
                                                            // swallowed here, so that attachments and suggested
                                                            // actions for the question are still sent.
                                                            try
                                                            {

                                                                if (questionInstance.SelectedAnswers != null && questionInstance.SelectedAnswers.Count() > 0)
                                                                {
                                                                    if (questionInstance.SelectedAnswers.ToList()[0].Action != null)
                                                                    {
                                                                        // The local action row takes the ActionId that the
                                                                        // server assigned to the first selected answer. Only
                                                                        // the first selected answer is looked at.
                                                                        var getAction = await LocalDatabaseService.Instance.GenericAuditActionTable.Where(x => x.QuestionInstanceGuid == question.QuestionInstanceGuid).FirstOrDefaultAsync();
                                                                        if (getAction != null)
                                                                        {
                                                                            getAction.ActionId = Convert.ToInt32(questionInstance.SelectedAnswers.ToList()[0].ActionId);
                                                                            await LocalDatabaseService.Instance.UpdateAsync(getAction);
                                                                        }
                                                                    }
                                                                }

                                                            }
                                                            catch (Exception ex)
                                                            {

                                                                LoggingManager.Error(ex);
                                                            }

                                                            // Attachments saved offline are tied to their
                                                            // question by guid only. They get the server
                                                            // question Id first, and then they are read back by
                                                            // that Id at 401 for upload.
                                                            var LocalAttachments = await LocalDatabaseService.Instance.AuditAttachmentsTable.Where(x => x.questionInstanceGuid == question.QuestionInstanceGuid).ToListAsync();
                                                            if (LocalAttachments != null && LocalAttachments.Count > 0)
                                                            {
                                                                foreach (var item in LocalAttachments)
                                                                {
                                                                    item.QuestionInstanceId = questionInstance.Id;
                                                                    await LocalDatabaseService.Instance.UpdateAsync(item);
                                                                }
                                                            }


                                                            LoggingManager.Info("Getting attachments from local");
                                                            var Attachments = await LocalDatabaseService.Instance.AuditAttachmentsTable.Where(x => x.QuestionInstanceId == questionInstance.Id).ToListAsync();
                                                            if (Attachments != null && Attachments.Count > 0)
                                                            {
                                                                LoggingManager.Info("Attachments found");
                                                                foreach (var item in Attachments)
                                                                {
                                                                    AuditFileDetailsDto dto = new AuditFileDetailsDto()
                                                                    {
                                                                        FileName = item.FileName,
                                                                        FileType = item.FileType,
                                                                        QuestionInstanceId = item.QuestionInstanceId,
                                                                        FileStream = item.FileStream
                                                                    };
                                                                    await GenericAuditService.Instance.UploadAttachmentForSelectedQuestion(dto);
                                                                    LoggingManager.Info("Synced Attachments");

                                                                    // IsCreatedlocally is cleared after each upload
                                                                    // call, whatever that call returned.
                                                                    item.IsCreatedlocally = false;
                                                                    await LocalDatabaseService.Instance.UpdateAsync(item);

                                                                }
                                                            }
                                                            else
                                                            {
                                                                LoggingManager.Info("Attachments not found");
                                                            }


                                                            // This branch runs only when the server reply gives
                                                            // the first selected answer a non-zero ActionId.
                                                            // Only a suggested-action row that has not yet been
                                                            // linked to an action (ActionId null or 0) is sent,
                                                            // and it is stamped with the server action, question
                                                            // and instance ids.
                                                            if (questionInstance.SelectedAnswers.ToList().Count > 0 && questionInstance.SelectedAnswers.ToList()[0].ActionId != null && questionInstance.SelectedAnswers.ToList()[0].ActionId != 0)
                                                            {
                                                                var localSActionDetails = await LocalDatabaseService.Instance.SuggestedActionTimeLineTable.Where(x => x.QuestionInstanceGuid == question.QuestionInstanceGuid && x.AuditInstanceGuid == question.AuditInstanceGuid && (x.ActionId == null || x.ActionId == 0)).FirstOrDefaultAsync();

                                                                if (localSActionDetails != null)
                                                                {
                                                                    var suggestedActionTimeLineDto = ConvertSuggestedActionTimeLineEntityToDto(localSActionDetails);
                                                                    if (suggestedActionTimeLineDto != null)
                                                                    {
                                                                        suggestedActionTimeLineDto.ActionId = questionInstance.SelectedAnswers.ToList()[0].ActionId;
                                                                        suggestedActionTimeLineDto.QuestionInstanceId = questionInstance.Id;
                                                                        suggestedActionTimeLineDto.AuditInstanceId = question.AuditInstanceId;
                                                                        await GenericAuditService.Instance.SaveSuggestedActionTimeLineDetailsToServer(suggestedActionTimeLineDto);
                                                                    }
                                                                }

                                                            }
                                                        }
                                                    }

                                                }
                                                catch (Exception ex)
                                                {
                                                    LoggingManager.Error(ex);
                                                }

                                            }
                                        }
                                    }
                                    if (localAuditInstance.Sections != null && localAuditInstance.Sections.ToList().Count > 0)
                                    {
                                        var sections = localAuditInstance.Sections.ToList();

                                        foreach (var section in sections)
                                        {
                                            var localCreatedAction = await LocalDatabaseService.Instance.GenericAuditActionTable.Where(x => x.ActionGuid == section.ActionGuid).FirstOrDefaultAsync();
                                            if (localCreatedAction != null)
                                            {
                                                DateTime? dateDue = null;
                                                if (!string.IsNullOrWhiteSpace(localCreatedAction.DateDue))
                                                {
                                                    // Convert.ToDateTime parses the text using the
                                                    // current culture and throws FormatException when it
                                                    // cannot read it.
                                                    dateDue = Convert.ToDateTime(localCreatedAction.DateDue);
                                                }
                                                Dtos.Actions locallyCreatedAction = new Dtos.Actions
                                                {
                                                    ActionDescription = localCreatedAction.ActionDescription,
                                                    ActionIdView = localCreatedAction.ActionIdView,
                                                    ActionTipComment = localCreatedAction.ActionTipComment,
                                                    ActionTitle = localCreatedAction.ActionTitle,
                                                    CategoryFk = localCreatedAction.CategoryFk,
                                                    CompletedPercent = localCreatedAction.CompletitionPercentage,
                                                    CreatedByFk = localCreatedAction.CreatedByFk,
                                                    DateDue = dateDue,
                                                    EmployeeFk = localCreatedAction.EmployeeFk,
                                                    EndDate = localCreatedAction.EndDate,
                                                    ExternalReportId = localCreatedAction.ExternalReportId,
                                                    FirstUpdateRequest = localCreatedAction.FirstUpdateRequest,
                                                    FlagClearedDate = localCreatedAction.FlagClearedDate,
                                                    Flagged = localCreatedAction.Flagged,
                                                    FlagSetDate = localCreatedAction.FlagSetDate,
                                                    HomeId = localCreatedAction.HomeId,
                                                    IsArchived = localCreatedAction.IsArchived,
                                                    LastUpdateRequest = localCreatedAction.LastUpdateRequest,
                                                    OwnerFK = localCreatedAction.OwnerFk,
                                                    OwnerString = localCreatedAction.OwnerString,
                                                    PriorityFK = localCreatedAction.PriorityFK,
                                                    QuestionInstanceGuid = localCreatedAction.QuestionInstanceGuid,
                                                    QuestionInstanceId = localCreatedAction.QuestionInstanceId,
                                                    RelatedKloes = localCreatedAction.RelatedKloes,
                                                    ResponsibleString = localCreatedAction.ResponsibleString,
                                                    SecondUpdateRequest = localCreatedAction.SecondUpdateRequest,
                                                    StartDate = localCreatedAction.StartDate,
                                                    StateFk = localCreatedAction.StateFk,
                                                    StatusFk = localCreatedAction.StatusFk,
                                                    ThirdUpdateRequest = localCreatedAction.ThirdUpdateRequest,
                                                    TipAddedByEmployeeId = localCreatedAction.TipAddedByEmployeeId,
                                                    TipAddedByEmployeeName = localCreatedAction.TipAddedByEmployeeName,
                                                    TipAddedDate = localCreatedAction.TipAddedDate,
                                                    LevelId = localCreatedAction.LevelId,
                                                    LessonsLearnt = localCreatedAction.LessonsLearnt,
                                                    IsCqcBreach = localCreatedAction.IsCqcBreach,
                                                    SectionId = section.Id,
                                                    AuditInstanceId = null,
                                                    RiskLevelLikelihoodId = localCreatedAction.RiskLevelLikelihoodId,
                                                    RiskLevelImpactDescriptorId = localCreatedAction.RiskLevelImpactDescriptorId
                                                };

                                                var localAction = ConvertActionToActionDto(locallyCreatedAction);
                                                var actionIdToSet = await HomeVisitService.Instance.CreateNewAction(localAction);

                                                // A null reply converts to 0, and text that is not a
                                                // number throws.
                                                locallyCreatedAction.Id = Convert.ToInt32(actionIdToSet);

                                                await GenericAuditService.Instance.UpdateSectionInstance(new AuditSectionInstances { AuditInstanceId = localAuditInstance.Id, SectionId = section.Id, ActionId = locallyCreatedAction.Id });
                                            }
                                            else if (!string.IsNullOrWhiteSpace(section.Comment))
                                            {
                                                await GenericAuditService.Instance.UpdateSectionInstance(new AuditSectionInstances { AuditInstanceId = localAuditInstance.Id, SectionId = section.Id, Comment = section.Comment });
                                            }
                                        }
                                    }

                                    // After everything is sent, the server copy of the instance is
                                    // fetched and reloaded into local storage. It is given the
                                    // local AuditInstanceGuid first, so rows that are keyed by
                                    // that guid stay linked to the reloaded instance.
                                    var serverAuditInstance = await GenericAuditService.Instance.GetAuditInstanceDetails(localAuditInstance.Id, true);
                                    if (serverAuditInstance != null)
                                    {
                                        serverAuditInstance.AuditInstanceGuid = localAuditInstance.AuditInstanceGuid;
                                        await GenericAuditInstanceService.Instance.LoadAuditInstancesInLocal(serverAuditInstance);
                                    }

                                    // Risks are keyed locally by guid. They receive the new server
                                    // instance Id before being pushed, and the push is skipped
                                    // when the instance has no risks.
                                    var risks = await LocalDatabaseService.Instance.RiskTable.Where(x => x.AuditInstanceGuid == localAuditInstance.AuditInstanceGuid).ToListAsync();
                                    if (risks != null && risks.Count > 0)
                                    {
                                        foreach (var risk in risks)
                                        {
                                            risk.AuditInstanceId = localAuditInstance.Id;
                                            await LocalDatabaseService.Instance.UpdateAsync(risk);
                                        }
                                        await GenericAuditSyncService.Instance.SubmitUpdatedInstanceRsikToServer();
                                    }
                                }
                            }
                            newAuditInstancesInLocal = null;
                        }
                        catch (Exception ex)
                        {
                            LoggingManager.Error(ex);
                        }



                    }
                }
                // Every overview that still has IsAuditInstanceUpdated set is cleared after the
                // loop, including overviews whose instance failed above.
                var syncedOvreViews = await LocalDatabaseService.Instance.GenericAuditInstanceOverViewTable.Where(x => x.IsAuditInstanceUpdated).ToListAsync();
                foreach (var syncedOvreView in syncedOvreViews)
                {
                    if (syncedOvreView != null)
                    {
                        syncedOvreView.IsAuditInstanceUpdated = false;
                        await LocalDatabaseService.Instance.UpdateAsync(syncedOvreView);
                    }
                }

            }
            catch (Exception ex)
            {
                LoggingManager.Error(ex);
            }
            LoggingManager.Exit($"{nameof(SubmitNewAuditInstancesToServer)}");
        }

        private async Task<List<AuditActionsEntity>> GetMatchedLocalActionDetailsAsync(List<int> auditInstanceIds)
        {
            // The ActionId filter runs in SQLite. The AuditInstanceId test runs in memory
            // afterwards, because it casts a nullable value and checks it against a local list.
            // Rows with a null AuditInstanceId are dropped before the cast so that the cast cannot
            // throw.
            return (await LocalDatabaseService.Instance.GenericAuditActionTable.Where(x => x.ActionId == 0).ToListAsync())
                .Where(x => x.AuditInstanceId != null && auditInstanceIds.Contains((int)x.AuditInstanceId)).ToList();

        }
        private async Task SubmitAuditActionsToServer()
        {

            var allAuditInstanceDetailsEntity = await GetAllAuditInstanceDetailsAsync();
            var auditInstanceIds = allAuditInstanceDetailsEntity.Select(x => x.AuditInstanceId).ToList();
            var matchedLocalActionDetails = await GetMatchedLocalActionDetailsAsync(auditInstanceIds);

            if (!matchedLocalActionDetails.Any())
            {
                return;
            }

            // At most one queued action is paired with each instance, namely the first whose
            // AuditInstanceId matches. An instance is left out when any of its selected answers
            // already carries an Action object.
            var matchedAuditInstanceActionPairs = allAuditInstanceDetailsEntity
                .Where(auditInstance => matchedLocalActionDetails.Any(localAction => localAction.AuditInstanceId == auditInstance.AuditInstanceId))
                .Select(auditInstanceDetailsEntity => new
                {
                    AuditInstance = JsonConvert.DeserializeObject<AuditInstanceDetailsDto>(auditInstanceDetailsEntity.GenericAuditString),
                    MatchedAction = matchedLocalActionDetails.First(localAction => localAction.AuditInstanceId == auditInstanceDetailsEntity.AuditInstanceId)
                })
                .Where(pair => !HasActionsInSelectedAnswers(pair.AuditInstance))
                .ToList();

            // Get actions from section
            foreach (var auditActionPair in matchedAuditInstanceActionPairs)
            {
                foreach (var section in auditActionPair.AuditInstance.Sections.ToList())
                {
                    var sectionId = auditActionPair.AuditInstance.Questions
                                        .Where(x => auditActionPair.MatchedAction.QuestionInstanceId == x.Id)
                                        .Select(x => x.SectionId)
                                        .FirstOrDefault() ?? 0; // Use 0 or another default value

                    if (auditActionPair.MatchedAction != null && section.Id == sectionId)
                    {
                        DateTime? dateDue = null;
                        if (!string.IsNullOrWhiteSpace(auditActionPair.MatchedAction.DateDue))
                        {
                            dateDue = Convert.ToDateTime(auditActionPair.MatchedAction.DateDue);
                        }
                        Dtos.Actions locallyCreatedAction = new Dtos.Actions
                        {
                            ActionDescription = auditActionPair.MatchedAction.ActionDescription,
                            ActionIdView = auditActionPair.MatchedAction.ActionIdView,
                            ActionTipComment = auditActionPair.MatchedAction.ActionTipComment,
                            ActionTitle = auditActionPair.MatchedAction.ActionTitle,
                            CategoryFk = auditActionPair.MatchedAction.CategoryFk,
                            CompletedPercent = auditActionPair.MatchedAction.CompletitionPercentage,
                            CreatedByFk = auditActionPair.MatchedAction.CreatedByFk,
                            DateDue = dateDue,
                            EmployeeFk = auditActionPair.MatchedAction.EmployeeFk,
                            EndDate = auditActionPair.MatchedAction.EndDate,
                            ExternalReportId = auditActionPair.MatchedAction.ExternalReportId,
                            FirstUpdateRequest = auditActionPair.MatchedAction.FirstUpdateRequest,
                            FlagClearedDate = auditActionPair.MatchedAction.FlagClearedDate,
                            Flagged = auditActionPair.MatchedAction.Flagged,
                            FlagSetDate = auditActionPair.MatchedAction.FlagSetDate,
                            HomeId = auditActionPair.MatchedAction.HomeId,
                            IsArchived = auditActionPair.MatchedAction.IsArchived,
                            LastUpdateRequest = auditActionPair.MatchedAction.LastUpdateRequest,
                            OwnerFK = auditActionPair.MatchedAction.OwnerFk,
                            OwnerString = auditActionPair.MatchedAction.OwnerString,
                            PriorityFK = auditActionPair.MatchedAction.PriorityFK,
                            QuestionInstanceGuid = auditActionPair.MatchedAction.QuestionInstanceGuid,
                            QuestionInstanceId = auditActionPair.MatchedAction.QuestionInstanceId,
                            RelatedKloes = auditActionPair.MatchedAction.RelatedKloes,
                            ResponsibleString = auditActionPair.MatchedAction.ResponsibleString,
                            SecondUpdateRequest = auditActionPair.MatchedAction.SecondUpdateRequest,
                            StartDate = auditActionPair.MatchedAction.StartDate,
                            StateFk = auditActionPair.MatchedAction.StateFk,
                            StatusFk = auditActionPair.MatchedAction.StatusFk,
                            ThirdUpdateRequest = auditActionPair.MatchedAction.ThirdUpdateRequest,
                            TipAddedByEmployeeId = auditActionPair.MatchedAction.TipAddedByEmployeeId,
                            TipAddedByEmployeeName = auditActionPair.MatchedAction.TipAddedByEmployeeName,
                            TipAddedDate = auditActionPair.MatchedAction.TipAddedDate,
                            LevelId = auditActionPair.MatchedAction.LevelId,
                            LessonsLearnt = auditActionPair.MatchedAction.LessonsLearnt,
                            IsCqcBreach = auditActionPair.MatchedAction.IsCqcBreach,
                            SectionId = section.Id,
                            AuditInstanceId = null,
                            RiskLevelLikelihoodId = auditActionPair.MatchedAction.RiskLevelLikelihoodId,
                            RiskLevelImpactDescriptorId = auditActionPair.MatchedAction.RiskLevelImpactDescriptorId,
                        };

                        Dtos.Actions localAuditInstance = locallyCreatedAction;
                        var localAction = ConvertActionToActionDto(localAuditInstance);
                        string newAction = await HomeVisitService.Instance.CreateNewAction(localAction);

                        // A reply that is not an integer throws here. This method has no catch of
                        // its own, so the exception reaches the catch in
                        // SyncUpdatedAuditInstances. That skips SubmitNewAuditInstancesToServer
                        // and the flag reset that follows it in that call.
                        if (int.TryParse(newAction, out int newActionId))
                        {
                            auditActionPair.MatchedAction.ActionId = newActionId;
                            await LocalDatabaseService.Instance.UpdateAsync(auditActionPair.MatchedAction);
                        }
                        else
                        {
                            throw new InvalidOperationException($"Failed to parse '{newAction}' as an integer.");
                        }


                        // This line runs only after the TryParse above has succeeded, so it gives
                        // the same value as newActionId.
                        localAuditInstance.Id = Convert.ToInt32(newAction);
                        await GenericAuditService.Instance.UpdateSectionInstance(new AuditSectionInstances { ActionId = localAuditInstance.Id, AuditInstanceId = auditActionPair.AuditInstance.Id, SectionId = section.Id });
                    }
                    else if (!string.IsNullOrWhiteSpace(section.Comment))
                    {
                        await GenericAuditService.Instance.UpdateSectionInstance(new AuditSectionInstances { Comment = section.Comment, AuditInstanceId = auditActionPair.AuditInstance.Id, SectionId = section.Id });
                    }
                }
            }
        }

        private bool HasActionsInSelectedAnswers(AuditInstanceDetailsDto auditInstance)
        {
            return auditInstance.Questions.Any(question =>
                question.SelectedAnswers.Any(answer => answer.Action != null));
        }
        private static async Task<List<GenericAuditInstanceStringEntity>> GetAllAuditInstanceDetailsAsync()
        {
            return await LocalDatabaseService.Instance.GenericAuditInstanceStringTable.Where(x => x.AuditInstanceId != 0).ToListAsync();
        }

        private Dtos.Actions ConvertActionToActionDto(Dtos.Actions locallyCreatedAction)
        {
            Dtos.Actions actionDetails = new Dtos.Actions();
            actionDetails.ActionDescription = locallyCreatedAction.ActionDescription;
            actionDetails.ActionTitle = locallyCreatedAction.ActionTitle;
            actionDetails.LessonsLearnt = locallyCreatedAction.LessonsLearnt;
            actionDetails.IsCqcBreach = locallyCreatedAction.IsCqcBreach;
            actionDetails.OwnerFK = locallyCreatedAction.OwnerFK;
            actionDetails.EmployeeFk = locallyCreatedAction.EmployeeFk;
            // A CurrentHomeId of 0 means no home is selected, and in that case the action's own
            // HomeId is used.
            if (ApplicationContext.CurrentHomeId == 0)
                actionDetails.HomeId = locallyCreatedAction.HomeId;
            else
                actionDetails.HomeId = ApplicationContext.CurrentHomeId;
            actionDetails.PriorityFK = locallyCreatedAction.PriorityFK;
            actionDetails.StatusFk = locallyCreatedAction.StatusFk;
            actionDetails.CategoryFk = locallyCreatedAction.CategoryFk;
            actionDetails.DateDue = locallyCreatedAction.DateDue;
            // StartDate is always the time of sync in UTC, never the date stored with the action.
            actionDetails.StartDate = DateTime.UtcNow;
            actionDetails.CreatedByFk = locallyCreatedAction.CreatedByFk;
            actionDetails.RiskLevelLikelihoodId = locallyCreatedAction.RiskLevelLikelihoodId;
            actionDetails.RiskLevelImpactDescriptorId = locallyCreatedAction.RiskLevelImpactDescriptorId;
            var auditActions = new Collection<AuditAction>();
            actionDetails.ActionsRelatedKloes = locallyCreatedAction.ActionsRelatedKloes;
            // ConnectedAudits is always sent as an empty collection.
            actionDetails.ConnectedAudits = auditActions;
            actionDetails.ResponsibleString = locallyCreatedAction.ResponsibleString;
            actionDetails.OwnerString = locallyCreatedAction.OwnerString;
            actionDetails.RelatedKloes = locallyCreatedAction.RelatedKloes;
            actionDetails.ActionTipComment = locallyCreatedAction.ActionTipComment;
            actionDetails.LevelId = locallyCreatedAction.LevelId;
            return actionDetails;
        }

        private SuggestedActionTimeLineDto ConvertSuggestedActionTimeLineEntityToDto(SuggestedActionTimeLineEntity suggestedActionDetailsInLocal)
        {
            return new SuggestedActionTimeLineDto
            {
                AuditInstanceId = suggestedActionDetailsInLocal.AuditInstanceId,
                QuestionInstanceId = suggestedActionDetailsInLocal.QuestionInstanceId,
                OldTitle = suggestedActionDetailsInLocal.OldTitle,
                OldDescription = suggestedActionDetailsInLocal.OldDescription,
                NewTitle = suggestedActionDetailsInLocal.NewTitle,
                NewDescription = suggestedActionDetailsInLocal.NewDescription,
                SuggestedActionType = suggestedActionDetailsInLocal.SuggestedActionType,
                IsActive = suggestedActionDetailsInLocal.IsActive,
                CreatedByEmployeeId = suggestedActionDetailsInLocal.CreatedByEmployeeId,
                CreatedOn = suggestedActionDetailsInLocal.CreatedOn,
                AuditInstanceGuid = suggestedActionDetailsInLocal.AuditInstanceGuid,
                QuestionInstanceGuid = suggestedActionDetailsInLocal.QuestionInstanceGuid,
                ActionGuild = suggestedActionDetailsInLocal.ActionGuild
            };
        }
        private AuditInstanceDetailsDto ConvertAuditInstanceDetailsEntityToDto(AuditInstanceDetailsEntity localAuditInstance)
        {
            return new AuditInstanceDetailsDto
            {
                Id = localAuditInstance.Id,
                HomeId = localAuditInstance.HomeId,
                HomeName = localAuditInstance.HomeName,
                Frequency = localAuditInstance.Frequency,
                CreatedByEmployeeId = localAuditInstance.CreatedByEmployeeId,
                CreatedBy = localAuditInstance.CreatedBy,
                CreatedDate = localAuditInstance.CreatedDate,
                SubmittedDate = localAuditInstance.SubmittedDate,
                GenericAuditTypeId = localAuditInstance.GenericAuditTypeId,
                GenericAuditTypeName = localAuditInstance.GenericAuditTypeName,
                IsActive = true,
                AuditDate = localAuditInstance.AuditDate,
                AuditedByEmployeeId = localAuditInstance.AuditedByEmployeeId,
                AuditInstanceStatusId = localAuditInstance.AuditInstanceStatusId,
                AuditInstanceStatusName = localAuditInstance.AuditInstanceStatusName,
                AuditOutcomeStatusId = localAuditInstance.AuditOutcomeStatusId,
                AuditOutcomeStatusName = localAuditInstance.AuditOutcomeStatusName,
                AuditInstanceRatingComment = localAuditInstance.AuditInstanceRatingComment,
                AuditFunctionalityTypeDescription = localAuditInstance.AuditFunctionalityTypeDescription,
                PdfType = localAuditInstance.PdfType,
                ResidentId = localAuditInstance.ResidentId,
                EmployeeId = localAuditInstance.EmployeeId,
                EmployeeFullName = localAuditInstance.EmployeeFullName,
                RequiresResident = localAuditInstance.RequiresResident,
                RequiresEmployee = localAuditInstance.RequiresEmployee,
                RequiresRoom = localAuditInstance.RequiresRoom,
                StateId = localAuditInstance.StateId,
                StateName = localAuditInstance.StateName,
                StateKey = localAuditInstance.StateKey,
                IsEditable = localAuditInstance.IsEditable,
                RoomId = localAuditInstance.RoomId,
                RoomNumber = localAuditInstance.RoomNumber,
                MattressTypeId = localAuditInstance.MattressTypeId,
                MattressTypeName = localAuditInstance.MattressTypeName,
                AuditInstanceGuid = localAuditInstance.AuditInstanceGuid,
                RoomSetUpId = localAuditInstance.RoomSetUpId,
                RequiresDate = localAuditInstance.RequiresDate,
                AuditMonth = localAuditInstance.AuditMonth,
                HideCQCRating = localAuditInstance.HideCQCRating,
                ShowKloes = localAuditInstance.ShowKloes,
                HideRisksOrHazards = localAuditInstance.HideRisksOrHazards

            };
        }

        private async Task<QuestionInstanceDetailsDto> ConvertQuestionEntityToDto(QuestionInstanceDetailsEntity questionInstance)
        {
            var questionInstanceDetailsDto = new QuestionInstanceDetailsDto
            {
                Id = questionInstance.Id,
                QuestionInstanceCustomId = questionInstance.QuestionInstanceCustomId,
                AnswerTypeDescription = questionInstance.AnswerTypeDescription,
                AnswerType = questionInstance.AnswerType,
                AuditInstanceId = questionInstance.AuditInstanceId,
                QuestionTypeId = questionInstance.QuestionTypeId,
                QuestionHeading = questionInstance.QuestionHeading,
                Question = questionInstance.Question,
                IsAnswerRequired = questionInstance.IsAnswerRequired,
                QuestionInstanceStatusId = questionInstance.QuestionInstanceStatusId,
                QuestionInstanceStatusDescription = questionInstance.QuestionInstanceStatusDescription,
                ParentId = questionInstance.ParentId,
                HasComment = questionInstance.HasComment,
                QuestionComment = questionInstance.QuestionComment,
                InfectionControlQuestionTypeId = questionInstance.InfectionControlQuestionTypeId,
                SectionId = questionInstance.SectionId,
                RequiresDateAudited = questionInstance.RequiresDateAudited,
                AuditedDate = questionInstance.AuditedDate,
                DefinitionOrTerms = questionInstance.DefinitionOrTerms,
                MattressTypeId = questionInstance.MattressTypeId,
                RoomId = questionInstance.RoomId,
                RoomNumber = questionInstance.RoomNumber,
                MattressTypeName = questionInstance.MattressTypeName,
                SelectedMattressTypeId = questionInstance.SelectedMattressTypeId,
                AnswerSetId = questionInstance.AnswerSetId,
                RoleIds = questionInstance.RoleIds,
                IsAccessible = questionInstance.IsAccessible,
                IsDisabled = questionInstance.IsDisabled,
                QuestionInstanceGuid = questionInstance.QuestionInstanceGuid,
                AuditInstanceGuid = questionInstance.AuditInstanceGuid,
                ParentQuestionInstanceGuid = questionInstance.ParentQuestionInstanceGuid
            };
            questionInstanceDetailsDto.SelectedAnswers = await GetSelectedAnswersForQuestion(questionInstance.QuestionInstanceGuid);
            questionInstanceDetailsDto.Answers = await GetAnswersForQuestion(questionInstance.QuestionInstanceGuid);
            return questionInstanceDetailsDto;
        }

        private async Task<QuestionInstanceDetailsDto> GetAuditQuestionDetails(QuestionInstanceDetailsDto questionInstance)
        {

            return new QuestionInstanceDetailsDto
            {
                Id = questionInstance.Id,
                QuestionInstanceCustomId = questionInstance.QuestionInstanceCustomId,
                AnswerTypeDescription = questionInstance.AnswerTypeDescription,
                AnswerType = questionInstance.AnswerType,
                AuditInstanceId = questionInstance.AuditInstanceId,
                QuestionTypeId = questionInstance.QuestionTypeId,
                QuestionHeading = questionInstance.QuestionHeading,
                Question = questionInstance.Question,
                IsAnswerRequired = questionInstance.IsAnswerRequired,
                QuestionInstanceStatusId = questionInstance.QuestionInstanceStatusId,
                QuestionInstanceStatusDescription = questionInstance.QuestionInstanceStatusDescription,
                ParentId = questionInstance.ParentId,
                HasComment = questionInstance.HasComment,
                QuestionComment = questionInstance.QuestionComment,
                InfectionControlQuestionTypeId = questionInstance.InfectionControlQuestionTypeId,
                SectionId = questionInstance.SectionId,
                RequiresDateAudited = questionInstance.RequiresDateAudited,
                AuditedDate = questionInstance.AuditedDate,
                DefinitionOrTerms = questionInstance.DefinitionOrTerms,
                SelectedAnswers = await GetAnswerDetailsOfQuestion(questionInstance.SelectedAnswers?.ToList()),
                MattressTypeId = questionInstance.MattressTypeId,
                RoomId = questionInstance.RoomId,
                RoomNumber = questionInstance.RoomNumber,
                MattressTypeName = questionInstance.MattressTypeName,
                SelectedMattressTypeId = questionInstance.SelectedMattressTypeId,
                AnswerSetId = questionInstance.AnswerSetId,
                RoleIds = questionInstance.RoleIds,
                IsAccessible = questionInstance.IsAccessible,
                IsDisabled = questionInstance.IsDisabled,
                QuestionInstanceGuid = questionInstance.QuestionInstanceGuid,
                AuditInstanceGuid = questionInstance.AuditInstanceGuid,
                ParentQuestionInstanceGuid = questionInstance.ParentQuestionInstanceGuid,
                Answers = questionInstance.Answers
            };
        }
        private AuditInstanceOverviewDto ConvertAuditInstanceEntityToDto(AuditInstaceOverViewEntity auditInstance)
        {
            return new AuditInstanceOverviewDto
            {
                AuditedByFullName = auditInstance.AuditedByFullName,
                AuditInstanceId = auditInstance.AuditInstanceId,
                AuditInstanceStatus = auditInstance.AuditInstanceStatus,
                CreatedDate = auditInstance.CreatedDate,
                Outcome1 = auditInstance.Outcome1,
                Outcome2 = auditInstance.Outcome2,
                Outcome2Description = auditInstance.Outcome2Description,
                PdfType = auditInstance.PdfType,
                ServiceUserFullName = auditInstance.ServiceUserFullName,
                SubmittedDate = auditInstance.SubmittedDate,
                HomeName = auditInstance.HomeName,
                AuditTypeName = auditInstance.AuditTypeName,
                AuditInstanceGuid = auditInstance.AuditInstanceGuid
            };
        }

        private async Task SubmitGenericAuditQuestionsToServer(List<AuditInstaceOverViewEntity> updatedAuditInstancesInLocal)
        {

            try
            {
                foreach (var auditInstance in updatedAuditInstancesInLocal)
                {
                    var updatedGenericAuditQuestionsInLocal = await LocalDatabaseService.Instance.GenericAuditQuestionInstancesTable.Where(x => x.AuditInstanceGuid == auditInstance.AuditInstanceGuid).ToListAsync();
                    foreach (var auditQuestion in updatedGenericAuditQuestionsInLocal)
                    {
                        QuestionInstanceDetailsDto questionsDto = new QuestionInstanceDetailsDto
                        {
                            AnswerType = auditQuestion.AnswerType,
                            AnswerTypeDescription = auditQuestion.AnswerTypeDescription,
                            AuditInstanceId = auditQuestion.AuditInstanceId,
                            DefinitionOrTerms = auditQuestion.DefinitionOrTerms,
                            Id = auditQuestion.Id,
                            IsAnswerRequired = auditQuestion.IsAnswerRequired,
                            Question = auditQuestion.Question,
                            QuestionComment = auditQuestion.QuestionComment,
                            QuestionHeading = auditQuestion.QuestionHeading,
                            QuestionInstanceCustomId = auditQuestion.QuestionInstanceCustomId,
                            QuestionInstanceStatusDescription = auditQuestion.QuestionInstanceStatusDescription,
                            QuestionInstanceStatusId = auditQuestion.QuestionInstanceStatusId,
                            QuestionTypeId = auditQuestion.QuestionTypeId,
                            ParentId = auditQuestion.ParentId,
                            QuestionInstanceGuid = auditQuestion.QuestionInstanceGuid,
                            AuditInstanceGuid = auditQuestion.AuditInstanceGuid,
                            ParentQuestionInstanceGuid = auditQuestion.ParentQuestionInstanceGuid
                        };
                        questionsDto.SelectedAnswers = await GetSelectedAnswersForQuestion(auditQuestion.QuestionInstanceGuid);
                        questionsDto.Answers = await GetAnswersForQuestion(auditQuestion.QuestionInstanceGuid);
                        await GenericAuditService.Instance.SaveAnswer(questionsDto);
                        // The flag is cleared after each answer is saved. An instance that has no
                        // question rows keeps its flag here.
                        auditInstance.IsAuditInstanceUpdated = false;
                        await LocalDatabaseService.Instance.UpdateAsync(auditInstance);
                    }

                }
            }
            catch (Exception ex)
            {

                LoggingManager.Error(ex);
            }
        }


        private async Task SubmitGenericAuditQuestionsToServerWithDtos(List<AuditInstanceDetailsDto> updatedAuditInstancesInLocal)
        {
            try
            {

                foreach (var auditInstance in updatedAuditInstancesInLocal)
                {
                    List<QuestionInstanceDetailsDto> instanceDetailsDtos = new List<QuestionInstanceDetailsDto>();
                    // Sub-questions are added after all top-level questions, so parents are saved
                    // before their children.
                    if (auditInstance.Questions != null && auditInstance.Questions.ToList().Count > 0)
                    {
                        instanceDetailsDtos.AddRange(auditInstance.Questions);
                        foreach (var item in auditInstance.Questions)
                        {
                            if (item.SubQuestions != null && item.SubQuestions.ToList().Count > 0)
                            {
                                instanceDetailsDtos.AddRange(item.SubQuestions);
                            }
                        }
                    }

                    foreach (var auditQuestion in instanceDetailsDtos)
                    {
                        try
                        {
                            QuestionInstanceDetailsDto questionsDto = new QuestionInstanceDetailsDto
                            {
                                AnswerType = auditQuestion.AnswerType,
                                AnswerTypeDescription = auditQuestion.AnswerTypeDescription,
                                AuditInstanceId = auditQuestion.AuditInstanceId,
                                DefinitionOrTerms = auditQuestion.DefinitionOrTerms,
                                Id = auditQuestion.Id,
                                IsAnswerRequired = auditQuestion.IsAnswerRequired,
                                Question = auditQuestion.Question,
                                QuestionComment = auditQuestion.QuestionComment,
                                QuestionHeading = auditQuestion.QuestionHeading,
                                QuestionInstanceCustomId = auditQuestion.QuestionInstanceCustomId,
                                QuestionInstanceStatusDescription = auditQuestion.QuestionInstanceStatusDescription,
                                QuestionInstanceStatusId = auditQuestion.QuestionInstanceStatusId,
                                QuestionTypeId = auditQuestion.QuestionTypeId,
                                ParentId = auditQuestion.ParentId,
                                QuestionInstanceGuid = auditQuestion.QuestionInstanceGuid,
                                AuditInstanceGuid = auditQuestion.AuditInstanceGuid,
                                ParentQuestionInstanceGuid = auditQuestion.ParentQuestionInstanceGuid,
                                // SaveAnswer stores the question locally with the sub-questions it
                                // is given: without them the local copy would lose its sub-questions.
                                SubQuestions = auditQuestion.SubQuestions

                            };

                            // The guid is stamped on the answers first, because
                            // GetAnswerDetailsOfQuestion copies QuestionInstanceGuid from each
                            // answer into the DTO it sends.
                            foreach (var item in auditQuestion.SelectedAnswers ?? new List<AnswerListDto>())
                            {
                                item.QuestionInstanceGuid = auditQuestion.QuestionInstanceGuid;
                            }
                            questionsDto.SelectedAnswers = await GetAnswerDetailsOfQuestion(auditQuestion.SelectedAnswers?.ToList());
                            questionsDto.Answers = auditQuestion.Answers;
                            await GenericAuditService.Instance.SaveAnswer(questionsDto);
                        }
                        catch (Exception ex)
                        {
                            LoggingManager.Error(ex);
                        }
                    }

                    if (auditInstance.Sections != null && auditInstance.Sections.ToList().Count > 0)
                    {
                        foreach (var section in auditInstance.Sections.ToList())
                        {
                            var localCreatedAction = await LocalDatabaseService.Instance.GenericAuditActionTable.Where(x => x.ActionGuid == section.ActionGuid).FirstOrDefaultAsync();
                            if (localCreatedAction != null)
                            {
                                DateTime? dateDue = null;
                                if (!string.IsNullOrWhiteSpace(localCreatedAction.DateDue))
                                {
                                    dateDue = Convert.ToDateTime(localCreatedAction.DateDue);
                                }
                                Dtos.Actions locallyCreatedAction = new Dtos.Actions
                                {

                                    ActionDescription = localCreatedAction.ActionDescription,
                                    ActionIdView = localCreatedAction.ActionIdView,
                                    ActionTipComment = localCreatedAction.ActionTipComment,
                                    ActionTitle = localCreatedAction.ActionTitle,
                                    CategoryFk = localCreatedAction.CategoryFk,
                                    CompletedPercent = localCreatedAction.CompletitionPercentage,
                                    CreatedByFk = localCreatedAction.CreatedByFk,
                                    DateDue = dateDue,
                                    EmployeeFk = localCreatedAction.EmployeeFk,
                                    EndDate = localCreatedAction.EndDate,
                                    ExternalReportId = localCreatedAction.ExternalReportId,
                                    FirstUpdateRequest = localCreatedAction.FirstUpdateRequest,
                                    FlagClearedDate = localCreatedAction.FlagClearedDate,
                                    Flagged = localCreatedAction.Flagged,
                                    FlagSetDate = localCreatedAction.FlagSetDate,
                                    HomeId = localCreatedAction.HomeId,
                                    IsArchived = localCreatedAction.IsArchived,
                                    LastUpdateRequest = localCreatedAction.LastUpdateRequest,
                                    OwnerFK = localCreatedAction.OwnerFk,
                                    OwnerString = localCreatedAction.OwnerString,
                                    PriorityFK = localCreatedAction.PriorityFK,
                                    QuestionInstanceGuid = localCreatedAction.QuestionInstanceGuid,
                                    QuestionInstanceId = localCreatedAction.QuestionInstanceId,
                                    RelatedKloes = localCreatedAction.RelatedKloes,
                                    ResponsibleString = localCreatedAction.ResponsibleString,
                                    SecondUpdateRequest = localCreatedAction.SecondUpdateRequest,
                                    StartDate = localCreatedAction.StartDate,
                                    StateFk = localCreatedAction.StateFk,
                                    StatusFk = localCreatedAction.StatusFk,
                                    ThirdUpdateRequest = localCreatedAction.ThirdUpdateRequest,
                                    TipAddedByEmployeeId = localCreatedAction.TipAddedByEmployeeId,
                                    TipAddedByEmployeeName = localCreatedAction.TipAddedByEmployeeName,
                                    TipAddedDate = localCreatedAction.TipAddedDate,
                                    LevelId = localCreatedAction.LevelId,
                                    LessonsLearnt = localCreatedAction.LessonsLearnt,
                                    IsCqcBreach = localCreatedAction.IsCqcBreach,
                                    SectionId = section.Id,
                                    RiskLevelLikelihoodId = localCreatedAction.RiskLevelLikelihoodId,
                                    RiskLevelImpactDescriptorId = localCreatedAction.RiskLevelImpactDescriptorId,
                                };

                                Dtos.Actions localAuditInstance = locallyCreatedAction;
                                var localAction = ConvertActionToActionDto(localAuditInstance);

                                var actionToset = await HomeVisitService.Instance.CreateNewAction(localAction);
                                // A null reply converts to 0, and text that is not a number
                                // throws.
                                localAuditInstance.Id = Convert.ToInt32(actionToset);

                                await GenericAuditService.Instance.UpdateSectionInstance(new AuditSectionInstances { ActionId = localAuditInstance.Id, AuditInstanceId = auditInstance.Id, SectionId = section.Id });
                            }
                            else if (!string.IsNullOrWhiteSpace(section.Comment))
                            {
                                await GenericAuditService.Instance.UpdateSectionInstance(new AuditSectionInstances { AuditInstanceId = auditInstance.Id, SectionId = section.Id, Comment = section.Comment });
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {

                LoggingManager.Error(ex);
            }
        }
        private async Task<List<AnswerListDto>> GetAnswersForQuestion(string questionInstanceGuid)
        {
            try
            {

                List<AnswerListDto> answersList = new List<AnswerListDto>();
                var Answers = await LocalDatabaseService.Instance.GenericAuditAnswersListTable.Where(x => x.QuestionInstanceGuid == questionInstanceGuid).ToListAsync();
                if (Answers != null && Answers.Count > 0)
                {
                    foreach (var answer in Answers)
                    {
                        var auditanswer = new AnswerListDto()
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
                            IncorporateIntoHomeActionPlan = answer.ShowIncorporateIntoHomeActionPlan,
                            ShowScore = answer.ShowScore,
                            PredefineActionCreation = answer.PredefineActionCreation,
                            QuestionScoreId = answer.QuestionScoreId,
                            Comment = answer.Comment,
                            QuestionInstanceGuid = answer.QuestionInstanceGuid
                        };
                        answersList.Add(auditanswer);
                    }
                }
                return answersList;
            }
            catch (Exception ex)
            {

                LoggingManager.Error(ex);
                // On failure an empty list is returned, so the question is still saved, just
                // without answers.
                return new List<AnswerListDto>();
            }
        }

        private async Task<List<AnswerListDto>> GetSelectedAnswersForQuestion(string questionInstanceGuid)
        {
            try
            {
                List<AnswerListDto> selectedAnswersList = new List<AnswerListDto>();
                var selectedAnswers = await LocalDatabaseService.Instance.GenericAuditSelectedAnswersListTable.Where(x => x.QuestionInstanceGuid == questionInstanceGuid).ToListAsync();
                if (selectedAnswers != null && selectedAnswers.Count > 0)
                {
                    foreach (var answer in selectedAnswers)
                    {
                        var selectedAnswer = new AnswerListDto()
                        {
                            AnswerDescription = answer.AnswerDescription,
                            Value = answer.Value,
                            AnswerSetId = answer.AnswerSetId,
                            ShowSubQuestion = answer.ShowSubQuestion,
                            ProduceAction = answer.ProduceAction ?? false,
                            HexColor = answer.HexColor,
                            ShowIncorporateIntoHomeActionPlan = answer.ShowIncorporateIntoHomeActionPlan,
                            AnswerId = answer.AnswerId,
                            QuestionInstanceId = answer.QuestionInstanceId,
                            QuestionTypeId = answer.QuestionTypeId,
                            TextValue = answer.TextValue,
                            ActionCreated = answer.ActionCreated,
                            ActionId = answer.ActionId,
                            IncorporateIntoHomeActionPlan = answer.ShowIncorporateIntoHomeActionPlan,
                            ShowScore = answer.ShowScore,
                            PredefineActionCreation = answer.PredefineActionCreation,
                            QuestionScoreId = answer.QuestionScoreId,
                            Comment = answer.Comment,
                            QuestionInstanceGuid = answer.QuestionInstanceGuid
                        };

                        // An answer with ActionId 0 has no server action yet, so its locally
                        // created action is attached to it before sending.
                        if (selectedAnswer.ActionId == 0)
                        {
                            selectedAnswer.Action = await GenericAuditSyncService.Instance.SyncLocalQuestionAction(selectedAnswer);
                        }
                        selectedAnswersList.Add(selectedAnswer);
                    }
                }
                return selectedAnswersList;
            }
            catch (Exception ex)
            {

                LoggingManager.Error(ex);
                // On failure an empty list is returned, so the question is still saved, just
                // without selected answers.
                return new List<AnswerListDto>();
            }
        }

        private async Task<List<AnswerListDto>> GetAnswerDetailsOfQuestion(List<AnswerListDto> answerListDtos)
        {
            try
            {
                List<AnswerListDto> selectedAnswersList = new List<AnswerListDto>();
                if (answerListDtos != null && answerListDtos.Count > 0)
                {
                    foreach (var answer in answerListDtos)
                    {
                        var selectedAnswer = new AnswerListDto()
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
                            QuestionInstanceGuid = answer.QuestionInstanceGuid
                        };

                        // An answer with ActionId 0 has no server action yet, so its locally
                        // created action is attached to it before sending.
                        if (selectedAnswer.ActionId == 0)
                        {
                            selectedAnswer.Action = await GenericAuditSyncService.Instance.SyncLocalQuestionAction(selectedAnswer);
                        }
                        selectedAnswersList.Add(selectedAnswer);
                    }
                }
                return selectedAnswersList;
            }
            catch (Exception ex)
            {

                LoggingManager.Error(ex);
                // On failure an empty list is returned, so the question is still saved, just
                // without selected answers.
                return new List<AnswerListDto>();
            }
        }

        private async Task SubmitAuditInstanceOverViewDetailsWithDto(List<AuditInstanceDetailsDto> auditInstances)
        {
            try
            {
                LoggingManager.Enter($"{nameof(SubmitAuditInstanceOverViewDetails)}");
                foreach (var auditInstace in auditInstances)
                {
                    // Each instance has its own catch, so one failing instance does not stop the
                    // rest.
                    try
                    {
                        #region Employee

                        var newEmployeeInLocal = await LocalDatabaseService.Instance.NewEmployeeTable.Where(x => x.AuditInstanceGuid == auditInstace.AuditInstanceGuid && x.Id == 0).FirstOrDefaultAsync();
                        if (newEmployeeInLocal != null)
                        {
                            var newEmployeeDto = ConvertEmployeeEntityToDto(newEmployeeInLocal);
                            if (!string.IsNullOrWhiteSpace(newEmployeeDto.EmployeeGradeIdsString))
                            {
                                // The grade string is parsed the same way as at 267: "3,7" becomes
                                // [3, 7], and an empty entry throws.
                                var employeeGradeIds = newEmployeeDto.EmployeeGradeIdsString.Split(',').ToList();
                                newEmployeeDto.EmployeeGradeIds = new List<int>();
                                foreach (var item in employeeGradeIds)
                                {
                                    newEmployeeDto.EmployeeGradeIds.Add(Convert.ToInt32(item));
                                }
                            }
                            var newemployeeResult = await GenericAuditService.Instance.AddEmployee(newEmployeeDto);
                            // A null result from AddEmployee throws here, and the per-instance
                            // catch logs it.
                            AssignEmployeeToAuditDto assignEmployeeToAuditDto = new AssignEmployeeToAuditDto
                            {
                                AuditInstanceId = auditInstace.Id,
                                EmployeeId = newemployeeResult.Id
                            };
                            var newEmployeeId = await GenericAuditService.Instance.UpdateEmployeeToAuditInstance(assignEmployeeToAuditDto);
                            if (newEmployeeId != null)
                            {
                                // The assignment replies with a message; the server id is the
                                // created employee's.
                                newEmployeeInLocal.Id = newemployeeResult.Id;
                                await LocalDatabaseService.Instance.UpdateAsync(newEmployeeInLocal);
                            }
                        }

                        #endregion

                        #region Resident

                        var newResidentInlocal = await LocalDatabaseService.Instance.ServiceUsersTable.Where(x => x.AuditInstanceGuid == auditInstace.AuditInstanceGuid && x.Id == 0).FirstOrDefaultAsync();
                        if (newResidentInlocal != null)
                        {
                            var serviceUserDto = ConvertServiceUserEntityToDto(newResidentInlocal);
                            var serviceUserResult = await IncidentBoardService.Instance.SaveSerivceUser(serviceUserDto);

                            if (serviceUserResult)
                            {
                                var newHomeResidents = await IncidentBoardService.Instance.GetServiceUsersByHomes(auditInstace.HomeId.ToString());

                                if (newHomeResidents != null && newHomeResidents.Count > 0)
                                {
                                    newHomeResidents = newHomeResidents.OrderBy(x => x.Id).ToList();
                                    // The resident's server Id is chosen by the same rule as at
                                    // 245: the highest Id among the home's residents after the
                                    // save.
                                    var resident = newHomeResidents[newHomeResidents.Count - 1];

                                    newResidentInlocal.Id = resident.Id;
                                    await LocalDatabaseService.Instance.InsertOrReplaceAsync(newResidentInlocal);

                                }
                            }

                            // This runs whether or not the resident save succeeded. If it failed,
                            // the details keep the resident's existing Id.
                            var updatedAuditInstace = await LocalDatabaseService.Instance.GenericAuditInstanceDetailsTable.Where(x => x.AuditInstanceGuid == auditInstace.AuditInstanceGuid).FirstOrDefaultAsync();
                            if (updatedAuditInstace != null)
                            {
                                updatedAuditInstace.ResidentId = newResidentInlocal.Id;
                                await LocalDatabaseService.Instance.InsertOrReplaceAsync(updatedAuditInstace);
                            }
                        }

                        #endregion

                        // Update the audit instance after saving the resident
                        var instanceDetails = await GenericAuditLocalServices.Instance.GetAuditInstanceDetailsFromLocal(auditInstace.AuditInstanceGuid);

                        // Only one assignment is sent, checked in this order: resident, then
                        // employee, then audit dates.
                        if (instanceDetails.ResidentId != null && instanceDetails.ResidentId != 0)
                        {
                            SaveAuditInstanceResidentDto saveAuditInstanceResidentDto = new SaveAuditInstanceResidentDto
                            {
                                AuditInstanceId = instanceDetails.Id,
                                ResidentId = Convert.ToInt32(instanceDetails.ResidentId)
                            };
                            await GenericAuditService.Instance.SaveResidentToAuditInstance(saveAuditInstanceResidentDto);
                        }
                        else if (instanceDetails.EmployeeId != null && instanceDetails.EmployeeId != 0)
                        {
                            AssignEmployeeToAuditDto assignEmployeeToAuditDto = new AssignEmployeeToAuditDto
                            {
                                AuditInstanceId = instanceDetails.Id,
                                EmployeeId = Convert.ToInt32(instanceDetails.EmployeeId)
                            };
                            await GenericAuditService.Instance.UpdateEmployeeToAuditInstance(assignEmployeeToAuditDto);
                        }
                        else if (instanceDetails.RequiresDate == true)
                        {
                            SaveAuditInstanceDto assignDate = new SaveAuditInstanceDto
                            {
                                AuditInstanceId = instanceDetails.Id,
                                AuditFromDate = instanceDetails.AuditFromDate,
                                AuditToDate = instanceDetails.AuditToDate,

                            };
                            await GenericAuditService.Instance.AssignDateToAuditInstanceToServer(assignDate);
                        }
                        // The outcome is sent whatever assignment branch was taken above.
                        if (instanceDetails.AuditOutcomeStatusId != null && instanceDetails.AuditOutcomeStatusId != 0)
                        {
                            ChangeAuditInstanceVMDto changeAuditInstanceVMDto = new ChangeAuditInstanceVMDto
                            {
                                AuditInstanceId = instanceDetails.Id,
                                AuditOutcomeStatusId = Convert.ToInt32(instanceDetails.AuditOutcomeStatusId)
                            };

                            await GenericAuditService.Instance.SaveOutcome(changeAuditInstanceVMDto);
                        }

                        await GenericAuditService.Instance.UpdateAuditor(instanceDetails);
                    }
                    catch (Exception ex)
                    {

                        LoggingManager.Error(ex);
                    }

                }
                LoggingManager.Exit($"{nameof(SubmitAuditInstanceOverViewDetails)}");


            }
            catch (Exception ex)
            {
                LoggingManager.Error(ex);
            }
        }



        private async Task SubmitAuditInstanceOverViewDetails(List<AuditInstaceOverViewEntity> auditInstances)
        {
            try
            {
                LoggingManager.Enter($"{nameof(SubmitAuditInstanceOverViewDetails)}");
                foreach (var auditInstace in auditInstances)
                {
                    // Each instance has its own catch, so one failing instance does not stop the
                    // rest.
                    try
                    {
                        #region Employee

                        var newEmployeeInLocal = await LocalDatabaseService.Instance.NewEmployeeTable.Where(x => x.AuditInstanceGuid == auditInstace.AuditInstanceGuid && x.Id == 0).FirstOrDefaultAsync();
                        if (newEmployeeInLocal != null)
                        {
                            var newEmployeeDto = ConvertEmployeeEntityToDto(newEmployeeInLocal);
                            if (!string.IsNullOrWhiteSpace(newEmployeeDto.EmployeeGradeIdsString))
                            {
                                // The grade string is parsed the same way as at 267: "3,7" becomes
                                // [3, 7], and an empty entry throws.
                                var employeeGradeIds = newEmployeeDto.EmployeeGradeIdsString.Split(',').ToList();
                                newEmployeeDto.EmployeeGradeIds = new List<int>();
                                foreach (var item in employeeGradeIds)
                                {
                                    newEmployeeDto.EmployeeGradeIds.Add(Convert.ToInt32(item));
                                }
                            }
                            var newemployeeResult = await GenericAuditService.Instance.AddEmployee(newEmployeeDto);
                            // A null result from AddEmployee throws here, and the per-instance
                            // catch logs it.
                            AssignEmployeeToAuditDto assignEmployeeToAuditDto = new AssignEmployeeToAuditDto
                            {
                                AuditInstanceId = auditInstace.AuditInstanceId,
                                EmployeeId = newemployeeResult.Id
                            };
                            var newEmployeeId = await GenericAuditService.Instance.UpdateEmployeeToAuditInstance(assignEmployeeToAuditDto);
                            if (newEmployeeId != null)
                            {
                                // The assignment replies with a message; the server id is the
                                // created employee's.
                                newEmployeeInLocal.Id = newemployeeResult.Id;
                                await LocalDatabaseService.Instance.UpdateAsync(newEmployeeInLocal);
                            }
                        }

                        #endregion

                        #region Resident

                        var newResidentInlocal = await LocalDatabaseService.Instance.ServiceUsersTable.Where(x => x.AuditInstanceGuid == auditInstace.AuditInstanceGuid).FirstOrDefaultAsync();
                        if (newResidentInlocal != null)
                        {
                            var serviceUserDto = ConvertServiceUserEntityToDto(newResidentInlocal);
                            var serviceUserResult = await IncidentBoardService.Instance.SaveSerivceUser(serviceUserDto);

                            if (serviceUserResult)
                            {
                                var newHomeResidents = await IncidentBoardService.Instance.GetServiceUsersByHomes(auditInstace.HomeId.ToString());

                                if (newHomeResidents != null && newHomeResidents.Count > 0)
                                {
                                    newHomeResidents = newHomeResidents.OrderBy(x => x.Id).ToList();
                                    // The resident's server Id is chosen by the same rule as at
                                    // 245: the highest Id among the home's residents after the
                                    // save.
                                    var resident = newHomeResidents[newHomeResidents.Count - 1];

                                    newResidentInlocal.Id = resident.Id;
                                    await LocalDatabaseService.Instance.InsertOrReplaceAsync(newResidentInlocal);

                                }
                            }

                            // This runs whether or not the resident save succeeded. If it failed,
                            // the details keep the resident's existing Id.
                            var updatedAuditInstace = await LocalDatabaseService.Instance.GenericAuditInstanceDetailsTable.Where(x => x.AuditInstanceGuid == auditInstace.AuditInstanceGuid).FirstOrDefaultAsync();
                            if (updatedAuditInstace != null)
                            {
                                updatedAuditInstace.ResidentId = newResidentInlocal.Id;
                                await LocalDatabaseService.Instance.InsertOrReplaceAsync(updatedAuditInstace);
                            }
                        }

                        #endregion

                        // Update the audit instance after saving the resident
                        var instanceDetails = await GenericAuditLocalServices.Instance.GetAuditInstanceDetailsFromLocal(auditInstace.AuditInstanceGuid);

                        if (instanceDetails.ResidentId != null && instanceDetails.ResidentId != 0)
                        {
                            SaveAuditInstanceResidentDto saveAuditInstanceResidentDto = new SaveAuditInstanceResidentDto
                            {
                                AuditInstanceId = instanceDetails.Id,
                                ResidentId = Convert.ToInt32(instanceDetails.ResidentId)
                            };
                            await GenericAuditService.Instance.SaveResidentToAuditInstance(saveAuditInstanceResidentDto);
                        }
                        else if (instanceDetails.EmployeeId != null && instanceDetails.EmployeeId != 0)
                        {
                            AssignEmployeeToAuditDto assignEmployeeToAuditDto = new AssignEmployeeToAuditDto
                            {
                                AuditInstanceId = instanceDetails.Id,
                                EmployeeId = Convert.ToInt32(instanceDetails.EmployeeId)
                            };
                            await GenericAuditService.Instance.UpdateEmployeeToAuditInstance(assignEmployeeToAuditDto);
                        }
                        else if (instanceDetails.RequiresDate == true)
                        {
                            SaveAuditInstanceDto assignDate = new SaveAuditInstanceDto
                            {
                                AuditInstanceId = instanceDetails.Id,
                                AuditFromDate = instanceDetails.AuditFromDate,
                                AuditToDate = instanceDetails.AuditToDate,

                            };
                            await GenericAuditService.Instance.AssignDateToAuditInstanceToServer(assignDate);
                        }
                        // The outcome is sent whatever assignment branch was taken above.
                        if (instanceDetails.AuditOutcomeStatusId != null && instanceDetails.AuditOutcomeStatusId != 0)
                        {
                            ChangeAuditInstanceVMDto changeAuditInstanceVMDto = new ChangeAuditInstanceVMDto
                            {
                                AuditInstanceId = instanceDetails.Id,
                                AuditOutcomeStatusId = Convert.ToInt32(instanceDetails.AuditOutcomeStatusId)
                            };

                            await GenericAuditService.Instance.SaveOutcome(changeAuditInstanceVMDto);
                        }

                        await GenericAuditService.Instance.UpdateAuditor(instanceDetails);
                    }
                    catch (Exception ex)
                    {

                        LoggingManager.Error(ex);
                    }

                }
                LoggingManager.Exit($"{nameof(SubmitAuditInstanceOverViewDetails)}");


            }
            catch (Exception ex)
            {
                LoggingManager.Error(ex);
            }
        }







        private AddNewResidentToAuditInstanceDto ConvertResidentEntityToDto(NewResidentEntity newResidentInlocal)
        {
            var newResidentModel = new AddNewResidentToAuditInstanceDto
            {
                AuditInstanceId = newResidentInlocal.AuditInstanceId
            };
            ResidentDto resident = new ResidentDto
            {
                Id = newResidentInlocal.Id,
                Name = newResidentInlocal.Name,
                ResidentTypeId = newResidentInlocal.ResidentTypeId,
                DateOfBirth = Convert.ToDateTime(newResidentInlocal.DateOfBirth),
                HomeId = newResidentInlocal.HomeId,
                HomeName = newResidentInlocal.HomeName
            };
            newResidentModel.Resident = resident;

            return newResidentModel;
        }
        public ServiceUserDto ConvertServiceUserEntityToDto(ServiceUsersEntity serviceUsersEntity)
        {
            return new ServiceUserDto
            {
                RoomNumber = serviceUsersEntity.RoomNumber,
                DateOfBirth = serviceUsersEntity.DateOfBirth?.ToUniversalTime(),
                DateBeganUsingService = serviceUsersEntity.DateBeganUsingService.ToUniversalTime(),
                FirstName = serviceUsersEntity.FirstName,
                LastName = serviceUsersEntity.LastName,
                UniqueIdentifier = serviceUsersEntity.UniqueIdentifier,
                GenderId = serviceUsersEntity.GenderId,
                HomeId = serviceUsersEntity.HomeId

            };
        }
        private Employee ConvertEmployeeEntityToDto(NewEmployeeEntity employee)
        {
            return new Employee
            {
                Department = employee.Department,
                Title = employee.Title,
                Division = employee.Division,
                Status = employee.Status,
                HireDate = employee.HireDate,
                PersonalProfile = employee.PersonalProfile,
                FirstName = employee.FirstName,
                LastName = employee.LastName,
                FullName = employee.FullName,
                Prefix = employee.Prefix,
                HomePhone = employee.HomePhone,
                MobilePhone = employee.MobilePhone,
                Email = employee.Email,
                Skype = employee.Skype,
                BirthDate = employee.BirthDate,
                PictureId = employee.PictureId,
                Address_Line = employee.Address_Line,
                Address_City = employee.Address_City,
                Address_County = employee.Address_County,
                Address_Area = employee.Address_Area,
                Address_PostCode = employee.Address_PostCode,
                ProbationReasonId = employee.ProbationReasonId,
                HomeId = employee.HomeId,
                Address_LocalAuthority = employee.Address_LocalAuthority,
                Grade = employee.Grade,
                Gender = employee.Gender,
                MaritalStatus = employee.MaritalStatus,
                NINumber = employee.NINumber,
                PayMethod = employee.PayMethod,
                Rate = employee.Rate,
                ContractedHours = employee.ContractedHours,
                Term = employee.Term,
                CRB = employee.CRB,
                IDType = employee.IDType,
                IDReferenceNo = employee.IDReferenceNo,
                IDExpiryDate = employee.IDExpiryDate,
                Nationality = employee.Nationality,
                Company = employee.Company,
                EmploymentTerms = employee.EmploymentTerms,
                IsOnLeave = employee.IsOnLeave,
                UserId = employee.UserId,
                IsAdmin = employee.IsAdmin,
                MinisterId = employee.MinisterId,
                MobileAppAccess = employee.MobileAppAccess,
                IsPinRequired = employee.IsPinRequired,
                PINNumber = employee.PINNumber,
                IsPinUptoDate = employee.IsPinUptoDate,
                CQCRegistration = employee.CQCRegistration,
                Comments = employee.Comments,
                CreatedDateTime = employee.CreatedDateTime,
                UpdatedDateTime = employee.UpdatedDateTime,
                HmRegisteredDate = employee.HmRegisteredDate,
                TotalEmployees = employee.TotalEmployees,
                HomeName = employee.HomeName,
                CourseId = employee.CourseId,
                GradeTextual = employee.GradeTextual,
                TrainingCourseName = employee.TrainingCourseName,
                RegionId = employee.RegionId,
                UpdateFlag = employee.UpdateFlag,
                IsUnderEmployeeSelected = employee.IsUnderEmployeeSelected,
                IsCloseEmployeeSelected = employee.IsCloseEmployeeSelected,
                IsUnderOrCloseEmployeeSelected = employee.IsUnderOrCloseEmployeeSelected,
                IsInvestigationTabUserSelected = employee.IsInvestigationTabUserSelected,
                IsSelected = employee.IsSelected,
                EmployeeIdentifier = employee.EmployeeIdentifier,
                IsEmployeeValid = employee.IsEmployeeValid,
                UserName = employee.UserName,
                UserPassword = employee.UserPassword,
                RoleName = employee.RoleName,
                IsUserValid = employee.IsUserValid,
                EmployeeGradeIdsString = employee.EmployeeGradeIdsString
            };
        }

    }
}
