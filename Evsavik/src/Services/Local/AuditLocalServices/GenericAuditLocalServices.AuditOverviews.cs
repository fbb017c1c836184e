/*
 * Keeps the local SQLite copy of a home's audit data in step with data passed in from services,
 * and reads it back as DTOs. It covers mattress rooms and types, planner audits with their
 * actions, KLOE sections per action, and audit instance overviews, copying DTOs to entities field
 * by field. The planner and instance loaders delete the home's existing rows and then bulk insert,
 * so a call replaces that data rather than merging it. The instance loaders first read the old
 * rows so that an instance keeps its device guid. Each method catches and logs its own exceptions,
 * and the readers return null when one occurs.
 */
using Evsavik.Dal;
using Evsavik.Dal.Entities.Audits;
using Evsavik.Dtos.Audits;
using Evsavik.Dtos.HomeVisit;
using Evsavik.Helpers;
using Evsavik.Models;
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
        /// Links locally stored audit instance overviews to a room using the mattress type history
        /// that GenericAuditService returns for the current home and this room. Each history
        /// entry's AuditInstanceId selects a local overview row, which gets the room's Guid and
        /// RoomId. When the history comes back as an empty list, every overview row tied to this
        /// room's guid is deleted instead. A null history changes nothing.
        /// </summary>
        public async Task LoadMattressAuditInstancesInLocal(RoomDetailsEntity roomDetailsentity)
        {
            try
            {
                LoggingManager.Enter(nameof(LoadMattressAuditInstancesInLocal), null);

                var mattressHistoryList = await GenericAuditService.Instance.GetMattressTypeHistory(ApplicationContext.CurrentHomeId, roomDetailsentity.RoomId);
                // The null check comes before the Count tests, so a null result skips both
                // branches. Only an empty, non-null list reaches the delete branch.
                if (mattressHistoryList != null && mattressHistoryList.Count > 0)
                {
                    foreach (var history in mattressHistoryList)
                    {
                        // The lookup uses AuditInstanceId alone. A history entry whose instance
                        // has no local row is skipped, because this method only updates rows and
                        // never creates them.
                        var reportEntity = await LocalDatabaseService.Instance.GenericAuditInstanceOverViewTable.Where(x => x.AuditInstanceId == history.AuditInstanceId).FirstOrDefaultAsync();
                        if (reportEntity != null)
                        {
                            reportEntity.RoomGuid = roomDetailsentity.Guid;
                            reportEntity.RoomId = roomDetailsentity.RoomId;
                            await LocalDatabaseService.Instance.UpdateAsync(reportEntity);
                        }
                    }
                }
                else if (mattressHistoryList != null && mattressHistoryList.Count == 0)
                {
                    // Rows are matched on RoomGuid only, not on home or audit type. Any overview
                    // row pointing at this room is removed.
                    var tobedeletedList = await LocalDatabaseService.Instance.GenericAuditInstanceOverViewTable.Where(x => x.RoomGuid == roomDetailsentity.Guid).ToListAsync();
                    if (tobedeletedList != null && tobedeletedList.Count > 0)
                        foreach (var row in tobedeletedList)
                        {
                            await LocalDatabaseService.Instance.DeleteAsync(row);
                        }
                }
                // Exit is logged only when the body finishes. On an exception only the error is
                // logged, and changes already written stay written.
                LoggingManager.Exit(nameof(LoadMattressAuditInstancesInLocal), null);
            }
            catch (Exception ex)
            {
                LoggingManager.Error(ex);
            }
        }

        /// <summary>
        /// Builds RoomDetailsDto objects from the RoomMattressTable rows that belong to both the
        /// current home and the logged-in user. The entity's Guid becomes RoomGuid,
        /// IscreatedLocally becomes IsCreatedLocally, and RoomSetUpId becomes RoomSetupId. If there
        /// are no rows the result is an empty list, and on failure it is null, so callers must
        /// handle both cases.
        /// </summary>
        public async Task<List<RoomDetailsDto>> GetMattressRoomsFromLocal()
        {
            try
            {
                var roomdetailsList = new List<RoomDetailsDto>();
                var roomdetailsInLocal = await LocalDatabaseService.Instance.RoomMattressTable.Where(x => x.HomeId == ApplicationContext.CurrentHomeId && x.UserId == ApplicationContext.CurrentLoggedInUsedId).ToListAsync();
                if (roomdetailsInLocal != null)
                {
                    foreach (var roomdetail in roomdetailsInLocal)
                    {
                        var roomdetailsDto = new RoomDetailsDto()
                        {
                            IsActive = roomdetail.IsActive,
                            MattressAuditStatus = roomdetail.MattressAuditStatus,
                            MattressAuditStatusKey = roomdetail.MattressAuditStatusKey,
                            MattressDescription = roomdetail.MattressDescription,
                            MattressName = roomdetail.MattressName,
                            MattressTypeId = roomdetail.MattressTypeId,
                            NumberOfBeds = roomdetail.NumberOfBeds,
                            RoomId = roomdetail.RoomId,
                            RoomNumber = roomdetail.RoomNumber,
                            RoomGuid = roomdetail.Guid,
                            IsCreatedLocally = roomdetail.IscreatedLocally,
                            RoomSetupId = roomdetail.RoomSetUpId
                        };
                        roomdetailsList.Add(roomdetailsDto);
                    }
                }

                return roomdetailsList;
            }
            catch (Exception ex)
            {
                LoggingManager.Error(ex);
                return null;
            }
        }

        /// <summary>
        /// Upserts mattress types for the current home. For each DTO it looks for a row with the
        /// same Id in this home. A found row is updated in place and keeps its existing Guid, while
        /// a missing one is added as a new entity with a fresh Guid. Nothing is written until the
        /// loop ends. The whole batch then goes through InsertOrReplaceAllAsync, and only after
        /// that is the same input list passed to RefreshData.
        /// </summary>
        public async Task LoadMatressTypesToLocal(List<MattressTypeDto> mattresstypList)
        {
            try
            {
                var mattressTypesEntities = new List<MattressTypesEntity>();

                // A null list throws here before anything is written. The exception is logged and
                // RefreshData is not called.
                foreach (MattressTypeDto mattressTypes in mattresstypList)
                {
                    // This new entity is built for every DTO but used only when the lookup below
                    // finds no row. Otherwise it is discarded along with its unused Guid.
                    var mattresstypesEntity = new MattressTypesEntity()
                    {
                        Guid = Guid.NewGuid().ToString(),
                        Description = mattressTypes.Description,
                        Id = mattressTypes.Id,
                        Name = mattressTypes.Name,
                        HomeId = ApplicationContext.CurrentHomeId
                    };

                    // Id together with HomeId identifies a type. The same type Id in another home
                    // is a separate row and is left untouched.
                    MattressTypesEntity mattresstypesEntityInLocal = await LocalDatabaseService.Instance.RoomMattressTypesTable.Where(x => x.Id == mattressTypes.Id && x.HomeId == ApplicationContext.CurrentHomeId).FirstOrDefaultAsync();
                    if (mattresstypesEntityInLocal == null)
                    {
                        mattressTypesEntities.Add(mattresstypesEntity);
                    }
                    else
                    {
                        // Id and HomeId are set again to the values the lookup already matched.
                        // Only Description and Name can actually change, and the stored Guid is
                        // not touched.
                        mattresstypesEntityInLocal.Description = mattressTypes.Description;
                        mattresstypesEntityInLocal.Id = mattressTypes.Id;
                        mattresstypesEntityInLocal.Name = mattressTypes.Name;
                        mattresstypesEntityInLocal.HomeId = ApplicationContext.CurrentHomeId;
                        mattressTypesEntities.Add(mattresstypesEntityInLocal);
                    }
                }

                // This runs only if every lookup in the loop succeeded. An exception earlier
                // leaves the table as it was, and RefreshData is then skipped.
                await LocalDatabaseService.Instance.InsertOrReplaceAllAsync(mattressTypesEntities);
                await RefreshData(mattresstypList);
            }
            catch (Exception ex)
            {
                LoggingManager.Error(ex);
            }


        }

        /// <summary>
        /// This will load generic audit lists into local databse
        /// </summary>
        public async Task LoadAuditOverViewDetailsInLocal(List<AuditPlannerOverviewDto> audits)
        {
            try
            {
                // Both tables are cleared for the current home before any insert, so each call
                // replaces the planner data. If a later step throws, the error is only logged and
                // the deleted rows stay deleted.
                await LocalDatabaseService.Instance.ExecuteAsync($"DELETE FROM AuditEntity where HomeId={ApplicationContext.CurrentHomeId}");
                await LocalDatabaseService.Instance.ExecuteAsync($"DELETE FROM AuditActionsEntity where HomeId={ApplicationContext.CurrentHomeId}");

                List<AuditEntity> auditsToInsert = new List<AuditEntity>();
                List<AuditActionsEntity> auditActionsToinser = new List<AuditActionsEntity>();

                // With an empty list the deletes above still run and nothing is inserted, so the
                // home ends up with no planner rows. A null list throws here after the deletes.
                foreach (var item in audits)
                {
                    // AuditTypeGuid is newly generated on every load, so it does not survive a
                    // reload. GenericAuditTypeId is the value that links actions to their audit.
                    // HomeId and UserId come from ApplicationContext, not from the DTO.
                    var modal = new AuditEntity()
                    {
                        AuditTypeGuid = System.Guid.NewGuid().ToString(),
                        GenericAuditTypeId = item.GenericAuditTypeId,
                        Completed = item.Completed,
                        DueDate = item.DueDate,
                        Frequency = item.Frequency,
                        FrequencyPer = item.FrequencyPer,
                        ParamsFrom = item.ParamsFrom,
                        ParamsTo = item.ParamsTo,
                        Title = item.Title,
                        ToDo = item.ToDo,
                        HomeId = ApplicationContext.CurrentHomeId,
                        UserId = ApplicationContext.CurrentLoggedInUsedId,
                        IsAccessible = item.IsAccessible,
                        RequiresRoom = item.RequiresRoom,
                        FolderId = item.FolderId,
                        OpenDeadline = item.OpenDeadline,
                        CloseDeadline = item.CloseDeadline,
                        RemainderTime = item.RemainderTime,
                        IsTimeRestricted = item.IsTimeRestricted,
                        CanConduct = item.CanConduct,
                        CanConductStr = item.CanConductStr,
                        FrequencyId = item.FrequencyId
                    };

                    // The nested frequency object is kept as a JSON string column.
                    // GetAuditsListFromLocal deserialises it back, and when it is null the column
                    // is left unset.
                    if (item.AuditHomeFrequency != null)
                    {
                        modal.AuditHomeFrequencyString = JsonConvert.SerializeObject(item.AuditHomeFrequency);
                    }

                    auditsToInsert.Add(modal);

                    // Actions are flattened into one list and tied to their audit only through
                    // AuditTypeId, which is set to the parent's GenericAuditTypeId. Each action
                    // gets a fresh ActionGuid on every load.
                    if (item.Actions != null && item.Actions.Count > 0)
                    {
                        foreach (var action in item.Actions)
                        {
                            AuditActionsEntity auditActionsEntity = new AuditActionsEntity();
                            // DateDue keeps only the date part, turned into text with the current
                            // culture, so a due time such as 14:30 becomes midnight. A null
                            // DateDue stays null. HomeId is taken from the action, while the
                            // delete above and the reader filter by the current home, so only
                            // actions whose HomeId equals the current home are read back or
                            // cleared later.
                            var auditActionsToinsert = new AuditActionsEntity()
                            {
                                ActionGuid = System.Guid.NewGuid().ToString(),
                                ActionDescription = action.ActionDescription,
                                ActionId = action.ActionId,
                                ActionIdView = action.ActionIdView,
                                ActionOwnerFullName = action.ActionOwnerFullName,
                                ActionOwnerGradeId = action.ActionOwnerGradeId,
                                ActionOwnerGradeName = action.ActionOwnerGradeName,
                                ActionResponsibleEmpFullName = action.ActionResponsibleEmpFullName,
                                ActionResponsibleEmpGradeId = action.ActionResponsibleEmpGradeId,
                                ActionResponsibleEmpGradeName = action.ActionResponsibleEmpGradeName,
                                ActionTitle = action.ActionTitle,
                                ArchivedDate = action.ArchivedDate,
                                AreaManagerEmail = action.AreaManagerEmail,
                                AreaManagerFullName = action.AreaManagerFullName,
                                AuditInstanceId = action.AuditInstanceId,
                                CategoryDesc = action.CategoryDesc,
                                CategoryFk = action.CategoryFk,
                                CategoryIconPath = action.CategoryIconPath,
                                CategoryShort = action.CategoryShort,
                                CompletitionPercentage = action.CompletitionPercentage,
                                CreatedByFk = action.CreatedByFk,
                                CreatedByFullName = action.CreatedByFullName,
                                DateDue = action.DateDue?.Date.ToString(),
                                EmployeeFk = action.EmployeeFk,
                                EndDate = action.EndDate,
                                ExternalReportId = action.ExternalReportId,
                                FirstUpdateRequest = action.FirstUpdateRequest,
                                FlagClearedDate = action.FlagClearedDate,
                                Flagged = action.Flagged,
                                FlagSetDate = action.FlagSetDate,
                                HomeId = action.HomeId,
                                HomeManagerEmail = action.HomeManagerEmail,
                                HomeName = action.HomeName,
                                IsArchived = action.IsArchived,
                                KLOEDesc = action.KLOEDesc,
                                KLOEIconPath = action.KLOEIconPath,
                                KLOEId = action.KLOEId,
                                LastUpdateRequest = action.LastUpdateRequest,
                                LoggedUserEmail = action.LoggedUserEmail,
                                LoggedUserFullName = action.LoggedUserFullName,
                                ManagerRoleName = action.ManagerRoleName,
                                OwnerFk = action.OwnerFk,
                                OwnerString = action.OwnerString,
                                PriorityDesc = action.PriorityDesc,
                                PriorityFK = action.PriorityFK,
                                PriorityShort = action.PriorityShort,
                                QuestionInstanceId = action.QuestionInstanceId,
                                RegionName = action.RegionName,
                                RelatedKloes = action.RelatedKloes,
                                ResponsibleString = action.ResponsibleString,
                                SecondUpdateRequest = action.SecondUpdateRequest,
                                StartDate = action.StartDate,
                                StateDescription = action.StateDescription,
                                StateDescriptionShort = action.StateDescriptionShort,
                                StateFk = action.StateFk,
                                StatusDescription = action.StatusDescription,
                                StatusDescriptionShort = action.StatusDescriptionShort,
                                StatusFk = action.StatusFk,
                                ThirdUpdateRequest = action.ThirdUpdateRequest,
                                ActionTipComment = action.ActionTipComment,
                                TipAddedDate = action.TipAddedDate,
                                TipAddedByEmployeeId = action.TipAddedByEmployeeId,
                                TipAddedByEmployeeName = action.TipAddedByEmployeeName,
                                AuditTypeId = item.GenericAuditTypeId,
                                LevelId = action.LevelId,
                                LessonsLearnt = action.LessonsLearnt,
                                IsCqcBreach = action.IsCqcBreach,
                                RiskLevelLikelihoodId = action.RiskLevelLikelihoodId,
                                RiskLevelImpactDescriptorId = action.RiskLevelImpactDescriptorId
                            };
                            auditActionsEntity = auditActionsToinsert;

                            auditActionsToinser.Add(auditActionsEntity);
                        }
                    }
                }

                // Both lists are inserted only after the loop finishes, actions first and then
                // audits. If the second insert throws, the actions from the first stay stored
                // without their audits.
                await LocalDatabaseService.Instance.InsertAllAsync<AuditActionsEntity>(auditActionsToinser);
                await LocalDatabaseService.Instance.InsertAllAsync<AuditEntity>(auditsToInsert);

            }
            catch (Exception ex)
            {
                LoggingManager.Error(ex);
            }
        }

        /// <summary>
        /// Stores the KLOEs and sections sent for one action. Each section group's KLOEs are passed
        /// to LoadKloes along with the action's guid. A section row is then added for any non-zero
        /// SectionId that this ActionId does not already have. A null or empty list does nothing.
        /// </summary>
        public async Task LoadSelectedActionRelatedKloesInLocal(List<SectionKloesDto> relatedKloesFromServer, ActionOverviewModel _actionOverView)
        {
            try
            {
                if (relatedKloesFromServer != null && relatedKloesFromServer.Count > 0)
                {
                    foreach (var relatedKloeFromServer in relatedKloesFromServer)
                    {
                        // KLOEs are loaded for every group, including one whose SectionId is 0.
                        // Such a group just gets no section row.
                        await LoadKloes(relatedKloeFromServer.Kloes, _actionOverView.ActionGuid);

                        if (relatedKloeFromServer.SectionId != 0)
                        {

                            // The check on ActionId plus SectionId means a repeated call adds no
                            // duplicate section rows. An existing row is left as it is, even if
                            // the SectionName sent now differs.
                            var kloeEntity = await LocalDatabaseService.Instance.AuditSectionWiseKloesTable.Where(x => x.ActionId == _actionOverView.ActionId && x.SectionId == relatedKloeFromServer.SectionId).FirstOrDefaultAsync();
                            if (kloeEntity == null)
                            {
                                // A new row stores both the server ActionId and the local
                                // ActionGuid, plus a freshly generated Guid of its own.
                                var relatedkloeEntity = new AuditSectionKloeEntity()
                                {
                                    Guid = System.Guid.NewGuid().ToString(),
                                    ActionId = _actionOverView.ActionId,
                                    ActionGuid = _actionOverView.ActionGuid,
                                    SectionId = relatedKloeFromServer.SectionId,
                                    SectionName = relatedKloeFromServer.SectionName
                                };
                                await LocalDatabaseService.Instance.InsertOrReplaceAsync(relatedkloeEntity);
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

        /// <summary>
        /// This will give generic audit lists which are stored in local sqlite
        /// </summary>
        public async Task<List<AuditPlannerOverviewDto>> GetAuditsListFromLocal()
        {
            try
            {
                LoggingManager.Enter(nameof(GetAuditsListFromLocal), null);
                var auditsListInLocal = new List<AuditPlannerOverviewDto>();
                await LocalDatabaseService.Instance.GenericAudittable.ToListAsync();
                var auditsListInDb = await LocalDatabaseService.Instance.GenericAudittable.Where(x => x.HomeId == ApplicationContext.CurrentHomeId).ToListAsync();

                foreach (var auditInLocal in auditsListInDb)
                {
                    // The related-section lists are not stored, so they always come back empty.
                    // AuditTypeGuid, HomeId and UserId are not copied into the DTO.
                    var auditDto = new AuditPlannerOverviewDto
                    {
                        Completed = auditInLocal.Completed,
                        DueDate = auditInLocal.DueDate,
                        Frequency = auditInLocal.Frequency,
                        FrequencyPer = auditInLocal.FrequencyPer,
                        GenericAuditTypeId = auditInLocal.GenericAuditTypeId,
                        ParamsFrom = auditInLocal.ParamsFrom,
                        ParamsTo = auditInLocal.ParamsTo,
                        Title = auditInLocal.Title,
                        ToDo = auditInLocal.ToDo,
                        RelatedToSections = new List<object>(),
                        RelatedToSectionsFromKloes = new List<object>(),
                        IsAccessible = auditInLocal.IsAccessible,
                        RequiresRoom = auditInLocal.RequiresRoom,
                        FolderId = auditInLocal.FolderId,
                        OpenDeadline = auditInLocal.OpenDeadline,
                        CloseDeadline = auditInLocal.CloseDeadline,
                        RemainderTime = auditInLocal.RemainderTime,
                        CanConduct = auditInLocal.CanConduct,
                        CanConductStr = auditInLocal.CanConductStr,
                        FrequencyId = auditInLocal.FrequencyId,
                        IsTimeRestricted = auditInLocal.IsTimeRestricted
                    };

                    // A null, empty or whitespace string leaves AuditHomeFrequency unset rather
                    // than deserialising it.
                    if (!string.IsNullOrWhiteSpace(auditInLocal.AuditHomeFrequencyString))
                    {
                        auditDto.AuditHomeFrequency = JsonConvert.DeserializeObject<AuditHomeFrequency>(auditInLocal.AuditHomeFrequencyString);
                    }

                    // Actions are matched by audit type, not by a key unique to the audit row. Two
                    // stored audits with the same GenericAuditTypeId would each receive the same
                    // actions.
                    var auditsActionsInDb = await LocalDatabaseService.Instance.GenericAuditActionTable.Where(x => x.HomeId == ApplicationContext.CurrentHomeId && x.AuditTypeId == auditInLocal.GenericAuditTypeId).ToListAsync();
                    // Actions is always a non-null list, and it stays empty when no rows match.
                    auditDto.Actions = new List<ActionOverviewDto>();
                    if (auditsActionsInDb != null && auditsActionsInDb.Count > 0)
                    {
                        foreach (var auditActionInDb in auditsActionsInDb)
                        {
                            DateTime? date = null;

                            // The stored text is parsed with Convert.ToDateTime in the current
                            // culture. A value that fails to parse throws, which reaches the outer
                            // catch, so the whole method returns null.
                            if (!string.IsNullOrWhiteSpace(auditActionInDb.DateDue))
                            {
                                date = Convert.ToDateTime(auditActionInDb.DateDue);
                            }

                            // ActionGuid comes from the stored row, so it stays the same between
                            // reads until the next planner load replaces the rows with fresh
                            // guids.
                            var actionOverView = new ActionOverviewDto
                            {
                                ActionDescription = auditActionInDb.ActionDescription,
                                ActionId = auditActionInDb.ActionId,
                                ActionIdView = auditActionInDb.ActionIdView,
                                ActionOwnerFullName = auditActionInDb.ActionOwnerFullName,
                                ActionOwnerGradeId = auditActionInDb.ActionOwnerGradeId,
                                ActionOwnerGradeName = auditActionInDb.ActionOwnerGradeName,
                                ActionResponsibleEmpFullName = auditActionInDb.ActionResponsibleEmpFullName,
                                ActionResponsibleEmpGradeId = auditActionInDb.ActionResponsibleEmpGradeId,
                                ActionResponsibleEmpGradeName = auditActionInDb.ActionResponsibleEmpGradeName,
                                ActionTitle = auditActionInDb.ActionTitle,
                                ArchivedDate = auditActionInDb.ArchivedDate,
                                AreaManagerEmail = auditActionInDb.AreaManagerEmail,
                                AreaManagerFullName = auditActionInDb.AreaManagerFullName,
                                AuditInstanceId = auditActionInDb.AuditInstanceId,
                                CategoryDesc = auditActionInDb.CategoryDesc,
                                CategoryFk = auditActionInDb.CategoryFk,
                                CategoryIconPath = auditActionInDb.CategoryIconPath,
                                CategoryShort = auditActionInDb.CategoryShort,
                                CompletitionPercentage = auditActionInDb.CompletitionPercentage,
                                CreatedByFk = auditActionInDb.CreatedByFk,
                                CreatedByFullName = auditActionInDb.CreatedByFullName,
                                DateDue = date,
                                EmployeeFk = auditActionInDb.EmployeeFk,
                                EndDate = auditActionInDb.EndDate,
                                ExternalReportId = auditActionInDb.ExternalReportId,
                                FirstUpdateRequest = auditActionInDb.FirstUpdateRequest,
                                FlagClearedDate = auditActionInDb.FlagClearedDate,
                                Flagged = auditActionInDb.Flagged,
                                FlagSetDate = auditActionInDb.FlagSetDate,
                                HomeId = auditActionInDb.HomeId,
                                HomeManagerEmail = auditActionInDb.HomeManagerEmail,
                                HomeName = auditActionInDb.HomeName,
                                IsArchived = auditActionInDb.IsArchived,
                                KLOEDesc = auditActionInDb.KLOEDesc,
                                KLOEIconPath = auditActionInDb.KLOEIconPath,
                                KLOEId = auditActionInDb.KLOEId,
                                LastUpdateRequest = auditActionInDb.LastUpdateRequest,
                                LoggedUserEmail = auditActionInDb.LoggedUserEmail,
                                LoggedUserFullName = auditActionInDb.LoggedUserFullName,
                                ManagerRoleName = auditActionInDb.ManagerRoleName,
                                OwnerFk = auditActionInDb.OwnerFk,
                                OwnerString = auditActionInDb.OwnerString,
                                PriorityDesc = auditActionInDb.PriorityDesc,
                                PriorityFK = auditActionInDb.PriorityFK,
                                PriorityShort = auditActionInDb.PriorityShort,
                                QuestionInstanceId = auditActionInDb.QuestionInstanceId,
                                RegionName = auditActionInDb.RegionName,
                                RelatedKloes = auditActionInDb.RelatedKloes,
                                ResponsibleString = auditActionInDb.ResponsibleString,
                                SecondUpdateRequest = auditActionInDb.SecondUpdateRequest,
                                StartDate = auditActionInDb.StartDate,
                                StateDescription = auditActionInDb.StateDescription,
                                StateDescriptionShort = auditActionInDb.StateDescriptionShort,
                                StateFk = auditActionInDb.StateFk,
                                StatusDescription = auditActionInDb.StatusDescription,
                                StatusDescriptionShort = auditActionInDb.StatusDescriptionShort,
                                StatusFk = auditActionInDb.StatusFk,
                                ThirdUpdateRequest = auditActionInDb.ThirdUpdateRequest,
                                ActionTipComment = auditActionInDb.ActionTipComment,
                                TipAddedDate = auditActionInDb.TipAddedDate,
                                TipAddedByEmployeeId = auditActionInDb.TipAddedByEmployeeId,
                                TipAddedByEmployeeName = auditActionInDb.TipAddedByEmployeeName,
                                ActionGuid = auditActionInDb.ActionGuid,
                                LessonsLearnt = auditActionInDb.LessonsLearnt,
                                IsCqcBreach = auditActionInDb.IsCqcBreach,
                                RiskLevelLikelihoodId = auditActionInDb.RiskLevelLikelihoodId,
                                RiskLevelImpactDescriptorId = auditActionInDb.RiskLevelImpactDescriptorId
                            };

                            auditDto.Actions.Add(actionOverView);
                        }
                    }

                    auditsListInLocal.Add(auditDto);
                }
                LoggingManager.Exit(nameof(GetAuditsListFromLocal), null);

                return auditsListInLocal;
            }
            catch (Exception ex)
            {
                LoggingManager.Error(ex);
                return null;
            }
        }

        /// <summary>
        /// This wil insert all generic audit instances information into local sqlite
        /// </summary>
        public async Task LoadAuditInstanceOverViewDetailsInLocal(List<AuditInstanceOverviewDto> auditInstaces)
        {
            try
            {
                // An instance keeps the guid it has on the device: its locally saved answers carry it.
                var oldInstances = await LocalDatabaseService.Instance.GenericAuditInstanceOverViewTable.Where(x => x.HomeId == ApplicationContext.CurrentHomeId).ToListAsync();
                // The snapshot must be read before this delete, or no old guids would be left to
                // reuse. An old instance missing from the new list loses its row and its guid.
                await LocalDatabaseService.Instance.ExecuteAsync($"DELETE FROM AuditInstaceOverViewEntity where HomeId={ApplicationContext.CurrentHomeId}");

                var auditInstancesToInsert = new List<AuditInstaceOverViewEntity>();

                // A null list throws here after the delete, which leaves the home with no instance
                // rows.
                foreach (var auditInstance in auditInstaces)
                {
                    try
                    {
                        // For example, if old rows hold instances 42 and 44 and the list brings 42
                        // and 43, then 42 keeps its guid, 43 gets a new one and 44 is gone.
                        // AuditTypeId and HomeId read .Value, so a DTO with either field null
                        // throws InvalidOperationException and is skipped. HomeId comes from the
                        // DTO while the delete uses the current home. The date fields are also
                        // stored as text produced by ToString.
                        var auditinstanceentity = new AuditInstaceOverViewEntity()
                        {
                            AuditInstanceGuid = oldInstances.FirstOrDefault(x => x.AuditInstanceId == auditInstance.AuditInstanceId)?.AuditInstanceGuid ?? System.Guid.NewGuid().ToString(),
                            AuditTypeId = auditInstance.GenericAuditTypeId.Value,
                            HomeId = auditInstance.HomeId.Value,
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
                            UserId = ApplicationContext.CurrentLoggedInUsedId,
                            FrequencyId = auditInstance.FrequencyId,
                            StartDate = auditInstance.StartDate,
                            DueDate = auditInstance.DueDate,
                            ActiveFromDate = auditInstance.ActiveFromDate,
                            ActiveToDate = auditInstance.ActiveToDate,
                            StartDateStr = auditInstance.StartDate.ToString(),
                            DueDateStr = auditInstance.DueDate.ToString(),
                            ActiveFromDateStr = auditInstance.ActiveFromDate.ToString(),
                            ActiveToDateStr = auditInstance.ActiveToDate.ToString(),
                            ExtendedToDate = auditInstance.ExtendedToDate,
                            OverdueType = auditInstance.OverdueType
                        };
                        auditInstancesToInsert.Add(auditinstanceentity);
                    }
                    catch (Exception ex)
                    {
                        LoggingManager.Error(ex);
                    }
                }

                // An empty list inserts nothing, so the home is left with no instance rows at all.
                await LocalDatabaseService.Instance.InsertAllAsync(auditInstancesToInsert);
            }
            catch (Exception ex)
            {
                LoggingManager.Error(ex);
            }
        }

        /// <summary>
        /// Works like LoadAuditInstanceOverViewDetailsInLocal but is limited to one audit type.
        /// Only rows for the current home and the given auditTypeId are snapshotted, deleted and
        /// rebuilt, and other types' rows are left as they are. For example, with home 5 and type
        /// 3, rows for home 5 with type 7 survive. HomeId and AuditTypeId on the new rows come from
        /// the context and the parameter rather than the DTO, so every inserted row falls inside
        /// the scope the next call will delete.
        /// </summary>
        public async Task LocadAuditInstanceOverViewDetailsInLocal(List<AuditInstanceOverviewDto> auditInstaces, int auditTypeId)
        {
            try
            {
                // The home id is read once, so the snapshot, the delete and the new rows all use
                // the same value across the awaits below.
                var homeId = ApplicationContext.CurrentHomeId;
                // Both values are integers placed into the SQL text. Only rows matching both home
                // and type are removed.
                // An instance keeps the guid it has on the device: its locally saved answers carry it.
                var oldInstances = await LocalDatabaseService.Instance.GenericAuditInstanceOverViewTable.Where(x => x.HomeId == homeId && x.AuditTypeId == auditTypeId).ToListAsync();
                await LocalDatabaseService.Instance.ExecuteAsync($"DELETE FROM AuditInstaceOverViewEntity where HomeId={homeId} and AuditTypeId={auditTypeId}");

                var auditInstancesToInsert = new List<AuditInstaceOverViewEntity>();

                foreach (var auditInstance in auditInstaces)
                {
                    try
                    {
                        // Each DTO's own type and home values are ignored here. Rows are filed
                        // under the requested type even when a DTO carries a different one.
                        var auditinstanceentity = new AuditInstaceOverViewEntity()
                        {
                            AuditInstanceGuid = oldInstances.FirstOrDefault(x => x.AuditInstanceId == auditInstance.AuditInstanceId)?.AuditInstanceGuid ?? System.Guid.NewGuid().ToString(),
                            AuditTypeId = auditTypeId,
                            HomeId = homeId,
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
                            UserId = ApplicationContext.CurrentLoggedInUsedId,
                            FrequencyId = auditInstance.FrequencyId,
                            StartDate = auditInstance.StartDate,
                            DueDate = auditInstance.DueDate,
                            ActiveFromDate = auditInstance.ActiveFromDate,
                            ActiveToDate = auditInstance.ActiveToDate,
                            StartDateStr = auditInstance.StartDate.ToString(),
                            DueDateStr = auditInstance.DueDate.ToString(),
                            ActiveFromDateStr = auditInstance.ActiveFromDate.ToString(),
                            ActiveToDateStr = auditInstance.ActiveToDate.ToString(),
                            ExtendedToDate = auditInstance.ExtendedToDate,
                            OverdueType = auditInstance.OverdueType
                        };
                        auditInstancesToInsert.Add(auditinstanceentity);
                    }
                    catch (Exception ex)
                    {
                        LoggingManager.Error(ex);
                    }
                }

                // An empty list inserts nothing, leaving this home and type with no rows, while
                // rows for other types are kept.
                await LocalDatabaseService.Instance.InsertAllAsync(auditInstancesToInsert);
            }
            catch (Exception ex)
            {
                LoggingManager.Error(ex);
            }
        }
    }
}
