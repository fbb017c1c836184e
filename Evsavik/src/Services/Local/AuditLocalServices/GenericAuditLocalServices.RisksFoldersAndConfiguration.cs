/*
 * Copies audit-related data between DTOs and the local database through
 * LocalDatabaseService.Instance: non-audit actions, locally created risks, risk lookup lists,
 * audit folders, audit section folders, suggested-action timeline rows and app configuration
 * values. Most methods map each field one-to-one in small converter methods and then insert,
 * upsert, clear or delete rows. The two configuration readers first ask GenericAuditService for
 * fresh values when the network is up, store them, and then always answer from the local table, so
 * online and offline callers read the same place. ApplicationContext supplies the current user's
 * id and name and the cached action lookup filters. Failures are mostly logged and turned into
 * null, false or an empty list; the section-folder load has no catch of its own.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Evsavik.Dal;
using Evsavik.Dal.Entities;
using Evsavik.Dal.Entities.Audits;
using Evsavik.Dtos;
using Evsavik.Dtos.Audits;
using Evsavik.Helpers;
using Xamarin.Forms;

namespace Evsavik.Services.Local.AuditLocalServices
{
    public partial class GenericAuditLocalServices
    {
        /// <summary>
        /// Builds an action entity from the DTO, adds the display texts for its priority, status
        /// and category, upserts it, and returns the new ActionGuid so the caller can find the
        /// local row again; null means something failed.
        /// </summary>
        public async Task<string> CreateNonAuditActionInLocal(Dtos.Actions action)
        {
            try
            {
                LoggingManager.Enter(nameof(CreateNonAuditActionInLocal));

                // The village row with the action's HomeId supplies HomeName; if no row matches,
                // reading homeVisit.Name throws and the method returns null without writing
                // anything.
                var homeVisit = await LocalDatabaseService.Instance.VillageTable.Where(x => x.Id == action.HomeId).FirstOrDefaultAsync();
                // ActionGuid is a fresh GUID on every call, so calling twice with the same DTO
                // gives two different GUIDs. The creator fields come from the logged-in user, not
                // from the DTO.
                var auditActionEntity = new AuditActionsEntity
                {
                    ActionGuid = Guid.NewGuid().ToString(),
                    ActionDescription = action.ActionDescription,
                    ActionId = action.Id,
                    ActionIdView = action.ActionIdView,
                    ActionOwnerFullName = action.OwnerString,
                    ActionResponsibleEmpFullName = action.ResponsibleString,
                    ActionTitle = action.ActionTitle,
                    AuditInstanceId = action.AuditInstanceId,
                    CategoryFk = action.CategoryFk,
                    CompletitionPercentage = action.CompletedPercent,
                    CreatedByFk = ApplicationContext.CurrentLoggedInUsedId,
                    CreatedByFullName = ApplicationContext.CurrentLoggedUserName,
                    DateDue = action.DateDue != null ? action.DateDue.Value.Date.ToString() : null,
                    EmployeeFk = action.EmployeeFk,
                    EndDate = action.EndDate,
                    ExternalReportId = action.ExternalReportId,
                    FirstUpdateRequest = action.FirstUpdateRequest,
                    FlagClearedDate = action.FlagClearedDate,
                    Flagged = action.Flagged,
                    FlagSetDate = action.FlagSetDate,
                    HomeId = action.HomeId,
                    HomeName = homeVisit.Name,
                    IsArchived = action.IsArchived,
                    KLOEId = action.KLOEFK,
                    LastUpdateRequest = action.LastUpdateRequest,
                    OwnerFk = action.OwnerFK,
                    OwnerString = action.OwnerString,
                    PriorityFK = action.PriorityFK,
                    QuestionInstanceId = action.QuestionInstanceId,
                    RelatedKloes = action.RelatedKloes,
                    ResponsibleString = action.ResponsibleString,
                    SecondUpdateRequest = action.SecondUpdateRequest,
                    StartDate = action.StartDate,
                    StateFk = action.StateFk,
                    StatusFk = action.StatusFk,
                    ThirdUpdateRequest = action.ThirdUpdateRequest,
                    ActionTipComment = action.ActionTipComment,
                    TipAddedDate=action.TipAddedDate,
                    TipAddedByEmployeeId = action.TipAddedByEmployeeId,
                    TipAddedByEmployeeName = action.TipAddedByEmployeeName,
                    QuestionInstanceGuid = action.QuestionInstanceGuid,
                    LevelId = action.LevelId,
                    LessonsLearnt = action.LessonsLearnt,
                    IsCqcBreach=action.IsCqcBreach,
                    RiskLevelLikelihoodId = action.RiskLevelLikelihoodId,
                    RiskLevelImpactDescriptorId = action.RiskLevelImpactDescriptorId
                };

                // The description texts are looked up by id in the cached
                // ApplicationContext.ActionFilters rather than taken from the DTO.
                var filters = ApplicationContext.ActionFilters;
                // Priority is optional, so the two priority texts are filled only when PriorityFK
                // has a value; status and category have no such check and are always looked up.
                if (action.PriorityFK.HasValue)
                {
                    auditActionEntity.PriorityDesc = filters.Priorities.FirstOrDefault(x => x.Id == action.PriorityFK)
                        .ActionPriorityDescription;
                    auditActionEntity.PriorityShort = filters.Priorities.FirstOrDefault(x => x.Id == action.PriorityFK)
                        .ActionPriorityDescShort;
                }
                // If no status matches StatusFk, FirstOrDefault returns null and reading its
                // property throws, so the catch returns null and no row is written. The same holds
                // for category just below.
                auditActionEntity.StatusDescription = filters.Statuses.FirstOrDefault(x => x.Id == action.StatusFk)
                            .ActionStatusDescription;
                auditActionEntity.StatusDescriptionShort = filters.Statuses.FirstOrDefault(x => x.Id == action.StatusFk)
                            .ActionStatusDescShort;

                auditActionEntity.CategoryDesc = filters.Categories.FirstOrDefault(x => x.Id == action.CategoryFk)
                            .ActionCategoryDescription;
                auditActionEntity.CategoryShort = filters.Categories.FirstOrDefault(x => x.Id == action.CategoryFk)
                            .ActionCategoryDescShort;

                // Nothing reaches the database until every lookup above has succeeded.
                await LocalDatabaseService.Instance.InsertOrReplaceAsync(auditActionEntity);

                LoggingManager.Exit(nameof(CreateNonAuditActionInLocal));
                // Callers tell success from failure by checking this string against null.
                return auditActionEntity.ActionGuid;
            }
            catch (Exception ex)
            {
                LoggingManager.Error(ex);
                return null;
            }
        }

        /// <summary>
        /// Stores a risk created on the device: it gets a new RiskGuid, Id 0 and IsCreatedLocally
        /// true, and is linked to its audit by auditInstanceGuid. impactsIdsString is stored as
        /// given, without parsing. Returns false if the insert or the mapping throws.
        /// </summary>
        public async Task<bool> LoadRiskToLocal(RiskDto riskDto, string auditInstanceGuid,string impactsIdsString)
        {
            try
            {
                LoggingManager.Enter(nameof(LoadRiskToLocal));
                var risk = new RiskEntity
                {
                    RiskGuid= Guid.NewGuid().ToString(),
                    AuditInstanceGuid= auditInstanceGuid,
                    AuditInstanceId = riskDto.AuditInstanceId,
                    Created = riskDto.Created,
                    Description = riskDto.Description,
                    HomeId = riskDto.HomeId,
                    Id = 0,
                    RiskCategory = riskDto.RiskCategory,
                    RiskCategoryId = riskDto.RiskCategoryId,
                    RiskLikelihood = riskDto.RiskLikelihood,
                    RiskLikelihoodId = riskDto.RiskLikelihoodId,
                    RiskSeverity = riskDto.RiskSeverity,
                    RiskSeverityId = riskDto.RiskSeverityId,
                    Title = riskDto.Title,
                    IsCreatedLocally=true,
                    ImpactsIdString= impactsIdsString
                };
                // This is a plain insert, not an upsert, so each call adds a row.
                await LocalDatabaseService.Instance.InsertAsync(risk);
                LoggingManager.Exit(nameof(LoadRiskToLocal));
                return true;
            }catch(Exception ex)
            {
                LoggingManager.Error(ex);
                return false;
            }
        }

        /// <summary>
        /// Builds the risk lookup lists (categories, likelihoods, impacts, levels of hazard) from
        /// the four local lookup tables; no server call happens here.
        /// </summary>
        public async Task<RiskOverviewDetailsDto> GetRiskOverViewDetailsFromServer()
        {
            try
            {
                var riskOverviewDetailsDto = new RiskOverviewDetailsDto();
                var riskCategories = await LocalDatabaseService.Instance.RiskCategorytable.ToListAsync();
                // When a table is empty its list is not assigned, so callers get whatever the DTO
                // starts with there, not an empty list this method made.
                if (riskCategories.Count > 0)
                {
                    riskOverviewDetailsDto.RiskCategories = new List<CategoriesDto>();
                    foreach (var category in riskCategories)
                    {
                        riskOverviewDetailsDto.RiskCategories.Add(new CategoriesDto {
                            Id=category.Id,
                            Name=category.Name,
                            Description=category.Description
                        });
                    }
                }

                // Likelihoods carry both a Value and a LookupKey besides the description.
                var riskLikelihood = await LocalDatabaseService.Instance.RiskLilelihoodTable.ToListAsync();
                if (riskLikelihood.Count > 0)
                {
                    riskOverviewDetailsDto.RiskLikelihoods = new List<RiskLikelihoodDto>();
                    foreach (var riskLike in riskLikelihood)
                    {
                        riskOverviewDetailsDto.RiskLikelihoods.Add(new RiskLikelihoodDto
                        {
                            Id=riskLike.Id,
                            Description=riskLike.Description,
                            Value=riskLike.Value,
                            LookupKey=riskLike.LookupKey
                        });
                    }
                }

                var impacts = await LocalDatabaseService.Instance.RiskImpactsTable.ToListAsync();
                if (impacts.Count > 0)
                {

                    riskOverviewDetailsDto.Impacts = new List<ImpactsDto>();
                    foreach (var impact in impacts)
                    {
                        riskOverviewDetailsDto.Impacts.Add(new ImpactsDto
                        {
                            Id=impact.Id,
                            Name=impact.Name,
                            Description=impact.Description
                        });
                    }
                }

                // Levels of hazard copy Id, Description and Value only.
                var levelOfHazards = await LocalDatabaseService.Instance.RiskLevelOfhazardTabel.ToListAsync();
                if (levelOfHazards.Count > 0)
                {
                    riskOverviewDetailsDto.LevelOfHazards = new List<LevelOfHazardDto>();
                    foreach (var hazard in levelOfHazards)
                    {
                        riskOverviewDetailsDto.LevelOfHazards.Add(new LevelOfHazardDto
                        {
                            Id=hazard.Id,
                            Description=hazard.Description,
                            Value=hazard.Value
                        });
                    }
                }

                // Any failure reading one of the four tables gives null, not a part-filled DTO.
                return riskOverviewDetailsDto;
            }catch(Exception ex)
            {
                LoggingManager.Error(ex);
                return null;
            }
        }
        #region AUDIT FOLDERS

        /// <summary>
        /// Replaces the whole local audit-folder table with the given list. A null or empty list
        /// leaves the stored folders as they are, so an empty server answer never wipes them.
        /// </summary>
        public async Task LoadAuditFoldersInToLocal(List<AuditFolder> auditFolders)
        {

            try
            {
                
                if (auditFolders != null && auditFolders.Count>0)
                {
                    // The clear runs before the loop, so if converting an Id or the bulk insert
                    // throws, the table is left empty and the error is only logged.
                    await LocalDatabaseService.Instance.ClearAllContent<AuditFolderEntity>();

                    var generalAudit = new List<AuditFolderEntity>();
                    foreach (var auditFolder in auditFolders)
                    {
                        // Id goes through Convert.ToInt32 to fit the entity's int key. Score is
                        // not copied here, so these rows keep the entity's default Score.
                        var generalAuditObject = new AuditFolderEntity
                        {
                            Id= Convert.ToInt32(auditFolder.Id),
                            Description= auditFolder.Description,
                            IsActive=auditFolder.IsActive,
                            Name= auditFolder.Name
                        };
                        generalAudit.Add(generalAuditObject);
                    }
                    await LocalDatabaseService.Instance.InsertAllAsync(generalAudit);
                }
            }
            catch(Exception ex)
            {
                LoggingManager.Error(ex);
            }
        }

        /// <summary>
        /// Returns the stored audit folders as DTOs, or an empty list when the table is empty or
        /// reading fails; it never returns null.
        /// </summary>
        public async Task<List<AuditFolder>> GetAuditFoldersFromLocal()
        {
            try
            {
                var auditFolders = new List<AuditFolder>();
                var auditFolderEntities = await LocalDatabaseService.Instance.AuditFoldersTable.ToListAsync();
                if (auditFolderEntities.Count > 0)
                {
                    auditFolders = auditFolderEntities.Select(ConvertAuditFolderEntityToDto).ToList();

                }
                return auditFolders;
            }
            catch (Exception ex)
            {
                LoggingManager.Error(ex);
                return new List<AuditFolder>();
            }
        }

        /// <summary>
        /// Saves a suggested-action timeline row only if none exists yet for the same ActionGuild;
        /// an existing row is left unchanged, not updated. A null DTO is ignored.
        /// </summary>
        public async Task SaveSuggestedActionTimeLineDetailsToLocal(SuggestedActionTimeLineDto suggestedActionTimeLineDto)
        {
            try
            {
                if (suggestedActionTimeLineDto != null)
                {
                   // The check and the insert are two separate awaits, with no lock between them.
                   var actionEntity= await LocalDatabaseService.Instance.SuggestedActionTimeLineTable.Where(x => x.ActionGuild == suggestedActionTimeLineDto.ActionGuild).FirstOrDefaultAsync();
                    if (actionEntity == null)
                    {
                        var suggestedActionTimeLineEntity = ConvertSuggestedActionDetailsDtoToEntity(suggestedActionTimeLineDto);
                        await LocalDatabaseService.Instance.InsertOrReplaceAsync(suggestedActionTimeLineEntity);
                    }
                }

            }catch(Exception ex)
            {
                LoggingManager.Error(ex);
            }
        }

        /// <summary>
        /// Maps the DTO to a new entity with a fresh SuggedtActionTimeLineGuid and with
        /// CreatedByEmployeeId set to the logged-in user, not taken from the DTO.
        /// </summary>
        private SuggestedActionTimeLineEntity ConvertSuggestedActionDetailsDtoToEntity(SuggestedActionTimeLineDto suggestedActionTimeLineDto)
        {
            var suggestedActionTimeLineEntity = new SuggestedActionTimeLineEntity()
            {
            SuggedtActionTimeLineGuid= Guid.NewGuid().ToString(),
            AuditInstanceId= suggestedActionTimeLineDto.AuditInstanceId,
            QuestionInstanceId = suggestedActionTimeLineDto.QuestionInstanceId,
            OldTitle = suggestedActionTimeLineDto.OldTitle,
            OldDescription = suggestedActionTimeLineDto.OldDescription,
            ActionId = suggestedActionTimeLineDto.ActionId,
            NewTitle = suggestedActionTimeLineDto.NewTitle,
            NewDescription  = suggestedActionTimeLineDto.NewDescription,
            SuggestedActionType = suggestedActionTimeLineDto.SuggestedActionType,
            IsActive = suggestedActionTimeLineDto.IsActive,
            CreatedByEmployeeId= ApplicationContext.CurrentLoggedInUsedId,
            AuditInstanceGuid = suggestedActionTimeLineDto.AuditInstanceGuid,
            QuestionInstanceGuid=suggestedActionTimeLineDto.QuestionInstanceGuid,
            ActionGuild=suggestedActionTimeLineDto.ActionGuild
            };
            return suggestedActionTimeLineEntity;
        }

        /// <summary>
        /// Entity-to-DTO mapping for audit folders, including Score, which the load path above does
        /// not set.
        /// </summary>
        private AuditFolder ConvertAuditFolderEntityToDto(AuditFolderEntity auditFolderEntity)
        {
            var auditFolder = new AuditFolder
            {
                Id = auditFolderEntity.Id,
                Description = auditFolderEntity.Description,
                IsActive = auditFolderEntity.IsActive,
                Name = auditFolderEntity.Name,
                Score=auditFolderEntity.Score
            };
            return auditFolder;
        }
        #endregion

        #region AuditSectionFolders

        /// <summary>
        /// Upserts the server's section folders for one generic audit type, then deletes the local
        /// rows of that type whose Id is no longer in the list. Null or empty input does nothing,
        /// so nothing is deleted either. There is no catch here, so exceptions reach the caller.
        /// </summary>
        public async Task LoadAuditSectionFoldersToLocal(List<AuditSectionFolderDto> auditSectionFolders,int genericAuditTypeId)
        {
            if (auditSectionFolders!=null && auditSectionFolders.Count > 0)
            {
                // Stamps the audit type onto every DTO in the caller's list; the converter reads
                // GenericAuditTypeId from the DTO, so without this step the rows would not carry
                // the type.
                auditSectionFolders.ForEach(x =>
                {
                    x.GenericAuditTypeId = genericAuditTypeId;

                });
                var auditSectionFolderEntities = new List<AuditSectionFolderEntity>();
               
                auditSectionFolderEntities = auditSectionFolders.Select((n,i)=> ConvertAuditSectionFolderDtoToEntity(n,genericAuditTypeId)).ToList();
                                    // The upsert must come before the cleanup so rows that are
                                    // still current are already saved when the stale ones are
                                    // picked out.
                                    await LocalDatabaseService.Instance.InsertOrReplaceAllAsync(auditSectionFolderEntities);
                // Example: local rows of type 5 with ids 1, 2 and 3, and a server list with ids 1
                // and 3, so row 2 is deleted. Rows of other types are not touched.
                await RemoveServerDeletedSectionFoldersFromLocal(auditSectionFolderEntities, genericAuditTypeId);
            }
        }

        /// <summary>
        /// Returns all configuration entries, refreshed from the server when online; an exception
        /// gives an empty list.
        /// </summary>
        public async Task<List<AppConfigDto>> GetAppConfigurationsDetails()
        {
            try
            {
                List<AppConfigDto> appconfigDtos = new List<AppConfigDto>();
                // Online, the server list is stored first. Online or offline, the whole local
                // table is then read back, so a failed or empty server fetch, or no network,
                // still yields whatever is already stored.
                if (Controls.NetworkConnectionIdentifier.NetworkConnectionStatus())
                {
                    appconfigDtos = await GenericAuditService.Instance.GetConifigurationDetailsFromServer();
                    if (appconfigDtos!=null && appconfigDtos.Count>0)
                    {
                        await LoadConfigurationDetailsInLocal(appconfigDtos);
                    }
                }
                appconfigDtos = await GetAllAppConfigurationDetailsFromLocal();
                return appconfigDtos;
            }
            catch (Exception ex)
            {
                LoggingManager.Error(ex);
                return new List<AppConfigDto>();
            }
        }

        /// <summary>
        /// Gets one configuration value by key. Online, it fetches that key from the server and
        /// writes the value locally; in every case it then reads the value back from the local
        /// table.
        /// </summary>
        public async Task<string> GetSelectedKeyDetailsFromServer(string key)
        {
            try
            {
                if (Controls.NetworkConnectionIdentifier.NetworkConnectionStatus())
                {
                    // The fetched value is stored even when it is null or empty, so it replaces
                    // whatever was stored before.
                    var appconfigKeyValue = await GenericAuditService.Instance.GetConfigKeyValueFromServer(key);
                    var appConfigEntity = await LocalDatabaseService.Instance.AppConfigTable
                        .Where(x=>x.Key==key).FirstOrDefaultAsync();
                    if(appConfigEntity != null)
                    {
                        // An existing row keeps its other columns; only Value changes.
                        appConfigEntity.Value = appconfigKeyValue;
                        await LocalDatabaseService.Instance.UpdateAsync(appConfigEntity);
                    }
                    else
                    {
                        // A new row gets only Key and Value; Id, Description, InputType and
                        // IsActive keep their defaults until a full configuration load writes
                        // them.
                        var appConfigObject = new AppConfigEntity
                        {
                            Key = key,
                            Value = appconfigKeyValue
                        };
                        await LocalDatabaseService.Instance.InsertOrReplaceAsync(appConfigObject);
                    }
                    
                }
                // Reading back locally lets the online and offline paths return the same thing.
                // With no row for the key, the ?. gives null.
                return (await LocalDatabaseService.Instance.AppConfigTable .Where(x => x.Key == key).FirstOrDefaultAsync())?.Value;
               
            }
            catch (Exception ex)
            {
                LoggingManager.Error(ex);
                // default(string) is null, so on an exception callers see the same result as a
                // missing key.
                return default(string);
            }
        }

        /// <summary>
        /// Reads every configuration row and maps it to a DTO; an empty table gives an empty list.
        /// </summary>
        private async Task<List<AppConfigDto>>GetAllAppConfigurationDetailsFromLocal()
        {
            try
            {
                var appConfigEntities = await LocalDatabaseService.Instance.AppConfigTable.ToListAsync();
                return appConfigEntities.Select(ConvertAppConfigEntityToDto).ToList();
                
            }
            catch (Exception ex)
            {
                LoggingManager.Error(ex);
                return new List<AppConfigDto>();
            }
        }

        /// <summary>
        /// Upserts the given configuration entries by mapping each DTO to an entity. Rows missing
        /// from the list are not removed, so keys deleted on the server stay in the local table.
        /// </summary>
        private async Task LoadConfigurationDetailsInLocal(List<AppConfigDto>appConfigDtos)
        {
            try
            {
                if (appConfigDtos!=null && appConfigDtos.Count>0)
                {
                    var appConfigEntities = appConfigDtos.Select(ConvertAppConfigDtoToEntity).ToList();
                    // This count always equals the input count, since the mapping is one-to-one.
                    if (appConfigEntities.Count>0)
                    {
                        await LocalDatabaseService.Instance.InsertOrReplaceAllAsync(appConfigEntities);
                    }
                }
            }
            catch(Exception ex)
            {
                LoggingManager.Error(ex);
            }
        }

        /// <summary>
        /// Copies all six configuration fields, including Id, so the upsert can match an existing
        /// row.
        /// </summary>
        private AppConfigEntity ConvertAppConfigDtoToEntity(AppConfigDto appConfigDto)
        {
            var appConfigEntity = new AppConfigEntity
            {
                Id=appConfigDto.Id,
                Description=appConfigDto.Description,
                InputType=appConfigDto.InputType,
                IsActive=appConfigDto.IsActive,
                Key=appConfigDto.Key,
                Value=appConfigDto.Value
            };
            return appConfigEntity;
        }

        /// <summary>
        /// Inverse of the mapping above, field for field; the parameter holds an entity even though
        /// it is named as a DTO.
        /// </summary>
        private AppConfigDto ConvertAppConfigEntityToDto(AppConfigEntity appConfigDto)
        {
            var appConfigEntity = new AppConfigDto
            {
                Id = appConfigDto.Id,
                Description = appConfigDto.Description,
                InputType = appConfigDto.InputType,
                IsActive = appConfigDto.IsActive,
                Key = appConfigDto.Key,
                Value = appConfigDto.Value
            };
            return appConfigEntity;
        }


        /// <summary>
        /// Deletes the local section folders of one audit type whose Id is absent from the given
        /// list. Each local row is checked against the list's Ids, so the cost grows with the
        /// product of the two counts.
        /// </summary>
        private async Task  RemoveServerDeletedSectionFoldersFromLocal(List<AuditSectionFolderEntity> auditSectionFolders, int genericAuditTypeId)
        {
            var localData=await LocalDatabaseService.Instance.AuditSectionFoldersTable.Where(x => x.GenericAuditTypeId == genericAuditTypeId).ToListAsync();
            var dataToBeRemoved = localData.Where(n=>!auditSectionFolders.Select(n1=>n1.Id).Contains( n.Id));
            foreach(var item in dataToBeRemoved)
            {
                // Each delete has its own try, so one failed delete is logged and the rest still
                // run.
                try
                {
                    await LocalDatabaseService.Instance.DeleteAsync(item);
                }
                catch(Exception ex)
                {
                    LoggingManager.Error(ex);
                }
            }
        }

        /// <summary>
        /// Returns the stored section folders for one audit type, or an empty list when there are
        /// none or reading fails.
        /// </summary>
        public async Task<List<AuditSectionFolderDto>> GetAllAuditSectionFoldersFromLocal(int genericAuditTypeId)
        {
            try
            {
               var auditSectionFolders = new List<AuditSectionFolderDto>();
                var auditSectionFoldersEntity = await LocalDatabaseService.Instance.AuditSectionFoldersTable.Where(x=>x.GenericAuditTypeId==genericAuditTypeId).ToListAsync();
                if (auditSectionFoldersEntity.Count > 0)
                {
                    auditSectionFolders = auditSectionFoldersEntity.Select(ConvertAuditSectionFolderEntityToDto).ToList();

                }
                return auditSectionFolders;
            }
            catch (Exception ex)
            {
                LoggingManager.Error(ex);
                return new List<AuditSectionFolderDto>();
            }
        }

        /// <summary>
        /// Id goes through Convert.ToInt32. The type comes from the DTO's GenericAuditTypeId, which
        /// the load method sets just before, not from the genericAuditTypeId parameter.
        /// </summary>
        private AuditSectionFolderEntity ConvertAuditSectionFolderDtoToEntity(AuditSectionFolderDto auditSectionFolderDto, int genericAuditTypeId)
        {
            var auditSectionFolderEntity = new AuditSectionFolderEntity
            {
                Id = Convert.ToInt32(auditSectionFolderDto.Id),
                Name = auditSectionFolderDto.Name,
                Description = auditSectionFolderDto.Description,
                IsActive = auditSectionFolderDto.IsActive,
                Score = auditSectionFolderDto.Score,
                GenericAuditTypeId = auditSectionFolderDto.GenericAuditTypeId
            };
            return auditSectionFolderEntity;
        }

        /// <summary>
        /// Entity-to-DTO mapping for section folders, keeping the audit type so the lists stay
        /// grouped by type.
        /// </summary>
        private AuditSectionFolderDto ConvertAuditSectionFolderEntityToDto(AuditSectionFolderEntity auditSectionFolderEntity)
        {

            var auditSectionFolderDto = new AuditSectionFolderDto
            {
                Id = auditSectionFolderEntity.Id,
                Name = auditSectionFolderEntity.Name,
                Description = auditSectionFolderEntity.Description,
                IsActive = auditSectionFolderEntity.IsActive,
                Score = auditSectionFolderEntity.Score,
                GenericAuditTypeId=auditSectionFolderEntity.GenericAuditTypeId
            };
            return auditSectionFolderDto;
                
        }

        #endregion
    }
}
