/*
 * Keeps a local copy of generic-audit data on the device: KLOE lists, audit actions, action
 * comments and question attachments, all read and written through the shared
 * LocalDatabaseService.Instance. KLOEs are saved per action by LoadKloes. GetKloesFromLocal reads
 * them back grouped by section, with GetRespectiveRelatedKloesFromLocal filling each section.
 * UpdateActionInLocal rebuilds a stored action from incoming values plus fields kept from the
 * stored row, and fills in display text from ApplicationContext.ActionFilters. Each method catches
 * its own exceptions, logs them through LoggingManager, and returns null, false, an empty result
 * or nothing instead of throwing.
 */
namespace Evsavik.Services.Local.AuditLocalServices
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Threading.Tasks;
    using Dal;
    using Dal.Entities.Audits;
    using Dal.Entities.HomeVisit;
    using Dtos;
    using Dtos.Audits;
    using Dtos.HomeVisit;
    using Helpers;

    public partial class GenericAuditLocalServices
    {
        /// <summary>
        /// Returns the KLOEs stored for one section as AuditKLOE objects, one per distinct KLOE id.
        /// Returns null if the read fails, and GetKloesFromLocal then stores that null as the
        /// section's Kloes list.
        /// </summary>
        private async Task<List<AuditKLOE>> GetRespectiveRelatedKloesFromLocal(string actionGuid, int sectionId)
        {
            try
            {
                List<AuditKLOE> LocalList = new List<AuditKLOE>();
                List<AuditKloeEntity> auditKloeEntities = new List<AuditKloeEntity>();
                // LoadKloes stores one row per action guid and KLOE id, so the same KLOE saved for
                // two actions yields two rows with the same Id. Only the first row met for each Id
                // is kept; for example, rows with ids 5, 5 and 7 give two KLOEs, 5 and 7.
                foreach (var section in await LocalDatabaseService.Instance.NewAuditRelatedKloeTable.Where(x => x.SectionId == sectionId).ToListAsync())
                {
                    if (!auditKloeEntities.Any(x => x.Id == section.Id))
                    {
                        auditKloeEntities.Add(section);
                    }
                }

                foreach (var related in auditKloeEntities)
                {
                    // Only the listed fields are copied, so the Guid, ActionGuid and Question
                    // stored by LoadKloes are not part of the result.
                    var auditKloe = new AuditKLOE
                    {
                        SectionId = related.SectionId,
                        Id = related.Id,
                        IsActive = related.IsActive,
                        IsMandatoryKLOE = related.IsMandatoryKLOE,
                        OrderNumber = related.OrderNumber,
                        KLOEname = related.KLOEname,
                    };
                    LocalList.Add(auditKloe);
                }
                return LocalList;
            }
            catch (Exception ex)
            {
                LoggingManager.Error(ex);
                return null;
            }
        }

        /// <summary>
        /// Builds one SectionKloesDto per distinct section id found in AuditSectionWiseKloesTable,
        /// each holding the KLOEs stored for that section. Returns null if any step throws.
        /// </summary>
        public async Task<List<SectionKloesDto>> GetKloesFromLocal(string actionGuid)
        {
            try
            {
                var localRelatedKloeList = new List<SectionKloesDto>();
                List<AuditSectionKloeEntity> auditSectionKloeEntities = new List<AuditSectionKloeEntity>();
                // The first row seen for each SectionId wins, so its SectionName is the one shown.
                // For example, rows (3, "A") and (3, "B") give a single section 3 named "A".
                foreach (var section in await LocalDatabaseService.Instance.AuditSectionWiseKloesTable.ToListAsync())
                {
                    if (!auditSectionKloeEntities.Any(x => x.SectionId == section.SectionId))
                    {
                        auditSectionKloeEntities.Add(section);
                    }
                }

                await LocalDatabaseService.Instance.AuditSectionWiseKloesTable.Where(x => x.ActionGuid == actionGuid).ToListAsync();

                // Sections are filled one at a time, each awaiting its own query, in the order
                // they were first seen in the table.
                foreach (var item in auditSectionKloeEntities)
                {
                    var sectionKloesDto = new SectionKloesDto
                    {
                        SectionId = item.SectionId,
                        SectionName = item.SectionName,
                        Kloes = await this.GetRespectiveRelatedKloesFromLocal(actionGuid, item.SectionId),
                    };
                    localRelatedKloeList.Add(sectionKloesDto);
                }
                return localRelatedKloeList;
            }
            catch (Exception ex)
            {
                LoggingManager.Error(ex);
                return null;
            }
        }

        /// <summary>
        /// Upserts each incoming KLOE for the given action. A row keyed by action guid and KLOE id
        /// is inserted with a fresh Guid when it is absent, and updated otherwise. An exception
        /// stops the loop, leaves the KLOEs already written in place, and is only logged.
        /// </summary>
        private async Task LoadKloes(List<AuditKLOE> kloesList, string actionGuid)
        {
            try
            {
                foreach (var kloes in kloesList)
                {
                    // The match needs both the action guid and the KLOE id, so the same KLOE id
                    // under another action is a separate row and is not touched here.
                    var localKloe = await LocalDatabaseService.Instance.NewAuditRelatedKloeTable.Where(x => x.ActionGuid == actionGuid && x.Id == kloes.Id).FirstOrDefaultAsync();
                    if (localKloe == null)
                    {
                        // A new Guid is generated only on insert; the update branch keeps the
                        // stored Guid, so a row's Guid stays fixed once it is created.
                        var auditRelatedKloeEntity = new AuditKloeEntity
                        {
                            SectionId = kloes.SectionId,
                            Id = kloes.Id,
                            ActionGuid = actionGuid,
                            Guid = Guid.NewGuid().ToString(),
                            IsActive = kloes.IsActive,
                            IsMandatoryKLOE = kloes.IsMandatoryKLOE,
                            KLOEname = kloes.KLOEname,
                            OrderNumber = kloes.OrderNumber,
                            Question = kloes.Question,
                        };
                        await LocalDatabaseService.Instance.InsertOrReplaceAsync(auditRelatedKloeEntity);
                    }
                    else
                    {
                        // The update keeps the stored keys and takes the other values from the
                        // incoming KLOE.
                        var auditRelatedKloeEntity = new AuditKloeEntity
                        {
                            SectionId = localKloe.SectionId,
                            ActionGuid = localKloe.ActionGuid,
                            Guid = localKloe.Guid,
                            Id = localKloe.Id,
                            IsActive = kloes.IsActive,
                            IsMandatoryKLOE = kloes.IsMandatoryKLOE,
                            KLOEname = kloes.KLOEname,
                            OrderNumber = kloes.OrderNumber,
                            Question = kloes.Question,
                        };
                        await LocalDatabaseService.Instance.UpdateAsync(auditRelatedKloeEntity);
                    }
                }
            }
            catch (Exception ex)
            {
                LoggingManager.Error(ex);
            }
        }

        /// <summary>
        /// Rewrites the stored action that matches the incoming one. If no stored row is found,
        /// nothing is written and no view is refreshed. The view model's action data is reloaded
        /// only after a successful write.
        /// </summary>
        public async Task UpdateActionInLocal(Actions action, string actionGuid, int genericTypeId)
        {
            try
            {
                LoggingManager.Enter("UpdateActionInLocal");
                AuditActionsEntity localAction = null;
                // A non-zero action.Id is matched against the stored ActionId; an Id of 0 falls
                // back to matching on actionGuid. For example, Id 42 finds the row with ActionId
                // 42 whatever its guid.
                if (action.Id != 0)
                {
                    localAction = await LocalDatabaseService.Instance.GenericAuditActionTable
                        .Where(x => x.ActionId == action.Id).FirstOrDefaultAsync();
                }
                else
                {
                    localAction = await LocalDatabaseService.Instance.GenericAuditActionTable
                        .Where(x => x.ActionGuid == actionGuid).FirstOrDefaultAsync();
                }

                if (localAction != null)
                {
                    // AuditInstanceId, the question instance id and guid, the creator fields and
                    // HomeName come from the stored row. Everything else comes from the incoming
                    // action, and ActionGuid is taken from the argument. IsUpdated is set to true
                    // on every rewrite.
                    var actionsEntity = new AuditActionsEntity
                    {
                        ActionGuid = actionGuid,
                        ActionDescription = action.ActionDescription,
                        ActionId = action.Id,
                        ActionIdView = action.ActionIdView,
                        ActionOwnerFullName = action.OwnerString,
                        ActionResponsibleEmpFullName = action.ResponsibleString,
                        ActionTitle = action.ActionTitle,
                        AuditInstanceId = localAction.AuditInstanceId,
                        CategoryFk = action.CategoryFk,
                        CompletitionPercentage = action.CompletedPercent,
                        CreatedByFk = localAction.CreatedByFk,
                        CreatedByFullName = localAction.CreatedByFullName,
                        DateDue = action.DateDue?.Date.ToString() ?? null,
                        EmployeeFk = action.EmployeeFk,
                        EndDate = action.EndDate,
                        ExternalReportId = action.ExternalReportId,
                        FirstUpdateRequest = action.FirstUpdateRequest,
                        FlagClearedDate = action.FlagClearedDate,
                        Flagged = action.Flagged,
                        FlagSetDate = action.FlagSetDate,
                        HomeId = action.HomeId,
                        HomeName = localAction.HomeName,
                        IsArchived = action.IsArchived,
                        KLOEId = action.KLOEFK,
                        LastUpdateRequest = action.LastUpdateRequest,
                        OwnerFk = action.OwnerFK,
                        OwnerString = action.OwnerString,
                        PriorityFK = action.PriorityFK,
                        QuestionInstanceId = localAction.QuestionInstanceId,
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
                        QuestionInstanceGuid = localAction.QuestionInstanceGuid,
                        AuditTypeId = genericTypeId,
                        IsUpdated = true,
                        LevelId = action.LevelId,
                        LessonsLearnt = action.LessonsLearnt,
                        IsCqcBreach = action.IsCqcBreach,
                        RiskLevelLikelihoodId = action.RiskLevelLikelihoodId,
                        RiskLevelImpactDescriptorId = action.RiskLevelImpactDescriptorId,
                    };
                    // Priority, status and category texts are not part of Actions; they are looked
                    // up by id in the application-wide filter lists.
                    var actionFilters = ApplicationContext.ActionFilters;
                    // Priority is optional. When there is none, both priority texts are set to
                    // empty strings rather than left null.
                    if (action.PriorityFK != null)
                    {
                        actionsEntity.PriorityDesc = actionFilters.Priorities.FirstOrDefault(x => x.Id == action.PriorityFK).ActionPriorityDescription;
                        actionsEntity.PriorityShort = actionFilters.Priorities.FirstOrDefault(x => x.Id == action.PriorityFK).ActionPriorityDescShort;
                    }
                    else
                    {
                        actionsEntity.PriorityDesc = string.Empty;
                        actionsEntity.PriorityShort = string.Empty;
                    }

                    // Status and category texts are resolved from their filter lists in the same
                    // way, using StatusFk and CategoryFk.
                    actionsEntity.StatusDescription = actionFilters.Statuses.FirstOrDefault(x => x.Id == action.StatusFk).ActionStatusDescription;
                    actionsEntity.StatusDescriptionShort = actionFilters.Statuses.FirstOrDefault(x => x.Id == action.StatusFk).ActionStatusDescShort;
                    actionsEntity.CategoryDesc = actionFilters.Categories.FirstOrDefault(x => x.Id == action.CategoryFk).ActionCategoryDescription;
                    actionsEntity.CategoryShort = actionFilters.Categories.FirstOrDefault(x => x.Id == action.CategoryFk).ActionCategoryDescShort;
                    actionsEntity.AuditTypeId = genericTypeId;
                    await LocalDatabaseService.Instance.UpdateAsync(actionsEntity);
                    // The refresh runs only when the generic audit view model exists, and only
                    // after the write has been awaited, so it reads the updated row.
                    if (ApplicationContext.GenericAuditViewModelViewModel != null)
                    {
                        await ApplicationContext.GenericAuditViewModelViewModel.LoadAuditActionsData();
                    }
                }

                await LocalDatabaseService.Instance.GenericAuditActionTable.Where(x => x.ActionGuid == actionGuid).FirstOrDefaultAsync();
                LoggingManager.Exit("UpdateActionInLocal");
            }
            catch (Exception ex)
            {
                LoggingManager.Error(ex);
            }
        }

        /// <summary>
        /// Deletes the stored action for the guid. Returns true both when a row was deleted and
        /// when none existed, and false only when the lookup or the delete throws.
        /// </summary>
        public async Task<bool> RemoveActionFromLocal(string actionGuid)
        {
            try
            {
                var localAction = await LocalDatabaseService.Instance.GenericAuditActionTable
                        .Where(x => x.ActionGuid == actionGuid).FirstOrDefaultAsync();
                if (localAction != null)
                {
                    await LocalDatabaseService.Instance.DeleteAsync(localAction);
                    return true;
                }

                return true;
            }
            catch (Exception ex)
            {
                LoggingManager.Error(ex);
                return false;
            }
        }

        /// <summary>
        /// Maps the comments stored for an action guid to DTOs. The result is never null: it is an
        /// empty list when no comment exists or when the read fails.
        /// </summary>
        public async Task<List<ActionCommentDto>> GetActionComments(string actionDtoActionGuid)
        {
            try
            {
                LoggingManager.Enter("GetActionComments");
                var actionCommentsEntities = await LocalDatabaseService.Instance.ActionCommentTable.Where(x => x.ActionGuid == actionDtoActionGuid).ToListAsync();
                if (actionCommentsEntities != null && actionCommentsEntities.Count > 0)
                {
                    List<ActionCommentDto> actionCommentDtos = new List<ActionCommentDto>();
                    foreach (var comment in actionCommentsEntities)
                    {
                        // Only the employee's name is stored with a comment, so the Employee
                        // object here carries just FullName.
                        var employee = new Employee
                        {
                            FullName = comment.EmployeeName
                        };

                        var actionCommentDto = new ActionCommentDto
                        {
                            Id = comment.Id,
                            ActionFK = comment.ActionFK,
                            EmployeeFK = comment.EmployeeFK,
                            Content = comment.Content,
                            DateTimeCreated = Convert.ToDateTime((object)comment.CommenttedDateTimeString ?? comment.DateTimeCreated),
                            NewDateTime = comment.NewDateTime,
                            Employee = employee,
                            ActionGuid = comment.ActionGuid
                        };
                        actionCommentDtos.Add(actionCommentDto);
                    }
                    LoggingManager.Exit("GetActionComments");
                    return actionCommentDtos;
                }

                LoggingManager.Exit("GetActionComments");
                return new List<ActionCommentDto>();
            }
            catch (Exception ex)
            {
                LoggingManager.Error(ex);
                return new List<ActionCommentDto>();
            }
        }

        /// <summary>
        /// Stores a new comment for the action. It also overwrites the caller's comment.Employee
        /// with the logged-in user's id and name. Id and EmployeeFK are not copied to the entity,
        /// and isUpdated is stored as the entity's IsUpdated flag.
        /// </summary>
        public async Task AddCommentToLocal(ActionCommentDto comment, bool isUpdated = false, string actionGuid = null)
        {
            try
            {
                LoggingManager.Enter("AddCommentToLocal");
                comment.Employee = new Employee
                {
                    Id = ApplicationContext.CurrentLoggedInUsedId,
                    FullName = ApplicationContext.CurrentLoggedUserName
                };
                var actionCommentEntity = new ActionCommentEntity
                {
                    Content = comment.Content,
                    ActionFK = comment.ActionFK,
                    EmployeeName = comment.Employee.FullName,
                    ActionGuid = actionGuid,
                    DateTimeCreated = DateTime.Now,
                    IsUpdated = isUpdated,
                    CommenttedDateTimeString = DateTime.Now.ToString()
                };
                await LocalDatabaseService.Instance.InsertAsync(actionCommentEntity);
                LoggingManager.Exit("AddCommentToLocal");
            }
            catch (Exception ex)
            {
                LoggingManager.Error(ex);
            }
        }

        /// <summary>
        /// Stores each server comment whose Id is not yet in the local table. Comments already
        /// present are left as they are, and the Id match ignores the action guid. An exception
        /// stops the loop and is only logged.
        /// </summary>
        public async Task LoadActionCommentsInLocal(List<ActionCommentDto> commentDtos, string actionGuid)
        {
            try
            {
                LoggingManager.Enter("LoadActionCommentsInLocal");
                foreach (var commentDto in commentDtos)
                {
                    var localComment = await LocalDatabaseService.Instance.ActionCommentTable.Where(x => x.Id == commentDto.Id).FirstOrDefaultAsync();
                    if (localComment == null)
                    {
                        // Comments loaded from the server get no CommenttedDateTimeString, so
                        // reading them back uses the stored DateTimeCreated.
                        var actionCommentEntity = new ActionCommentEntity
                        {
                            ActionGuid = actionGuid,
                            Id = commentDto.Id,
                            ActionFK = commentDto.ActionFK,
                            EmployeeFK = commentDto.EmployeeFK,
                            Content = commentDto.Content,
                            DateTimeCreated = commentDto.DateTimeCreated,
                            NewDateTime = commentDto.NewDateTime,
                            EmployeeName = commentDto.Employee?.FullName
                        };
                        await LocalDatabaseService.Instance.InsertAsync(actionCommentEntity);
                    }
                }
                LoggingManager.Exit("LoadActionCommentsInLocal");
            }
            catch (Exception ex)
            {
                LoggingManager.Error(ex);
            }
        }

        /// <summary>
        /// Stores an attachment for a question instance, keeping the bytes both raw and as Base64
        /// text. Returns the string "true" on success and null on failure. A null FileStream makes
        /// Convert.ToBase64String throw, which ends up in the null return.
        /// </summary>
        public async Task<string> SaveAttachmentsToLocal(AuditFileDetailsDto auditFileDetailsDto, string questionInstanceGuid)
        {
            try
            {
                LoggingManager.Enter("SaveAttachmentsToLocal");
                var attachmentEntity = new AuditFileDetailsEntity
                {
                    FileName = auditFileDetailsDto.FileName,
                    FileStream = auditFileDetailsDto.FileStream,
                    FileType = auditFileDetailsDto.FileType,
                    Guid = Guid.NewGuid().ToString(),
                    questionInstanceGuid = questionInstanceGuid,
                    QuestionInstanceId = auditFileDetailsDto.QuestionInstanceId,
                    FileStreamString = Convert.ToBase64String(auditFileDetailsDto.FileStream),
                    IsCreatedlocally = true
                };
                await LocalDatabaseService.Instance.InsertAsync(attachmentEntity);
                var value = await LocalDatabaseService.Instance.AuditAttachmentsTable.ToListAsync();
                LoggingManager.Exit("SaveAttachmentsToLocal");
                return "true";
            }
            catch (Exception ex)
            {
                LoggingManager.Error(ex);
                return null;
            }
        }

        /// <summary>
        /// Returns the first attachment stored for the question instance guid, so when several
        /// share the guid only one comes back. When none exists or the read fails, the result is an
        /// empty DTO rather than null, so callers must check its fields.
        /// </summary>
        public async Task<AuditFileDetailsDto> GetLocallySavedAttachments(string questionInstanceGuid)
        {
            try
            {
                LoggingManager.Enter("GetLocallySavedAttachments");
                var localAuditAttachment = await LocalDatabaseService.Instance.AuditAttachmentsTable
                    .Where(x => x.questionInstanceGuid == questionInstanceGuid).FirstOrDefaultAsync();
                if (localAuditAttachment != null)
                {
                    var auditFileDetailsDto = new AuditFileDetailsDto
                    {
                        FileName = localAuditAttachment.FileName,
                        FileStream = Convert.FromBase64String(localAuditAttachment.FileStreamString),
                        FileType = localAuditAttachment.FileType,
                        QuestionInstanceId = localAuditAttachment.QuestionInstanceId
                    };
                    return auditFileDetailsDto;
                }
                LoggingManager.Exit("GetLocallySavedAttachments");
                return new AuditFileDetailsDto();
            }
            catch (Exception ex)
            {
                LoggingManager.Error(ex);
                return new AuditFileDetailsDto();
            }
        }
    }
}
