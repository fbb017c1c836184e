/*
 * Caches home-visit data on the device and sends local changes back to the server through
 * HomeVisitService. The Load methods turn server DTOs into local entities and write them through
 * LocalDatabaseService. The Get methods read those entities back and convert them into DTOs. The
 * Create, Update and Add methods record local edits, which SyncLocalReportstoServer later finds by
 * a zero Id (ActionId for actions) or a set IsUpdated flag. The sync uploads them in a fixed order
 * (reports, new actions, edited actions, comments) so that each pass can use server ids written by
 * an earlier one. Several values come from ApplicationContext statics (current home, user,
 * selected action, action filters), and most methods catch every exception, log it, and return
 * null, an empty result or nothing.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using Evsavik.Common;
using Evsavik.Dal;
using Evsavik.Dal.Entities;
using Evsavik.Dal.Entities.Audits;
using Evsavik.Dal.Entities.HomeVisit;
using Evsavik.Dtos;
using Evsavik.Dtos.Audits;
using Evsavik.Dtos.HomeVisit;
using AuditSectionEntity = Evsavik.Dal.Entities.HomeVisit.AuditSectionEntity;
using Evsavik.Helpers;
using Evsavik.Models.HomeVisit;
using Newtonsoft.Json;

namespace Evsavik.Services.Local
{
    /// <summary>
    /// Apart from the _actionId field, every method works only on LocalDatabaseService.Instance and
    /// the ApplicationContext statics. Results therefore depend on which home, user and action are
    /// current when a method is called, not only on its arguments.
    /// </summary>
    public class HomeVisitLocalService
    {
        /// <summary>
        /// Single shared instance used by callers. Because _actionId lives on this instance, every
        /// caller of CreateNewActionInLocal reads and writes the same field.
        /// </summary>
        public static readonly HomeVisitLocalService Instance = new HomeVisitLocalService();

        /// <summary>
        /// Loads the homes in to local.
        /// </summary>
        /// <param name="homes">The homes.</param>
        /// <returns></returns>
        public async Task LoadHomesInToLocal(List<HomeListItem> homes)
        {
            try
            {
                // The whole set is built in memory first so it can be written in one
                // InsertAllAsync call after the loop.
                List<HomeListItemEntity> homesListEntities = new List<HomeListItemEntity>();
                // The table is emptied before anything is inserted. After a successful run it
                // holds exactly the passed homes, and homes missing from the new list disappear
                // locally. An empty homes list leaves the table empty.
                await LocalDatabaseService.Instance.ClearAllContent<HomeListItemEntity>();
                foreach (HomeListItem homeListItem in homes)
                {
                    // HomeGuid is a new random value on every load, so it changes each time the
                    // list is reloaded. Id carries the server identity, and UserId is stamped from
                    // the logged-in user rather than taken from the DTO.
                    HomeListItemEntity homeListItemEntity = new HomeListItemEntity
                    {
                        HomeGuid = Guid.NewGuid().ToString(),
                        Id = homeListItem.Id,
                        Name = homeListItem.Name,
                        IsActive = homeListItem.IsActive,
                        UserId = ApplicationContext.CurrentLoggedInUsedId
                    };
                    homesListEntities.Add(homeListItemEntity);
                }
                await LocalDatabaseService.Instance.InsertAllAsync<HomeListItemEntity>(homesListEntities);
            }
            catch (Exception e)
            {
                // Errors are only logged. The caller gets a completed task either way and cannot
                // tell whether the cache was refreshed.
                LoggingManager.Error(e);
            }
        }

        /// <summary>
        /// Loads the home visit reports.
        /// </summary>
        /// <param name="homeVisitReports">The home visit reports.</param>
        /// <param name="homeId">The home identifier.</param>
        /// <returns></returns>
        public async Task LoadHomeVisitReports(List<ManagerHomeVisitReportInfoDto> homeVisitReports, int homeId)
        {
            try
            {
                LoggingManager.Enter("LoadHomeVisitReports");
                // Insert-only merge: each server report is looked up locally by home and Id, and
                // only reports not found are added. A report already cached, including one edited
                // locally through UpdateForm, is left as it is, so a reload does not overwrite
                // local edits with the server copy.
                foreach (ManagerHomeVisitReportInfoDto homeVisitReport in homeVisitReports)
                {
                    // The lookup filters on the homeId argument, but the stored HomeId is copied
                    // from the DTO. The two must match for this check to find rows written by an
                    // earlier load.
                    ManageHomeVisitReportEntity manageHomeVisitReportEntity = await LocalDatabaseService.Instance
                        .HomeVisitReportTable.Where(x => x.HomeId == homeId &&
                                                         x.Id == homeVisitReport.Id).FirstOrDefaultAsync();
                    if (manageHomeVisitReportEntity == null)
                    {
                        // Each new row gets a fresh random Guid. GetReportsByHomeId passes it on
                        // as the DTO's Guid, and UpdateForm and the sync later find the row by it.
                        ManageHomeVisitReportEntity manageHomeVisitReport = new ManageHomeVisitReportEntity()
                        {
                            Guid = Guid.NewGuid().ToString(),
                            Id = homeVisitReport.Id,
                            AreaManagerName = homeVisitReport.AreaManagerName,
                            HomeName = homeVisitReport.HomeName,
                            HomeManagerName = homeVisitReport.HomeManagerName,
                            DateArrived = homeVisitReport.DateArrived,
                            DateDeparted = homeVisitReport.DateDeparted,
                            TimeArrived = homeVisitReport.TimeArrived,
                            TimeDeparted = homeVisitReport.TimeDeparted,
                            Observations = homeVisitReport.Observations,
                            ItemsDiscussed = homeVisitReport.ItemsDiscussed,
                            ReportActions = homeVisitReport.ReportActions,
                            VisitRatingId = homeVisitReport.VisitRatingId,
                            VisitRating = homeVisitReport.VisitRating,
                            HexColor = homeVisitReport.HexColor,
                            SupportFreq = homeVisitReport.SupportFreq,
                            CreatorUserId = homeVisitReport.CreatorUserId,
                            IsCompleted = homeVisitReport.IsCompleted,
                            AreaManager_Id = homeVisitReport.AreaManager_Id,
                            Manager_Id = homeVisitReport.Manager_Id,
                            StatusId = homeVisitReport.StatusId,
                            EmailSentDate = homeVisitReport.EmailSentDate,
                            EmailSentFailure = homeVisitReport.EmailSentFailure,
                            Status = homeVisitReport.Status,
                            StatusDescription = homeVisitReport.StatusDescription,
                            StatusHover = homeVisitReport.StatusHover,
                            HomeId = homeVisitReport.HomeId
                        };
                        // InsertOrReplace rather than Insert, so a row that already has this
                        // entity's key is overwritten instead of causing a failure.
                        await LocalDatabaseService.Instance.InsertOrReplaceAsync(manageHomeVisitReport);
                    }
                }
                LoggingManager.Exit("LoadHomeVisitReports");
            }
            catch (Exception e)
            {
                // Any failure ends the loop, and reports stored before it stay in the table.
                LoggingManager.Error(e);
            }
        }

        /// <summary>
        /// Guid of the action being created. CreateNewActionInLocal sets it before calling
        /// ConvertNewActionToDto and ConvertActionKloeToEntity, which read it to tag the overview
        /// row and each related-KLOE row, so it must be assigned before those calls.
        /// </summary>
        private string _actionId;

        /// <summary>
        /// Loads the actions to local.
        /// </summary>
        /// <param name="actions">The actions.</param>
        /// <returns></returns>
        public async Task LoadActionsToLocal(List<ActionOverviewDto> actions)
        {
            try
            {
                LoggingManager.Enter("LoadActionsToLocal");
                // Every action is written with its own InsertOrReplace call and gets a new random
                // Guid. Unlike LoadHomeVisitReports there is no existence check, so whether a
                // reload replaces an earlier copy is decided by the entity's key.
                foreach (ActionOverviewDto actionOverview in actions)
                {
                    // GetActions exposes the Guid as ActionGuid, and comments and UpdateAction
                    // later use it to find this row. A reloaded copy of the same server action
                    // therefore carries a different Guid from the earlier copy.
                    ActionOverViewEntity actionOverViewEntity = new ActionOverViewEntity
                    {
                        Guid = Guid.NewGuid().ToString(),
                        ActionId = actionOverview.ActionId,
                        ActionDescription = actionOverview.ActionDescription,
                        ActionIdView = actionOverview.ActionIdView,
                        ActionOwnerFullName = actionOverview.ActionOwnerFullName,
                        ActionOwnerGradeId = actionOverview.ActionOwnerGradeId,
                        ActionOwnerGradeName = actionOverview.ActionOwnerGradeName,
                        ActionResponsibleEmpFullName = actionOverview.ActionResponsibleEmpFullName,
                        ActionResponsibleEmpGradeId = actionOverview.ActionResponsibleEmpGradeId,
                        ActionResponsibleEmpGradeName = actionOverview.ActionResponsibleEmpGradeName,
                        ActionTipComment = actionOverview.ActionTipComment,
                        ActionTitle = actionOverview.ActionTitle,
                        ArchivedDate = actionOverview.ArchivedDate,
                        AreaManagerEmail = actionOverview.AreaManagerEmail,
                        AreaManagerFullName = actionOverview.AreaManagerFullName,
                        AuditInstanceId = actionOverview.AuditInstanceId,
                        IsArchived = actionOverview.IsArchived,
                        TipAddedByEmployeeId = actionOverview.TipAddedByEmployeeId,
                        CategoryDesc = actionOverview.CategoryDesc,
                        TipAddedByEmployeeName = actionOverview.TipAddedByEmployeeName,
                        TipAddedDate = actionOverview.TipAddedDate,
                        CategoryFk = actionOverview.CategoryFk,
                        CategoryIconPath = actionOverview.CategoryIconPath,
                        CategoryShort = actionOverview.CategoryShort,
                        CompletitionPercentage = actionOverview.CompletitionPercentage,
                        CreatedByFk = actionOverview.CreatedByFk,
                        CreatedByFullName = actionOverview.CreatedByFullName,
                        DateDue = actionOverview.DateDue,
                        EmployeeFk = actionOverview.EmployeeFk,
                        EndDate = actionOverview.EndDate,
                        ExternalReportId = actionOverview.ExternalReportId,
                        FirstUpdateRequest = actionOverview.FirstUpdateRequest,
                        FlagClearedDate = actionOverview.FlagClearedDate,
                        Flagged = actionOverview.Flagged,
                        FlagSetDate = actionOverview.FlagSetDate,
                        HomeId = actionOverview.HomeId,
                        HomeManagerEmail = actionOverview.HomeManagerEmail,
                        HomeName = actionOverview.HomeName,
                        KLOEDesc = actionOverview.KLOEDesc,
                        KLOEIconPath = actionOverview.KLOEIconPath,
                        KLOEId = actionOverview.KLOEId,
                        LastUpdateRequest = actionOverview.LastUpdateRequest,
                        LoggedUserEmail = actionOverview.LoggedUserEmail,
                        LoggedUserFullName = actionOverview.LoggedUserFullName,
                        ManagerRoleName = actionOverview.ManagerRoleName,
                        OwnerFk = actionOverview.OwnerFk,
                        OwnerString = actionOverview.OwnerString,
                        PriorityDesc = actionOverview.PriorityDesc,
                        PriorityFK = actionOverview.PriorityFK,
                        PriorityShort = actionOverview.PriorityShort,
                        QuestionInstanceId = actionOverview.QuestionInstanceId,
                        RegionName = actionOverview.RegionName,
                        RelatedKloes = actionOverview.RelatedKloes,
                        ResponsibleString = actionOverview.ResponsibleString,
                        SecondUpdateRequest = actionOverview.SecondUpdateRequest,
                        StartDate = actionOverview.StartDate,
                        StateDescription = actionOverview.StateDescription,
                        StateDescriptionShort = actionOverview.StateDescriptionShort,
                        StateFk = actionOverview.StateFk,
                        StatusDescription = actionOverview.StatusDescription,
                        StatusDescriptionShort = actionOverview.StatusDescriptionShort,
                        StatusFk = actionOverview.StatusFk,
                        ThirdUpdateRequest = actionOverview.ThirdUpdateRequest
                    };
                    await LocalDatabaseService.Instance.InsertOrReplaceAsync(actionOverViewEntity);
                }
                LoggingManager.Exit("LoadActionsToLocal");
            }
            catch (Exception e)
            {
                // Errors are only logged. Because actions are written one by one, those stored
                // before the failure remain.
                LoggingManager.Error(e);
            }
        }

        /// <summary>
        /// Loads the action filters to local.
        /// </summary>
        /// <param name="actionPlanViewFiltersDto">The action plan view filters dto.</param>
        /// <returns></returns>
        public async Task LoadActionFiltersToLocal(ActionPlanViewFiltersDto actionPlanViewFiltersDto)
        {
            try
            {
                // Each filter list follows the same pattern: convert it with the matching
                // Convert...ToEntity method, then bulk InsertOrReplace it. The ?. chain yields
                // null when the DTO or the list is null, and that null is passed on unchanged. A
                // converter that throws returns null, so a list can contain null entries.
                List<ActionCategoryEntity> categoriesEntity = actionPlanViewFiltersDto?.Categories?.Select(ConvertCategoryToEntity).ToList();
                await LocalDatabaseService.Instance.InsertOrReplaceAllAsync(categoriesEntity);

                List<ActionPriorityEntity> priorityEntity = actionPlanViewFiltersDto?.Priorities?.Select(ConvertPriorityToEntity).ToList();
                await LocalDatabaseService.Instance.InsertOrReplaceAllAsync(priorityEntity);

                List<ActionStatusEntity> statusEntity = actionPlanViewFiltersDto?.Statuses?.Select(ConvertStatusToEntity).ToList();
                await LocalDatabaseService.Instance.InsertOrReplaceAllAsync(statusEntity);

                // KLOEs holds AuditSection items, so this fills the audit section table, not the
                // prompt table that LoadRelatedKloeListToLocal writes.
                List<AuditSectionEntity> sectionEntity = actionPlanViewFiltersDto?.KLOEs?.Select(ConvertSectionToEntity).ToList();
                await LocalDatabaseService.Instance.InsertOrReplaceAllAsync(sectionEntity);

                // ConvertEmployeeToEntity stamps every employee with the current home id, and
                // GetFiltersFromLocal filters on that id when it reads employees back.
                List<EmployeeParamsEntity> employeeEntity = actionPlanViewFiltersDto?.Employee?.Select(ConvertEmployeeToEntity).ToList();

                await LocalDatabaseService.Instance.InsertOrReplaceAllAsync(employeeEntity);

                // Risk matrix details are stored last. The whole body shares one catch, so an
                // exception in any earlier step skips them.
                await LoadRickMatrixDetailsToLocal(actionPlanViewFiltersDto);
            }
            catch (Exception e)
            {
                LoggingManager.Error(e);
            }
        }

        /// <summary>
        /// Loads the risk matrix details to local.
        /// </summary>
        /// <returns></returns>
        public async Task LoadRickMatrixDetailsToLocal(ActionPlanViewFiltersDto actionPlanViewFiltersDto)
        {
            try
            {
                // One row per call, tied to ApplicationContext.CurrentHomeId rather than to
                // anything in the DTO. GetRiskDetails reads it back by the same current home id,
                // so both must run with the same home selected.
                RiskMatrixDetails riskMatrixDetails = new RiskMatrixDetails();
                riskMatrixDetails.HomeId = ApplicationContext.CurrentHomeId;
                // Each of the three lists is stored as a JSON string. A null list leaves its
                // string property at the entity's default.
                if (actionPlanViewFiltersDto?.RiskLevelDescriptors != null)
                {
                    riskMatrixDetails.RiskLevelDescriptorString = JsonConvert.SerializeObject(actionPlanViewFiltersDto?.RiskLevelDescriptors);
                }
                if (actionPlanViewFiltersDto?.RiskLevelImpacts != null)
                {
                    riskMatrixDetails.RiskLevelImpactsString = JsonConvert.SerializeObject(actionPlanViewFiltersDto?.RiskLevelImpacts);
                }
                if (actionPlanViewFiltersDto?.RiskLevelLikelihoods != null)
                {
                    riskMatrixDetails.RiskLevelLikelihoodString = JsonConvert.SerializeObject(actionPlanViewFiltersDto?.RiskLevelLikelihoods);
                }

                // When actionPlanViewFiltersDto is null, all three checks fail and a row holding
                // only the home id is still written.
                await LocalDatabaseService.Instance.InsertOrReplaceAsync(riskMatrixDetails);
            }
            catch (Exception argumentException)
            {
                LoggingManager.Error(argumentException);
            }
        }

        /// <summary>
        /// Loads the employee to local.
        /// </summary>
        /// <param name="actionPlanViewFiltersDto">The action plan view filters dto.</param>
        /// <returns></returns>
        public async Task LoadEmployeeToLocal(ActionPlanViewFiltersDto actionPlanViewFiltersDto)
        {
            try
            {
                LoggingManager.Enter("LoadEmployeeToLocal");
                // Unlike LoadActionFiltersToLocal, this writes employees one at a time. When the
                // DTO or its Employee list is null, employeeEntity is null and the foreach throws.
                // The catch logs that, and nothing is stored.
                List<EmployeeParamsEntity> employeeEntity = actionPlanViewFiltersDto?.Employee?.Select(ConvertEmployeeToEntity).ToList();
                foreach (EmployeeParamsEntity employeeParamsEntity in employeeEntity)
                {
                    await LocalDatabaseService.Instance.InsertOrReplaceAsync(employeeParamsEntity);
                }
                LoggingManager.Exit("LoadEmployeeToLocal");
            }
            catch (Exception e)
            {
                LoggingManager.Error(e);
            }
        }

        /// <summary>
        /// Loads the related kloe to local.
        /// </summary>
        /// <param name="sectionKloesList">The section kloes list.</param>
        /// <returns></returns>
        public async Task LoadRelatedKloeListToLocal(List<SectionKloesDto> sectionKloesList)
        {
            try
            {
                LoggingManager.Enter("LoadRelatedKloeToLocal");
                // For each section, its KLOEs are first reduced to one per name, then the prompt
                // rows are written, and the section row is written last.
                foreach (SectionKloesDto sectionKLOE in sectionKloesList)
                {
                    // Keeps the first KLOE for each distinct KLOEname and writes the result back
                    // into the caller's DTO. Example: names A, B, A become A, B, keeping the
                    // earlier A. A null Kloes list stays null.
                    sectionKLOE.Kloes = sectionKLOE.Kloes?.GroupBy(x => x.KLOEname)
                        .Select(x => x.FirstOrDefault())?.ToList();
                    // A null Kloes list gives a null prompt list, which is passed to
                    // InsertOrReplaceAllAsync as it is.
                    List<AuditPromptEntity> auditPromptEntities = sectionKLOE.Kloes?.Select(ConvertKloesToEntity).ToList();
                    await LocalDatabaseService.Instance.InsertOrReplaceAllAsync(auditPromptEntities);
                    // GetKloeFromLocal later reads the section name back from this row by
                    // SectionId.
                    await LocalDatabaseService.Instance.InsertOrReplaceAsync(ConvertSectionsToEntity(sectionKLOE));
                }
                LoggingManager.Exit("LoadRelatedKloeToLocal");
            }
            catch (Exception e)
            {
                // A failure on one section ends the loop, and sections already written stay
                // stored.
                LoggingManager.Error(e);
            }
        }

        /// <summary>
        /// Loads the related kloe to local.
        /// </summary>
        /// <param name="sectionKloesDto">The section kloes dto.</param>
        /// <returns></returns>
        public async Task LoadRelatedKloeToLocal(SectionKloesDto sectionKloesDto)
        {
            try
            {
                LoggingManager.Enter("LoadRelatedKloeToLocal");
                // Single-section variant. The section row is written before the prompts, and
                // duplicate KLOE names are not removed, unlike in LoadRelatedKloeListToLocal.
                await LocalDatabaseService.Instance.InsertOrReplaceAsync(ConvertSectionsToEntity(sectionKloesDto));
                List<AuditPromptEntity> auditPromptEntities = sectionKloesDto.Kloes?.Select(ConvertKloesToEntity).ToList();
                // A null Kloes list makes auditPromptEntities null, and this foreach throws after
                // the section row is already stored. The catch only logs it.
                foreach (AuditPromptEntity auditPromptEntity in auditPromptEntities)
                {
                    await LocalDatabaseService.Instance.InsertOrReplaceAsync(auditPromptEntity);
                }
                LoggingManager.Exit("LoadRelatedKloeToLocal");
            }
            catch (Exception e)
            {
                LoggingManager.Error(e);
            }
        }


        /// <summary>
        /// Converts the kloes to entity.
        /// </summary>
        /// <param name="auditKLOE">The audit kloe.</param>
        /// <returns></returns>
        public AuditPromptEntity ConvertKloesToEntity(AuditKLOE auditKLOE)
        {
            try
            {
                // Maps a KLOE onto the prompt entity: KLOEname becomes Title, IsMandatoryKLOE
                // becomes IsMandatoryPrompt, and SectionId fills both SectionId and ParrentId.
                // ConvertKloeToDto maps these fields back, though it reads neither OrderNumber nor
                // ParrentId.
                AuditPromptEntity auditPromptEntity = new AuditPromptEntity()
                {
                    Id = auditKLOE.Id,
                    IsActive = auditKLOE.IsActive,
                    SectionId = auditKLOE.SectionId,
                    IsMandatoryPrompt = auditKLOE.IsMandatoryKLOE,
                    OrderNumber = auditKLOE.OrderNumber,
                    ParrentId = auditKLOE.SectionId,
                    Question = auditKLOE.Question,
                    Title = auditKLOE.KLOEname,
                };
                return auditPromptEntity;
            }
            catch (Exception e)
            {
                // A null argument or a throwing getter ends up here. Returning null puts a null
                // entry into any list built with Select over this converter.
                LoggingManager.Error(e);
                return null;
            }
        }

        /// <summary>
        /// Converts the sections to entity.
        /// </summary>
        /// <param name="sectionKloesDto">The section kloes dto.</param>
        /// <returns></returns>
        public SectionKloesEntity ConvertSectionsToEntity(SectionKloesDto sectionKloesDto)
        {
            try
            {
                // Only the id and name are kept. The section's KLOEs are stored separately as
                // prompt rows keyed by SectionId.
                SectionKloesEntity sectionKloesEntity = new SectionKloesEntity()
                {
                    SectionId = sectionKloesDto.SectionId,
                    SectionName = sectionKloesDto.SectionName
                };
                return sectionKloesEntity;
            }
            catch (Exception e)
            {
                LoggingManager.Error(e);
                return null;
            }
        }

        /// <summary>
        /// Converts the category to entity.
        /// </summary>
        /// <param name="actionCategory">The action category.</param>
        /// <returns></returns>
        public ActionCategoryEntity ConvertCategoryToEntity(ActionCategory actionCategory)
        {
            try
            {
                // Plain field copy; ConvertCategoryToDto copies the same four fields back.
                ActionCategoryEntity actionCategoryEntity = new ActionCategoryEntity()
                {
                    Id = actionCategory.Id,
                    ActionCategoryDescription = actionCategory.ActionCategoryDescription,
                    ActionCategoryDescShort = actionCategory.ActionCategoryDescShort,
                    ActionIconPath = actionCategory.ActionIconPath
                };
                return actionCategoryEntity;
            }
            catch (Exception e)
            {
                LoggingManager.Error(e);
                return null;
            }
        }

        /// <summary>
        /// Converts the employee to entity.
        /// </summary>
        /// <param name="employeeParams">The employee parameters.</param>
        /// <returns></returns>
        public EmployeeParamsEntity ConvertEmployeeToEntity(EmployeeParams employeeParams)
        {
            try
            {
                // HomeId is taken from ApplicationContext.CurrentHomeId, not from the DTO, so
                // employees loaded while a given home is current are filed under that home.
                EmployeeParamsEntity employeeParamsEntity = new EmployeeParamsEntity()
                {
                    Id = employeeParams.Id,
                    FullName = employeeParams.FullName,
                    Grade = employeeParams.Grade,
                    HomeId = ApplicationContext.CurrentHomeId,
                    HomeName = employeeParams.HomeName
                };
                return employeeParamsEntity;
            }
            catch (Exception e)
            {
                LoggingManager.Error(e);
                return null;
            }
        }

        /// <summary>
        /// Converts the priority to entity.
        /// </summary>
        /// <param name="actionPriority">The action priority.</param>
        /// <returns></returns>
        private ActionPriorityEntity ConvertPriorityToEntity(ActionPriority actionPriority)
        {
            try
            {
                // Same three fields that ConvertPriorityToDto copies back.
                ActionPriorityEntity actionPriorityEntity = new ActionPriorityEntity()
                {
                    ActionPriorityDescription = actionPriority.ActionPriorityDescription,
                    ActionPriorityDescShort = actionPriority.ActionPriorityDescShort,
                    Id = actionPriority.Id
                };
                return actionPriorityEntity;
            }
            catch (Exception e)
            {
                LoggingManager.Error(e);
                return null;
            }
        }

        /// <summary>
        /// Converts the status to entity.
        /// </summary>
        /// <param name="actionStatus">The action status.</param>
        /// <returns></returns>
        private ActionStatusEntity ConvertStatusToEntity(ActionStatus actionStatus)
        {
            try
            {
                // Same three fields that ConvertStatusToDto copies back.
                ActionStatusEntity actionStatusEntity = new ActionStatusEntity()
                {
                    ActionStatusDescription = actionStatus.ActionStatusDescription,
                    ActionStatusDescShort = actionStatus.ActionStatusDescShort,
                    Id = actionStatus.Id
                };
                return actionStatusEntity;
            }
            catch (Exception e)
            {
                LoggingManager.Error(e);
                return null;
            }
        }

        /// <summary>
        /// Converts the section to entity.
        /// </summary>
        /// <param name="auditSection">The audit section.</param>
        /// <returns></returns>
        private AuditSectionEntity ConvertSectionToEntity(AuditSection auditSection)
        {
            try
            {
                // Copies all six section fields, and ConvertSectionToDto copies the same six back.
                AuditSectionEntity auditSectionEntity = new AuditSectionEntity()
                {
                    Id = auditSection.Id,
                    LimiterHtml = auditSection.LimiterHtml,
                    OrderNumber = auditSection.OrderNumber,
                    SectionDescription = auditSection.SectionDescription,
                    SectionMainQuestion = auditSection.SectionMainQuestion,
                    SectionName = auditSection.SectionName

                };
                return auditSectionEntity;
            }
            catch (Exception e)
            {
                LoggingManager.Error(e);
                return null;
            }
        }

        /// <summary>
        /// Converts the category to dto.
        /// </summary>
        /// <param name="actionCategoryEntity">The action category entity.</param>
        /// <returns></returns>
        private ActionCategory ConvertCategoryToDto(ActionCategoryEntity actionCategoryEntity)
        {
            try
            {
                ActionCategory actionCategory = new ActionCategory()
                {
                    ActionCategoryDescription = actionCategoryEntity.ActionCategoryDescription,
                    ActionCategoryDescShort = actionCategoryEntity.ActionCategoryDescShort,
                    ActionIconPath = actionCategoryEntity.ActionIconPath,
                    Id = actionCategoryEntity.Id
                };
                return actionCategory;
            }
            catch (Exception e)
            {
                LoggingManager.Error(e);
                return null;
            }
        }

        /// <summary>
        /// Converts the priority to dto.
        /// </summary>
        /// <param name="actionPriority">The action priority.</param>
        /// <returns></returns>
        private ActionPriority ConvertPriorityToDto(ActionPriorityEntity actionPriority)
        {
            try
            {
                ActionPriority actionPriorityEntity = new ActionPriority()
                {
                    ActionPriorityDescription = actionPriority.ActionPriorityDescription,
                    ActionPriorityDescShort = actionPriority.ActionPriorityDescShort,
                    Id = actionPriority.Id
                };
                return actionPriorityEntity;
            }
            catch (Exception e)
            {
                LoggingManager.Error(e);
                return null;
            }
        }

        /// <summary>
        /// Converts the employee to dto.
        /// </summary>
        /// <param name="employeeParamsEntity">The employee parameters entity.</param>
        /// <returns></returns>
        private EmployeeParams ConvertEmployeeToDto(EmployeeParamsEntity employeeParamsEntity)
        {
            try
            {
                // HomeId comes from the stored row, which ConvertEmployeeToEntity filled with the
                // home that was current at load time.
                EmployeeParams employeeParams = new EmployeeParams()
                {

                    FullName = employeeParamsEntity.FullName,
                    Grade = employeeParamsEntity.Grade,
                    HomeId = employeeParamsEntity.HomeId,
                    HomeName = employeeParamsEntity.HomeName,
                    Id = employeeParamsEntity.Id,
                };
                return employeeParams;
            }
            catch (Exception e)
            {
                LoggingManager.Error(e);
                return null;
            }
        }

        /// <summary>
        /// Converts the section to dto.
        /// </summary>
        /// <param name="auditSectionEntity">The audit section entity.</param>
        /// <returns></returns>
        private AuditSection ConvertSectionToDto(AuditSectionEntity auditSectionEntity)
        {
            try
            {
                AuditSection auditSection = new AuditSection()
                {
                    Id = auditSectionEntity.Id,
                    LimiterHtml = auditSectionEntity.LimiterHtml,
                    OrderNumber = auditSectionEntity.OrderNumber,
                    SectionDescription = auditSectionEntity.SectionDescription,
                    SectionMainQuestion = auditSectionEntity.SectionMainQuestion,
                    SectionName = auditSectionEntity.SectionName
                };
                return auditSection;
            }
            catch (Exception e)
            {
                LoggingManager.Error(e);
                return null;
            }
        }

        /// <summary>
        /// Converts the status to dto.
        /// </summary>
        /// <param name="actionStatusEntity">The action status entity.</param>
        /// <returns></returns>
        private ActionStatus ConvertStatusToDto(ActionStatusEntity actionStatusEntity)
        {
            try
            {
                ActionStatus actionStatus = new ActionStatus()
                {
                    ActionStatusDescription = actionStatusEntity.ActionStatusDescription,
                    ActionStatusDescShort = actionStatusEntity.ActionStatusDescShort,
                    Id = actionStatusEntity.Id
                };
                return actionStatus;
            }
            catch (Exception e)
            {
                LoggingManager.Error(e);
                return null;
            }
        }

        /// <summary>
        /// Converts the kloe to dto.
        /// </summary>
        /// <param name="auditPromptEntity">The audit prompt.</param>
        /// <returns></returns>
        private AuditKLOE ConvertKloeToDto(AuditPromptEntity auditPromptEntity)
        {
            try
            {
                // Rebuilds the KLOE from a prompt row using the field pairs that
                // ConvertKloesToEntity mapped. OrderNumber is not read, so the DTO keeps its
                // default there.
                AuditKLOE auditKLOE = new AuditKLOE()
                {
                    Id = auditPromptEntity.Id,
                    IsActive = auditPromptEntity.IsActive,
                    IsMandatoryKLOE = auditPromptEntity.IsMandatoryPrompt,
                    KLOEname = auditPromptEntity.Title,
                    Question = auditPromptEntity.Question,
                    SectionId = auditPromptEntity.SectionId
                };
                return auditKLOE;
            }
            catch (Exception e)
            {
                LoggingManager.Error(e);
                return null;
            }
        }

        /// <summary>
        /// Gets the filters from local.
        /// </summary>
        /// <returns></returns>
        public async Task<ActionPlanViewFiltersDto> GetFiltersFromLocal()
        {
            try
            {
                LoggingManager.Enter("GetFiltersFromLocal");
                // Every cached filter table is read in full; only employees are limited to the
                // current home.
                List<ActionCategoryEntity> categoriesEntity = await LocalDatabaseService.Instance.ActionCategoryTable.ToListAsync();
                List<ActionPriorityEntity> priorityEntity = await LocalDatabaseService.Instance.ActionPriorityTable.ToListAsync();
                List<ActionStatusEntity> statusEntity = await LocalDatabaseService.Instance.ActionStatusTable.ToListAsync();
                List<AuditSectionEntity> sectionEntity = await LocalDatabaseService.Instance.AuditSectionTable.ToListAsync();
                // Matches the HomeId stamped by ConvertEmployeeToEntity, so changing
                // ApplicationContext.CurrentHomeId changes which employees are returned.
                List<EmployeeParamsEntity> employeeEntity =
                    await LocalDatabaseService.Instance.EmployeeParamsTable
                        .Where(x => x.HomeId == ApplicationContext.CurrentHomeId).ToListAsync();
                // VillageTable holds the HomeListItemEntity rows written by LoadHomesInToLocal.
                List<HomeListItemEntity> homeListItemEntities = await LocalDatabaseService.Instance.VillageTable
                    .ToListAsync();
                
                // Each list is converted with its matching Convert...ToDto method. Entries whose
                // conversion threw appear as null, except homes, which become empty items.
                ActionPlanViewFiltersDto actionPlanViewFiltersDto = new ActionPlanViewFiltersDto
                {
                    Categories = categoriesEntity?.Select(ConvertCategoryToDto).ToList(),
                    Priorities = priorityEntity?.Select(ConvertPriorityToDto).ToList(),
                    Employee = employeeEntity?.Select(ConvertEmployeeToDto).ToList(),
                    KLOEs = sectionEntity?.Select(ConvertSectionToDto).ToList(),
                    Statuses = statusEntity?.Select(ConvertStatusToDto).ToList(),
                    HomesList = homeListItemEntities?.Select(ConvertHomeEntityToDto).ToList(),
                };
                
                // GetRiskDetails returns a DTO even when no row exists or reading fails, so the
                // three assignments below can read its properties directly. Missing data shows up
                // as null lists.
                ActionPlanViewFiltersDto riskMatrixDetails = await GetRiskDetails();
                actionPlanViewFiltersDto.RiskLevelDescriptors = riskMatrixDetails.RiskLevelDescriptors;
                actionPlanViewFiltersDto.RiskLevelImpacts = riskMatrixDetails.RiskLevelImpacts;
                actionPlanViewFiltersDto.RiskLevelLikelihoods = riskMatrixDetails.RiskLevelLikelihoods;
                LoggingManager.Exit("GetFiltersFromLocal");
                return actionPlanViewFiltersDto;
            }
            catch (Exception e)
            {
                // Any failure returns null rather than a partial DTO.
                LoggingManager.Error(e);
                return null;
            }
        }

        /// <summary>
        /// Gets the risk details.
        /// </summary>
        /// <returns></returns>
        async Task<ActionPlanViewFiltersDto> GetRiskDetails()
        {
            try
            {
                // Starts from an empty DTO so that, when the current home has no stored row, the
                // caller gets null risk lists rather than a null DTO.
                ActionPlanViewFiltersDto actionPlanViewFiltersDto = new ActionPlanViewFiltersDto();
                // Looked up by the current home id, matching the id LoadRickMatrixDetailsToLocal
                // stored.
                RiskMatrixDetails riskMatrixDetails = await LocalDatabaseService.Instance.RiskMatrixTable
                    .FirstOrDefaultAsync(x => x.HomeId == ApplicationContext.CurrentHomeId);

                if (riskMatrixDetails != null)
                {
                    // Each JSON string is turned back into its typed list. If any deserialization
                    // throws, the catch below also discards the lists already read and returns an
                    // empty DTO.
                    actionPlanViewFiltersDto.RiskLevelDescriptors = JsonConvert
                        .DeserializeObject<List<Evsavik.Dtos.Audits.RiskDtos.RiskLevelDescriptor>>(riskMatrixDetails.RiskLevelDescriptorString);
                    actionPlanViewFiltersDto.RiskLevelImpacts = JsonConvert
                        .DeserializeObject<List<Evsavik.Dtos.Audits.RiskDtos.RiskLevelImpact>>(riskMatrixDetails.RiskLevelImpactsString);
                    actionPlanViewFiltersDto.RiskLevelLikelihoods = JsonConvert
                        .DeserializeObject<List<Evsavik.Dtos.Audits.RiskDtos.RiskLevelLikelihood>>(riskMatrixDetails.RiskLevelLikelihoodString);
                }

                return actionPlanViewFiltersDto;
            }
            catch (Exception e)
            {
                LoggingManager.Error(e);
                // Returns a non-null DTO on this path too, which GetFiltersFromLocal relies on.
                return new ActionPlanViewFiltersDto();
            }
        }

        /// <summary>
        /// gets the kloe from local.
        /// </summary>
        /// <returns></returns>
        public async Task<List<SectionKloesDto>> GetKloeFromLocal()
        {
            try
            {
                LoggingManager.Enter("GetKloeFromLocal");
                // Rebuilds the section-to-KLOE grouping from flat prompt rows, taking section
                // names from the separately stored SectionKloesEntity rows. With no prompts the
                // result is an empty list, not null.
                List<SectionKloesDto> sectionKloeList = new List<SectionKloesDto>();
                List<AuditPromptEntity> prompts =
                    await LocalDatabaseService.Instance.AuditPromptTable.ToListAsync();
                List<SectionKloesEntity> sections = await LocalDatabaseService.Instance.SectionKloesTable.ToListAsync();
                // Grouping starts from prompt rows, so a stored section with no prompts never
                // appears in the result.
                if (prompts != null && prompts.Count > 0)
                {
                    List<AuditKLOE> kloesFromLocal = prompts.Select(ConvertKloeToDto).ToList();
                    // Distinct keeps first-seen order. Example: prompts with SectionId 3, 5, 3
                    // give sectionIds [3, 5], so two DTOs are built, and the first holds both
                    // KLOEs of section 3.
                    List<int> sectionIds = kloesFromLocal.Select(x => x.SectionId).Distinct().ToList();
                    for (int i = 0; i < sectionIds.Count; i++)
                    {
                        // Kloes is created up front so each DTO has a list before the first add.
                        SectionKloesDto sectionKloesDto = new SectionKloesDto() { Kloes = new List<AuditKLOE>() };
                        foreach (AuditKLOE kloe in kloesFromLocal.Where(x => x.SectionId == sectionIds[i]))
                        {
                            // The section's name is read from the stored section and its Id
                            // from the first KLOE in the group.
                            if (string.IsNullOrEmpty(sectionKloesDto.SectionName))
                            {
                                // If no stored section has this SectionId, SectionName stays null
                                // and the check stays true. These two lines then run again for
                                // every KLOE in the group, setting the same SectionId each time.
                                sectionKloesDto.SectionName = sections.FirstOrDefault(x => x.SectionId == kloe.SectionId)?.SectionName;
                                sectionKloesDto.SectionId = kloe.SectionId;
                            }
                            sectionKloesDto.Kloes.Add(kloe);
                        }
                        sectionKloeList.Add(sectionKloesDto);
                    }
                }
                LoggingManager.Exit("GetKloeFromLocal");
                return sectionKloeList;
            }
            catch (Exception e)
            {
                LoggingManager.Error(e);
                // Returns null on failure, unlike the empty list returned when nothing is stored.
                return null;
            }
        }

        /// <summary>
        /// Gets the actions.
        /// </summary>
        /// <returns></returns>
        public async Task<List<ActionOverviewDto>> GetActions()
        {
            try
            {
                LoggingManager.Enter("GetActions");
                // Every cached action is returned, archived or not and for every home; any
                // filtering is done by the caller.
                List<ActionOverViewEntity> actionOverViewEntities = await LocalDatabaseService.Instance.ActionOverViewTable.ToListAsync();
                if (actionOverViewEntities != null && actionOverViewEntities.Count > 0)
                {
                    List<ActionOverviewDto> actionOverviewDtos = new List<ActionOverviewDto>();
                    foreach (ActionOverViewEntity actionOverViewEntity in actionOverViewEntities)
                    {
                        // Each action's local Guid is exposed as ActionGuid, which comment storage
                        // and GetActionComments use as the link between an action and its
                        // comments.
                        actionOverviewDtos.Add(ConvertActionEntityToDto(actionOverViewEntity));
                    }
                    LoggingManager.Exit("GetActions");
                    return actionOverviewDtos;
                }
                LoggingManager.Exit("GetActions");
                return new List<ActionOverviewDto>();
            }
            catch (Exception e)
            {
                LoggingManager.Error(e);
                // Null on failure but an empty list when the table is empty, so callers see two
                // different results.
                return null;
            }
        }

        /// <summary>
        /// Gets the user homes.
        /// </summary>
        /// <returns></returns>
        public async Task<List<HomeListItem>> GetUserHomes()
        {
            try
            {
                LoggingManager.Enter("GetUserHomes");
                // Unlike most readers here, this returns an empty list both when nothing is stored
                // and when reading fails.
                List<HomeListItemEntity> homes = await LocalDatabaseService.Instance.VillageTable.ToListAsync();
                if (homes != null && homes.Count > 0)
                {
                    List<HomeListItem> homeDtos = new List<HomeListItem>();
                    foreach (HomeListItemEntity homeListItemEntity in homes)
                    {
                        // Only Id, Name and IsActive are returned; HomeGuid and UserId stay in the
                        // table.
                        homeDtos.Add(ConvertHomeEntityToDto(homeListItemEntity));
                    }
                    LoggingManager.Exit("GetUserHomes");
                    return homeDtos;
                }
                LoggingManager.Exit("GetUserHomes");
                return new List<HomeListItem>();
            }
            catch (Exception e)
            {
                LoggingManager.Error(e);
                return new List<HomeListItem>();
            }
        }

        /// <summary>
        /// Gets the reports by home identifier.
        /// </summary>
        /// <param name="homeId">The home identifier.</param>
        /// <returns></returns>
        public async Task<List<ManagerHomeVisitReportInfoDto>> GetReportsByHomeId(int homeId)
        {
            try
            {
                LoggingManager.Enter("GetReportsByHomeId");
                // Only rows for the given home are read. Each converted DTO carries the local Guid
                // that UpdateForm and the sync use to find the row.
                List<ManageHomeVisitReportEntity> homeVisitReportEntities = await LocalDatabaseService.Instance.HomeVisitReportTable.Where(x => x.HomeId == homeId).ToListAsync();
                if (homeVisitReportEntities != null && homeVisitReportEntities.Count > 0)
                {
                    List<ManagerHomeVisitReportInfoDto> managerHomeVisitReportInfoDtos = new List<ManagerHomeVisitReportInfoDto>();
                    foreach (ManageHomeVisitReportEntity homeVisitReportEntity in homeVisitReportEntities)
                    {
                        managerHomeVisitReportInfoDtos.Add(ConvertHomeVisitReportEntityToDto(homeVisitReportEntity));
                    }
                    LoggingManager.Exit("GetReportsByHomeId");
                    return managerHomeVisitReportInfoDtos;
                }
                LoggingManager.Exit("GetReportsByHomeId");
                return new List<ManagerHomeVisitReportInfoDto>();
            }
            catch (Exception exception)
            {
                LoggingManager.Error(exception);
                // Null on failure, but an empty list when the home has no cached reports.
                return null;
            }
        }

        /// <summary>
        /// Creates the new report in local.
        /// </summary>
        /// <param name="newReport">The new report.</param>
        /// <returns></returns>
        public async Task CreateNewReportInLocal(ManagerHomeVisitReport newReport)
        {
            // Has no try/catch, so database or mapping exceptions reach the caller, unlike most
            // methods here.
            LoggingManager.Enter("CreateNewReportInLocal");
            // Stores a skeleton row with only identity, creation data and names set, and IsNew
            // true. The Guid is the caller's NewReportGuid, which UpdateForm and the sync use to
            // find the row again. HomeId falls back to 0 when the report has none, and a null Home
            // leaves all three names null. If newReport.Id is 0, the sync treats the row as not
            // yet on the server.
            ManageHomeVisitReportEntity manageHomeVisitReportEntity = new ManageHomeVisitReportEntity()
            {
                Guid = newReport.NewReportGuid,
                
                Id = newReport.Id,
                HomeId = newReport.HomeId.GetValueOrDefault(),
                TimeCreated = newReport.TimeCreated,
                CreatorUserId = newReport.CreatorUserId,
                IsNew = true,
                HomeName = newReport.Home?.Name,
                AreaManagerName = newReport.Home?.AreaManager.FullName,
                HomeManagerName = newReport.Home?.HomeManager.FullName
            };
            await LocalDatabaseService.Instance.InsertOrReplaceAsync(manageHomeVisitReportEntity);
            LoggingManager.Exit("CreateNewReportInLocal");
        }

        /// <summary>
        /// Creates the server report in local.
        /// </summary>
        /// <param name="newReport">The new report.</param>
        /// <param name="report">The report.</param>
        /// <returns></returns>
        public async Task CreateServerReportInLocal(ManagerHomeVisitReport newReport, ManagerHomeVisitReportInfoDto report)
        {
            LoggingManager.Enter("CreateServerReportInLocal");
            // Stores the server's copy of a report under the client Guid from newReport, so the
            // server data stays tied to the Guid the client already uses for this report. Like
            // CreateNewReportInLocal, it lets exceptions reach the caller.
            await LocalDatabaseService.Instance.InsertOrReplaceAsync(new ManageHomeVisitReportEntity()
            {
                Guid = newReport.NewReportGuid,
                Id = report.Id,
                AreaManagerName = report.AreaManagerName,
                HomeName = report.HomeName,
                HomeManagerName = report.HomeManagerName,
                DateArrived = report.DateArrived,
                DateDeparted = report.DateDeparted,
                TimeArrived = report.TimeArrived,
                TimeDeparted = report.TimeDeparted,
                Observations = report.Observations,
                ItemsDiscussed = report.ItemsDiscussed,
                ReportActions = report.ReportActions,
                VisitRatingId = report.VisitRatingId,
                VisitRating = report.VisitRating,
                HexColor = report.HexColor,
                SupportFreq = report.SupportFreq,
                CreatorUserId = report.CreatorUserId,
                IsCompleted = report.IsCompleted,
                AreaManager_Id = report.AreaManager_Id,
                Manager_Id = report.Manager_Id,
                StatusId = report.StatusId,
                EmailSentDate = report.EmailSentDate,
                EmailSentFailure = report.EmailSentFailure,
                Status = report.Status,
                StatusDescription = report.StatusDescription,
                StatusHover = report.StatusHover,
                HomeId = report.HomeId
            });
            LoggingManager.Exit("CreateServerReportInLocal");
        }

        /// <summary>
        /// Creates the new action in local.
        /// </summary>
        /// <param name="actions">The actions.</param>
        /// <returns></returns>
        public async Task CreateNewActionInLocal(Actions actions)
        {
            try
            {
                LoggingManager.Enter("CreateNewActionInLocal");
                // Two rows are written for a new action: this ActionsEntity, and an
                // ActionOverViewEntity written through ConvertNewActionToDto, which the action
                // list and the sync read.
                ActionsEntity actionEntity = new ActionsEntity();
                actionEntity.ActionDescription = actions.ActionDescription;
                actionEntity.ActionIdView = actions.ActionIdView;
                actionEntity.ActionTipComment = actions.ActionTipComment;
                actionEntity.ActionTitle = actions.ActionTitle;
                actionEntity.AuditInstanceId = actions.AuditInstanceId;
                actionEntity.CategoryFk = actions.CategoryFk;
                actionEntity.CompletedPercent = actions.CompletedPercent;
                actionEntity.CreatedByFk = actions.CreatedByFk;
                actionEntity.DateDue = actions.DateDue;
                actionEntity.EmployeeFk = actions.EmployeeFk;
                actionEntity.EndDate = actions.EndDate;
                actionEntity.ExternalReportId = actions.ExternalReportId;
                actionEntity.FirstUpdateRequest = actions.FirstUpdateRequest;
                actionEntity.FlagClearedDate = actions.FlagClearedDate;
                actionEntity.Flagged = actions.Flagged;
                actionEntity.FlagSetDate = actions.FlagSetDate;
                actionEntity.Guid = actions.NewReportGuid;
                actionEntity.HomeId = actions.HomeId;
                actionEntity.IsArchived = actions.IsArchived;
                actionEntity.KLOEFK = actions.KLOEFK;
                actionEntity.LastUpdateRequest = actions.LastUpdateRequest;
                actionEntity.ManagerHomeVisitReport_Id = actions.ManagerHomeVisitReport_Id;
                actionEntity.OwnerFK = actions.OwnerFK;
                actionEntity.OwnerString = actions.OwnerString;
                actionEntity.PriorityFK = actions.PriorityFK;
                actionEntity.QuestionInstanceId = actions.QuestionInstanceId;
                actionEntity.RelatedKloes = actions.RelatedKloes;
                actionEntity.ResponsibleString = actions.ResponsibleString;
                actionEntity.SecondUpdateRequest = actions.SecondUpdateRequest;
                // StartDate is stamped with the current UTC time here, while the overview row
                // written by ConvertNewActionToDto copies actions.StartDate instead.
                actionEntity.StartDate = DateTime.UtcNow;
                actionEntity.StateFk = actions.StateFk;
                actionEntity.StatusFk = actions.StatusFk;
                actionEntity.ThirdUpdateRequest = actions.ThirdUpdateRequest;
                actionEntity.TipAddedByEmployeeId = actions.TipAddedByEmployeeId;
                actionEntity.TipAddedByEmployeeName = actions.TipAddedByEmployeeName;
                actionEntity.TipAddedDate = actions.TipAddedDate;
                actionEntity.Guid = actions.NewReportGuid;
                // Must be set before ConvertNewActionToDto and the related-KLOE conversion below,
                // both of which read _actionId to link their rows to this action's Guid.
                _actionId = actions.NewReportGuid;
                actionEntity.HomeVisitReportGuid = actions.HomeVisitReportGuid;
                // Stores the overview row. It catches its own errors, so a failure there does not
                // stop the rest of this method.
                await ConvertNewActionToDto(actions);
                
                // ToList runs the conversion now, while _actionId still holds this action's Guid.
                // A null ActionsRelatedKloes makes the foreach throw, and the catch logs it. In
                // that case the ActionsEntity below is not stored, although the overview row
                // already is.
                List<ActionRelatedKloesEntity> actionRelatedKloesEntitiesList = actions.ActionsRelatedKloes?.Select(ConvertActionKloeToEntity).ToList();
                foreach (ActionRelatedKloesEntity actionRelatedKloesEntity in actionRelatedKloesEntitiesList)
                {
                    await LocalDatabaseService.Instance.InsertOrReplaceAsync(actionRelatedKloesEntity);
                }

                // Written last, after the overview row and the related-KLOE rows.
                await LocalDatabaseService.Instance.InsertOrReplaceAsync(actionEntity);
                LoggingManager.Exit("CreateNewActionInLocal");
            }
            catch (Exception e)
            {
                LoggingManager.Error(e);
            }
        }

        /// <summary>
        /// Archives the action.
        /// </summary>
        /// <param name="actionIds">The action ids.</param>
        /// <returns></returns>
        public async Task ArchiveAction(List<int> actionIds)
        {
            try
            {
                LoggingManager.Enter("ArchiveAction");
                foreach (int actionId in actionIds)
                {
                    ActionOverViewEntity actionOverViewEntity = await LocalDatabaseService.Instance.ActionOverViewTable.Where(x => x.ActionId == actionId).FirstOrDefaultAsync();
                    actionOverViewEntity.IsArchived = true;
                }
                LoggingManager.Exit("ArchiveAction");
            }
            catch (Exception e)
            {
                LoggingManager.Error(e);
            }
        }

        /// <summary>
        /// Converts the action kloe to entity.
        /// </summary>
        /// <param name="actionRelatedKloes">The action related kloes.</param>
        /// <returns></returns>
        private ActionRelatedKloesEntity ConvertActionKloeToEntity(ActionsRelatedKloes actionRelatedKloes)
        {
            try
            {
                // NewActionId comes from _actionId, not from the argument, which ties each
                // related-KLOE row to the action that CreateNewActionInLocal is creating.
                ActionRelatedKloesEntity actionRelatedKloesEntity = new ActionRelatedKloesEntity()
                {
                    Id = actionRelatedKloes.Id,
                    ActionId = actionRelatedKloes.ActionId,
                    KloeId = actionRelatedKloes.KloeId,
                    SectionId = actionRelatedKloes.SectionId,
                    NewActionId = _actionId,
                };
                return actionRelatedKloesEntity;
            }
            catch (Exception e)
            {
                LoggingManager.Error(e);
                return null;
            }
        }
        
        /// <summary>
        /// Converts the new action to dto.
        /// </summary>
        /// <param name="actions">The action.</param>
        /// <returns></returns>
        private async Task ConvertNewActionToDto(Actions actions)
        {
            try
            {
                LoggingManager.Enter("ConvertNewActionToDto");
                // Builds the overview row that GetActions and the sync read. ActionId is not set,
                // so it keeps the entity's default, and Guid is _actionId, matching the Guid of
                // the ActionsEntity. The owner and responsible names come from the plain
                // OwnerString and ResponsibleString values.
                ActionOverViewEntity actionDto = new ActionOverViewEntity()
                {
                    ActionDescription = actions.ActionDescription,
                    ActionIdView = actions.ActionIdView,
                    ActionOwnerFullName = actions.OwnerString,
                    ActionResponsibleEmpFullName = actions.ResponsibleString,
                    ActionTipComment = actions.ActionTipComment,
                    ActionTitle = actions.ActionTitle,
                    CategoryFk = actions.CategoryFk,
                    CreatedByFk = actions.CreatedByFk,
                    AuditInstanceId = actions.AuditInstanceId,
                    DateDue = actions.DateDue,
                    EmployeeFk = actions.EmployeeFk,
                    ExternalReportId = actions.ExternalReportId,
                    EndDate = actions.EndDate,
                    TipAddedDate = actions.TipAddedDate,
                    TipAddedByEmployeeName = actions.TipAddedByEmployeeName,
                    TipAddedByEmployeeId = actions.TipAddedByEmployeeId,
                    ThirdUpdateRequest = actions.ThirdUpdateRequest,
                    StatusFk = actions.StatusFk,
                    StateFk = actions.StateFk,
                    StartDate = actions.StartDate,
                    ResponsibleString = actions.ResponsibleString,
                    RelatedKloes = actions.RelatedKloes,
                    PriorityFK = actions.PriorityFK,
                    HomeId = actions.HomeId,
                    IsArchived = actions.IsArchived,
                    OwnerFk = actions.OwnerFK,
                    Guid = _actionId
                };
                // Descriptions are resolved from the in-memory ApplicationContext.ActionFilters,
                // and an id with no matching entry gives a null description. If ActionFilters or
                // one of its lists is null, the lookup throws and the catch skips storing the row.
                ActionPlanViewFiltersDto actionPlanViewFilters = ApplicationContext.ActionFilters;
                string categoryDescription = actionPlanViewFilters.Categories.FirstOrDefault(x => x.Id == actionDto.CategoryFk)?.ActionCategoryDescription;
                string statusDescription = actionPlanViewFilters.Statuses.FirstOrDefault(x => x.Id == actionDto.StatusFk)?.ActionStatusDescription;
                string priorityDescription = actionPlanViewFilters.Priorities.FirstOrDefault(x => x.Id == actionDto.PriorityFK)?.ActionPriorityDescription;
                actionDto.PriorityDesc = priorityDescription;
                actionDto.StatusDescription = statusDescription;
                actionDto.CategoryDesc = categoryDescription;
                // HomeVisitReportGuid links the action to its report before the report has a
                // server id. The sync uses it to fill ManagerHomeVisitReport_Id once the report is
                // uploaded.
                actionDto.HomeVisitReportGuid = actions.HomeVisitReportGuid;
                await LocalDatabaseService.Instance.InsertOrReplaceAsync(actionDto);
                LoggingManager.Exit("ConvertNewActionToDto");
            }
            catch (Exception e)
            {
                LoggingManager.Error(e);
            }
        }

        /// <summary>
        /// Converts the home entity to dto.
        /// </summary>
        /// <param name="home">The home.</param>
        /// <returns></returns>
        private HomeListItem ConvertHomeEntityToDto(HomeListItemEntity home)
        {
            try
            {
                return new HomeListItem()
                {
                    Id = home.Id,
                    Name = home.Name,
                    IsActive = home.IsActive
                };
            }
            catch (Exception e)
            {
                LoggingManager.Error(e);
                // Returns an empty item on failure rather than null, so home lists built from this
                // converter contain no null entries.
                return new HomeListItem();
            }
        }

        /// <summary>
        /// Converts the action entity to dto.
        /// </summary>
        /// <param name="actionOverViewEntity">The action over view entity.</param>
        /// <returns></returns>
        private ActionOverviewDto ConvertActionEntityToDto(ActionOverViewEntity actionOverViewEntity)
        {
            try
            {
                // Field-for-field copy back from the overview row, with the local Guid exposed as
                // ActionGuid.
                return new ActionOverviewDto()
                {
                    ActionGuid = actionOverViewEntity.Guid,
                    ActionDescription = actionOverViewEntity.ActionDescription,
                    ActionId = actionOverViewEntity.ActionId,
                    ActionIdView = actionOverViewEntity.ActionIdView,
                    ActionOwnerFullName = actionOverViewEntity.ActionOwnerFullName,
                    ActionOwnerGradeId = actionOverViewEntity.ActionOwnerGradeId,
                    ActionOwnerGradeName = actionOverViewEntity.ActionOwnerGradeName,
                    ActionResponsibleEmpFullName = actionOverViewEntity.ActionResponsibleEmpFullName,
                    ActionResponsibleEmpGradeId = actionOverViewEntity.ActionResponsibleEmpGradeId,
                    ActionResponsibleEmpGradeName = actionOverViewEntity.ActionResponsibleEmpGradeName,
                    ActionTipComment = actionOverViewEntity.ActionTipComment,
                    ActionTitle = actionOverViewEntity.ActionTitle,
                    ArchivedDate = actionOverViewEntity.ArchivedDate,
                    AreaManagerEmail = actionOverViewEntity.AreaManagerEmail,
                    AreaManagerFullName = actionOverViewEntity.AreaManagerFullName,
                    AuditInstanceId = actionOverViewEntity.AuditInstanceId,
                    CategoryDesc = actionOverViewEntity.CategoryDesc,
                    CategoryFk = actionOverViewEntity.CategoryFk,
                    CategoryIconPath = actionOverViewEntity.CategoryIconPath,
                    CategoryShort = actionOverViewEntity.CategoryShort,
                    CompletitionPercentage = actionOverViewEntity.CompletitionPercentage,
                    CreatedByFk = actionOverViewEntity.CreatedByFk,
                    CreatedByFullName = actionOverViewEntity.CreatedByFullName,
                    DateDue = actionOverViewEntity.DateDue,
                    EmployeeFk = actionOverViewEntity.EmployeeFk,
                    EndDate = actionOverViewEntity.EndDate,
                    ExternalReportId = actionOverViewEntity.ExternalReportId,
                    FirstUpdateRequest = actionOverViewEntity.FirstUpdateRequest,
                    FlagClearedDate = actionOverViewEntity.FlagClearedDate,
                    Flagged = actionOverViewEntity.Flagged,
                    FlagSetDate = actionOverViewEntity.FlagSetDate,
                    HomeId = actionOverViewEntity.HomeId,
                    HomeManagerEmail = actionOverViewEntity.HomeManagerEmail,
                    HomeName = actionOverViewEntity.HomeName,
                    IsArchived = actionOverViewEntity.IsArchived,
                    KLOEDesc = actionOverViewEntity.KLOEDesc,
                    KLOEIconPath = actionOverViewEntity.KLOEIconPath,
                    KLOEId = actionOverViewEntity.KLOEId,
                    LastUpdateRequest = actionOverViewEntity.LastUpdateRequest,
                    LoggedUserEmail = actionOverViewEntity.LoggedUserEmail,
                    LoggedUserFullName = actionOverViewEntity.LoggedUserFullName,
                    ManagerRoleName = actionOverViewEntity.ManagerRoleName,
                    OwnerFk = actionOverViewEntity.OwnerFk,
                    OwnerString = actionOverViewEntity.OwnerString,
                    PriorityDesc = actionOverViewEntity.PriorityDesc,
                    PriorityFK = actionOverViewEntity.PriorityFK,
                    PriorityShort = actionOverViewEntity.PriorityShort,
                    QuestionInstanceId = actionOverViewEntity.QuestionInstanceId,
                    RegionName = actionOverViewEntity.RegionName,
                    RelatedKloes = actionOverViewEntity.RelatedKloes,
                    ResponsibleString = actionOverViewEntity.ResponsibleString,
                    SecondUpdateRequest = actionOverViewEntity.SecondUpdateRequest,
                    StartDate = actionOverViewEntity.StartDate,
                    StateDescription = actionOverViewEntity.StateDescription,
                    StateDescriptionShort = actionOverViewEntity.StateDescriptionShort,
                    StateFk = actionOverViewEntity.StateFk,
                    StatusDescription = actionOverViewEntity.StatusDescription,
                    StatusDescriptionShort = actionOverViewEntity.StatusDescriptionShort,
                    StatusFk = actionOverViewEntity.StatusFk,
                    ThirdUpdateRequest = actionOverViewEntity.ThirdUpdateRequest,
                    TipAddedByEmployeeId = actionOverViewEntity.TipAddedByEmployeeId,
                    TipAddedByEmployeeName = actionOverViewEntity.TipAddedByEmployeeName,
                    TipAddedDate = actionOverViewEntity.TipAddedDate
                };
            }
            catch (Exception e)
            {
                LoggingManager.Error(e);
                return null;
            }
        }

        /// <summary>
        /// Converts the home visit report entity to dto.
        /// </summary>
        /// <param name="homeVisitReportEntity">The home visit report entity.</param>
        /// <returns></returns>
        private ManagerHomeVisitReportInfoDto ConvertHomeVisitReportEntityToDto(ManageHomeVisitReportEntity homeVisitReportEntity)
        {
            // Has no try/catch, so a null entity throws to the caller. A null stored Status is
            // shown as In Progress, which covers rows created by CreateNewReportInLocal, since it
            // sets no Status.
            return new ManagerHomeVisitReportInfoDto()
            {
                Guid= homeVisitReportEntity.Guid,
                Id = homeVisitReportEntity.Id,
                AreaManagerName = homeVisitReportEntity.AreaManagerName,
                HomeName = homeVisitReportEntity.HomeName,
                HomeManagerName = homeVisitReportEntity.HomeManagerName,
                DateArrived = homeVisitReportEntity.DateArrived,
                DateDeparted = homeVisitReportEntity.DateDeparted,
                TimeArrived = homeVisitReportEntity.TimeArrived,
                TimeDeparted = homeVisitReportEntity.TimeDeparted,
                Observations = homeVisitReportEntity.Observations,
                ItemsDiscussed = homeVisitReportEntity.ItemsDiscussed,
                ReportActions = homeVisitReportEntity.ReportActions,
                VisitRatingId = homeVisitReportEntity.VisitRatingId,
                VisitRating = homeVisitReportEntity.VisitRating,
                HexColor = homeVisitReportEntity.HexColor,
                SupportFreq = homeVisitReportEntity.SupportFreq,
                CreatorUserId = homeVisitReportEntity.CreatorUserId,
                IsCompleted = homeVisitReportEntity.IsCompleted,
                AreaManager_Id = homeVisitReportEntity.AreaManager_Id,
                Manager_Id = homeVisitReportEntity.Manager_Id,
                StatusId = homeVisitReportEntity.StatusId,
                EmailSentDate = homeVisitReportEntity.EmailSentDate,
                EmailSentFailure = homeVisitReportEntity.EmailSentFailure,
                Status = homeVisitReportEntity.Status == null ? "In Progress" : homeVisitReportEntity.Status,
                HomeId = homeVisitReportEntity.HomeId
            };
        }

        /// <summary>
        /// Updates the form.
        /// </summary>
        /// <param name="managerHomeVisitReport">The manager home visit report.</param>
        /// <param name="isReportUpdated">if set to <c>true</c> [is report updated].</param>
        /// <returns></returns>
        public async Task UpdateForm(ManagerHomeVisitReport managerHomeVisitReport, bool isReportUpdated)
        {
            try
            {
                LoggingManager.Enter($"UpdateForm");
                // The row is found by home and client Guid, not by server Id, so reports that have
                // not been uploaded yet can still be edited. When no row matches, nothing is
                // written.
                ManageHomeVisitReportEntity manageHomeVisitReportEntity = await LocalDatabaseService.Instance
                    .HomeVisitReportTable.Where(x => x.HomeId == managerHomeVisitReport.HomeId &&
                                                     x.Guid == managerHomeVisitReport.NewReportGuid)
                    .FirstOrDefaultAsync();
                if (manageHomeVisitReportEntity != null)
                {
                    // Each field that differs from the stored value and is not null is copied.
                    if (managerHomeVisitReport.DateArrived?.Date != manageHomeVisitReportEntity.DateArrived &&
                        managerHomeVisitReport.DateArrived != null)
                    {
                        // The comparison uses only the date part of the incoming value, but the
                        // full value is stored. Example: an incoming 10:30 against a stored
                        // midnight of the same day compares equal and is skipped, while against a
                        // stored 09:00 it differs and 10:30 is stored. DateDeparted below follows
                        // the same rule.
                        manageHomeVisitReportEntity.DateArrived = managerHomeVisitReport.DateArrived;
                    }
                    if (managerHomeVisitReport.DateDeparted?.Date != manageHomeVisitReportEntity.DateDeparted &&
                             managerHomeVisitReport.DateDeparted != null)
                    {
                        manageHomeVisitReportEntity.DateDeparted = managerHomeVisitReport.DateDeparted;
                    }
                    if (managerHomeVisitReport.VisitRating != manageHomeVisitReportEntity.VisitRatingId &&
                             managerHomeVisitReport.VisitRating != null)
                    {
                        // The incoming VisitRating is a rating id, and its display name is looked
                        // up in AppConstants.Ratings, giving null when no rating has that id.
                        // Example: incoming 2 with stored 1 gives VisitRatingId 2 and the name of
                        // rating 2.
                        manageHomeVisitReportEntity.VisitRatingId = managerHomeVisitReport.VisitRating;
                        manageHomeVisitReportEntity.VisitRating = AppConstants.Ratings
                            .FirstOrDefault(x => x.Id == managerHomeVisitReport.VisitRating)?.Name;
                    }
                    if (managerHomeVisitReport.SupportFreq != manageHomeVisitReportEntity.SupportFreq &&
                             managerHomeVisitReport.SupportFreq != null)
                    {
                        manageHomeVisitReportEntity.SupportFreq = managerHomeVisitReport.SupportFreq;
                    }
                    if (managerHomeVisitReport.Observations != manageHomeVisitReportEntity.Observations &&
                             managerHomeVisitReport.Observations != null)
                    {
                        manageHomeVisitReportEntity.Observations = managerHomeVisitReport.Observations;
                    }
                    if (managerHomeVisitReport.ItemsDiscussed != manageHomeVisitReportEntity.ItemsDiscussed &&
                             managerHomeVisitReport.ItemsDiscussed != null)
                    {
                        manageHomeVisitReportEntity.ItemsDiscussed = managerHomeVisitReport.ItemsDiscussed;
                    }
                    // Set on every call, even when no field changed. Passing true marks the row
                    // for upload by SyncLocalReportstoServer, and passing false clears an earlier
                    // mark.
                    manageHomeVisitReportEntity.IsUpdated = isReportUpdated;
                    await LocalDatabaseService.Instance.InsertOrReplaceAsync(manageHomeVisitReportEntity);
                }
                LoggingManager.Exit("UpdateForm");
            }
            catch (Exception e)
            {
                LoggingManager.Error(e);
            }
        }

        /// <summary>
        /// Updates the action.
        /// </summary>
        /// <param name="actions">The actions.</param>
        /// <param name="isActionUpdated">if set to <c>true</c> [is action updated].</param>
        /// <returns></returns>
        public async Task UpdateAction(Actions actions, bool isActionUpdated)
        {
            try
            {
                LoggingManager.Enter("UpdateAction");
                // Found by the client Guid in NewReportGuid, which matches the Guid stored by
                // CreateNewActionInLocal or LoadActionsToLocal and exposed by GetActions as
                // ActionGuid.
                ActionOverViewEntity actionOverViewEntity = await LocalDatabaseService.Instance.ActionOverViewTable
                    .Where(x => x.Guid == actions.NewReportGuid)
                    .FirstOrDefaultAsync();
                if (actionOverViewEntity != null)
                {
                    // Only the listed editable fields are overwritten; the rest of the cached row,
                    // including ActionId, is kept.
                    actionOverViewEntity.ActionDescription = actions.ActionDescription;
                    actionOverViewEntity.ActionTitle = actions.ActionTitle;
                    actionOverViewEntity.ActionTipComment = actions.ActionTipComment;
                    actionOverViewEntity.CategoryFk = actions.CategoryFk;
                    actionOverViewEntity.PriorityFK = actions.PriorityFK;
                    actionOverViewEntity.HomeId = actions.HomeId;
                    actionOverViewEntity.IsArchived = actions.IsArchived;
                    actionOverViewEntity.DateDue = actions.DateDue;
                    actionOverViewEntity.ResponsibleString = actions.ResponsibleString;
                    actionOverViewEntity.OwnerString = actions.OwnerString;
                    actionOverViewEntity.OwnerFk = actions.OwnerFK;
                    actionOverViewEntity.EmployeeFk = actions.EmployeeFk;
                    actionOverViewEntity.StatusFk = actions.StatusFk;
                    actionOverViewEntity.EndDate = actions.EndDate;
                    actionOverViewEntity.Flagged = actions.Flagged;
                    actionOverViewEntity.FlagClearedDate = actions.FlagClearedDate;
                    actionOverViewEntity.FlagSetDate = actions.FlagSetDate;
                    // Display descriptions are recomputed from ApplicationContext.ActionFilters so
                    // the list view matches the new ids. Ids with no match give null descriptions.
                    ActionPlanViewFiltersDto actionPlanViewFilters = ApplicationContext.ActionFilters;
                    string categoryDescription = actionPlanViewFilters.Categories.FirstOrDefault(x => x.Id == actions.CategoryFk)?.ActionCategoryDescription;
                    string statusDescription = actionPlanViewFilters.Statuses.FirstOrDefault(x => x.Id == actions.StatusFk)?.ActionStatusDescription;
                    string priorityDescription = actionPlanViewFilters.Priorities.FirstOrDefault(x => x.Id == actions.PriorityFK)?.ActionPriorityDescription;
                    actionOverViewEntity.StatusDescription = statusDescription;
                    actionOverViewEntity.PriorityDesc = priorityDescription;
                    actionOverViewEntity.CategoryDesc = categoryDescription;
                    // True queues the action for the edited-actions pass of
                    // SyncLocalReportstoServer.
                    actionOverViewEntity.IsUpdated = isActionUpdated;
                    // UpdateAsync changes the existing row that the null check above confirmed,
                    // rather than inserting one.
                    await LocalDatabaseService.Instance.UpdateAsync(actionOverViewEntity);
                }
                LoggingManager.Exit("UpdateAction");
            }
            catch (Exception e)
            {
                LoggingManager.Error(e);
            }
        }

        /// <summary>
        /// Loads the action comments in local.
        /// </summary>
        /// <param name="commentDtos">The comment dtos.</param>
        /// <returns></returns>
        public async Task LoadActionCommentsInLocal(List<ActionCommentDto> commentDtos)
        {
            try
            {
                LoggingManager.Enter("LoadActionCommentsInLocal");
                // Insert-only, keyed by the server comment Id: comments already cached are
                // skipped, so server-side changes to an existing comment are not picked up.
                foreach (ActionCommentDto commentDto in commentDtos)
                {
                    ActionCommentEntity commentEntity = await LocalDatabaseService.Instance.ActionCommentTable
                        .Where(x => x.Id == commentDto.Id).FirstOrDefaultAsync();
                    if (commentEntity == null)
                    {
                        commentEntity = new ActionCommentEntity()
                        {
                            ActionGuid = ApplicationContext.SelectedAction.ActionDto.ActionGuid,
                            Id = commentDto.Id,
                            ActionFK = commentDto.ActionFK,
                            EmployeeFK = commentDto.EmployeeFK,
                            Content = commentDto.Content,
                            DateTimeCreated = commentDto.DateTimeCreated,
                            NewDateTime = commentDto.NewDateTime,
                            EmployeeName = commentDto.Employee?.FullName
                        };
                        // InsertAsync is enough here, since the lookup above found no row with
                        // this Id.
                        await LocalDatabaseService.Instance.InsertAsync(commentEntity);
                    }
                }
                LoggingManager.Exit("LoadActionCommentsInLocal");
            }
            catch (Exception e)
            {
                LoggingManager.Error(e);
            }
        }

        /// <summary>
        /// Gets the action comments.
        /// </summary>
        /// <param name="actionDtoActionGuid">The action dto action unique identifier.</param>
        /// <returns></returns>
        public async Task<List<ActionCommentDto>> GetActionComments(string actionDtoActionGuid)
        {
            try
            {
                LoggingManager.Enter("GetActionComments");
                // Comments are linked by the local action Guid, so they are found both before and
                // after the action has a server id.
                List<ActionCommentEntity> actionCommentEntity = await LocalDatabaseService.Instance.ActionCommentTable.Where(x => x.ActionGuid == actionDtoActionGuid).ToListAsync();
                if (actionCommentEntity != null && actionCommentEntity.Count > 0)
                {
                    List<ActionCommentDto> actionCommentDtos = new List<ActionCommentDto>();
                    foreach (ActionCommentEntity commentEntity in actionCommentEntity)
                    {
                        // Only the employee's name is stored locally, so the rebuilt Employee
                        // carries FullName alone.
                        Employee employee = new Employee()
                        {
                            FullName = commentEntity.EmployeeName
                        };
                        ActionCommentDto actionCommentDto = new ActionCommentDto()
                        {
                            Id = commentEntity.Id,
                            ActionFK = commentEntity.ActionFK,
                            EmployeeFK = commentEntity.EmployeeFK,
                            Content = commentEntity.Content,
                            DateTimeCreated = commentEntity.DateTimeCreated,
                            NewDateTime = commentEntity.NewDateTime,
                            Employee = employee,
                            ActionGuid = commentEntity.ActionGuid
                        };

                        actionCommentDtos.Add(actionCommentDto);
                    }
                    LoggingManager.Exit("GetActionComments");
                    return actionCommentDtos;
                }
                LoggingManager.Exit("GetActionComments");
                return new List<ActionCommentDto>();
            }
            catch (Exception e)
            {
                LoggingManager.Error(e);
                // Returns an empty list on failure as well, never null.
                return new List<ActionCommentDto>();
            }
        }


        /// <summary>
        /// Adds the comment to local.
        /// </summary>
        /// <param name="comment">The comment.</param>
        /// <returns></returns>
        public async Task AddCommentToLocal(ActionCommentDto comment, bool isUpdated = false)
        {
            try
            {
                LoggingManager.Enter("AddCommentToLocal");
                // Replaces the caller's Employee with the logged-in user, so the DTO that was
                // passed in also changes.
                comment.Employee = new Employee()
                {
                    Id = ApplicationContext.CurrentLoggedInUsedId,
                    FullName = ApplicationContext.CurrentLoggedUserName
                };
                // Id is not set, so the row keeps the entity's default Id. The sync uploads
                // comments whose Id is 0 or whose IsUpdated flag is set. Before that, it rewrites
                // ActionFK on comments whose ActionGuid matches an action it uploads.
                ActionCommentEntity commentEntity = new ActionCommentEntity()
                {
                    Content = comment.Content,
                    ActionFK = comment.ActionFK,
                    EmployeeName = comment.Employee.FullName,
                    ActionGuid = ApplicationContext.SelectedAction.ActionDto.ActionGuid,
                    DateTimeCreated = DateTime.Now,
                    IsUpdated = isUpdated
                };
                await LocalDatabaseService.Instance.InsertAsync(commentEntity);
                LoggingManager.Exit("AddCommentToLocal");
            }
            catch (Exception e)
            {
                LoggingManager.Error(e);
            }
        }

        /// <summary>
        /// Syncs the local reportsto server.
        /// </summary>
        /// <returns></returns>
        public async Task<bool> SyncLocalReportstoServer()
        {
            try
            {
                LoggingManager.Enter("SyncLocalReportstoServer");
                // Rows with Id 0 have not received a server id yet. IsUpdated marks local edits
                // made through UpdateForm.
                List<ManageHomeVisitReportEntity> localReports =
                    await LocalDatabaseService.Instance.HomeVisitReportTable
                        .Where(x => x.Id == 0 || x.IsUpdated).ToListAsync();
                // The four passes run in this order: reports, new actions, edited actions,
                // comments. Each later pass depends on ids written by an earlier one: actions
                // receive their report's server id, and comments receive their action's server id.
                if (localReports != null)
                {
                    foreach (ManageHomeVisitReportEntity report in localReports)
                    {
                        // Only the report's editable fields are sent, with VisitRating carrying
                        // the stored rating id.
                        ManagerHomeVisitReport currentReport = new ManagerHomeVisitReport()
                        {
                            NewReportGuid = report.Guid,
                            Id = report.Id,
                            HomeId = report.HomeId,
                            TimeCreated = report.TimeCreated,
                            CreatorUserId = report.CreatorUserId,
                            DateArrived = report.DateArrived,
                            DateDeparted = report.DateDeparted,
                            TimeArrived = report.TimeArrived,
                            TimeDeparted = report.TimeDeparted,
                            Observations = report.Observations,
                            ItemsDiscussed = report.ItemsDiscussed,
                            VisitRating = report.VisitRatingId,
                            SupportFreq = report.SupportFreq
                        };
                        currentReport = await HomeVisitService.Instance.SyncLocalReportToServer(currentReport);
                        // A null result leaves the row's Id and flags unchanged, so the report is
                        // tried again on the next sync.
                        if (currentReport != null)
                        {
                            // The server id replaces the local one and both flags are cleared,
                            // which takes the row out of the next sync's query.
                            report.Id = currentReport.Id;
                            report.IsNew = false;
                            report.IsUpdated = false;
                            report.AreaManager_Id = currentReport.AreaManagerId;
                            await LocalDatabaseService.Instance.InsertOrReplaceAsync(report);
                            // Actions created during the visit are linked to the report by its
                            // client Guid. They receive the server report id here, before the
                            // new-actions pass below sends them.
                            List<ActionOverViewEntity> actions = await LocalDatabaseService.Instance.ActionOverViewTable.Where(x => x.HomeVisitReportGuid == report.Guid).ToListAsync();
                            foreach (ActionOverViewEntity action in actions)
                            {
                                action.ManagerHomeVisitReport_Id = currentReport.Id;
                                await LocalDatabaseService.Instance.InsertOrReplaceAsync(action);
                            }

                        }
                    }
                }
                // Rows with ActionId 0 have no server id yet. Their ManagerHomeVisitReport_Id was
                // filled by the report pass above if their report was uploaded in this run.
                List<ActionOverViewEntity> newActions =
                    await LocalDatabaseService.Instance.ActionOverViewTable
                        .Where(x => x.ActionId == 0).ToListAsync();
                foreach (ActionOverViewEntity actionOverViewEntity in newActions)
                {
                    Actions actions = new Actions()
                    {
                        Id = actionOverViewEntity.ActionId,
                        ActionTitle = actionOverViewEntity.ActionTitle,
                        ActionDescription = actionOverViewEntity.ActionDescription,
                        DateDue = actionOverViewEntity.DateDue,
                        StartDate = actionOverViewEntity.StartDate,
                        OwnerFK = actionOverViewEntity.OwnerFk,
                        EmployeeFk = actionOverViewEntity.EmployeeFk,
                        StatusFk = actionOverViewEntity.StatusFk,
                        PriorityFK = actionOverViewEntity.PriorityFK,
                        CategoryFk = actionOverViewEntity.CategoryFk,
                        CompletedPercent = actionOverViewEntity.CompletitionPercentage,
                        HomeId = actionOverViewEntity.HomeId,
                        StateFk = actionOverViewEntity.StateFk,
                        CreatedByFk = actionOverViewEntity.CreatedByFk,
                        Flagged = actionOverViewEntity.Flagged,
                        FlagSetDate = actionOverViewEntity.FlagSetDate,
                        FlagClearedDate = actionOverViewEntity.FlagClearedDate,
                        IsArchived = actionOverViewEntity.IsArchived,
                        ActionIdView = actionOverViewEntity.ActionIdView,
                        FirstUpdateRequest = actionOverViewEntity.FirstUpdateRequest,
                        SecondUpdateRequest = actionOverViewEntity.SecondUpdateRequest,
                        ThirdUpdateRequest = actionOverViewEntity.ThirdUpdateRequest,
                        LastUpdateRequest = actionOverViewEntity.LastUpdateRequest,
                        ExternalReportId = actionOverViewEntity.ExternalReportId,
                        EndDate = actionOverViewEntity.EndDate,
                        AuditInstanceId = actionOverViewEntity.AuditInstanceId,
                        QuestionInstanceId = actionOverViewEntity.QuestionInstanceId,
                        OwnerString = actionOverViewEntity.OwnerString,
                        ResponsibleString = actionOverViewEntity.ResponsibleString,
                        RelatedKloes = actionOverViewEntity.RelatedKloes,
                        ActionTipComment = actionOverViewEntity.ActionTipComment,
                        TipAddedDate = actionOverViewEntity.TipAddedDate,
                        TipAddedByEmployeeId = actionOverViewEntity.TipAddedByEmployeeId,
                        TipAddedByEmployeeName = actionOverViewEntity.TipAddedByEmployeeName,
                        NewReportGuid = actionOverViewEntity.Guid,
                        ManagerHomeVisitReport_Id = actionOverViewEntity.ManagerHomeVisitReport_Id,
                        ConnectedAudits = new System.Collections.ObjectModel.Collection<AuditAction>()
                    };
                    // CreateNewAction returns the new id as a string, or null when it fails. A
                    // non-numeric string makes Convert.ToInt32 throw, which ends the whole sync in
                    // the catch.
                    string actionId = await HomeVisitService.Instance.CreateNewAction(actions);
                    if (actionId != null)
                    {
                        actionOverViewEntity.ActionId = Convert.ToInt32(actionId);
                        // Clearing IsUpdated keeps a just-created action out of the edited-actions
                        // pass that follows.
                        actionOverViewEntity.IsUpdated = false;
                        await LocalDatabaseService.Instance.InsertOrReplaceAsync(actionOverViewEntity);
                        // Comments written while the action had no server id are found by its
                        // local Guid and given the new ActionFK, so the comment pass below sends
                        // them against the right action.
                        List<ActionCommentEntity> comments = await LocalDatabaseService.Instance.ActionCommentTable
                            .Where(x => x.ActionGuid == actions.NewReportGuid).ToListAsync();
                        foreach (ActionCommentEntity commentEntity in comments)
                        {
                            commentEntity.ActionFK = actionOverViewEntity.ActionId;
                            await LocalDatabaseService.Instance.InsertOrReplaceAsync(commentEntity);
                        }
                    }
                }
                
                // Selects every row still flagged as edited, whatever its ActionId.
                List<ActionOverViewEntity> updatedActions =
                    await LocalDatabaseService.Instance.ActionOverViewTable
                        .Where(x => x.IsUpdated).ToListAsync();
                foreach (ActionOverViewEntity actionOverViewEntity in updatedActions)
                {
                    Actions actions = new Actions()
                    {
                        Id = actionOverViewEntity.ActionId,
                        ActionTitle = actionOverViewEntity.ActionTitle,
                        ActionDescription = actionOverViewEntity.ActionDescription,
                        DateDue = actionOverViewEntity.DateDue,
                        StartDate = actionOverViewEntity.StartDate,
                        OwnerFK = actionOverViewEntity.OwnerFk,
                        EmployeeFk = actionOverViewEntity.EmployeeFk,
                        StatusFk = actionOverViewEntity.StatusFk,
                        PriorityFK = actionOverViewEntity.PriorityFK,
                        CategoryFk = actionOverViewEntity.CategoryFk,
                        CompletedPercent = actionOverViewEntity.CompletitionPercentage,
                        HomeId = actionOverViewEntity.HomeId,
                        StateFk = actionOverViewEntity.StateFk,
                        CreatedByFk = actionOverViewEntity.CreatedByFk,
                        Flagged = actionOverViewEntity.Flagged,
                        FlagSetDate = actionOverViewEntity.FlagSetDate,
                        FlagClearedDate = actionOverViewEntity.FlagClearedDate,
                        IsArchived = actionOverViewEntity.IsArchived,
                        ActionIdView = actionOverViewEntity.ActionIdView,
                        FirstUpdateRequest = actionOverViewEntity.FirstUpdateRequest,
                        SecondUpdateRequest = actionOverViewEntity.SecondUpdateRequest,
                        ThirdUpdateRequest = actionOverViewEntity.ThirdUpdateRequest,
                        LastUpdateRequest = actionOverViewEntity.LastUpdateRequest,
                        ExternalReportId = actionOverViewEntity.ExternalReportId,
                        EndDate = actionOverViewEntity.EndDate,
                        AuditInstanceId = actionOverViewEntity.AuditInstanceId,
                        QuestionInstanceId = actionOverViewEntity.QuestionInstanceId,
                        OwnerString = actionOverViewEntity.OwnerString,
                        ResponsibleString = actionOverViewEntity.ResponsibleString,
                        RelatedKloes = actionOverViewEntity.RelatedKloes,
                        ActionTipComment = actionOverViewEntity.ActionTipComment,
                        TipAddedDate = actionOverViewEntity.TipAddedDate,
                        TipAddedByEmployeeId = actionOverViewEntity.TipAddedByEmployeeId,
                        TipAddedByEmployeeName = actionOverViewEntity.TipAddedByEmployeeName,
                        NewReportGuid= actionOverViewEntity.Guid,
                        ConnectedAudits = new Collection<AuditAction>()
                    };
                    // A null result leaves IsUpdated set, so the action is sent again next time.
                    // Otherwise the returned Id and NewReportGuid are used to update the row and
                    // its comments.
                    Actions actions1 = await HomeVisitService.Instance.SyncLocalActionsToServer(actions);
                    if (actions1 != null)
                    {
                        actionOverViewEntity.ActionId = actions1.Id;
                        actionOverViewEntity.IsUpdated = false;
                        await LocalDatabaseService.Instance.InsertOrReplaceAsync(actionOverViewEntity);
                        List<ActionCommentEntity> comments = await LocalDatabaseService.Instance.ActionCommentTable
                            .Where(x => x.ActionGuid == actions1.NewReportGuid).ToListAsync();
                        foreach (ActionCommentEntity commentEntity in comments)
                        {
                            commentEntity.ActionFK = actions1.Id;
                            await LocalDatabaseService.Instance.InsertOrReplaceAsync(commentEntity);
                        }
                    }
                }

                // Comments with Id 0 were added locally by AddCommentToLocal. Only Content and
                // ActionFK are sent, so ActionFK must already hold the server action id written by
                // the passes above.
                List<ActionCommentEntity> actionCommentEntities = await LocalDatabaseService.Instance
                    .ActionCommentTable
                    .Where(x => x.Id == 0 || x.IsUpdated).ToListAsync();
                if (actionCommentEntities != null && actionCommentEntities.Count > 0)
                {
                    foreach (ActionCommentEntity comment in actionCommentEntities)
                    {
                        ActionCommentDto commentDto = new ActionCommentDto()
                        {
                            Content = comment.Content,
                            ActionFK = comment.ActionFK
                        };
                        ActionCommentDto commentResult = await HomeVisitService.Instance.AddActionComment(commentDto);
                        if (commentResult != null)
                        {
                            // The server's copy replaces the local fields, and the new Id takes
                            // the comment out of the next sync's query.
                            comment.Id = commentResult.Id;
                            comment.ActionFK = commentResult.ActionFK;
                            comment.Content = commentResult.Content;
                            comment.DateTimeCreated = commentResult.DateTimeCreated;
                            comment.EmployeeFK = commentResult.EmployeeFK;
                            comment.NewDateTime = commentResult.NewDateTime;
                            comment.IsUpdated = false;
                            await LocalDatabaseService.Instance.InsertOrReplaceAsync(comment);
                        }
                    }
                }
                LoggingManager.Exit("SyncLocalReportstoServer");
                // True means the run finished without an exception, even if some items were
                // rejected and left queued. False means a step threw, and everything saved before
                // it is kept.
                return true;
            }
            catch (Exception e)
            {
                LoggingManager.Error(e);
                return false;
            }
        }
    }
}
