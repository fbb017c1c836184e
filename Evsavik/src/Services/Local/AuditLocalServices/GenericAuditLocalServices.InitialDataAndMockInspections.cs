/*
 * Keeps the device's SQLite copy of audit reference data current and serves it back to the
 * screens. The two download methods fetch answer types, generic answers, mandatory-field details,
 * permitted features and audit folders from GenericAuditService and pass each result to a local
 * loader. SyncInitialData does this in the background and LoadAllHomeRelatedDetailsIntoLocal does
 * it awaited, one download at a time. The mock inspection, initial audit info, KLOE status and
 * section scoring parts store server responses in LocalDatabaseService tables, mostly as JSON text
 * keyed by home, audit or section, and each getter deserializes its table back. Every method
 * catches and logs its own exceptions, so a failure reaches callers only as a missing or empty
 * result.
 */
namespace Evsavik.Services.Local.AuditLocalServices
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Threading.Tasks;
    using Dtos;
    using Dtos.Audits;
    using Helpers;
    using Newtonsoft.Json;
    using Dal;
    using Dal.Entities.Audits;

    public partial class GenericAuditLocalServices
    {
        /// <summary>
        /// Single shared instance that callers use to reach these methods; the static field is set
        /// once, when the class is first initialised, through the parameterless constructor.
        /// </summary>
        public static readonly GenericAuditLocalServices Instance = new GenericAuditLocalServices();

        #region SyncInitialData

        /// <summary>
        /// Returns as soon as the background work is queued, so callers can neither await the
        /// downloads nor see their errors; LoadAllHomeRelatedDetailsIntoLocal is the awaited path
        /// for when local data must be ready first.
        /// </summary>
        public async Task SyncInitialData()
        {
            try
            {
                // The task returned by Task.Run is neither awaited nor kept, so this lambda goes
                // on running on the thread pool after SyncInitialData has returned.
                Task.Run(async () =>
                {
                    try
                    {
                        // All four requests are started before any of them is awaited, so they run
                        // at the same time and the total wait is that of the slowest rather than
                        // the sum of all four.
                        var homesDetailsFromServerTask = GenericAuditService.Instance.GetHomeRelatedDetailsFromServer();
                        var manditoryFieldDetailsFromServerTask = GenericAuditService.Instance.GetManditaryFielddetails();
                        var userPermittedFeaturesTask = GenericAuditService.Instance.GetUserPermittedFeatures();
                        var auditFoldersTask = GenericAuditService.Instance.GetAuditFoldersFromServer();

                        var homesDetailsFromServer = await homesDetailsFromServerTask;
                        var manditoryFieldDetailsFromServer = await manditoryFieldDetailsFromServerTask;
                        var userPermittedFeatures = await userPermittedFeaturesTask;
                        var auditFoldersFromServer = await auditFoldersTask;

                        // Storing begins only after all four downloads have finished, and the
                        // loaders run one at a time; an exception in any loader skips those after
                        // it, and the catch below logs it.
                        await GenericAuidtInstanceLocalService.Instance.LoadAnswersTypesInLocal(homesDetailsFromServer.AnswerTypes);
                        await LoadGenericAnswersListInLocal(homesDetailsFromServer.GenericAnswers);
                        await GenericAuidtInstanceLocalService.Instance.LoadManditoryFieldDetailsInLocal(manditoryFieldDetailsFromServer);
                        await GenericAuidtInstanceLocalService.Instance.LoadUserPermittedFeaturesToLocal(userPermittedFeatures);

                        // A null or empty folder list skips LoadAuditFoldersInToLocal entirely, so
                        // that loader is never called with nothing to store.
                        if (auditFoldersFromServer != null && auditFoldersFromServer.Count > 0)
                            await LoadAuditFoldersInToLocal(auditFoldersFromServer);
                    }
                    catch (Exception ex)
                    {
                        LoggingManager.Error(ex);
                    }
                });
            }
            catch (Exception ex)
            {
                // Only an exception raised while scheduling the task lands here; errors from the
                // downloads and loaders are handled by the inner catch.
                LoggingManager.Error(ex);
            }
        }
        #endregion

        #region LoadAllHomeRelatedDetailsIntoLocal

        /// <summary>
        /// Same downloads as SyncInitialData (answer types, generic answers, mandatory fields,
        /// permitted features, audit folders), but awaited, so the caller opens the home's tasks
        /// only after the local copy is refreshed.
        /// </summary>
        public async Task LoadAllHomeRelatedDetailsIntoLocal()
        {
            try
            {
                // If an exception escapes the steps below, the Exit entry is never written, so the
                // log shows an Enter with no matching Exit.
                LoggingManager.Enter("LoadAllHomeRelatedDetailsIntoLocal");
                // Unlike SyncInitialData, each request is awaited before the next one starts, so
                // the four downloads run one after another.
                var homesDetailsFromServer = await GenericAuditService.Instance.GetHomeRelatedDetailsFromServer();
                var manditoryFieldDetailsFromServer = await GenericAuditService.Instance.GetManditaryFielddetails();
                var userPermittedFeatures = await GenericAuditService.Instance.GetUserPermittedFeatures();
                var auditFoldersFromServer = await GenericAuditService.Instance.GetAuditFoldersFromServer();

                // A null home-details response skips only the answer types and generic answers;
                // mandatory fields and permitted features are still passed on as they arrived.
                if (homesDetailsFromServer != null)
                {
                    await GenericAuidtInstanceLocalService.Instance.LoadAnswersTypesInLocal(homesDetailsFromServer.AnswerTypes);
                    await LoadGenericAnswersListInLocal(homesDetailsFromServer.GenericAnswers);
                }
                await GenericAuidtInstanceLocalService.Instance.LoadManditoryFieldDetailsInLocal(manditoryFieldDetailsFromServer);
                await GenericAuidtInstanceLocalService.Instance.LoadUserPermittedFeaturesToLocal(userPermittedFeatures);

                if (auditFoldersFromServer != null && auditFoldersFromServer.Count > 0)
                    await LoadAuditFoldersInToLocal(auditFoldersFromServer);
                LoggingManager.Exit("LoadAllHomeRelatedDetailsIntoLocal");
            }
            catch (Exception ex)
            {
                // The error is logged and the method completes normally, so the returned task does
                // not fault and the caller cannot tell from it that the refresh failed.
                LoggingManager.Error(ex);
            }
        }

        #endregion

        #region Mock Inspection

        /// <summary>
        /// Loads homes from server to local db
        /// </summary>
        /// <param name="homes"></param>
        /// <returns></returns>
        public async Task LoadMockInspectionHomesToToLocal(List<HomeListItem> homes)
        {
            // The table is rebuilt from the given homes: every stored row is deleted first, then
            // one entity per home is collected and written in a single bulk
            // InsertOrReplaceAllAsync call.
            try
            {
                // The log label is LoadHomesInToLocal rather than the method's own name, so the
                // log must be searched under that label.
                LoggingManager.Enter("LoadHomesInToLocal");
                // all the auditsListEntities are inserted to sqllite database
                List<MockInspectionHomesEntity> homesListEntities = new List<MockInspectionHomesEntity>();


                // Rows belonging to every user are removed here, not only those of
                // ApplicationContext.CurrentLoggedInUsedId.
                var auditEntitiesFromDb = await LocalDatabaseService.Instance.MockInspectionHomesTable.ToListAsync();
                if (auditEntitiesFromDb != null && auditEntitiesFromDb.Count > 0)
                {
                    // delete the existing records from the db
                    foreach (var myAuditRecords in auditEntitiesFromDb)
                    {
                        // Rows are deleted one call at a time; if one delete fails, the catch ends
                        // the method, leaving later old rows in place and inserting nothing.
                        await LocalDatabaseService.Instance.DeleteAsync(myAuditRecords);
                    }
                }

                foreach (var home in homes)
                {
                    // The lookup matches both the home id and the current user, so a row stored
                    // for the same home under another user counts as not found.
                    var homeEntity = await LocalDatabaseService.Instance.MockInspectionHomesTable.Where(x => x.Id == home.Id && x.UserId == ApplicationContext.CurrentLoggedInUsedId).FirstOrDefaultAsync();
                    if (homeEntity == null)
                    {
                        // A new row gets a fresh HomeGuid; the other fields come from the server
                        // item and the current user id.
                        MockInspectionHomesEntity myAuditEntity = new MockInspectionHomesEntity()
                        {
                            HomeGuid = Guid.NewGuid().ToString(),
                            Id = home.Id,
                            Name = home.Name,
                            IsActive = home.IsActive,
                            UserId = ApplicationContext.CurrentLoggedInUsedId,
                        };
                        homesListEntities.Add(myAuditEntity);
                    }

                    else
                    {
                        // An existing row keeps its HomeGuid and any column not set here; only id,
                        // name, active flag and user are overwritten before it joins the bulk
                        // write.
                        var matchedEntity = homeEntity;
                        matchedEntity.Id = home.Id;
                        matchedEntity.Name = home.Name;
                        matchedEntity.IsActive = home.IsActive;
                        matchedEntity.UserId = ApplicationContext.CurrentLoggedInUsedId;
                        homesListEntities.Add(matchedEntity);
                    }

                }

                // storing all the audits in localdb
                await LocalDatabaseService.Instance.InsertOrReplaceAllAsync(homesListEntities);

                LoggingManager.Exit("LoadHomesInToLocal");
            }
            catch (Exception ex)
            {
                LoggingManager.Error(ex);
                return;
            }

        }

        /// <summary>
        /// Access the loacl database collect all the homes from  mock_inspection_homes entity and returns the list homeDto
        /// </summary>
        /// <returns></returns>
        public async Task<List<AuditHomesAndStatusDto>> GetMockInspectionHomesAlongWithCount(MyAuditFilterDto myAuditFilterDto)
        {
            // Starts as an empty list, which is what comes back when the table has no rows or the
            // read fails.
            List<AuditHomesAndStatusDto> auditHomesAndStatusDtos = new List<AuditHomesAndStatusDto>();
            try
            {
                // Every row in the table is read, with no filter on user.
                var homesEntities = await LocalDatabaseService.Instance.MockInspectionHomesTable.ToListAsync();
                if (homesEntities != null && homesEntities.Count > 0)
                {
                    // Entities become DTOs through a JSON round-trip: properties with matching
                    // names are carried over, and a DTO property with no counterpart in the entity
                    // keeps its default value.
                    var JsonResponse = JsonConvert.SerializeObject(homesEntities);
                    auditHomesAndStatusDtos = JsonConvert.DeserializeObject<List<AuditHomesAndStatusDto>>(JsonResponse);
                }
            }
            catch (Exception ex)
            {
                LoggingManager.Error(ex);
            }
            return auditHomesAndStatusDtos;
        }

        /// <summary>
        /// Loads mock inspections api associated with Home
        /// </summary>
        /// <param name="mockInspections"></param>
        /// <param name="homeId"></param>
        /// <returns></returns>
        public async Task LoadMockInspectionsToToLocal(List<AuditV2> mockInspections, int homeId)
        {
            // One MockInspectionsEntity row per home holds the whole inspection list as JSON in
            // ResultString; this method merges the server list into that row so local ids stay the
            // same across refreshes and stored items whose Id is 0 are kept.
            try
            {
                // Only the first row found for homeId is read and later rewritten.
                MockInspectionsEntity existingDbEntity = await LocalDatabaseService.Instance.MockInspectionsTable.FirstOrDefaultAsync(x => x.HomeId == homeId);
                if (mockInspections.Count > 0)
                {
                    if (existingDbEntity == null)
                    {
                        MockInspectionsEntity entity = new MockInspectionsEntity();
                        entity.HomeId = homeId;
                        // Each item gets a new MockInnpectionLocalId; this changes the objects in
                        // the caller's list in place before they are serialized.
                        mockInspections.ForEach(x => x.MockInnpectionLocalId = Guid.NewGuid());
                        entity.ResultString = JsonConvert.SerializeObject(mockInspections);
                        await LocalDatabaseService.Instance.InsertOrReplaceAsync(entity);
                    }

                    else
                    {
                        var mockInspectionsFromDb = JsonConvert.DeserializeObject<List<AuditV2>>(existingDbEntity.ResultString);
                        if (mockInspectionsFromDb != null && mockInspectionsFromDb.Count > 0)
                        {
                            foreach (var mockInspection in mockInspections)
                            {
                                // Server items are matched to stored ones by Id, and a match takes
                                // over the stored MockInnpectionLocalId, so an inspection keeps
                                // the same local id from one refresh to the next.
                                if (mockInspectionsFromDb.FirstOrDefault(x => x.Id == mockInspection.Id) != null)
                                {
                                    mockInspection.MockInnpectionLocalId = mockInspectionsFromDb.FirstOrDefault(x => x.Id == mockInspection.Id).MockInnpectionLocalId;
                                }
                            }

                            // Items still holding Guid.Empty found no stored match and receive a
                            // fresh id; an unmatched item that arrived with a non-empty id keeps
                            // it.
                            var newInspectionsFromServer = mockInspections.Where(x => x.MockInnpectionLocalId == Guid.Empty);
                            foreach (var audit in newInspectionsFromServer)
                            {
                                audit.MockInnpectionLocalId = Guid.NewGuid();
                            }

                            // Stored items with Id 0 are appended after the server items. Example:
                            // server [Id 5, Id 7] and stored [Id 5 with local id A, Id 0 with
                            // local id B] give [5 with A, 7 with a new id, 0 with B].
                            mockInspections.AddRange(mockInspectionsFromDb.Where(x => x.Id == 0).ToList());
                            existingDbEntity.ResultString = JsonConvert.SerializeObject(mockInspections);
                            await LocalDatabaseService.Instance.InsertOrReplaceAsync(existingDbEntity);
                        }

                        else
                        {
                            // When the stored JSON holds no items, the row is overwritten with the
                            // server list, each item given a new local id.
                            mockInspections.ForEach(x => x.MockInnpectionLocalId = Guid.NewGuid());
                            existingDbEntity.ResultString = JsonConvert.SerializeObject(mockInspections);
                            await LocalDatabaseService.Instance.InsertOrReplaceAsync(existingDbEntity);
                        }
                    }
                }
                else
                {
                    // With an empty server list, only stored items whose Id is 0 are kept; the row
                    // is deleted when none remain, and a missing row leaves nothing to do.
                    if (existingDbEntity != null)
                    {
                        if (!String.IsNullOrWhiteSpace(existingDbEntity.ResultString))
                        {
                            var mockInspectionsFromDb = JsonConvert.DeserializeObject<List<AuditV2>>(existingDbEntity.ResultString);
                            // If the stored JSON deserializes to null or an empty list, the row is
                            // left exactly as it is.
                            if (mockInspectionsFromDb != null && mockInspectionsFromDb.Count > 0)
                            {
                                var unSyncedAudits = mockInspectionsFromDb.Where(x => x.Id == 0).ToList();
                                if (unSyncedAudits != null && unSyncedAudits.Count > 0)
                                {
                                    // The row is known to exist here, so UpdateAsync rewrites it
                                    // with just the Id 0 items.
                                    existingDbEntity.ResultString = JsonConvert.SerializeObject(unSyncedAudits);
                                    await LocalDatabaseService.Instance.UpdateAsync(existingDbEntity);
                                }
                                else
                                {
                                    await LocalDatabaseService.Instance.DeleteAsync(existingDbEntity);
                                }
                            }
                        }

                        else
                        {
                            // A row with a blank ResultString holds nothing to keep and is
                            // removed.
                            await LocalDatabaseService.Instance.DeleteAsync(existingDbEntity);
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
        /// Gets mock inspections from local db based on home id
        /// </summary>
        /// <param name="homeId"></param>
        /// <returns></returns>
        public async Task<List<AuditV2>> GetMockInspectionFromLocal(int homeId)
        {
            try
            {
                // Only the first row for homeId is read; rows for other homes are never touched.
                var mockInspectionsEntity = await LocalDatabaseService.Instance.MockInspectionsTable.FirstOrDefaultAsync(x => x.HomeId == homeId);
                if (mockInspectionsEntity != null && !String.IsNullOrWhiteSpace(mockInspectionsEntity.ResultString))
                {
                    var mockInspections = JsonConvert.DeserializeObject<List<AuditV2>>(mockInspectionsEntity.ResultString);
                    if (mockInspections.Count > 0)
                    {
                        return mockInspections;
                    }
                }
            }
            catch (Exception ex)
            {
                LoggingManager.Error(ex);
            }

            // Null comes back, never an empty list, when there is no row, the JSON is blank, the
            // list is empty or reading fails, so callers must check for null.
            return null;
        }
        #endregion

        #region Audits AuditInfo

        /// <summary>
        /// Load audits initial data to local
        /// </summary>
        /// <param name="response"></param>
        /// <param name="auditId"></param>
        /// <returns></returns>
        public async Task LoadInitialDataToLocal(AuditInitialInfo response, int auditId)
        {
            try
            {
                // A null response returns at once and leaves the stored row untouched.
                if (response != null)
                {
                    // Only the first stored row for auditId is deleted before the insert, so the
                    // new row takes its place instead of sitting beside it.
                    var basicaudit = await LocalDatabaseService.Instance.AuditsBasicDataTable.FirstOrDefaultAsync(x => x.AuditId == auditId);

                    if (basicaudit != null)
                    {
                        await LocalDatabaseService.Instance.DeleteAsync(basicaudit);
                    }

                    // Id is a fresh Guid on every call, so the insert always adds a row;
                    // replacement relies on the delete above.
                    AuditInitialInfoEntity auditInitialInfountity = new AuditInitialInfoEntity()
                    {
                        Id = Guid.NewGuid(),
                        JsonStringResponse = JsonConvert.SerializeObject(response),
                        AuditId = auditId,
                    };
                    await LocalDatabaseService.Instance.InsertOrReplaceAsync(auditInitialInfountity);
                }
            }
            catch (Exception ex)
            {
                LoggingManager.Error(ex);
            }
        }


        /// <summary>
        /// Gets the initial data for audits from local
        /// </summary>
        /// <returns></returns>
        public async Task<AuditInitialInfo> GetAuditsInitialDataFromLocal()
        {
            try
            {
                // No audit filter is applied: whichever row the query yields first is
                // deserialized, whatever its AuditId.
                var auditInitialInfo = await LocalDatabaseService.Instance.AuditsBasicDataTable.FirstOrDefaultAsync();
                if (auditInitialInfo != null)
                {
                    return JsonConvert.DeserializeObject<AuditInitialInfo>(auditInitialInfo.JsonStringResponse);
                }
            }
            catch (Exception ex)
            {
                LoggingManager.Error(ex);
            }
            // Null is returned when the table is empty or reading or deserializing fails.
            return null;
        }


        #endregion

        #region KLOE Status


        /// <summary>
        /// load kloe overview to local
        /// </summary>
        /// <param name="response"></param>
        /// <param name="auditId"></param>
        /// <returns></returns>
        public async Task LoadAuditKloeStatusOverViewToLocal(List<AuditKLOEStatusOverviewDto> response, int auditId, int sectionId)
        {
            try
            {
                // A null response returns at once and leaves the stored rows untouched.
                if (response != null)
                {

                    // The rows are read only to decide whether a delete is needed; the delete uses
                    // the same audit and section condition and removes every match, not just the
                    // first.
                    var basicaudit = await LocalDatabaseService.Instance.AuditKLOEStatusOverviewTable.Where(x => x.AuditId == auditId && x.SectionId == sectionId).ToListAsync();

                    if (basicaudit?.Count > 0)
                    {
                        await LocalDatabaseService.Instance.AuditKLOEStatusOverviewTable.DeleteAsync(x => x.AuditId == auditId && x.SectionId == sectionId);
                    }

                    // HomeId comes from ApplicationContext.CurrentHomeId at the time of the call,
                    // not from the response, and the getter does not filter on it.
                    AuditKLOEStatusOverviewEntity entity = new AuditKLOEStatusOverviewEntity()
                    {
                        Id = Guid.NewGuid(),
                        AuditId = auditId,
                        SectionId = sectionId,
                        HomeId = ApplicationContext.CurrentHomeId,
                        JsonResponseString = JsonConvert.SerializeObject(response),
                    };
                    await LocalDatabaseService.Instance.InsertOrReplaceAsync(entity);
                }
            }
            catch (Exception ex)
            {
                LoggingManager.Error(ex);
            }
        }

        /// <summary>
        /// Gets the Kloe status from local based on the audit id
        /// </summary>
        /// <returns></returns>
        public async Task<List<AuditKLOEStatusOverviewDto>> GetAuditKloeStatusOverViewFromLocal(int auditId, int sectionId)
        {
            try
            {
                // Looks up by the same audit and section pair the loader writes, without checking
                // HomeId; null comes back when no row exists or deserialization fails.
                var auditInitialInfo = await LocalDatabaseService.Instance.AuditKLOEStatusOverviewTable.FirstOrDefaultAsync(x => x.AuditId == auditId && x.SectionId == sectionId);
                if (auditInitialInfo != null)
                {
                    return JsonConvert.DeserializeObject<List<AuditKLOEStatusOverviewDto>>(auditInitialInfo.JsonResponseString);
                }
            }
            catch (Exception ex)
            {
                LoggingManager.Error(ex);
            }
            return null;
        }


        #endregion

        #region Section Info

        /// <summary>
        /// Loads section scoring data to local
        /// </summary>
        /// <param name="response"></param>
        /// <param name="auditId"></param>
        /// <returns></returns>
        public async Task LoadAuditSectionScoringInfoToLocal(AuditSectionScoringInfo response, int auditId, int sectionId)
        {
            try
            {
                if (response != null)
                {
                    // Unlike the KLOE loader, only the first row for the audit and section pair is
                    // deleted before the new one is inserted.
                    var basicaudit = await LocalDatabaseService.Instance.AuditSectionScoringInfoTable.FirstOrDefaultAsync(x => x.AuditId == auditId && x.SectionId == sectionId);

                    if (basicaudit != null)
                    {
                        await LocalDatabaseService.Instance.DeleteAsync(basicaudit);
                    }

                    // A fresh Guid is used as Id, so each call inserts a new row and the
                    // replacement rests on the delete above.
                    AuditSectionScoringInfoEntity entity = new AuditSectionScoringInfoEntity()
                    {
                        Id = Guid.NewGuid(),
                        JsonString = JsonConvert.SerializeObject(response),
                        AuditId = auditId,
                        SectionId = sectionId,
                    };
                    await LocalDatabaseService.Instance.InsertOrReplaceAsync(entity);
                }
            }
            catch (Exception ex)
            {
                LoggingManager.Error(ex);
            }
        }

        /// <summary>
        /// Gets the initial data for Audit sections
        /// </summary>
        /// <returns></returns>
        public async Task<AuditSectionScoringInfo> GetAuditSectionScoringInfoDataFromLocal(int auditId, int sectionId)
        {
            try
            {
                // Uses the same audit and section key as the loader; null is returned when nothing
                // is stored for that pair or reading fails.
                var auditInitialInfo = await LocalDatabaseService.Instance.AuditSectionScoringInfoTable.FirstOrDefaultAsync(x => x.AuditId == auditId && x.SectionId == sectionId);
                if (auditInitialInfo != null)
                {
                    return JsonConvert.DeserializeObject<AuditSectionScoringInfo>(auditInitialInfo.JsonString);
                }
            }
            catch (Exception ex)
            {
                LoggingManager.Error(ex);
            }
            return null;
        }

        #endregion
    }
}
