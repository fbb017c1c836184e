/*
 * Copies audit summary and action data between DTOs and local tables reached through
 * LocalDatabaseService.Instance. On the write side, the risk likelihood, level-of-hazard and
 * related KLOE lists are each upserted row by row, matched on Id: a missing Id gets a new row with
 * a fresh Guid, and an existing Id is rewritten under its stored Guid. On the read side,
 * GetAuditSummaryFromLocal builds an AuditSummaryDto from timeline entries, timeline entry types
 * and a risk overview, and the risk overview in turn gathers five more per-audit loaders. The
 * per-table loaders do not catch anything themselves, so any error they hit reaches the public
 * caller, which logs it through LoggingManager and returns null. GetAuditActionsFromLocal and
 * GetActionDetailsFromLocal map stored action rows to ActionOverviewDto and turn the stored
 * due-date string into a nullable DateTime.
 */
using Evsavik.Dal;
using Evsavik.Dal.Entities.Audits;
using Evsavik.Helpers;
using Evsavik.Dtos;
using Evsavik.Dtos.Audits;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Evsavik.Services.Local.AuditLocalServices
{ 
    public partial class GenericAuditLocalServices
    {
        /// <summary>
        /// Upserts each likelihood by its Id alone, not by Id plus audit instance, so an existing
        /// row is taken over by the audit passed in. Example: Id 3 stored under audit A, then saved
        /// with audit B, keeps its Guid but gets AuditInstanceGuid B. After that,
        /// LoadLocalRiskliklihood(A) no longer returns it.
        /// </summary>
        private async Task ConvertRiskLikelihoodDtoToentity(List<RiskLikelihoodDto> riskLiklihoodList, string auditInstanceGuid)
        {
            // One try covers the whole loop. Items written before a failing item stay written, and
            // the items after it are skipped.
            try
            {
                foreach (var liklihood in riskLiklihoodList)
                {
                    // If several rows share this Id, only the first one returned is reused, and
                    // the others are left untouched.
                    var isAvailable = await LocalDatabaseService.Instance.RiskLikelihoodtable.Where(x => x.Id == liklihood.Id)
                        .FirstOrDefaultAsync();
                    if (isAvailable == null)
                    {
                        // A new row gets a freshly generated Guid, and every other column is
                        // copied from the DTO.
                        var likeliHoodEntity = new RiskLikelihoodEntity()
                        {
                            Guid = Guid.NewGuid().ToString(),
                            AuditInstanceGuid = auditInstanceGuid,
                            Description = liklihood.Description,
                            Id = liklihood.Id,
                            LookupKey = liklihood.LookupKey,
                            Value = liklihood.Value
                        };
                        await LocalDatabaseService.Instance.InsertOrReplaceAsync(likeliHoodEntity);
                    }
                    else
                    {
                        // The stored Guid is carried over so that the rewritten row keeps its
                        // identity. All other listed columns are replaced from the DTO, including
                        // AuditInstanceGuid.
                        var entity = new RiskLikelihoodEntity()
                        {
                            Guid = isAvailable.Guid,
                            AuditInstanceGuid = auditInstanceGuid,
                            Description = liklihood.Description,
                            Id = liklihood.Id,
                            LookupKey = liklihood.LookupKey,
                            Value = liklihood.Value
                        };
                        await LocalDatabaseService.Instance.UpdateAsync(entity);
                    }
                }
            }
            catch (Exception ex)
            {
                // The error is logged and swallowed, so the returned task completes normally and
                // the caller cannot tell that the save was partial.
                LoggingManager.Error(ex);
            }
        }

        /// <summary>
        /// Same upsert-by-Id scheme as the likelihood save, with the same reassignment of an
        /// existing Id to the given audit, but there is no LookupKey column.
        /// </summary>
        private async Task ConvertLevelOfHazardDtoToentity(List<LevelOfHazardDto> levelOfHazardsList, string auditInstanceGuid)
        {
            try
            {
                foreach (var hazard in levelOfHazardsList)
                {
                    // Looks the hazard up by Id only, so an entry stored under a different audit
                    // instance still counts as a match.
                    var isAvailable = await LocalDatabaseService.Instance.LevelOfHazardTable.Where(x => x.Id == hazard.Id)
                        .FirstOrDefaultAsync();
                    if (isAvailable == null)
                    {
                        var levelHazard = new LevelOfHazardEntity()
                        {
                            Guid = Guid.NewGuid().ToString(),
                            AuditInstanceGuid = auditInstanceGuid,
                            Description = hazard.Description,
                            Id = hazard.Id,
                            Value = hazard.Value
                        };
                        await LocalDatabaseService.Instance.InsertOrReplaceAsync(levelHazard);
                    }
                    else
                    {
                        var entity = new LevelOfHazardEntity()
                        {
                            Guid = isAvailable.Guid,
                            AuditInstanceGuid = auditInstanceGuid,
                            Description = hazard.Description,
                            Id = hazard.Id,
                            Value = hazard.Value
                        };
                        // Overwrites the matched row with the DTO values under its original Guid.
                        await LocalDatabaseService.Instance.UpdateAsync(entity);
                    }
                }
            }
            catch (Exception ex)
            {
                LoggingManager.Error(ex);
            }
        }

        /// <summary>
        /// Runs the three loaders one after another. An exception in any of them, for example an
        /// unparseable timeline date, discards the partly built summary and returns null instead.
        /// </summary>
        public async Task<AuditSummaryDto> GetAuditSummaryFromLocal(string auditInstanceGuid)
        {
            try
            {
                var auditsummery = new AuditSummaryDto();
                
                // Only timeline entries stored for this audit instance are included.
                auditsummery.AuditTimelineEntries = await ConvertAuditTimeLineEntityToDto(auditInstanceGuid);
                // Entry types come from the whole entry-type table, not from a per-audit subset.
                auditsummery.TimelineEntryTypes = await ConvertTimeLineEntryTypesentityToDto(auditInstanceGuid);
                auditsummery.RiskOverviewDetails = await ConvertRiskOverViewEntriesToDto(auditInstanceGuid);
                return auditsummery;
            }
            catch (Exception ex)
            {
                // Logging here also covers failures from every nested loader, because none of them
                // has its own catch.
                LoggingManager.Error(ex);
                // Callers must handle null, which stands for any failure while reading the
                // summary.
                return null;
            }
        }

        /// <summary>
        /// Maps the stored timeline rows of one audit into DTOs and keeps only the first row for
        /// each Id. The duplicate check scans the result list once per row, so its cost grows with
        /// the square of the row count.
        /// </summary>
        private async Task<List<AuditTimelineEntriesDto>> ConvertAuditTimeLineEntityToDto(string auditinstanceGuid)
        {
            var audittimelineList = new List<AuditTimelineEntriesDto>();
            // Filters on the AuditinstanceGiud column, and the whole result is materialised before
            // the loop starts.
            foreach (var timeLine in await LocalDatabaseService.Instance.AuditTimelineEntriesTable.Where(x => x.AuditinstanceGiud == auditinstanceGuid).ToListAsync())
            {
                // Drops later rows whose Id is already in the list. Example: stored Ids 5, 7, 5
                // give two DTOs, 5 and 7, and Id 5 takes the fields of the first row that has it.
                if (audittimelineList.FirstOrDefault(x => x.Id == timeLine.Id) == null)
                {
                    // TimeOfEntry is parsed from the stored string with Convert.ToDateTime under
                    // the current culture. A null string becomes DateTime.MinValue, while a
                    // malformed string throws FormatException, which propagates up and makes
                    // GetAuditSummaryFromLocal return null.
                    var audit = new AuditTimelineEntriesDto()
                    {
                        ActionId = timeLine.ActionId,
                        ActionTitle = timeLine.ActionTitle,
                        AuditInstanceId = timeLine.AuditInstanceId,
                        CommentId = timeLine.CommentId,
                        CommentTitle = timeLine.CommentTitle,
                        EntryDescription = timeLine.EntryDescription,
                        EntryId = timeLine.EntryId,
                        EntryTypeDescription = timeLine.EntryTypeDescription,
                        EntryTypeId = timeLine.EntryTypeId,
                        Id = timeLine.Id,
                        Impacts = timeLine.Impacts,
                        QuestionInstanceId = timeLine.QuestionInstanceId,
                        RiskCategoryDescription = timeLine.RiskCategoryDescription,
                        RiskCategoryId = timeLine.RiskCategoryId,
                        RiskDescription = timeLine.RiskDescription,
                        RiskFactorDescription = timeLine.RiskFactorDescription,
                        RiskId = timeLine.RiskId,
                        RiskLikehoodDescription = timeLine.RiskLikehoodDescription,
                        RiskLikehoodId = timeLine.RiskLikehoodId,
                        RiskSeverity = timeLine.RiskSeverity,
                        RiskSeverityDescription = timeLine.RiskSeverityDescription,
                        RiskTitle = timeLine.RiskTitle,
                        StateId = timeLine.StateId,
                        StateName = timeLine.StateName,
                        TabId = timeLine.TabId,
                        TabName = timeLine.TabName,
                        TimeLineComment = timeLine.TimeLineComment,
                        TimeOfEntry = Convert.ToDateTime(timeLine.TimeOfEntryString),
                        UserId = timeLine.UserId,
                        UserName = timeLine.UserName,
                    };
                    // Only first occurrences reach the list, in the order the query returned them.
                    audittimelineList.Add(audit);
                }
            }

            return audittimelineList;
        }

        /// <summary>
        /// Returns one DTO per distinct entry-type Id, and the first row read wins.
        /// </summary>
        private async Task<List<TimelineEntryTypeDto>> ConvertTimeLineEntryTypesentityToDto(string auditinstanceGuid)
        {
            var audittimelineList = new List<TimelineEntryTypeDto>();
            // The query has no filter, so every stored entry type is read.
            var timelineEntries = await LocalDatabaseService.Instance.TimeLineEntryTypetable.ToListAsync();
            foreach (var timeLine in timelineEntries)
            {
                var audit = new TimelineEntryTypeDto()
                {
                    Id = timeLine.Id,
                    Color = timeLine.Color,
                    Description = timeLine.Description,
                    Name = timeLine.Name,
                };
                // The DTO is built before the duplicate check, so a DTO with a repeated Id is
                // created and then discarded.
                if (audittimelineList.FirstOrDefault(x => x.Id == audit.Id) == null)
                {
                    audittimelineList.Add(audit);
                }
            }

            return audittimelineList;
        }

        /// <summary>
        /// Assembles the risk overview from six sequential lookups, all keyed by the same audit
        /// instance guid.
        /// </summary>
        private async Task<RiskOverviewDetailsDto> ConvertRiskOverViewEntriesToDto(string auditInstanceGuid)
        {
            var riskoverviewDetails = new RiskOverviewDetailsDto();
            // The same lookup runs twice, and the boolean decides whether it picks the current
            // audit's stored overview row or the previous one.
            riskoverviewDetails.CurrentAuditLastRisk = await ConvertRiskOverDetailEntityToDto(auditInstanceGuid, true);
            // With the flag set to false, this reads the row stored for the previous audit under
            // the same audit instance guid.
            riskoverviewDetails.PreviousAuditLastRisk =await  ConvertRiskOverDetailEntityToDto(auditInstanceGuid, false);
            riskoverviewDetails.Impacts = await ConvertImpactsEntityToDto(auditInstanceGuid);
            // The hazard and likelihood lists read back the rows written by the upsert methods
            // above, but only those whose AuditInstanceGuid still equals this audit.
            riskoverviewDetails.LevelOfHazards = await LoadLocalRiskhazards(auditInstanceGuid);
            riskoverviewDetails.RiskCategories = await LoadLocalcategories(auditInstanceGuid);
            riskoverviewDetails.RiskLikelihoods = await LoadLocalRiskliklihood(auditInstanceGuid);
            return riskoverviewDetails;
        }

        /// <summary>
        /// Takes the first overview row that matches both the guid and the current/previous flag.
        /// If no row matches, it returns null, so either overview field on the result can be null.
        /// </summary>
        private async Task<RiskOverviewDto> ConvertRiskOverDetailEntityToDto(string auditInstanceGuid, bool isfromCurrentAudit)
        {
            // If more than one row matches, which one is returned depends on the order the query
            // produces.
            var overView = await LocalDatabaseService.Instance.RiskOverViewtable.Where(x => x.AuditInstanceGuid == auditInstanceGuid && x.IsFromCurrentAuditInstance == isfromCurrentAudit).FirstOrDefaultAsync();
            if (overView != null)
            {
                return new RiskOverviewDto()
                {
                    AuditInstanceId = overView.AuditInstanceId,
                    HomeId = overView.HomeId,
                    Impacts = overView.Impacts,
                    Outcome2HexColor = overView.Outcome2HexColor,
                    Outcome2Name = overView.Outcome2Name,
                    RiskCategory = overView.RiskCategory,
                    RiskFactor = overView.RiskFactor,
                    RiskId = overView.RiskId,
                    RiskLikelihood = overView.RiskLikelihood,
                    RiskSeverity = overView.RiskSeverity
                };
            }
            // A missing row is not an error here and reaches the summary as a null overview.
            return null;
        }

        /// <summary>
        /// Copies the impacts stored for the audit one to one. Unlike the timeline loaders it does
        /// no de-duplication, so repeated Ids all come through.
        /// </summary>
        private async Task<List<ImpactsDto>> ConvertImpactsEntityToDto(string auditInstanceGuid)
        {
            var impactsLocalList = new List<ImpactsDto>();
            // An audit with no impact rows gives an empty list, not null.
            var impactsDetails = await LocalDatabaseService.Instance.ImpactsTable.Where(x => x.AuditInstanceGuid == auditInstanceGuid).ToListAsync();
            foreach (var impacts in impactsDetails)
            {
                var entity = new ImpactsDto()
                {
                    Description = impacts.Description,
                    Id = impacts.Id,
                    Name = impacts.Name
                };
                impactsLocalList.Add(entity);
            }
            return impactsLocalList;
        }

        /// <summary>
        /// Maps the stored risk categories for the audit and keeps only Id, Name and Description.
        /// </summary>
        private async Task<List<CategoriesDto>> LoadLocalcategories(string auditInstanceGuid)
        {
            var categoriesList = new List<CategoriesDto>();
            // Filtered by audit instance guid, and no duplicate removal is applied.
            var categoriesInfo =  await LocalDatabaseService.Instance.Categoriestable.Where(x => x.AuditInstanceGuid == auditInstanceGuid).ToListAsync();
            foreach (var category in categoriesInfo)
            {
                var entity = new CategoriesDto()
                {
                    Description = category.Description,
                    Id = category.Id,
                    Name = category.Name
                };
                categoriesList.Add(entity);
            }
            return categoriesList;
        }

        /// <summary>
        /// Reads likelihoods by audit instance guid. This is the read counterpart of
        /// ConvertRiskLikelihoodDtoToentity, and LookupKey is carried through as well.
        /// </summary>
        private async Task<List<RiskLikelihoodDto>> LoadLocalRiskliklihood(string auditInstanceGuid)
        {
            var RiskLiklihoodList = new List<RiskLikelihoodDto>();
            // Rows reassigned to another audit by a later save no longer match this filter.
            var riskLiklihoods = await LocalDatabaseService.Instance.RiskLikelihoodtable.Where(x => x.AuditInstanceGuid == auditInstanceGuid).ToListAsync();
            foreach (var liklihoods in riskLiklihoods)
            {
                var entity = new RiskLikelihoodDto()
                {
                    Description = liklihoods.Description,
                    Id = liklihoods.Id,
                    LookupKey = liklihoods.LookupKey,
                    Value = liklihoods.Value
                };
                RiskLiklihoodList.Add(entity);
            }
            return RiskLiklihoodList;
        }

        /// <summary>
        /// Reads the level-of-hazard rows for the audit, the counterpart of
        /// ConvertLevelOfHazardDtoToentity.
        /// </summary>
        private async Task<List<LevelOfHazardDto>> LoadLocalRiskhazards(string auditInstanceGuid)
        {
            var levelOfHazardsList = new List<LevelOfHazardDto>();
            // Returns an empty list when the audit has no stored hazards.
            var chekHazzars = await LocalDatabaseService.Instance.LevelOfHazardTable.Where(x => x.AuditInstanceGuid == auditInstanceGuid).ToListAsync();
            foreach (var hazzrds in chekHazzars)
            {
                var entity = new LevelOfHazardDto()
                {
                    Description = hazzrds.Description,
                    Id = hazzrds.Id,
                    Value = hazzrds.Value
                };
                levelOfHazardsList.Add(entity);
            }
            return levelOfHazardsList;
        }

        /// <summary>
        /// Returns the stored actions for the current home and the given audit type. An empty list
        /// means no match, and null means an error occurred.
        /// </summary>
        public async Task<List<ActionOverviewDto>> GetAuditActionsFromLocal(int genericAuditTypeId)
        {
            try
            {
                LoggingManager.Enter(nameof(GetAuditActionsFromLocal));

                // The home filter reads ApplicationContext.CurrentHomeId at call time, so
                // switching homes changes the result without any other argument changing.
                var entities = await LocalDatabaseService.Instance.GenericAuditActionTable.Where(x => x.HomeId == ApplicationContext.CurrentHomeId && x.AuditTypeId == genericAuditTypeId).ToListAsync();
                var actionOverviews = new List<ActionOverviewDto>();
                // Both a null and an empty result fall through to the empty list returned below.
                if (entities != null && entities.Count>0)
                {
                    foreach (var action in entities)
                    {
                        DateTime? dateDue = null;
                        // A blank or whitespace due date maps to null rather than to
                        // DateTime.MinValue.
                        if (!string.IsNullOrWhiteSpace(action.DateDue))
                        {
                            // Parsed under the current culture. One malformed date throws and
                            // makes the whole list call return null, not just drop that action.
                            dateDue = Convert.ToDateTime(action.DateDue);
                        }

                        // Every field except DateDue is copied unchanged.
                        // GetActionDetailsFromLocal copies the same set, so a new field has to be
                        // added in both places.
                        var actionOverview = new ActionOverviewDto
                        {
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
                            DateDue = dateDue,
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
                            ActionGuid = action.ActionGuid,
                            LevelId = action.LevelId,
                            LessonsLearnt = action.LessonsLearnt,
                            IsCqcBreach = action.IsCqcBreach,
                            RiskLevelLikelihoodId = action.RiskLevelLikelihoodId,
                            RiskLevelImpactDescriptorId = action.RiskLevelImpactDescriptorId,

                        };

                        // Actions keep the order in which the query returned them.
                        actionOverviews.Add(actionOverview);
                    }
                    // The exit is logged only on the non-empty path. The empty-result path and the
                    // error path do not log it.
                    LoggingManager.Exit(nameof(GetAuditActionsFromLocal));
                    return actionOverviews;
                }
                // No matching actions gives a new empty list.
                return new List<ActionOverviewDto>();
            }
            catch (Exception ex)
            {
                LoggingManager.Error(ex);
                return null;
            }
        }

        /// <summary>
        /// Loads one action. A positive actionId is looked up by ActionId, and zero or a negative
        /// value falls back to ActionGuid. Example: actionId 0 with a guid string searches by that
        /// guid, and actionId 12 ignores the guid entirely.
        /// </summary>
        public async Task<ActionOverviewDto> GetActionDetailsFromLocal(int actionId,string actionGuid = null)
        {
            try
            {
                LoggingManager.Enter(nameof(GetAuditActionsFromLocal));

                var entity=new  Dal.Entities.Audits.AuditActionsEntity();
                if (actionId > 0)
                {
                    // If several rows share the ActionId, only the first one returned is used.
                    entity = await LocalDatabaseService.Instance.GenericAuditActionTable.Where(x => x.ActionId == actionId).FirstOrDefaultAsync();
                }
                else
                {
                    // The guid lookup is reached only when actionId is zero or negative.
                    entity = await LocalDatabaseService.Instance.GenericAuditActionTable.Where(x => x.ActionGuid == actionGuid).FirstOrDefaultAsync();
                }
              
                    DateTime? dateDue = null;
                    // When neither lookup finds a row, entity is null and this access throws. The
                    // catch then returns null, so null means both "not found" and "failed".
                    if (!string.IsNullOrWhiteSpace(entity.DateDue))
                    {
                        // Same culture-dependent parse as the list method, and a malformed date
                        // also ends in a null result.
                        dateDue = Convert.ToDateTime(entity.DateDue);
                    }

                    // The mapping mirrors the list method field for field, with DateDue being the
                    // only value that is converted.
                    var actionOverview = new ActionOverviewDto
                    {
                      ActionDescription = entity.ActionDescription,
                      ActionId = entity.ActionId,
                      ActionIdView = entity.ActionIdView,
                      ActionOwnerFullName = entity.ActionOwnerFullName,
                      ActionOwnerGradeId = entity.ActionOwnerGradeId,
                      ActionOwnerGradeName = entity.ActionOwnerGradeName,
                      ActionResponsibleEmpFullName = entity.ActionResponsibleEmpFullName,
                      ActionResponsibleEmpGradeId = entity.ActionResponsibleEmpGradeId,
                      ActionResponsibleEmpGradeName = entity.ActionResponsibleEmpGradeName,
                      ActionTitle = entity.ActionTitle,
                      ArchivedDate = entity.ArchivedDate,
                      AreaManagerEmail = entity.AreaManagerEmail,
                      AreaManagerFullName = entity.AreaManagerFullName,
                      AuditInstanceId = entity.AuditInstanceId,
                      CategoryDesc = entity.CategoryDesc,
                      CategoryFk = entity.CategoryFk,
                      CategoryIconPath = entity.CategoryIconPath,
                      CategoryShort = entity.CategoryShort,
                      CompletitionPercentage = entity.CompletitionPercentage,
                      CreatedByFk = entity.CreatedByFk,
                      CreatedByFullName = entity.CreatedByFullName,
                      DateDue = dateDue,
                      EmployeeFk = entity.EmployeeFk,
                      EndDate = entity.EndDate,
                      ExternalReportId = entity.ExternalReportId,
                      FirstUpdateRequest = entity.FirstUpdateRequest,
                      FlagClearedDate = entity.FlagClearedDate,
                      Flagged = entity.Flagged,
                      FlagSetDate = entity.FlagSetDate,
                      HomeId = entity.HomeId,
                      HomeManagerEmail = entity.HomeManagerEmail,
                      HomeName = entity.HomeName,
                      IsArchived = entity.IsArchived,
                      KLOEDesc = entity.KLOEDesc,
                      KLOEIconPath = entity.KLOEIconPath,
                      KLOEId = entity.KLOEId,
                      LastUpdateRequest = entity.LastUpdateRequest,
                      LoggedUserEmail = entity.LoggedUserEmail,
                      LoggedUserFullName = entity.LoggedUserFullName,
                      ManagerRoleName = entity.ManagerRoleName,
                      OwnerFk = entity.OwnerFk,
                      OwnerString = entity.OwnerString,
                      PriorityDesc = entity.PriorityDesc,
                      PriorityFK = entity.PriorityFK,
                      PriorityShort = entity.PriorityShort,
                      QuestionInstanceId = entity.QuestionInstanceId,
                      RegionName = entity.RegionName,
                      RelatedKloes = entity.RelatedKloes,
                      ResponsibleString = entity.ResponsibleString,
                      SecondUpdateRequest = entity.SecondUpdateRequest,
                      StartDate = entity.StartDate,
                      StateDescription = entity.StateDescription,
                      StateDescriptionShort = entity.StateDescriptionShort,
                      StateFk = entity.StateFk,
                      StatusDescription = entity.StatusDescription,
                      StatusDescriptionShort = entity.StatusDescriptionShort,
                      StatusFk = entity.StatusFk,
                      ThirdUpdateRequest = entity.ThirdUpdateRequest,
                      ActionTipComment = entity.ActionTipComment,
                      TipAddedDate = entity.TipAddedDate,
                      TipAddedByEmployeeId = entity.TipAddedByEmployeeId,
                      TipAddedByEmployeeName = entity.TipAddedByEmployeeName,
                      ActionGuid = entity.ActionGuid,
                      LevelId = entity.LevelId,
                      LessonsLearnt = entity.LessonsLearnt,
                      IsCqcBreach = entity.IsCqcBreach,
                      RiskLevelLikelihoodId = entity.RiskLevelLikelihoodId,
                      RiskLevelImpactDescriptorId = entity.RiskLevelImpactDescriptorId,

                    };
                    LoggingManager.Exit(nameof(GetAuditActionsFromLocal));
                    return actionOverview;
            }
            catch (Exception ex)
            {
                // Any error, including a missing row, is logged before null is returned.
                LoggingManager.Error(ex);
                return null;
            }
        }
        /// <summary>
        /// Upserts each KLOE by Id, using the same new-Guid-or-keep-Guid scheme as the risk lists.
        /// It then returns the entire related-KLOE table, not only the items passed in.
        /// </summary>
        private async Task<List<RelatedKloeEntity>> SaverelatedKloeToLocal(List<AuditKLOE> kloes)
        {
            // A null list throws on enumeration and is caught, so the method returns null. KLOEs
            // saved before a failing item stay written.
            try
            {
                foreach (var relatedKloes in kloes)
                {
                    // Matches on Id only, and the first stored row with that Id is the one that
                    // gets updated.
                    var relatedkloes = await LocalDatabaseService.Instance.RelatedKloesTable
                        .Where(x => x.Id == relatedKloes.Id)
                        .FirstOrDefaultAsync();
                    if (relatedkloes == null)
                    {
                        var kloeEntity = new RelatedKloeEntity
                        {
                            Guid = Guid.NewGuid().ToString(),
                            Id = relatedKloes.Id,
                            SectionId = relatedKloes.SectionId,
                            IsActive = relatedKloes.IsActive,
                            IsMandatoryKLOE = relatedKloes.IsMandatoryKLOE,
                            KLOEname = relatedKloes.KLOEname,
                            OrderNumber = relatedKloes.OrderNumber,
                            Question = relatedKloes.Question,

                        };
                        // A new KLOE is stored under a freshly generated Guid.
                        await LocalDatabaseService.Instance.InsertOrReplaceAsync(kloeEntity);
                    }

                    else
                    {
                        var kloeEntity = new RelatedKloeEntity
                        {
                            Guid = relatedkloes.Guid,
                            Id = relatedKloes.Id,
                            SectionId = relatedKloes.SectionId,
                            IsActive = relatedKloes.IsActive,
                            IsMandatoryKLOE = relatedKloes.IsMandatoryKLOE,
                            KLOEname = relatedKloes.KLOEname,
                            OrderNumber = relatedKloes.OrderNumber,
                            Question = relatedKloes.Question,

                        };
                        // The existing row keeps its Guid, and its other columns are replaced with
                        // the incoming values.
                        await LocalDatabaseService.Instance.UpdateAsync(kloeEntity);
                    }
                }

                // Re-reads the full table after all writes, so the result includes rows that were
                // saved earlier and not touched by this call.
                return await LocalDatabaseService.Instance.RelatedKloesTable.ToListAsync();
            }
            catch (Exception ex)
            {
                LoggingManager.Error(ex);
                // Null signals failure to the caller. Writes made before the error are not undone.
                return null;
            }
        }

    }
}
