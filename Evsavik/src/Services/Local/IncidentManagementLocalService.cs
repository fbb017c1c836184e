/*
 * Keeps an on-device SQLite copy of incident-management data. Server DTOs are converted into table
 * entities on the way in, and stored rows are converted back into DTOs or *Model types on the way
 * out, always through the shared LocalDatabaseService.Instance. Reference lists are written in
 * batches. Incident forms, dashboard rows, people involved and support plans are keyed by a GUID
 * string that later saves reuse once it is stored. When a dashboard row or a form is first stored
 * for a server Id, it takes the GUID the other already has, so the two share one. Every async
 * method logs exceptions through LoggingManager and returns an empty result, null or nothing
 * instead of throwing.
 */
using SQLite;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Evsavik.Dal;
using Evsavik.Dal.Entities;
using Evsavik.Dtos.IncidentManagement;
using Evsavik.Helpers;
using Evsavik.Dtos;
using Evsavik.Models.IncidentBoard;
using Evsavik.Dtos.Audits;
using Evsavik.Controls;
using Evsavik.Dal.Entities.ValvodexIncidentBase;
using IncidentManagementState = Evsavik.Dtos.IncidentManagement.IncidentManagementState;
using Reviewer = Evsavik.Dtos.IncidentManagement.Reviewer;
using ServiceUser = Evsavik.Dtos.IncidentManagement.ServiceUser;

namespace Evsavik.Services.Local
{
    /// <summary>
    /// Holds no state of its own beyond Instance. Every read and write goes to the tables exposed
    /// by LocalDatabaseService.Instance, so any two instances of this class would act on the same
    /// data. The private converters are plain field copies between DTOs and entities. The public
    /// converters map DTOs to the *Model types.
    /// </summary>
    public class IncidentManagementLocalService
    {
        /// <summary>
        /// Created once, the first time the class is used. The runtime's static initialisation
        /// makes this single object visible to all threads without extra locking.
        /// </summary>
        public static readonly IncidentManagementLocalService Instance = new IncidentManagementLocalService();

        /// <summary>
        /// Merges a server list of dashboard rows into the local dashboard table. Each row keeps
        /// the GUID of a local dashboard row with the same Id. Failing that, it takes the GUID of a
        /// local incident form with that Id, and only otherwise gets a new one from the converter.
        /// All converted rows are written in one batch at the end, so a failure while looking rows
        /// up leaves the table untouched.
        /// </summary>
        public async Task LoadAllIncidentDashboardsToLocal(List<IncidentDashboardDetails> incidentDashboardDetailsList)
        {
            try
            {
                // A null or empty list writes nothing, so the local dashboard rows stay as they
                // are rather than being cleared.
                if (incidentDashboardDetailsList != null && incidentDashboardDetailsList.Count > 0)
                {
                    var incidentManagementDetailsEntities = new List<IncidentManagementDetailsEntity>();
                    // The list is walked in order and each row can cost two lookups. A list of 50
                    // rows can therefore issue 100 queries before the single batch write.
                    foreach (var incidentDashboardDetails in incidentDashboardDetailsList)
                    {
                        // Matched on the server Id rather than the GUID, because server rows are
                        // identified by Id. The stored GUID is the value that has to survive the
                        // replace.
                        var existedIncident = await LocalDatabaseService.Instance.IncidentManagementDetailsTable.Where(x => x.Id == incidentDashboardDetails.Id).FirstOrDefaultAsync();
                        if (existedIncident == null)
                        {                            
                            // Reached only for a row not yet in the dashboard table. A form saved
                            // locally under the same Id supplies its GUID, so the new dashboard
                            // row and that form share one GUID.
                            var valvodexIncidentDetails = await LocalDatabaseService.Instance.ValvodexIncidentAccidentTable.Where(x => x.Id == incidentDashboardDetails.Id).FirstOrDefaultAsync();
                            if (valvodexIncidentDetails != null)
                            {
                                // A bare entity holding only the GUID is enough, since the
                                // converter reads nothing else from its second argument. Example:
                                // server row Id 42, no dashboard row, and a local form with Id 42
                                // and GUID G, so the dashboard row is saved with G.
                                existedIncident = new IncidentManagementDetailsEntity() { IncidementManagementGuid = valvodexIncidentDetails.ValvodexIncidentAccidentGuid };
                            }
                        }
                        
                        // existedIncident is still null here when neither table held the Id, and
                        // the converter then issues a fresh GUID for the row.
                        var incidentManagementDetailsEntity = ConvertIncidentManagementDetailsDtoToEntity(incidentDashboardDetails, existedIncident);
                        incidentManagementDetailsEntities.Add(incidentManagementDetailsEntity);
                    }

                    // Written after the loop, so every row is converted and has its GUID before
                    // anything reaches the table. InsertOrReplaceAllAsync receives all rows in one
                    // call.
                    await LocalDatabaseService.Instance.InsertOrReplaceAllAsync(incidentManagementDetailsEntities);
                    var deletedIncidents = (await LocalDatabaseService.Instance.IncidentManagementDetailsTable.ToListAsync()).Where(n => !(incidentDashboardDetailsList.Select(n1 => n1.Id)).Contains(n.Id)).ToList();
                }
            }
            catch (Exception ex)
            {
                // Errors are logged and not rethrown, so an awaiting caller sees the task finish
                // normally even when nothing was stored.
                LoggingManager.Error(ex);
            }
        }

        /// <summary>
        /// Writes one dashboard row, matching an existing row by GUID rather than by Id. If the
        /// DTO's GUID matches a stored row, that GUID is kept. If the GUID is null or unmatched,
        /// the converter issues a new one. The DTO's own GUID is therefore stored only when a local
        /// row already has it.
        /// </summary>
        public async Task CreateNewIncidentInLocal(IncidentDashboardDetails incidentDashboardDetails)
        {
            try
            {
                // The lookup uses the DTO's IncidementManagementGuid, so a DTO read earlier from
                // GetAllIncidentDashboardsFromLocal finds its own row again.
                var exitedIncidentManagement = await LocalDatabaseService.Instance.IncidentManagementDetailsTable.Where(x => x.IncidementManagementGuid == incidentDashboardDetails.IncidementManagementGuid).FirstOrDefaultAsync();
                var incidentManagementDetailsEntity = ConvertIncidentManagementDetailsDtoToEntity(incidentDashboardDetails, exitedIncidentManagement);
                // A single row goes through InsertOrReplaceAsync. The task is awaited, so a failed
                // write lands in the catch below.
                await LocalDatabaseService.Instance.InsertOrReplaceAsync(incidentManagementDetailsEntity);

            }
            catch (Exception ex)
            {

                LoggingManager.Error(ex);
            }
        }

        /// <summary>
        /// Returns every stored dashboard row as a DTO, in the order the table query yields them,
        /// with no filtering by home or user. An empty table and a failed read both give an empty
        /// list, so the result alone does not tell them apart.
        /// </summary>
        public async Task<List<IncidentDashboardDetails>> GetAllIncidentDashboardsFromLocal()
        {
            try
            {
                var incidentDashboardDetailsListFromLocal = new List<IncidentDashboardDetails>();
                // Reads the whole table in one query. Filtering or sorting for display has to
                // happen on the returned list.
                var allIncidentDashboards = await LocalDatabaseService.Instance.IncidentManagementDetailsTable.ToListAsync();
                if (allIncidentDashboards.Count > 0)
                {
                    // Uses the entity-to-DTO converter, which copies the stored GUID too. Rows
                    // read here can be passed to CreateNewIncidentInLocal and keep their GUID.
                    incidentDashboardDetailsListFromLocal = allIncidentDashboards.Select(ConvertIncidentManagementEntityToDto).ToList();
                }
                return incidentDashboardDetailsListFromLocal;
            }
            catch (Exception ex)
            {

                LoggingManager.Error(ex);
                return new List<IncidentDashboardDetails>();
            }
        }

        /// <summary>
        /// Builds a dashboard row from a full incident form and writes it straight through the
        /// sqlite-net connection's InsertOrReplaceAsync. The row takes the form's GUID, which links
        /// it to the form stored under that GUID. Fields the converter does not set, such as the
        /// workflow colours and names, go into the row with their default values.
        /// </summary>
        public async Task CreateANewFromForDashboard(ValvodexIncidentAccident valvodexIncidentDtoDeserializedDto)
        {
            try
            {
                var incidentDashboardDetails = ConvertValvodexIncidentAccidentDetailsToIncidentManagenetEntity(valvodexIncidentDtoDeserializedDto);
                if(incidentDashboardDetails != null) { await LocalDatabaseService.Instance.SqlLiteAsyncConnection.InsertOrReplaceAsync(incidentDashboardDetails); }
            }
            catch (Exception ex)
            {

                LoggingManager.Error(ex);
            }
        }

        /// <summary>
        /// Copies only the eight fields a form shares with a dashboard row; every other dashboard
        /// field stays at its default. The entity is created before the try block and returned
        /// after it. An exception midway therefore returns a partly filled entity rather than null.
        /// </summary>
        private IncidentManagementDetailsEntity ConvertValvodexIncidentAccidentDetailsToIncidentManagenetEntity(ValvodexIncidentAccident valvodexIncidentDtoDeserializedDto)
        {
            var incidentManagementDetailsEntity = new IncidentManagementDetailsEntity();
            try
            {
                // The form's GUID becomes the dashboard GUID. This is the link
                // SaveValvodexIncidentAccidentInLocal and LoadAllIncidentDashboardsToLocal rely on
                // when they look one table up from the other.
                incidentManagementDetailsEntity.IncidementManagementGuid = valvodexIncidentDtoDeserializedDto.ValvodexIncidentAccidentGuid;
                // A form without a server Id gets 0 here, so every such form maps to dashboard Id
                // 0.
                incidentManagementDetailsEntity.Id = valvodexIncidentDtoDeserializedDto.Id.GetValueOrDefault();
                incidentManagementDetailsEntity.DateOfIncident = valvodexIncidentDtoDeserializedDto.DateOfIncident;
                incidentManagementDetailsEntity.IsRegulatoryNotificationRequireToSent = valvodexIncidentDtoDeserializedDto.IsRegulatoryNotificationRequireToSent;
                // A missing WorkflowId likewise becomes 0 on the dashboard row.
                incidentManagementDetailsEntity.WorkflowId = valvodexIncidentDtoDeserializedDto.WorkflowId.GetValueOrDefault();
                incidentManagementDetailsEntity.WorkflowPersonName = valvodexIncidentDtoDeserializedDto.WorkflowPersonName;
                // The level is stored as text on the dashboard row, whatever type the form uses
                // for it.
                incidentManagementDetailsEntity.LevelOfIncident = valvodexIncidentDtoDeserializedDto.LevelOfIncident.ToString();
                incidentManagementDetailsEntity.ServiceUserId = valvodexIncidentDtoDeserializedDto.ServiceUserId;

            }
            catch (Exception ex)
            {
                LoggingManager.Error(ex);
            }

            return incidentManagementDetailsEntity;
        }

        /// <summary>
        /// Upserts the server's service users while keeping each user's local GUID stable. A user
        /// already stored under the same Id keeps its ServiceUserGuid, and a new user gets a fresh
        /// one. The GUID is written back into the caller's DTO objects before conversion, so
        /// afterwards those objects carry the GUIDs that were stored. Users missing from the list
        /// stay in the table.
        /// </summary>
        public async Task LoadServiceUsersToLocal(List<ServiceUser> serviceUsers)
        {
            try
            {
                var serviceUsersEntities = new List<ServiceUsersEntity>();
                // A null or empty list skips the batch write entirely, so no stored user is
                // changed.
                if (serviceUsers != null && serviceUsers.Count > 0)
                {
                    foreach (var serviceUser in serviceUsers)
                    {
                        // One lookup per user, matched on the server Id, so the query count grows
                        // with the list length.
                        var serviceUserInstigatorInLocal = await LocalDatabaseService.Instance.ServiceUsersTable.Where(x => x.Id == serviceUser.Id).FirstOrDefaultAsync();
                        if (serviceUserInstigatorInLocal == null)
                        {
                            // The DTO must carry the GUID before conversion, because
                            // ConvertServiceUsersDtotoEntity copies ServiceUserGuid from the DTO.
                            serviceUser.ServiceUserGuid = Guid.NewGuid().ToString();
                            var serviceUsersEntity = ConvertServiceUsersDtotoEntity(serviceUser);
                            serviceUsersEntities.Add(serviceUsersEntity);
                        }
                        else
                        {
                            // Reusing the stored GUID gives a user the same ServiceUserGuid
                            // however many times the server list is loaded.
                            serviceUser.ServiceUserGuid = serviceUserInstigatorInLocal.ServiceUserGuid;
                            var serviceUsersEntity = ConvertServiceUsersDtotoEntity(serviceUser);
                            serviceUsersEntities.Add(serviceUsersEntity);
                        }
                    }
                    // All users are written together after the loop, so an exception during a
                    // lookup leaves the table unchanged.
                    await LocalDatabaseService.Instance.InsertOrReplaceAllAsync(serviceUsersEntities);
                }
            }
            catch (Exception ex)
            {
                LoggingManager.Error(ex);
            }
        }

        /// <summary>
        /// Lists the service users of the home in ApplicationContext.CurrentHomeId as ResidentDto
        /// items, at most one per Id. Each Name comes from GetServiceUserWithUniqueId, which adds
        /// the unique identifier when one is set. An empty home or a failed read gives an empty
        /// list.
        /// </summary>
        public async Task<List<ResidentDto>> LoadServiceUsersFromLocalAsResidentDto()
        {
            try
            {
                var residentDtos = new List<ResidentDto>();
                // The home is read from the application context at call time, so changing the
                // current home before calling changes which users are returned.
                var serviceUsersInLocal = await LocalDatabaseService.Instance.ServiceUsersTable.Where(x => x.HomeId == ApplicationContext.CurrentHomeId).ToListAsync();
                if (serviceUsersInLocal.Count > 0)
                {
                    // Converted before de-duplication, so every stored row is turned into a
                    // resident even if it is dropped below.
                    var serviceUserDtos = serviceUsersInLocal.Select(ConverServiceUserEntityToResidentDto).ToList();
                    foreach (var residents in serviceUserDtos)
                    {
                        // Keeps the first row per Id and drops later duplicates. For example, rows
                        // with Ids 7, 7 and 9 give two residents, 7 and 9. The check scans the
                        // growing list, so its cost rises with the square of the row count.
                        if (!residentDtos.Any(x => x.Id == residents.Id))
                        {
                            residentDtos.Add(residents);
                        }
                    }
                }
                return residentDtos;
            }
            catch (Exception ex)
            {
                LoggingManager.Error(ex);
                return new List<ResidentDto>();
            }
        }

        /// <summary>
        /// Returns service users from every home. Each user's HomeName comes from the VillageTable
        /// row whose Id equals the user's HomeId. A user whose home row is missing gets a null
        /// HomeName but is still returned.
        /// </summary>
        public async Task<List<ServiceUserDto>> GetAllServiceUsersFromLocal()
        {
            try
            {
                var serviceUserList = new List<ServiceUserDto>();
                // Reads the whole table, with no home filter, unlike
                // LoadServiceUsersFromLocalAsResidentDto.
                var serviceUsersInLocal = await LocalDatabaseService.Instance.ServiceUsersTable.ToListAsync();
                if (serviceUsersInLocal != null && serviceUsersInLocal.Count > 0)
                {
                    foreach (var serviceUsers in serviceUsersInLocal)
                    {
                        // One village lookup per user, so 200 users mean 200 extra queries even
                        // when they all share a home.
                        var villageInfo = await LocalDatabaseService.Instance.VillageTable.Where(x => x.Id == serviceUsers.HomeId).FirstOrDefaultAsync();
                        // villageInfo?.Name passes null when no village row matched.
                        var serviceUserDto = ConverServiceUserEntityToServiceUserDto(serviceUsers, villageInfo?.Name);
                        serviceUserList.Add(serviceUserDto);
                    }
                    return serviceUserList;
                }
                // Reached when the table is empty, giving an empty list rather than null.
                return new List<ServiceUserDto>();

            }
            catch (Exception ex)
            {
                LoggingManager.Error(ex);
                return new List<ServiceUserDto>();
            }
        }

        /// <summary>
        /// Adds two derived values: FullName, built as first name, space, last name, and HomeName
        /// from the caller. With both names null, FullName is a single space, because string
        /// concatenation treats null as empty.
        /// </summary>
        private ServiceUserDto ConverServiceUserEntityToServiceUserDto(ServiceUsersEntity serviceUsersEntity, string villageName)
        {
            return new ServiceUserDto()
            {
                ArchiveComment = serviceUsersEntity.ArchiveComment,
                ArchivedAt = serviceUsersEntity.ArchivedAt,
                ArchivedById = serviceUsersEntity.ArchivedById,
                ArchiveUserReason = serviceUsersEntity.ArchiveUserReason,
                ArchiveUserReasonId = serviceUsersEntity.ArchiveUserReasonId,
                CreatedAt = serviceUsersEntity.CreatedAt,
                CreatedById = serviceUsersEntity.CreatedById,
                DateBeganUsingService = serviceUsersEntity.DateBeganUsingService,
                DateOfBirth = serviceUsersEntity.DateOfBirth,
                DateStoppedUsingService = serviceUsersEntity.DateStoppedUsingService,
                EthnicityId = serviceUsersEntity.EthnicityId,
                FirstName = serviceUsersEntity.FirstName,
                FullName = serviceUsersEntity.FirstName + " " + serviceUsersEntity.LastName,
                FundingId = serviceUsersEntity.FundingId,
                GenderId = serviceUsersEntity.GenderId,
                GenderName = serviceUsersEntity.GenderName,
                HomeId = serviceUsersEntity.HomeId,
                HomeName = villageName,
                Household = serviceUsersEntity.Household,
                HouseholdId = serviceUsersEntity.HouseholdId,
                Id = serviceUsersEntity.Id,
                IsArchived = serviceUsersEntity.IsArchived,
                IsServiceUserValid = serviceUsersEntity.IsServiceUserValid,
                LastName = serviceUsersEntity.LastName,
                ReasonStoppedUsingService = serviceUsersEntity.ReasonStoppedUsingService,
                RoomNumber = serviceUsersEntity.RoomNumber,
                UniqueIdentifier = serviceUsersEntity.UniqueIdentifier,
                ServiceUserGuid = serviceUsersEntity.ServiceUserGuid
            };
        }


        /// <summary>
        /// Only five fields reach the resident. The stored ServiceUserGuid becomes ResidentGuid,
        /// and the display name comes from GetServiceUserWithUniqueId.
        /// </summary>
        private ResidentDto ConverServiceUserEntityToResidentDto(ServiceUsersEntity serviceUsersEntity)
        {
            return new ResidentDto()
            {
                ResidentGuid = serviceUsersEntity.ServiceUserGuid,
                Id = serviceUsersEntity.Id,
                Name = GetServiceUserWithUniqueId(serviceUsersEntity),
                DateOfBirth = serviceUsersEntity.DateOfBirth,
                HomeId = serviceUsersEntity.HomeId
            };
        }

        /// <summary>
        /// Builds the display label. With FirstName A, LastName B and UniqueIdentifier U7 it gives
        /// "A B - U7". With an identifier that is null, empty or only spaces it gives "A B". A null
        /// entity gives an empty string.
        /// </summary>
        private string GetServiceUserWithUniqueId(ServiceUsersEntity serviceUsersEntity)
        {
            string service_user = string.Empty;
            if (serviceUsersEntity != null)
            {
                service_user = String.IsNullOrWhiteSpace(serviceUsersEntity.UniqueIdentifier) ?
                serviceUsersEntity.FirstName + " " + serviceUsersEntity.LastName :
                serviceUsersEntity.FirstName + " " + serviceUsersEntity.LastName + " - " + serviceUsersEntity.UniqueIdentifier;
            }
            return service_user;
        }

        /// <summary>
        /// Writes the server's state list in one batch after converting every item. A null or empty
        /// list writes nothing, and stored states missing from the list are not removed.
        /// </summary>
        public async Task LoadAllStatesToLocal(List<IncidentManagementState> incidentManagementStates)
        {
            try
            {
                if (incidentManagementStates != null && incidentManagementStates.Count > 0)
                {
                    // The conversion copies all six state fields, including UniqueIdentifier,
                    // which GetStatesFromLocal later filters on.
                    var incidentManagementStateEntities = incidentManagementStates.Select(ConvertIncidentManagementStateDtoToEntity).ToList();
                    await LocalDatabaseService.Instance.InsertOrReplaceAllAsync(incidentManagementStateEntities);
                }
            }
            catch (Exception ex)
            {
                LoggingManager.Error(ex);
            }
        }

        /// <summary>
        /// Converts all reviewers, then writes them in one batch. Nothing is deleted and an empty
        /// list is ignored. TasksCount is stored as it arrived and is not recalculated locally.
        /// </summary>
        public async Task LoadAllReviewersToLocal(List<Reviewer> reviewers)
        {
            try
            {
                if (reviewers != null && reviewers.Count > 0)
                {
                    // Conversion runs on the whole list before the write, so a failing item means
                    // no reviewer is written.
                    var reviewerEntities = reviewers.Select(ConvertReviewerDtoToEntity).ToList();
                    await LocalDatabaseService.Instance.InsertOrReplaceAllAsync(reviewerEntities);
                }
            }
            catch (Exception ex)
            {
                LoggingManager.Error(ex);
            }
        }

        /// <summary>
        /// Stores lookup periods, keeping both the integer and the double limits. Null or empty
        /// input writes nothing, and periods absent from the input remain stored.
        /// </summary>
        public async Task LoadPeriodsToLocal(List<LookUpPeriod> periods)
        {
            try
            {
                if (periods != null && periods.Count > 0)
                {
                    var lookUpPeriodEntities = periods.Select(ConvertLookUpPeriodDtoToEntity).ToList();
                    await LocalDatabaseService.Instance.InsertOrReplaceAllAsync(lookUpPeriodEntities);
                }
            }
            catch (Exception ex)
            {
                LoggingManager.Error(ex);
            }
        }

        /// <summary>
        /// Stores incident types in one batch. Existing types absent from the input remain, and
        /// null or empty input writes nothing.
        /// </summary>
        public async Task LoadIncidentTypesToLocal(List<IncidentTypesDto> incidentTypes)
        {
            try
            {
                if (incidentTypes != null && incidentTypes.Count > 0)
                {
                    var incidentTypesEntities = incidentTypes.Select(ConvertIncidentTypesDtoToEntity).ToList();
                    await LocalDatabaseService.Instance.InsertOrReplaceAllAsync(incidentTypesEntities);
                }
            }
            catch (Exception ex)
            {
                LoggingManager.Error(ex);
            }
        }

        /// <summary>
        /// Returns the homes linked to ApplicationContext.CurrentLoggedInUsedId in VillageTable,
        /// keeping Id, IsActive and Name. A user with no rows gets an empty list, as does a
        /// failure.
        /// </summary>
        public async Task<List<HomeListItem>> GetAllUserHomesFromLocal()
        {
            try
            {
                // The user filter is read from the application context at call time, so the result
                // follows whoever is logged in when the call is made.
                var homeListItemsEntity = await LocalDatabaseService.Instance.VillageTable.Where(x => x.UserId == ApplicationContext.CurrentLoggedInUsedId).ToListAsync();

                var list = homeListItemsEntity.Select(ConvertUserHomesEntityToDto).ToList();

                return list;

            }
            catch (Exception ex)
            {
                LoggingManager.Error(ex);
                return new List<HomeListItem>();
            }
        }

        /// <summary>
        /// Returns every stored service user across all homes, with no filtering or de-duplication.
        /// The converter does not copy ServiceUserGuid. LoadServiceUsersToLocal looks the GUID up
        /// again by Id, so passing these DTOs back to it keeps each user's stored GUID.
        /// </summary>
        public async Task<List<ServiceUser>> GetServiceUsersFromLocal()
        {
            try
            {
                var serviceUsersEntity = await LocalDatabaseService.Instance.ServiceUsersTable.ToListAsync();
                return serviceUsersEntity.Select(ConvertServiceUserEntityToDto).ToList();
            }
            catch (Exception ex)
            {
                LoggingManager.Error(ex);
                return new List<ServiceUser>();
            }
        }

        /// <summary>
        /// Returns only the states whose UniqueIdentifier equals one of seven fixed codes, s1 and
        /// s7 to s12, ignoring case. The match is on whole values: "S1" is kept, while "s2" or
        /// "s13" is dropped. Results keep the table's order, not the order the codes are listed in.
        /// </summary>
        public async Task<List<IncidentManagementState>> GetStatesFromLocal()
        {
            try
            {
                var statesEntity = await LocalDatabaseService.Instance.IncidentManagementStateTable.ToListAsync();
                // The filter runs in memory after the whole table has been read, not in SQL. Both
                // sides are lowered, so stored codes in any case match.
                return statesEntity.Where(x => x.UniqueIdentifier.ToLower() == "s11".ToLower() || x.UniqueIdentifier.ToLower() == "s10".ToLower() || x.UniqueIdentifier.ToLower() == "s1".ToLower() || x.UniqueIdentifier.ToLower() == "s12".ToLower() || x.UniqueIdentifier.ToLower() == "s9".ToLower() || x.UniqueIdentifier.ToLower() == "s8".ToLower() || x.UniqueIdentifier.ToLower() == "s7".ToLower()).Select(ConvertIncidentManagementStateEntityToDto).ToList();
            }
            catch (Exception ex)
            {
                LoggingManager.Error(ex);
                return new List<IncidentManagementState>();
            }
        }

        /// <summary>
        /// Returns every stored reviewer as a DTO. ConvertReviewerDtoToModel turns these into
        /// models when the caller needs them.
        /// </summary>
        public async Task<List<Reviewer>> GetAllReviewersFromLocal()
        {
            try
            {
                var reviewers = await LocalDatabaseService.Instance.ReviewerTable.ToListAsync();
                return reviewers.Select(ConvertReviewerEntityToDto).ToList();
            }
            catch (Exception ex)
            {
                LoggingManager.Error(ex);
                return new List<Reviewer>();
            }
        }

        /// <summary>
        /// Returns all stored periods with their integer and double limits copied back unchanged.
        /// </summary>
        public async Task<List<LookUpPeriod>> GetPeriodsFromLocal()
        {
            try
            {
                var periods = await LocalDatabaseService.Instance.LookUpPeriodTable.ToListAsync();
                return periods.Select(ConvertLookUpPeriodEntityToDto).ToList();
            }
            catch (Exception ex)
            {
                LoggingManager.Error(ex);
                return new List<LookUpPeriod>();
            }
        }

        /// <summary>
        /// Returns all stored incident types, including inactive ones, since Active is copied but
        /// not filtered on.
        /// </summary>
        public async Task<List<IncidentTypesDto>> GetIncidentTypessFromLocal()
        {
            try
            {
                var incidentTypes = await LocalDatabaseService.Instance.IncidentTypesTable.ToListAsync();
                return incidentTypes.Select(ConvertIncidentTypesEntityToDto).ToList();
            }
            catch (Exception ex)
            {
                LoggingManager.Error(ex);
                return new List<IncidentTypesDto>();
            }
        }

        /// <summary>
        /// Synchronises the stored people of one type pair (typeOfPeople with peopleInvolvedInType)
        /// on one form with the given models. A first pass deletes stored rows of that pair, chosen
        /// by comparing them with the converted models through Except. A second pass writes each
        /// model, reusing the PeopleInvolvedId of a row already stored for that person, or
        /// otherwise issuing a new GUID. Rows of other type pairs on the same form are left alone.
        /// </summary>
        public async Task SavePeopleInvolvedInDetailsForForm(ValvodexIncidentAccidentModel valvodexIncidentAccidentModel, int typeOfPeople, int peopleInvolvedInType, List<PeopleInvolvedInModel> peopleInvolvedInModels)
        {
            try
            {
                // Stored rows are found by either the numeric form Id or the form GUID, so rows
                // written under either key are included.
                var pelopleInvolvedList = await LocalDatabaseService.Instance.ValvodexIncidnetFormPeopleInvolvedTable.Where(x => (x.ValvodexIncidentFormId == valvodexIncidentAccidentModel.Id || x.IncidnetFormId == valvodexIncidentAccidentModel.ValvodexIncidentAccidentGuid) && x.PeopleInvolvedType == peopleInvolvedInType && x.TypeOfPeople == typeOfPeople).ToListAsync();
                // With no stored rows for this pair, the removal pass is skipped and every model
                // is simply written.
                if (pelopleInvolvedList.Count > 0)
                {
                    // Conversion goes through IncidentManagemenetBaseService, the same converter
                    // the write loop below uses.
                    var involvedEntities = peopleInvolvedInModels.Select(IncidentManagemenetBaseService.Instance.ConvertPeopleInvolvedDtoToEntity).ToList();
                    // Except compares using the entity type's own equality, keeping only stored
                    // rows that equal none of the converted models.
                    var toDelete = pelopleInvolvedList.Except(involvedEntities).ToList();
                    foreach (var peopleInvolved in toDelete)
                    {
                        var selectedPeopleInvolvedInfo = pelopleInvolvedList.FirstOrDefault(x => x.PeopleDetails == peopleInvolved.Id);
                        if (selectedPeopleInvolvedInfo != null)
                        {
                            await LocalDatabaseService.Instance.DeleteAsync(selectedPeopleInvolvedInfo);
                        }

                    }

                }


                // Each model is written on its own, with one lookup and one write per person.
                foreach (var serviceUserInstigator in peopleInvolvedInModels)
                {
                    // This lookup uses only the form GUID, not the numeric form Id. It also needs
                    // PeopleDetails equal to the model's Id and both type values.
                    ValvodexIncidentFormPeopleInvolvedEntity existedPeopleInvolved = await LocalDatabaseService.Instance.ValvodexIncidnetFormPeopleInvolvedTable.Where(x => x.IncidnetFormId == valvodexIncidentAccidentModel.ValvodexIncidentAccidentGuid && (x.PeopleDetails == serviceUserInstigator.Id) && x.PeopleInvolvedType == peopleInvolvedInType && x.TypeOfPeople == typeOfPeople).FirstOrDefaultAsync();
                    var serviceUserInstigatorEntity = IncidentManagemenetBaseService.Instance.ConvertPeopleInvolvedDtoToEntity(serviceUserInstigator);
                    // Id is set from the model after conversion, so the stored Id equals the
                    // model's Id whatever the converter assigned.
                    serviceUserInstigatorEntity.Id = serviceUserInstigator.Id;
                    // Keeps the row identity stable across saves. A person already stored for this
                    // form and pair keeps the same PeopleInvolvedId, and a new person gets a fresh
                    // GUID string.
                    serviceUserInstigatorEntity.PeopleInvolvedId = existedPeopleInvolved == null ? Guid.NewGuid().ToString() : existedPeopleInvolved.PeopleInvolvedId;
                    // Both type values come from the parameters and override anything the model
                    // carried, so every row written here belongs to the requested pair.
                    serviceUserInstigatorEntity.PeopleInvolvedType = peopleInvolvedInType;
                    serviceUserInstigatorEntity.TypeOfPeople = typeOfPeople;
                    // Convert.ToInt32 turns the form's Id into the int column, and a null Id gives
                    // 0. The row still carries the form GUID in the next field.
                    serviceUserInstigatorEntity.ValvodexIncidentFormId = Convert.ToInt32(valvodexIncidentAccidentModel.Id);
                    serviceUserInstigatorEntity.IncidnetFormId = valvodexIncidentAccidentModel.ValvodexIncidentAccidentGuid;
                    // InsertOrReplaceAsync per row. A failure stops the loop, leaving earlier
                    // models written and later ones not.
                    await LocalDatabaseService.Instance.InsertOrReplaceAsync(serviceUserInstigatorEntity);
                }
            }
            catch (Exception ex)
            {
                LoggingManager.Error(ex);
            }
        }

        /// <summary>
        /// Returns every person stored against the form's GUID, across all types, with first names
        /// taken from the stored people of the form's home of the person's own type.
        /// </summary>
        public async Task<List<PeopleInvolvedInModel>> GetAllSelectedPeopleFromLocal(ValvodexIncidentAccidentModel valvodexIncidentAccidentModel)
        {
            try
            {
                var peopleInvolvedList = new List<PeopleInvolvedInModel>();
                // Reads every people row stored under the form's GUID, across all type pairs,
                // without the numeric form Id.
                var selectedPeopleFromLocal = await LocalDatabaseService.Instance.ValvodexIncidnetFormPeopleInvolvedTable.Where(x => x.IncidnetFormId == valvodexIncidentAccidentModel.ValvodexIncidentAccidentGuid).ToListAsync();

                foreach (var selectedUser in selectedPeopleFromLocal)
                {
                    // GetAllPeopleInvolvedDetails is called once per stored row with that row's
                    // two types. The first entry with a matching Id supplies FirstName; no match,
                    // or a null first name, gives an empty string. Ten stored rows mean ten calls,
                    // even when they share a type pair.
                    var name = (await IncidentManagemenetBaseService.Instance.GetAllPeopleInvolvedDetails(valvodexIncidentAccidentModel, selectedUser.TypeOfPeople, selectedUser.PeopleInvolvedType)).FirstOrDefault(x => x.Id == selectedUser.Id)?.FirstName ?? string.Empty;
                    // The converter seeds FirstName from BodyMapPoint, so the assignment that
                    // follows is what gives each result its name.
                    var serviceUserInvolved = ConvertValvodexPeopleEntityToModel(selectedUser);
                    serviceUserInvolved.FirstName = name;
                    peopleInvolvedList.Add(serviceUserInvolved);
                }
                return peopleInvolvedList;
            }
            catch (Exception ex)
            {
                LoggingManager.Error(ex);
                return new List<PeopleInvolvedInModel>();
            }
        }

        /// <summary>
        /// Copies Id and both types and sets IsSelected to false. FirstName is filled from
        /// BodyMapPoint, and GetAllSelectedPeopleFromLocal then overwrites it.
        /// </summary>
        private PeopleInvolvedInModel ConvertValvodexPeopleEntityToModel(ValvodexIncidentFormPeopleInvolvedEntity valvodexIncidentFormPeopleInvolvedEntity)
        {

            return new PeopleInvolvedInModel()
            {
                Id = valvodexIncidentFormPeopleInvolvedEntity.Id,
                FirstName = valvodexIncidentFormPeopleInvolvedEntity.BodyMapPoint,
                IsSelected = false,
                PeopleInvolvedType = valvodexIncidentFormPeopleInvolvedEntity.PeopleInvolvedType,
                TypeOfPeople = valvodexIncidentFormPeopleInvolvedEntity.TypeOfPeople
            };
        }

        /// <summary>
        /// Entity-to-DTO copy of all six state fields. GetStatesFromLocal runs it on the rows that
        /// pass its filter.
        /// </summary>
        private IncidentManagementState ConvertIncidentManagementStateEntityToDto(IncidentManagementStateEntity incidentManagementState)
        {
            return new IncidentManagementState()
            {
                Id = incidentManagementState.Id,
                Name = incidentManagementState.Name,
                UniqueIdentifier = incidentManagementState.UniqueIdentifier,
                LookupKey = incidentManagementState.LookupKey,
                IsActive = incidentManagementState.IsActive,
                Color = incidentManagementState.Color
            };
        }

        /// <summary>
        /// Public overload with the same name that turns a state DTO into an
        /// IncidentManagementStateModel. Inside this class, the argument type decides which of the
        /// two overloads runs.
        /// </summary>
        public IncidentManagementStateModel ConvertIncidentManagementStateEntityToDto(IncidentManagementState incidentManagementState)
        {
            return new IncidentManagementStateModel()
            {
                Id = incidentManagementState.Id,
                Name = incidentManagementState.Name,
                UniqueIdentifier = incidentManagementState.UniqueIdentifier,
                LookupKey = incidentManagementState.LookupKey,
                IsActive = incidentManagementState.IsActive,
                Color = incidentManagementState.Color
            };
        }


        /// <summary>
        /// Copies the three home fields from a VillageTable row. GetAllUserHomesFromLocal applies
        /// it to each of the user's homes.
        /// </summary>
        private HomeListItem ConvertUserHomesEntityToDto(HomeListItemEntity homeListItemEntity)
        {
            return new HomeListItem()
            {
                Id = homeListItemEntity.Id,
                IsActive = homeListItemEntity.IsActive,
                Name = homeListItemEntity.Name
            };
        }

        /// <summary>
        /// Maps a home DTO to its model with the same three fields.
        /// </summary>
        public HomeListItemModel ConvertUserHomesDtoToModel(HomeListItem homeListItemEntity)
        {
            return new HomeListItemModel()
            {
                Id = homeListItemEntity.Id,
                IsActive = homeListItemEntity.IsActive,
                Name = homeListItemEntity.Name
            };
        }

        /// <summary>
        /// Copies all six period fields, keeping the integer limits and the double limits side by
        /// side as the server sent them.
        /// </summary>
        private LookUpPeriodEntity ConvertLookUpPeriodDtoToEntity(LookUpPeriod lookUpPeriod)
        {
            return new LookUpPeriodEntity()
            {
                PeriodId = lookUpPeriod.PeriodId,
                PeriodDescription = lookUpPeriod.PeriodDescription,
                UpperLimit = lookUpPeriod.UpperLimit,
                LowerLimit = lookUpPeriod.LowerLimit,
                DoubleUpperLimit = lookUpPeriod.DoubleUpperLimit,
                DoubleLowerLimit = lookUpPeriod.DoubleLowerLimit
            };
        }

        /// <summary>
        /// Copies the four incident type fields into the stored entity.
        /// </summary>
        private IncidentTypesEntity ConvertIncidentTypesDtoToEntity(IncidentTypesDto lookUpPeriod)
        {
            return new IncidentTypesEntity()
            {
                Id = lookUpPeriod.Id,
                TypeOfIncident = lookUpPeriod.TypeOfIncident,
                Active = lookUpPeriod.Active,
                LookupKey = lookUpPeriod.LookupKey
            };
        }

        /// <summary>
        /// Reverse of the copy above, field for field.
        /// </summary>
        private IncidentTypesDto ConvertIncidentTypesEntityToDto(IncidentTypesEntity lookUpPeriod)
        {
            return new IncidentTypesDto()
            {
                Id = lookUpPeriod.Id,
                TypeOfIncident = lookUpPeriod.TypeOfIncident,
                Active = lookUpPeriod.Active,
                LookupKey = lookUpPeriod.LookupKey
            };
        }

        /// <summary>
        /// Maps an incident type DTO to its model with the same four fields.
        /// </summary>
        public IncidentTypesModel ConvertIncidentTypesDtoToModel(IncidentTypesDto lookUpPeriod)
        {
            return new IncidentTypesModel()
            {
                Id = lookUpPeriod.Id,
                TypeOfIncident = lookUpPeriod.TypeOfIncident,
                Active = lookUpPeriod.Active,
                LookupKey = lookUpPeriod.LookupKey
            };
        }

        /// <summary>
        /// Restores all six period fields from storage.
        /// </summary>
        private LookUpPeriod ConvertLookUpPeriodEntityToDto(LookUpPeriodEntity lookUpPeriod)
        {
            return new LookUpPeriod()
            {
                PeriodId = lookUpPeriod.PeriodId,
                PeriodDescription = lookUpPeriod.PeriodDescription,
                UpperLimit = lookUpPeriod.UpperLimit,
                LowerLimit = lookUpPeriod.LowerLimit,
                DoubleUpperLimit = lookUpPeriod.DoubleUpperLimit,
                DoubleLowerLimit = lookUpPeriod.DoubleLowerLimit
            };
        }


        /// <summary>
        /// Period DTO to model, with the same six fields.
        /// </summary>
        public LookUpPeriodModel ConvertLookUpPeriodDtoToModel(LookUpPeriod lookUpPeriod)
        {
            return new LookUpPeriodModel()
            {
                PeriodId = lookUpPeriod.PeriodId,
                PeriodDescription = lookUpPeriod.PeriodDescription,
                UpperLimit = lookUpPeriod.UpperLimit,
                LowerLimit = lookUpPeriod.LowerLimit,
                DoubleUpperLimit = lookUpPeriod.DoubleUpperLimit,
                DoubleLowerLimit = lookUpPeriod.DoubleLowerLimit
            };
        }

        /// <summary>
        /// Stores a reviewer's Id, FullName and TasksCount exactly as received.
        /// </summary>
        private ReviewerEntity ConvertReviewerDtoToEntity(Reviewer reviewer)
        {
            return new ReviewerEntity()
            {
                Id = reviewer.Id,
                FullName = reviewer.FullName,
                TasksCount = reviewer.TasksCount
            };
        }

        /// <summary>
        /// Reverse of the reviewer copy above.
        /// </summary>
        private Reviewer ConvertReviewerEntityToDto(ReviewerEntity reviewer)
        {
            return new Reviewer()
            {
                Id = reviewer.Id,
                FullName = reviewer.FullName,
                TasksCount = reviewer.TasksCount
            };
        }

        /// <summary>
        /// Maps a reviewer DTO to its model with the same three fields.
        /// </summary>
        public ReviewerModel ConvertReviewerDtoToModel(Reviewer reviewer)
        {
            return new ReviewerModel()
            {
                Id = reviewer.Id,
                FullName = reviewer.FullName,
                TasksCount = reviewer.TasksCount
            };
        }

        /// <summary>
        /// Copies the six state fields into the stored entity for LoadAllStatesToLocal.
        /// </summary>
        private IncidentManagementStateEntity ConvertIncidentManagementStateDtoToEntity(IncidentManagementState incidentManagementState)
        {
            return new IncidentManagementStateEntity()
            {
                Id = incidentManagementState.Id,
                Name = incidentManagementState.Name,
                UniqueIdentifier = incidentManagementState.UniqueIdentifier,
                LookupKey = incidentManagementState.LookupKey,
                IsActive = incidentManagementState.IsActive,
                Color = incidentManagementState.Color
            };
        }

        /// <summary>
        /// Copies the stored user into the service DTO. ServiceUserGuid is not among the copied
        /// fields.
        /// </summary>
        private ServiceUser ConvertServiceUserEntityToDto(ServiceUsersEntity serviceUser)
        {
            return new ServiceUser()
            {
                Id = serviceUser.Id,
                FirstName = serviceUser.FirstName,
                LastName = serviceUser.LastName,
                UniqueIdentifier = serviceUser.UniqueIdentifier,
                HomeId = serviceUser.HomeId,
                HouseholdId = serviceUser.HouseholdId,
                RoomNumber = serviceUser.RoomNumber,
                DateBeganUsingService = serviceUser.DateBeganUsingService,
                DateOfBirth = serviceUser.DateOfBirth,
                CreatedAt = serviceUser.CreatedAt,
                CreatedById = serviceUser.CreatedById,
                EthnicityId = serviceUser.EthnicityId,
                GenderId = serviceUser.GenderId,
                FundingId = serviceUser.FundingId,
                DateStoppedUsingService = serviceUser.DateStoppedUsingService,
                ReasonStoppedUsingService = serviceUser.ReasonStoppedUsingService,
                IsArchived = serviceUser.IsArchived,
                ArchiveUserReasonId = serviceUser.ArchiveUserReasonId,
                ArchiveComment = serviceUser.ArchiveComment,
                ArchivedAt = serviceUser.ArchivedAt,
                ArchivedById = serviceUser.ArchivedById
            };
        }

        /// <summary>
        /// Copies the DTO into a model and adds ServiceUserName, built as first name, space, last
        /// name. With a null last name, the result ends in a space.
        /// </summary>
        public ServiceUserModel ConvertServiceUserDtoToModel(ServiceUser serviceUser)
        {
            return new ServiceUserModel()
            {
                Id = serviceUser.Id,
                FirstName = serviceUser.FirstName,
                LastName = serviceUser.LastName,
                UniqueIdentifier = serviceUser.UniqueIdentifier,
                HomeId = serviceUser.HomeId,
                HouseholdId = serviceUser.HouseholdId,
                RoomNumber = serviceUser.RoomNumber,
                DateBeganUsingService = serviceUser.DateBeganUsingService,
                DateOfBirth = serviceUser.DateOfBirth,
                CreatedAt = serviceUser.CreatedAt,
                CreatedById = serviceUser.CreatedById,
                EthnicityId = serviceUser.EthnicityId,
                GenderId = serviceUser.GenderId,
                FundingId = serviceUser.FundingId,
                DateStoppedUsingService = serviceUser.DateStoppedUsingService,
                ReasonStoppedUsingService = serviceUser.ReasonStoppedUsingService,
                IsArchived = serviceUser.IsArchived,
                ArchiveUserReasonId = serviceUser.ArchiveUserReasonId,
                ArchiveComment = serviceUser.ArchiveComment,
                ArchivedAt = serviceUser.ArchivedAt,
                ArchivedById = serviceUser.ArchivedById,
                ServiceUserName = serviceUser.FirstName + " " + serviceUser.LastName
            };
        }

        /// <summary>
        /// Copies the DTO into a storable entity, including ServiceUserGuid. The GUID therefore has
        /// to be set on the DTO before this runs, as LoadServiceUsersToLocal does.
        /// </summary>
        private ServiceUsersEntity ConvertServiceUsersDtotoEntity(ServiceUser serviceUser)
        {
            return new ServiceUsersEntity()
            {
                Id = serviceUser.Id,
                FirstName = serviceUser.FirstName,
                LastName = serviceUser.LastName,
                UniqueIdentifier = serviceUser.UniqueIdentifier,
                HomeId = serviceUser.HomeId,
                HouseholdId = serviceUser.HouseholdId,
                RoomNumber = serviceUser.RoomNumber,
                DateBeganUsingService = serviceUser.DateBeganUsingService,
                DateOfBirth = serviceUser.DateOfBirth,
                CreatedAt = serviceUser.CreatedAt,
                CreatedById = serviceUser.CreatedById,
                EthnicityId = serviceUser.EthnicityId,
                GenderId = serviceUser.GenderId,
                FundingId = serviceUser.FundingId,
                DateStoppedUsingService = serviceUser.DateStoppedUsingService,
                ReasonStoppedUsingService = serviceUser.ReasonStoppedUsingService,
                IsArchived = serviceUser.IsArchived,
                ArchiveUserReasonId = serviceUser.ArchiveUserReasonId,
                ArchiveComment = serviceUser.ArchiveComment,
                ArchivedAt = serviceUser.ArchivedAt,
                ArchivedById = serviceUser.ArchivedById,
                ServiceUserGuid = serviceUser.ServiceUserGuid

            };
        }

        /// <summary>
        /// Copies every dashboard field, GUID included. A row read back and saved again through
        /// CreateNewIncidentInLocal keeps its identity.
        /// </summary>
        private IncidentDashboardDetails ConvertIncidentManagementEntityToDto(IncidentManagementDetailsEntity incidentDashboardDetails)
        {
            return new IncidentDashboardDetails()
            {
                IncidementManagementGuid = incidentDashboardDetails.IncidementManagementGuid,
                Id = incidentDashboardDetails.Id,
                DateOfIncident = incidentDashboardDetails.DateOfIncident,
                IsRegulatoryNotificationRequireToSent = incidentDashboardDetails.IsRegulatoryNotificationRequireToSent,
                WorkflowId = incidentDashboardDetails.WorkflowId,
                WorkflowPersonId = incidentDashboardDetails.WorkflowPersonId,
                WorkflowStateId = incidentDashboardDetails.WorkflowStateId,
                WorkflowColor = incidentDashboardDetails.WorkflowColor,
                WorkflowName = incidentDashboardDetails.WorkflowName,
                WorkflowPersonName = incidentDashboardDetails.WorkflowPersonName,
                PreviousWorkflowId = incidentDashboardDetails.PreviousWorkflowId,
                PreviousWorkflowPersonId = incidentDashboardDetails.PreviousWorkflowPersonId,
                PreviousWorkflowStateId = incidentDashboardDetails.PreviousWorkflowStateId,
                PreviousWorkflowColor = incidentDashboardDetails.PreviousWorkflowColor,
                PreviousWorkflowName = incidentDashboardDetails.PreviousWorkflowName,
                PreviousWorkflowPersonName = incidentDashboardDetails.PreviousWorkflowPersonName,
                LevelOfIncident = incidentDashboardDetails.LevelOfIncident,
                TypeOfIncident = incidentDashboardDetails.TypeOfIncident,
                ServiceUserId = incidentDashboardDetails.ServiceUserId,
                IsServiceUserArchived = incidentDashboardDetails.IsServiceUserArchived,
                ServiceUserName = incidentDashboardDetails.ServiceUserName,
                HomeName = incidentDashboardDetails.HomeName,
                ServiceUserHouseHoldName = incidentDashboardDetails.ServiceUserHouseHoldName,
                ActionTitle = incidentDashboardDetails.ActionTitle,
                ActionDueDate = incidentDashboardDetails.ActionDueDate,
                IsRiddorReview = incidentDashboardDetails.IsRiddorReview,
                NumberRelatedNotifications = incidentDashboardDetails.NumberRelatedNotifications,
                TotalRows = incidentDashboardDetails.TotalRows,
                NotificationStatusColor = incidentDashboardDetails.NotificationStatusColor
            };
        }

        /// <summary>
        /// The GUID comes from existedIncident, never from the DTO: an existing entity's GUID is
        /// kept, and a null entity yields a new GUID. All other fields are taken from the DTO, so
        /// whatever the stored row held is replaced.
        /// </summary>
        private IncidentManagementDetailsEntity ConvertIncidentManagementDetailsDtoToEntity(IncidentDashboardDetails incidentDashboardDetails, IncidentManagementDetailsEntity existedIncident)
        {
            return new IncidentManagementDetailsEntity()
            {
                IncidementManagementGuid = existedIncident?.IncidementManagementGuid ?? Guid.NewGuid().ToString(),
                Id = incidentDashboardDetails.Id,
                DateOfIncident = incidentDashboardDetails.DateOfIncident,
                IsRegulatoryNotificationRequireToSent = incidentDashboardDetails.IsRegulatoryNotificationRequireToSent,
                WorkflowId = incidentDashboardDetails.WorkflowId,
                WorkflowPersonId = incidentDashboardDetails.WorkflowPersonId,
                WorkflowStateId = incidentDashboardDetails.WorkflowStateId,
                WorkflowColor = incidentDashboardDetails.WorkflowColor,
                WorkflowName = incidentDashboardDetails.WorkflowName,
                WorkflowPersonName = incidentDashboardDetails.WorkflowPersonName,
                PreviousWorkflowId = incidentDashboardDetails.PreviousWorkflowId,
                PreviousWorkflowPersonId = incidentDashboardDetails.PreviousWorkflowPersonId,
                PreviousWorkflowStateId = incidentDashboardDetails.PreviousWorkflowStateId,
                PreviousWorkflowColor = incidentDashboardDetails.PreviousWorkflowColor,
                PreviousWorkflowName = incidentDashboardDetails.PreviousWorkflowName,
                PreviousWorkflowPersonName = incidentDashboardDetails.PreviousWorkflowPersonName,
                LevelOfIncident = incidentDashboardDetails.LevelOfIncident,
                TypeOfIncident = incidentDashboardDetails.TypeOfIncident,
                ServiceUserId = incidentDashboardDetails.ServiceUserId,
                IsServiceUserArchived = incidentDashboardDetails.IsServiceUserArchived,
                ServiceUserName = incidentDashboardDetails.ServiceUserName,
                HomeName = incidentDashboardDetails.HomeName,
                ServiceUserHouseHoldName = incidentDashboardDetails.ServiceUserHouseHoldName,
                ActionTitle = incidentDashboardDetails.ActionTitle,
                ActionDueDate = incidentDashboardDetails.ActionDueDate,
                IsRiddorReview = incidentDashboardDetails.IsRiddorReview,
                NumberRelatedNotifications = incidentDashboardDetails.NumberRelatedNotifications,
                TotalRows = incidentDashboardDetails.TotalRows,
                NotificationStatusColor = incidentDashboardDetails.NotificationStatusColor
            };
        }

        private IncidentManagementDetailsEntity ConvertIncidentManagementDetailsDtoToEntity(IncidentDashboardDetails incidentDashboardDetails)
        {
            return new IncidentManagementDetailsEntity()
            {
                IncidementManagementGuid = Guid.NewGuid().ToString(),
                Id = incidentDashboardDetails.Id,
                DateOfIncident = incidentDashboardDetails.DateOfIncident,
                IsRegulatoryNotificationRequireToSent = incidentDashboardDetails.IsRegulatoryNotificationRequireToSent,
                WorkflowId = incidentDashboardDetails.WorkflowId,
                WorkflowPersonId = incidentDashboardDetails.WorkflowPersonId,
                WorkflowStateId = incidentDashboardDetails.WorkflowStateId,
                WorkflowColor = incidentDashboardDetails.WorkflowColor,
                WorkflowName = incidentDashboardDetails.WorkflowName,
                WorkflowPersonName = incidentDashboardDetails.WorkflowPersonName,
                PreviousWorkflowId = incidentDashboardDetails.PreviousWorkflowId,
                PreviousWorkflowPersonId = incidentDashboardDetails.PreviousWorkflowPersonId,
                PreviousWorkflowStateId = incidentDashboardDetails.PreviousWorkflowStateId,
                PreviousWorkflowColor = incidentDashboardDetails.PreviousWorkflowColor,
                PreviousWorkflowName = incidentDashboardDetails.PreviousWorkflowName,
                PreviousWorkflowPersonName = incidentDashboardDetails.PreviousWorkflowPersonName,
                LevelOfIncident = incidentDashboardDetails.LevelOfIncident,
                TypeOfIncident = incidentDashboardDetails.TypeOfIncident,
                ServiceUserId = incidentDashboardDetails.ServiceUserId,
                IsServiceUserArchived = incidentDashboardDetails.IsServiceUserArchived,
                ServiceUserName = incidentDashboardDetails.ServiceUserName,
                HomeName = incidentDashboardDetails.HomeName,
                ServiceUserHouseHoldName = incidentDashboardDetails.ServiceUserHouseHoldName,
                ActionTitle = incidentDashboardDetails.ActionTitle,
                ActionDueDate = incidentDashboardDetails.ActionDueDate,
                IsRiddorReview = incidentDashboardDetails.IsRiddorReview,
                NumberRelatedNotifications = incidentDashboardDetails.NumberRelatedNotifications,
                TotalRows = incidentDashboardDetails.TotalRows,
                NotificationStatusColor = incidentDashboardDetails.NotificationStatusColor
            };
        }

        /// <summary>
        /// Stores an incident form and returns the GUID it was stored under, or null on failure.
        /// The GUID is resolved before conversion. A form with a server Id is matched by Id,
        /// otherwise by its own GUID, first in the form table and then in the dashboard table. If
        /// neither table holds it, a new GUID is issued. The chosen GUID is also written back onto
        /// the caller's DTO.
        /// </summary>
        public async Task<string> SaveValvodexIncidentAccidentInLocal(ValvodexIncidentAccident valvodexIncidentAccident)
        {
            try
            {
                ValvodexIncidentAccidentEntity valvodexIncidentAccidentFromLocal;
                // Both tests are needed because Id is nullable. For a null Id the comparison with
                // 0 is true, so HasValue rules that case out. Ids of null and 0 take the GUID
                // branch; an Id of 15 takes this one.
                if (valvodexIncidentAccident.Id != 0 && valvodexIncidentAccident.Id.HasValue)
                {
                    valvodexIncidentAccidentFromLocal = await LocalDatabaseService.Instance.ValvodexIncidentAccidentTable.Where(x => x.Id == valvodexIncidentAccident.Id).FirstOrDefaultAsync();
                    // A dashboard row loaded for the same Id lends its GUID, so the form and its
                    // dashboard row share one. A bare entity carrying just that GUID is enough for
                    // the assignment further down.
                    if (valvodexIncidentAccidentFromLocal == null)
                    {
                        var incidentManagementsDetails = await LocalDatabaseService.Instance.IncidentManagementDetailsTable.Where(x => x.Id == valvodexIncidentAccident.Id).FirstOrDefaultAsync();
                        if (incidentManagementsDetails != null) { valvodexIncidentAccidentFromLocal = new ValvodexIncidentAccidentEntity { ValvodexIncidentAccidentGuid = incidentManagementsDetails.IncidementManagementGuid }; }
                    }
                }
                else
                {
                    // Without a server Id, the form can only be recognised by the GUID it received
                    // on an earlier local save.
                    valvodexIncidentAccidentFromLocal = await LocalDatabaseService.Instance.ValvodexIncidentAccidentTable.Where(x => x.ValvodexIncidentAccidentGuid == valvodexIncidentAccident.ValvodexIncidentAccidentGuid).FirstOrDefaultAsync();
                    if (valvodexIncidentAccidentFromLocal == null)
                    {
                        var incidentManagementsDetails = await LocalDatabaseService.Instance.IncidentManagementDetailsTable.Where(x => x.IncidementManagementGuid == valvodexIncidentAccident.ValvodexIncidentAccidentGuid).FirstOrDefaultAsync();
                        // Same fallback to the dashboard table, this time matching the GUID
                        // itself.
                        if (incidentManagementsDetails != null) { valvodexIncidentAccidentFromLocal = new ValvodexIncidentAccidentEntity { ValvodexIncidentAccidentGuid = incidentManagementsDetails.IncidementManagementGuid }; }
                    }
                }

                // Example: Id 15, no form row, and a dashboard row with Id 15 and GUID G, so the
                // form is saved as G. A form with no Id and an unknown GUID gets a new GUID
                // instead.
                valvodexIncidentAccident.ValvodexIncidentAccidentGuid = valvodexIncidentAccidentFromLocal == null ? Guid.NewGuid().ToString() : valvodexIncidentAccidentFromLocal.ValvodexIncidentAccidentGuid;


                var valvodexIncidentAccidentDetails = ConvertValvodexIncidentAccidentDtoToEntity(valvodexIncidentAccident);
                // Connectivity is checked at the moment of saving through
                // NetworkConnectionIdentifier.
                var networkConnected = NetworkConnectionIdentifier.NetworkConnectionStatus();
                // The flag is forced on only when offline and the form has a server Id. In every
                // other case, the DTO's own IsUpdatedInLocal value, copied by the converter, is
                // stored unchanged. A form with no server Id is not flagged here even when
                // offline.
                if (!networkConnected && valvodexIncidentAccidentDetails.Id != 0 && (valvodexIncidentAccidentDetails.Id != null))
                {
                    valvodexIncidentAccidentDetails.IsUpdatedInLocal = true;
                }
                // The whole form is written as one row with InsertOrReplaceAsync.
                await LocalDatabaseService.Instance.InsertOrReplaceAsync(valvodexIncidentAccidentDetails);
                // This GUID is the key that the people-involved, body map and support plan methods
                // in this class take for the form.
                return valvodexIncidentAccident.ValvodexIncidentAccidentGuid;
            }
            catch (Exception ex)
            {

                LoggingManager.Error(ex);
                return null;
            }
        }

        /// <summary>
        /// Loads one stored form as a ValvodexIncidentAccidentModel. It looks up by numeric Id when
        /// formId is not 0, otherwise by valvodexIdGuid. It returns null when no row matches or
        /// when anything fails.
        /// </summary>
        public async Task<ValvodexIncidentAccidentModel> GetSwantIncidnetFormDetailsFromLocalBasedOnFormId(int formId,string valvodexIdGuid=null)
        {
            try
            {
                // The initial empty entity is replaced by the query result in both branches, so a
                // missed lookup leaves null, not an empty form.
                ValvodexIncidentAccidentEntity valvodexIncidentAccidentDetails=new ValvodexIncidentAccidentEntity();
                if (formId != 0)
                {
                    valvodexIncidentAccidentDetails = await LocalDatabaseService.Instance.ValvodexIncidentAccidentTable.Where(x => x.Id == formId).FirstOrDefaultAsync();
                }
                else
                {
                    valvodexIncidentAccidentDetails = await LocalDatabaseService.Instance.ValvodexIncidentAccidentTable.Where(x => x.ValvodexIncidentAccidentGuid == valvodexIdGuid).FirstOrDefaultAsync();
                }

                if (valvodexIncidentAccidentDetails != null)
                {
                    // The entity goes through the DTO converter and then a Newtonsoft.Json round
                    // trip. The round trip fills the model's properties whose names match the
                    // DTO's, and any model property without a counterpart keeps its default.
                    var valvodexAccident = Newtonsoft.Json.JsonConvert.DeserializeObject<ValvodexIncidentAccidentModel>(Newtonsoft.Json.JsonConvert.SerializeObject(ConvertValvodexIncidentAccidentEntityToDto(valvodexIncidentAccidentDetails)));
                    if(valvodexAccident != null)
                    {
                        return valvodexAccident;
                    }
                }
                return null;

            }
            catch (Exception ex)
            {

                LoggingManager.Error(ex);
                return null;
            }
        }

        /// <summary>
        /// Copies every form field onto the stored entity. DateOfIncident is the only value changed
        /// on the way, stored as a UTC DateTime.
        /// </summary>
        private ValvodexIncidentAccidentEntity ConvertValvodexIncidentAccidentDtoToEntity(ValvodexIncidentAccident valvodexIncidentAccident)
        {
            return new ValvodexIncidentAccidentEntity
            {
                ValvodexIncidentAccidentGuid = valvodexIncidentAccident.ValvodexIncidentAccidentGuid,
                Id = valvodexIncidentAccident.Id,
                ServiceUserId = valvodexIncidentAccident.ServiceUserId,
                HomeId = valvodexIncidentAccident.HomeId,
                FormNotRelatedToServiceUsers = valvodexIncidentAccident.FormNotRelatedToServiceUsers,
                DateOfIncident = valvodexIncidentAccident.DateOfIncident == null ? null : (DateTime?)valvodexIncidentAccident.DateOfIncident.Value.UtcDateTime,
                HourWhenTimeOfIncident = valvodexIncidentAccident.HourWhenTimeOfIncident,
                MinuteWhenTimeOfIncident = valvodexIncidentAccident.MinuteWhenTimeOfIncident,
                IncidentLocationId = valvodexIncidentAccident.IncidentLocationId,
                OtherLocationName = valvodexIncidentAccident.OtherLocationName,
                OnOrOffSite = valvodexIncidentAccident.OnOrOffSite,
                LocationDetails = valvodexIncidentAccident.LocationDetails,
                TypeOfIncident = valvodexIncidentAccident.TypeOfIncident,
                TypeOfAbuse = valvodexIncidentAccident.TypeOfAbuse,
                PressureSoreServiceType = valvodexIncidentAccident.PressureSoreServiceType,
                Grade = valvodexIncidentAccident.Grade,
                MedicationTypeOfIncident = valvodexIncidentAccident.MedicationTypeOfIncident,
                FinancialIncidentType = valvodexIncidentAccident.FinancialIncidentType,
                EnvironmentalIncidentType = valvodexIncidentAccident.EnvironmentalIncidentType,
                DescriptionOfIncident = valvodexIncidentAccident.DescriptionOfIncident,
                WasRpiUsed = valvodexIncidentAccident.WasRpiUsed,
                TypeOfRestraint = valvodexIncidentAccident.TypeOfRestraint,
                WasPrnGiven = valvodexIncidentAccident.WasPrnGiven,
                TypeOfPrn = valvodexIncidentAccident.TypeOfPrn,
                PrnOtherTypeDetail = valvodexIncidentAccident.PrnOtherTypeDetail,
                WereAnyInjuriesSustained = valvodexIncidentAccident.WereAnyInjuriesSustained,
                PeopleInvolved = valvodexIncidentAccident.PeopleInvolved,
                LevelOfMedicalAttentionGiven = valvodexIncidentAccident.LevelOfMedicalAttentionGiven,
                BodyMapPoint = valvodexIncidentAccident.BodyMapPoint,
                WasAnyPropertyDamage = valvodexIncidentAccident.WasAnyPropertyDamage,
                PropertyDamageDetails = valvodexIncidentAccident.PropertyDamageDetails,
                WasFaultyEquipmentInvolved = valvodexIncidentAccident.WasFaultyEquipmentInvolved,
                HasEquipmentTakenOutOfUse = valvodexIncidentAccident.HasEquipmentTakenOutOfUse,
                WasBedRailsInvolved = valvodexIncidentAccident.WasBedRailsInvolved,
                BedRailsDetails = valvodexIncidentAccident.BedRailsDetails,
                HasEquipmentNotTakenOutOfUseDetails = valvodexIncidentAccident.HasEquipmentNotTakenOutOfUseDetails,
                WereSelfProtectionSkillsUsed = valvodexIncidentAccident.WereSelfProtectionSkillsUsed,
                TypeOfSelfProtections = valvodexIncidentAccident.TypeOfSelfProtections,
                LevelOfIncident = valvodexIncidentAccident.LevelOfIncident,
                IsRegulatoryNotificationRequireToSent = valvodexIncidentAccident.IsRegulatoryNotificationRequireToSent,
                IsInvestigationRequired = valvodexIncidentAccident.IsInvestigationRequired,
                AreWitnessStatementsRequired = valvodexIncidentAccident.AreWitnessStatementsRequired,
                IsInUnderInvestigation = valvodexIncidentAccident.IsInUnderInvestigation,
                IsInClosedInvestigation = valvodexIncidentAccident.IsInClosedInvestigation,
                NumberOfWitnessStatementsRequired = valvodexIncidentAccident.NumberOfWitnessStatementsRequired,
                NumberRelatedNotifications = valvodexIncidentAccident.NumberRelatedNotifications,
                NotCountSort = valvodexIncidentAccident.NotCountSort,
                WorkflowId = valvodexIncidentAccident.WorkflowId,
                IsActive = valvodexIncidentAccident.IsActive,
                IsCallConfirmed = valvodexIncidentAccident.IsCallConfirmed,
                IsCaresysNotesConfirmed = valvodexIncidentAccident.IsCaresysNotesConfirmed,
                ActionId = valvodexIncidentAccident.ActionId,
                IsRiddorReview = valvodexIncidentAccident.IsRiddorReview,
                WorkflowPersonName = valvodexIncidentAccident.WorkflowPersonName,
                ActionTitle = valvodexIncidentAccident.ActionTitle,
                DueDate = valvodexIncidentAccident.DueDate,
                IsSubmitted = valvodexIncidentAccident.IsSubmitted,
                IsUserOpenedNotificationsTab = valvodexIncidentAccident.IsUserOpenedNotificationsTab,
                LessonsLearntFromIncident = valvodexIncidentAccident.LessonsLearntFromIncident,
                ThisWasNearMiss = valvodexIncidentAccident.ThisWasNearMiss,
                DataConfidentialityDetails = valvodexIncidentAccident.DataConfidentialityDetails,
                AltercationDetails = valvodexIncidentAccident.AltercationDetails,
                WasLigatureInvolved = valvodexIncidentAccident.WasLigatureInvolved,
                FinancialAbuseDetails = valvodexIncidentAccident.FinancialAbuseDetails,
                PersonResponsibleForAdministeringMedicine = valvodexIncidentAccident.PersonResponsibleForAdministeringMedicine,
                IsAgencyStaffSelected = valvodexIncidentAccident.IsAgencyStaffSelected,
                AgencyStaffName = valvodexIncidentAccident.AgencyStaffName,
                PsychologicalOptionSelected = valvodexIncidentAccident.PsychologicalOptionSelected,
                DurationInMinutes = valvodexIncidentAccident.DurationInMinutes,
                SettingEventDetails = valvodexIncidentAccident.SettingEventDetails,
                SettingEventOtherDetails = valvodexIncidentAccident.SettingEventOtherDetails,
                DescriptionOfSettingEvent = valvodexIncidentAccident.DescriptionOfSettingEvent,
                AntecedentDetails = valvodexIncidentAccident.AntecedentDetails,
                AntecedentOtherDetails = valvodexIncidentAccident.AntecedentOtherDetails,
                DescriptionOfAntecedent = valvodexIncidentAccident.DescriptionOfAntecedent,
                BehaviourDetails = valvodexIncidentAccident.BehaviourDetails,
                BehaviourOtherDetails = valvodexIncidentAccident.BehaviourOtherDetails,
                DescriptionOfBehaviour = valvodexIncidentAccident.DescriptionOfBehaviour,
                InterventionDetails = valvodexIncidentAccident.InterventionDetails,
                InterventionOtherDetails = valvodexIncidentAccident.InterventionOtherDetails,
                DescriptionOfIntervention = valvodexIncidentAccident.DescriptionOfIntervention,
                HasEnvironmentalRestrictionRequired = valvodexIncidentAccident.HasEnvironmentalRestrictionRequired,
                DurationHours = valvodexIncidentAccident.DurationHours,
                DurationMinutes = valvodexIncidentAccident.DurationMinutes,
                DurationSeconds = valvodexIncidentAccident.DurationSeconds,
                EnvironmentalRestrictionOnOrOffSite = valvodexIncidentAccident.EnvironmentalRestrictionOnOrOffSite,
                EnvironmentalRestrictionLocationDetails = valvodexIncidentAccident.EnvironmentalRestrictionLocationDetails,
                DescriptionOfEnvironmentalRestriction = valvodexIncidentAccident.DescriptionOfEnvironmentalRestriction,
                RightArmStaffMembers = valvodexIncidentAccident.RightArmStaffMembers,
                LeftArmStaffMembers = valvodexIncidentAccident.LeftArmStaffMembers,
                RightLegStaffMembers = valvodexIncidentAccident.RightLegStaffMembers,
                LeftLegStaffMembers = valvodexIncidentAccident.LeftLegStaffMembers,
                HeadStaffMembers = valvodexIncidentAccident.HeadStaffMembers,
                ChestStaffMembers = valvodexIncidentAccident.ChestStaffMembers,
                MoniteredStaffDetails = valvodexIncidentAccident.MoniteredStaffDetails,
                NumberOfPeopleRecordsAffected = valvodexIncidentAccident.NumberOfPeopleRecordsAffected,
                SensitivityFactor = valvodexIncidentAccident.SensitivityFactor,
                SensitivityFactorDesription = valvodexIncidentAccident.SensitivityFactorDesription,
                TypeOfFall = valvodexIncidentAccident.TypeOfFall,
                WasPPEWorn = valvodexIncidentAccident.WasPPEWorn,
                WasPPEWornDescription = valvodexIncidentAccident.WasPPEWornDescription,
                InjuryTypeIds = valvodexIncidentAccident.InjuryTypeIds,
                OtherInjuryTypeName = valvodexIncidentAccident.OtherInjuryTypeName,
                AreMediaAware = valvodexIncidentAccident.AreMediaAware,
                ArePoliceAware = valvodexIncidentAccident.ArePoliceAware,
                WasKinInformed = valvodexIncidentAccident.WasKinInformed,
                AreMediaOrPoliceAwareDescription = valvodexIncidentAccident.AreMediaOrPoliceAwareDescription,
                RiddorReportableDescription = valvodexIncidentAccident.RiddorReportableDescription,
                IsLessonsLearnedForServiceUser = valvodexIncidentAccident.IsLessonsLearnedForServiceUser,
                LessonsLearnedForServiceUserDescription = valvodexIncidentAccident.LessonsLearnedForServiceUserDescription,
                IsLessonsLearnedForWholeService = valvodexIncidentAccident.IsLessonsLearnedForWholeService,
                LessonsLearnedForWholeServiceDescription = valvodexIncidentAccident.LessonsLearnedForWholeServiceDescription,
                LessonsLearnedServiceUserIds = valvodexIncidentAccident.LessonsLearnedServiceUserIds,
                LessonsLearnedStaffIds = valvodexIncidentAccident.LessonsLearnedStaffIds,
                LessonsLearnedOtherProfessionalIds = valvodexIncidentAccident.LessonsLearnedOtherProfessionalIds,
                LessonsLearnedFamilyFriendsIds = valvodexIncidentAccident.LessonsLearnedFamilyFriendsIds,
                LessonsLearnedVisitorIds = valvodexIncidentAccident.LessonsLearnedVisitorIds,
                WereVisibleInjuriesForServiceUser = valvodexIncidentAccident.WereVisibleInjuriesForServiceUser,
                VisibleInjuriesForServiceUserDescription = valvodexIncidentAccident.VisibleInjuriesForServiceUserDescription,
                DidServiceUserExpressHowFelt = valvodexIncidentAccident.DidServiceUserExpressHowFelt,
                ServiceUserExpressHowFeltDescription = valvodexIncidentAccident.ServiceUserExpressHowFeltDescription,
                IsAnyNewRisk = valvodexIncidentAccident.IsAnyNewRisk,
                AnyNewRiskDescription = valvodexIncidentAccident.AnyNewRiskDescription,
                DoesFallOutsideTrainingOfStaffMember = valvodexIncidentAccident.DoesFallOutsideTrainingOfStaffMember,
                FallOutsideTrainingOfStaffMemberDescription = valvodexIncidentAccident.FallOutsideTrainingOfStaffMemberDescription,
                DoesFallOutsideBSP = valvodexIncidentAccident.DoesFallOutsideBSP,
                FallOutsideBSPDescription = valvodexIncidentAccident.FallOutsideBSPDescription,
                CreatedById = valvodexIncidentAccident.CreatedById,
                CreatedAt = valvodexIncidentAccident.CreatedAt,
                UpdatedById = valvodexIncidentAccident.UpdatedById,
                UpdatedAt = valvodexIncidentAccident.UpdatedAt,
                IsSubmittedStepChecked = valvodexIncidentAccident.IsSubmittedStepChecked,
                IsTwentyFourhourCheckIsCompleted = valvodexIncidentAccident.IsTwentyFourhourCheckIsCompleted,
                IsSixtyHourCheckIsCompleted = valvodexIncidentAccident.IsSixtyHourCheckIsCompleted,
                IsSeventyTwoHourCheckIsCompleted = valvodexIncidentAccident.IsSeventyTwoHourCheckIsCompleted,
                IsFiveDaysCheckIsCompleted = valvodexIncidentAccident.IsFiveDaysCheckIsCompleted,
                CanEdit = valvodexIncidentAccident.CanEdit,
                CanView = valvodexIncidentAccident.CanView,
                IsUpdatedInLocal = valvodexIncidentAccident.IsUpdatedInLocal,
                RpiUsedDescription = valvodexIncidentAccident.RpiUsedDescription,
                ActionGuid = valvodexIncidentAccident.ActionGuid
            };
        }

        /// <summary>
        /// This mirrors ConvertValvodexIncidentAccidentDtoToEntity field for field. Keep the two in
        /// step.
        /// </summary>
        private ValvodexIncidentAccident ConvertValvodexIncidentAccidentEntityToDto(ValvodexIncidentAccidentEntity valvodexIncidentAccident)
        {
            // Reverse of the DTO-to-entity copy, field for field, with DateOfIncident as the one
            // conversion.
            return new ValvodexIncidentAccident
            {
                ValvodexIncidentAccidentGuid = valvodexIncidentAccident.ValvodexIncidentAccidentGuid,
                Id = valvodexIncidentAccident.Id,
                ServiceUserId = valvodexIncidentAccident.ServiceUserId,
                HomeId = valvodexIncidentAccident.HomeId,
                FormNotRelatedToServiceUsers = valvodexIncidentAccident.FormNotRelatedToServiceUsers,
                DateOfIncident = valvodexIncidentAccident.DateOfIncident == null ? null : valvodexIncidentAccident.DateOfIncident,
                HourWhenTimeOfIncident = valvodexIncidentAccident.HourWhenTimeOfIncident,
                MinuteWhenTimeOfIncident = valvodexIncidentAccident.MinuteWhenTimeOfIncident,
                IncidentLocationId = valvodexIncidentAccident.IncidentLocationId,
                OtherLocationName = valvodexIncidentAccident.OtherLocationName,
                OnOrOffSite = valvodexIncidentAccident.OnOrOffSite,
                LocationDetails = valvodexIncidentAccident.LocationDetails,
                TypeOfIncident = valvodexIncidentAccident.TypeOfIncident,
                TypeOfAbuse = valvodexIncidentAccident.TypeOfAbuse,
                PressureSoreServiceType = valvodexIncidentAccident.PressureSoreServiceType,
                Grade = valvodexIncidentAccident.Grade,
                MedicationTypeOfIncident = valvodexIncidentAccident.MedicationTypeOfIncident,
                FinancialIncidentType = valvodexIncidentAccident.FinancialIncidentType,
                EnvironmentalIncidentType = valvodexIncidentAccident.EnvironmentalIncidentType,
                DescriptionOfIncident = valvodexIncidentAccident.DescriptionOfIncident,
                WasRpiUsed = valvodexIncidentAccident.WasRpiUsed,
                TypeOfRestraint = valvodexIncidentAccident.TypeOfRestraint,
                WasPrnGiven = valvodexIncidentAccident.WasPrnGiven,
                TypeOfPrn = valvodexIncidentAccident.TypeOfPrn,
                PrnOtherTypeDetail = valvodexIncidentAccident.PrnOtherTypeDetail,
                WereAnyInjuriesSustained = valvodexIncidentAccident.WereAnyInjuriesSustained,
                PeopleInvolved = valvodexIncidentAccident.PeopleInvolved,
                LevelOfMedicalAttentionGiven = valvodexIncidentAccident.LevelOfMedicalAttentionGiven,
                BodyMapPoint = valvodexIncidentAccident.BodyMapPoint,
                WasAnyPropertyDamage = valvodexIncidentAccident.WasAnyPropertyDamage,
                PropertyDamageDetails = valvodexIncidentAccident.PropertyDamageDetails,
                WasFaultyEquipmentInvolved = valvodexIncidentAccident.WasFaultyEquipmentInvolved,
                HasEquipmentTakenOutOfUse = valvodexIncidentAccident.HasEquipmentTakenOutOfUse,
                WasBedRailsInvolved = valvodexIncidentAccident.WasBedRailsInvolved,
                BedRailsDetails = valvodexIncidentAccident.BedRailsDetails,
                HasEquipmentNotTakenOutOfUseDetails = valvodexIncidentAccident.HasEquipmentNotTakenOutOfUseDetails,
                WereSelfProtectionSkillsUsed = valvodexIncidentAccident.WereSelfProtectionSkillsUsed,
                TypeOfSelfProtections = valvodexIncidentAccident.TypeOfSelfProtections,
                LevelOfIncident = valvodexIncidentAccident.LevelOfIncident,
                IsRegulatoryNotificationRequireToSent = valvodexIncidentAccident.IsRegulatoryNotificationRequireToSent,
                IsInvestigationRequired = valvodexIncidentAccident.IsInvestigationRequired,
                AreWitnessStatementsRequired = valvodexIncidentAccident.AreWitnessStatementsRequired,
                IsInUnderInvestigation = valvodexIncidentAccident.IsInUnderInvestigation,
                IsInClosedInvestigation = valvodexIncidentAccident.IsInClosedInvestigation,
                NumberOfWitnessStatementsRequired = valvodexIncidentAccident.NumberOfWitnessStatementsRequired,
                NumberRelatedNotifications = valvodexIncidentAccident.NumberRelatedNotifications,
                NotCountSort = valvodexIncidentAccident.NotCountSort,
                WorkflowId = valvodexIncidentAccident.WorkflowId,
                IsActive = valvodexIncidentAccident.IsActive,
                IsCallConfirmed = valvodexIncidentAccident.IsCallConfirmed,
                IsCaresysNotesConfirmed = valvodexIncidentAccident.IsCaresysNotesConfirmed,
                ActionId = valvodexIncidentAccident.ActionId,
                IsRiddorReview = valvodexIncidentAccident.IsRiddorReview,
                WorkflowPersonName = valvodexIncidentAccident.WorkflowPersonName,
                ActionTitle = valvodexIncidentAccident.ActionTitle,
                DueDate = valvodexIncidentAccident.DueDate,
                IsSubmitted = valvodexIncidentAccident.IsSubmitted,
                IsUserOpenedNotificationsTab = valvodexIncidentAccident.IsUserOpenedNotificationsTab,
                LessonsLearntFromIncident = valvodexIncidentAccident.LessonsLearntFromIncident,
                ThisWasNearMiss = valvodexIncidentAccident.ThisWasNearMiss,
                DataConfidentialityDetails = valvodexIncidentAccident.DataConfidentialityDetails,
                AltercationDetails = valvodexIncidentAccident.AltercationDetails,
                WasLigatureInvolved = valvodexIncidentAccident.WasLigatureInvolved,
                FinancialAbuseDetails = valvodexIncidentAccident.FinancialAbuseDetails,
                PersonResponsibleForAdministeringMedicine = valvodexIncidentAccident.PersonResponsibleForAdministeringMedicine,
                IsAgencyStaffSelected = valvodexIncidentAccident.IsAgencyStaffSelected,
                AgencyStaffName = valvodexIncidentAccident.AgencyStaffName,
                PsychologicalOptionSelected = valvodexIncidentAccident.PsychologicalOptionSelected,
                DurationInMinutes = valvodexIncidentAccident.DurationInMinutes,
                SettingEventDetails = valvodexIncidentAccident.SettingEventDetails,
                SettingEventOtherDetails = valvodexIncidentAccident.SettingEventOtherDetails,
                DescriptionOfSettingEvent = valvodexIncidentAccident.DescriptionOfSettingEvent,
                AntecedentDetails = valvodexIncidentAccident.AntecedentDetails,
                AntecedentOtherDetails = valvodexIncidentAccident.AntecedentOtherDetails,
                DescriptionOfAntecedent = valvodexIncidentAccident.DescriptionOfAntecedent,
                BehaviourDetails = valvodexIncidentAccident.BehaviourDetails,
                BehaviourOtherDetails = valvodexIncidentAccident.BehaviourOtherDetails,
                DescriptionOfBehaviour = valvodexIncidentAccident.DescriptionOfBehaviour,
                InterventionDetails = valvodexIncidentAccident.InterventionDetails,
                InterventionOtherDetails = valvodexIncidentAccident.InterventionOtherDetails,
                DescriptionOfIntervention = valvodexIncidentAccident.DescriptionOfIntervention,
                HasEnvironmentalRestrictionRequired = valvodexIncidentAccident.HasEnvironmentalRestrictionRequired,
                DurationHours = valvodexIncidentAccident.DurationHours,
                DurationMinutes = valvodexIncidentAccident.DurationMinutes,
                DurationSeconds = valvodexIncidentAccident.DurationSeconds,
                EnvironmentalRestrictionOnOrOffSite = valvodexIncidentAccident.EnvironmentalRestrictionOnOrOffSite,
                EnvironmentalRestrictionLocationDetails = valvodexIncidentAccident.EnvironmentalRestrictionLocationDetails,
                DescriptionOfEnvironmentalRestriction = valvodexIncidentAccident.DescriptionOfEnvironmentalRestriction,
                RightArmStaffMembers = valvodexIncidentAccident.RightArmStaffMembers,
                LeftArmStaffMembers = valvodexIncidentAccident.LeftArmStaffMembers,
                RightLegStaffMembers = valvodexIncidentAccident.RightLegStaffMembers,
                LeftLegStaffMembers = valvodexIncidentAccident.LeftLegStaffMembers,
                HeadStaffMembers = valvodexIncidentAccident.HeadStaffMembers,
                ChestStaffMembers = valvodexIncidentAccident.ChestStaffMembers,
                MoniteredStaffDetails = valvodexIncidentAccident.MoniteredStaffDetails,
                NumberOfPeopleRecordsAffected = valvodexIncidentAccident.NumberOfPeopleRecordsAffected,
                SensitivityFactor = valvodexIncidentAccident.SensitivityFactor,
                SensitivityFactorDesription = valvodexIncidentAccident.SensitivityFactorDesription,
                TypeOfFall = valvodexIncidentAccident.TypeOfFall,
                WasPPEWorn = valvodexIncidentAccident.WasPPEWorn,
                WasPPEWornDescription = valvodexIncidentAccident.WasPPEWornDescription,
                InjuryTypeIds = valvodexIncidentAccident.InjuryTypeIds,
                OtherInjuryTypeName = valvodexIncidentAccident.OtherInjuryTypeName,
                AreMediaAware = valvodexIncidentAccident.AreMediaAware,
                ArePoliceAware = valvodexIncidentAccident.ArePoliceAware,
                WasKinInformed = valvodexIncidentAccident.WasKinInformed,
                AreMediaOrPoliceAwareDescription = valvodexIncidentAccident.AreMediaOrPoliceAwareDescription,
                RiddorReportableDescription = valvodexIncidentAccident.RiddorReportableDescription,
                IsLessonsLearnedForServiceUser = valvodexIncidentAccident.IsLessonsLearnedForServiceUser,
                LessonsLearnedForServiceUserDescription = valvodexIncidentAccident.LessonsLearnedForServiceUserDescription,
                IsLessonsLearnedForWholeService = valvodexIncidentAccident.IsLessonsLearnedForWholeService,
                LessonsLearnedForWholeServiceDescription = valvodexIncidentAccident.LessonsLearnedForWholeServiceDescription,
                LessonsLearnedServiceUserIds = valvodexIncidentAccident.LessonsLearnedServiceUserIds,
                LessonsLearnedStaffIds = valvodexIncidentAccident.LessonsLearnedStaffIds,
                LessonsLearnedOtherProfessionalIds = valvodexIncidentAccident.LessonsLearnedOtherProfessionalIds,
                LessonsLearnedFamilyFriendsIds = valvodexIncidentAccident.LessonsLearnedFamilyFriendsIds,
                LessonsLearnedVisitorIds = valvodexIncidentAccident.LessonsLearnedVisitorIds,
                WereVisibleInjuriesForServiceUser = valvodexIncidentAccident.WereVisibleInjuriesForServiceUser,
                VisibleInjuriesForServiceUserDescription = valvodexIncidentAccident.VisibleInjuriesForServiceUserDescription,
                DidServiceUserExpressHowFelt = valvodexIncidentAccident.DidServiceUserExpressHowFelt,
                ServiceUserExpressHowFeltDescription = valvodexIncidentAccident.ServiceUserExpressHowFeltDescription,
                IsAnyNewRisk = valvodexIncidentAccident.IsAnyNewRisk,
                AnyNewRiskDescription = valvodexIncidentAccident.AnyNewRiskDescription,
                DoesFallOutsideTrainingOfStaffMember = valvodexIncidentAccident.DoesFallOutsideTrainingOfStaffMember,
                FallOutsideTrainingOfStaffMemberDescription = valvodexIncidentAccident.FallOutsideTrainingOfStaffMemberDescription,
                DoesFallOutsideBSP = valvodexIncidentAccident.DoesFallOutsideBSP,
                FallOutsideBSPDescription = valvodexIncidentAccident.FallOutsideBSPDescription,
                CreatedById = valvodexIncidentAccident.CreatedById,
                CreatedAt = valvodexIncidentAccident.CreatedAt,
                UpdatedById = valvodexIncidentAccident.UpdatedById,
                UpdatedAt = valvodexIncidentAccident.UpdatedAt,
                IsSubmittedStepChecked = valvodexIncidentAccident.IsSubmittedStepChecked,
                IsTwentyFourhourCheckIsCompleted = valvodexIncidentAccident.IsTwentyFourhourCheckIsCompleted,
                IsSixtyHourCheckIsCompleted = valvodexIncidentAccident.IsSixtyHourCheckIsCompleted,
                IsSeventyTwoHourCheckIsCompleted = valvodexIncidentAccident.IsSeventyTwoHourCheckIsCompleted,
                IsFiveDaysCheckIsCompleted = valvodexIncidentAccident.IsFiveDaysCheckIsCompleted,
                CanEdit = valvodexIncidentAccident.CanEdit,
                CanView = valvodexIncidentAccident.CanView,
                IsUpdatedInLocal = valvodexIncidentAccident.IsUpdatedInLocal,
                RpiUsedDescription = valvodexIncidentAccident.RpiUsedDescription,
                ActionGuid = valvodexIncidentAccident.ActionGuid
            };
        }

        /// <summary>
        /// Stores permission rows in one batch after converting them. Null or empty input writes
        /// nothing, and this method does not remove stored rows.
        /// </summary>
        public async Task LoadIncidentUserPermissionsToLocal(List<IncidentUserPermissionDto> incidentUserPermissionDtos)
        {
            try
            {
                if (incidentUserPermissionDtos != null && incidentUserPermissionDtos.Count > 0)
                {
                    var incidentUserPermissionEntities = incidentUserPermissionDtos.Select(ConvertDtoToEntity).ToList();
                    if (incidentUserPermissionEntities.Count > 0)
                    {
                        await LocalDatabaseService.Instance.InsertOrReplaceAllAsync(incidentUserPermissionEntities);
                    }

                }
            }
            catch (Exception ex)
            {

                LoggingManager.Error(ex);
            }

        }

        /// <summary>
        /// Returns every stored permission row for all employees and homes, with no filtering by
        /// the current user or home. An empty table gives an empty list.
        /// </summary>
        public async Task<List<IncidentUserPermissionDto>> GetIncidentUserPermissionsFromLocal()
        {
            try
            {
                // Reads the whole permission table in one query.
                var incidentUserPermissionEntity = await LocalDatabaseService.Instance.IncidentUserPermissionTable.ToListAsync();
                if (incidentUserPermissionEntity != null && incidentUserPermissionEntity.Count > 0)
                {
                    return incidentUserPermissionEntity.Select(ConvertEntityToDto).ToList();
                }
                return new List<IncidentUserPermissionDto>();

            }
            catch (Exception ex)
            {

                LoggingManager.Error(ex);
                return new List<IncidentUserPermissionDto>();
            }
        }

        /// <summary>
        /// Copies the seven permission fields back to the DTO.
        /// </summary>
        private IncidentUserPermissionDto ConvertEntityToDto(IncidentUserPermissionEntity incidentUserPermissionEntity)
        {
            return new IncidentUserPermissionDto()
            {
                Id = incidentUserPermissionEntity.Id,
                CreatedAt = incidentUserPermissionEntity.CreatedAt,
                CreatedById = incidentUserPermissionEntity.CreatedById,
                EmployeeId = incidentUserPermissionEntity.EmployeeId,
                HomeId = incidentUserPermissionEntity.HomeId,
                IncidentPermissionId = incidentUserPermissionEntity.IncidentPermissionId,
                IsActive = incidentUserPermissionEntity.IsActive,
            };
        }

        /// <summary>
        /// Copies the seven permission fields into the stored entity.
        /// </summary>
        private IncidentUserPermissionEntity ConvertDtoToEntity(IncidentUserPermissionDto incidentUserPermissionDto)
        {
            return new IncidentUserPermissionEntity()
            {
                Id = incidentUserPermissionDto.Id,
                CreatedAt = incidentUserPermissionDto.CreatedAt,
                CreatedById = incidentUserPermissionDto.CreatedById,
                EmployeeId = incidentUserPermissionDto.EmployeeId,
                HomeId = incidentUserPermissionDto.HomeId,
                IncidentPermissionId = incidentUserPermissionDto.IncidentPermissionId,
                IsActive = incidentUserPermissionDto.IsActive,
            };
        }

        /// <summary>
        /// Makes a form's stored people-with-injury rows match the given models. Each model is
        /// matched on form GUID, person Id and both types. New ones are inserted at once; existing
        /// ones are updated in memory. Stored rows for the form with no matching model are then
        /// deleted, and the kept list is written in one batch. A null or empty model list skips all
        /// of this, so it deletes nothing.
        /// </summary>
        public async Task SaveSelectedPeopleInvolvedInjuryToLocal(ValvodexPeopleInvolvedInAccidentDto valvodexPeopleInvolvedInAccidentDto, string valvodexIncidentFormGuid, List<PeopleInvolvedInModel> peopleInvolvedInModels = null)
        {
            try
            {
                var valvodexPeopleInvolvedInAccidentEntities = new List<ValvodexPeopleInvolvedInAccidentEntity>();
                if (peopleInvolvedInModels != null && peopleInvolvedInModels.Count > 0)
                {
                    foreach (var peopleInvolvedInModel in peopleInvolvedInModels)
                    {
                        var valvodexPeopleInvolvedInAccidentEntity = new ValvodexPeopleInvolvedInAccidentEntity()
                        {
                            ValvodexFormGuid = valvodexIncidentFormGuid,
                            ValvodexIncidentFormId = valvodexPeopleInvolvedInAccidentDto.ValvodexIncidentFormId,
                            Ids = valvodexPeopleInvolvedInAccidentDto.Ids,
                            TypeOfPeople = peopleInvolvedInModel.TypeOfPeople,
                            PeopleInvolvedType = peopleInvolvedInModel.PeopleInvolvedType,
                            Id = peopleInvolvedInModel.Id
                        };

                        // The key is the form GUID, the person Id and both type values, so one
                        // person can hold a separate row for each type pair.
                        var valvodexPeopleInvolvedInAccidentEntityFromLocal = await LocalDatabaseService.Instance.ValvodexPeopleInvolvedInAccidentTable.Where(x => x.ValvodexFormGuid == valvodexIncidentFormGuid && x.Id == peopleInvolvedInModel.Id && x.TypeOfPeople == peopleInvolvedInModel.TypeOfPeople && x.PeopleInvolvedType == peopleInvolvedInModel.PeopleInvolvedType).FirstOrDefaultAsync();
                        if (valvodexPeopleInvolvedInAccidentEntityFromLocal == null)
                        {
                            valvodexPeopleInvolvedInAccidentEntities.Add(valvodexPeopleInvolvedInAccidentEntity);
                            // Inserted at once as well as listed. The reload below already
                            // contains the new row, and the final batch write stores it again with
                            // the same values.
                            await LocalDatabaseService.Instance.InsertAsync(valvodexPeopleInvolvedInAccidentEntity);
                        }
                        else
                        {
                            // Only Ids, the types and Id are refreshed on an existing row.
                            // BodyMapPoint, LevelOfMedicalAttentionGiven and BodyMapDescription
                            // stay as stored, because the stored entity is reused rather than
                            // rebuilt.
                            valvodexPeopleInvolvedInAccidentEntityFromLocal.Ids = valvodexPeopleInvolvedInAccidentDto.Ids;
                            valvodexPeopleInvolvedInAccidentEntityFromLocal.PeopleInvolvedType = peopleInvolvedInModel.PeopleInvolvedType;
                            valvodexPeopleInvolvedInAccidentEntityFromLocal.TypeOfPeople = peopleInvolvedInModel.TypeOfPeople;
                            valvodexPeopleInvolvedInAccidentEntityFromLocal.Id = peopleInvolvedInModel.Id;
                            valvodexPeopleInvolvedInAccidentEntities.Add(valvodexPeopleInvolvedInAccidentEntityFromLocal);
                        }
                    }

                    // Reloaded after the inserts, so the comparison sees every row now stored for
                    // the form.
                    var valvodexPeopleInvolvedInAccidentEntitiesFromLocal = await LocalDatabaseService.Instance.ValvodexPeopleInvolvedInAccidentTable.Where(x => x.ValvodexFormGuid == valvodexIncidentFormGuid).ToListAsync();
                    if (valvodexPeopleInvolvedInAccidentEntitiesFromLocal.Count > 0)
                    {
                        // A stored row is kept when any listed entity has the same Id,
                        // PeopleInvolvedType and TypeOfPeople. Example: stored rows for persons 5
                        // and 6 with types 1 and 2, and models only for person 5, so person 6's
                        // row is deleted.
                        var deletedPeopleInvolvedInAccidents = valvodexPeopleInvolvedInAccidentEntitiesFromLocal.Where(n => !valvodexPeopleInvolvedInAccidentEntities.Any(n1 => n1.Id == n.Id && n1.PeopleInvolvedType == n.PeopleInvolvedType && n1.TypeOfPeople == n.TypeOfPeople));
                        if(deletedPeopleInvolvedInAccidents != null)
                        {
                            foreach (var deletedInvolvedPeople in deletedPeopleInvolvedInAccidents)
                            {
                                await LocalDatabaseService.Instance.DeleteAsync(deletedInvolvedPeople);
                            }
                        }
                        
                    }
                    // This batch write saves the changes made to existing rows, which until now
                    // existed only in memory.
                    await LocalDatabaseService.Instance.InsertOrReplaceAllAsync(valvodexPeopleInvolvedInAccidentEntities);
                }
            }
            catch (Exception ex)
            {

                LoggingManager.Error(ex);
            }
        }

        /// <summary>
        /// Returns only people with a positive Id for the form, each marked as selected and named
        /// from the service users of the form's home (no name for anyone else).
        /// </summary>
        public async Task<List<PeopleInvolvedInModel>> GetPeopleInvolevdForAccidentForFormFromLocal(ValvodexIncidentAccidentModel valvodexIncidentAccidentModel)
        {
            try
            {
                var peopleInvolvedfromLocal = new List<PeopleInvolvedInModel>();
                // Rows are matched on the form GUID only, across all type pairs.
                var peopleainvolvedFromLocal = await LocalDatabaseService.Instance.ValvodexPeopleInvolvedInAccidentTable.Where(x => x.ValvodexFormGuid == valvodexIncidentAccidentModel.ValvodexIncidentAccidentGuid).ToListAsync();
                // The service users of the form's home are read once, before the loop, and reused
                // for every name lookup.
                var homeServiceUsers = await LocalDatabaseService.Instance.HomeServiceUserTable.Where(x => x.HomeId == valvodexIncidentAccidentModel.HomeId).ToListAsync();
                if (peopleainvolvedFromLocal != null && peopleainvolvedFromLocal.Count > 0)
                {
                    foreach (var involvedPeople in peopleainvolvedFromLocal)
                    {
                        var peopleInvolvedModel = ConvertValvodexPeopleInvolvedDtoToMOdel(involvedPeople);
                        // Rows with an Id of 0 or below are skipped and never returned.
                        if (involvedPeople.Id > 0)
                        {
                            // Only FirstName is used. A person missing from the home's service
                            // users gets a null name but is still returned.
                            var name = homeServiceUsers.FirstOrDefault(x => x.Id == peopleInvolvedModel.Id)?.FirstName;
                            peopleInvolvedModel.FirstName = name;
                            peopleInvolvedfromLocal.Add(peopleInvolvedModel);
                        }
                    }
                    return peopleInvolvedfromLocal;
                }
                return new List<PeopleInvolvedInModel>();
            }
            catch (Exception ex)
            {
                LoggingManager.Error(ex);
                return new List<PeopleInvolvedInModel>();
            }
        }


        /// <summary>
        /// Sets only Id and sets IsSelected to true. The type values stay at their defaults in the
        /// returned model.
        /// </summary>
        private PeopleInvolvedInModel ConvertValvodexPeopleInvolvedDtoToMOdel(ValvodexPeopleInvolvedInAccidentEntity valvodexPeopleInvolvedInAccidentEntity)
        {
            try
            {
                var peopleInvolvedInModel = new PeopleInvolvedInModel()
                {
                    Id = valvodexPeopleInvolvedInAccidentEntity.Id,
                    IsSelected = true
                };
                return peopleInvolvedInModel;
            }
            catch (Exception ex)
            {
                LoggingManager.Error(ex);
                return null;
            }
        }

        /// <summary>
        /// Stores a person's body map points on the row matched by form GUID, person Id and both
        /// types. The points are joined with commas, so 3, 12 and 40 become "3,12,40", replacing
        /// the old string. No row is created when none matches, so
        /// SaveSelectedPeopleInvolvedInjuryToLocal must have stored the person first.
        /// </summary>
        public async Task SaveBodymapPointsToLocal(ValvodexPeopleInvolvedInAccidentDto valvodexPeopleInvolvedInAccidentDto, string valvodexIncidentAccidentGuid)
        {
            try
            {
                var valvodexPeopleInvolvedAccidentFromLocal = await LocalDatabaseService.Instance.ValvodexPeopleInvolvedInAccidentTable.Where(x => x.ValvodexFormGuid == valvodexIncidentAccidentGuid && x.Id == valvodexPeopleInvolvedInAccidentDto.Id && x.PeopleInvolvedType == valvodexPeopleInvolvedInAccidentDto.PeopleInvolvedType && x.TypeOfPeople == valvodexPeopleInvolvedInAccidentDto.TypeOfPeople).FirstOrDefaultAsync();
                if (valvodexPeopleInvolvedAccidentFromLocal != null)
                {
                    valvodexPeopleInvolvedAccidentFromLocal.BodyMapPoint = string.Join(",", valvodexPeopleInvolvedInAccidentDto.BodyMapPoints.ToArray());
                    // UpdateAsync writes back the whole stored row, carrying the other fields
                    // through unchanged.
                    await LocalDatabaseService.Instance.UpdateAsync(valvodexPeopleInvolvedAccidentFromLocal);
                }
            }
            catch (Exception ex)
            {

                LoggingManager.Error(ex);
            }
        }


        /// <summary>
        /// Returns the comma-joined body map string exactly as SaveBodymapPointsToLocal stored it,
        /// using the same four-part match. Splitting the string is left to the caller.
        /// </summary>
        public async Task<string> GetSelctedBodyMapPointsFromLocal(string ValvodexFormGuid, PeopleInvolvedInModel peopleInvolvedIn)
        {
            try
            {
                var valvodexPeopleInvolvedAccidentFromLocal = await LocalDatabaseService.Instance.ValvodexPeopleInvolvedInAccidentTable.Where(x => x.ValvodexFormGuid == ValvodexFormGuid && x.Id == peopleInvolvedIn.Id && x.PeopleInvolvedType == peopleInvolvedIn.PeopleInvolvedType && x.TypeOfPeople == peopleInvolvedIn.TypeOfPeople).FirstOrDefaultAsync();
                var bodyPoints = valvodexPeopleInvolvedAccidentFromLocal.BodyMapPoint;
                return bodyPoints;
            }
            catch (Exception ex)
            {

                LoggingManager.Error(ex);
                return null;
            }
        }

        /// <summary>
        /// Deletes every people-with-injury row of one form, with one DeleteAsync per row. Rows of
        /// other forms are untouched, and an empty result deletes nothing.
        /// </summary>
        public async Task DeleteAllPeopleInvolvedInAccidentFormInLocal(string incidentFormGuid)
        {
            try
            {
                var valvodexPeopleInvolvedInAccidentEntitiesInLocal = await LocalDatabaseService.Instance.ValvodexPeopleInvolvedInAccidentTable.Where(x => x.ValvodexFormGuid == incidentFormGuid).ToListAsync();
                foreach (var peopleInvolvedInjuryInjury in valvodexPeopleInvolvedInAccidentEntitiesInLocal)
                {
                    await LocalDatabaseService.Instance.DeleteAsync(peopleInvolvedInjuryInjury);
                }


            }
            catch (Exception ex)
            {

                LoggingManager.Error(ex);
            }
        }

        /// <summary>
        /// Overwrites LevelOfMedicalAttentionGiven on a matching row with the DTO's Ids text; no
        /// row is created if none matches. GetLevelOfMedicationFromLocal reads the value back by
        /// splitting it on commas.
        /// </summary>
        public async Task SaveLevelOfMedicationForPeoplenvolvedToLocal(ValvodexPeopleInvolvedInAccidentDto valvodexPeopleInvolvedInAccidentDto, string valvodexIncidentAccidentGuid)
        {
            try
            {
                // The row is matched by form GUID, person and types, so only this form's row is
                // updated.
                var valvodexPeopleInvolvedAccidentFromLocal = await LocalDatabaseService.Instance.ValvodexPeopleInvolvedInAccidentTable.Where(x => x.ValvodexFormGuid == valvodexIncidentAccidentGuid && x.Id == valvodexPeopleInvolvedInAccidentDto.Id && x.TypeOfPeople == valvodexPeopleInvolvedInAccidentDto.TypeOfPeople && x.PeopleInvolvedType == valvodexPeopleInvolvedInAccidentDto.PeopleInvolvedType).FirstOrDefaultAsync();
                if (valvodexPeopleInvolvedAccidentFromLocal != null)
                {
                    valvodexPeopleInvolvedAccidentFromLocal.LevelOfMedicalAttentionGiven = valvodexPeopleInvolvedInAccidentDto.Ids;
                    await LocalDatabaseService.Instance.UpdateAsync(valvodexPeopleInvolvedAccidentFromLocal);
                }
            }
            catch (Exception ex)
            {

                LoggingManager.Error(ex);
            }
        }


        /// <summary>
        /// Parses the stored comma-separated medical attention levels into integers, using the same
        /// four-part match as the save. Example: "2,,5" gives 2 and 5, and "1, 3" gives 1 and 3,
        /// because Convert.ToInt32 accepts surrounding spaces. A null column gives an empty list.
        /// An entry that is not a whole number throws, and the catch returns null.
        /// </summary>
        public async Task<List<int>> GetLevelOfMedicationFromLocal(string valvodexFormGuid, PeopleInvolvedInModel peopleInvolvedIn)
        {
            try
            {
                var medicationLevels = new List<int>();
                var valvodexPeopleInvolvedAccidentFromLocal = await LocalDatabaseService.Instance.ValvodexPeopleInvolvedInAccidentTable.Where(x => x.ValvodexFormGuid == valvodexFormGuid && x.Id == peopleInvolvedIn.Id && x.PeopleInvolvedType == peopleInvolvedIn.PeopleInvolvedType && x.TypeOfPeople == peopleInvolvedIn.TypeOfPeople).FirstOrDefaultAsync();
                var levelOfMedication = valvodexPeopleInvolvedAccidentFromLocal.LevelOfMedicalAttentionGiven?.Split(',').ToList();
                if (levelOfMedication != null)
                {
                    foreach (string level in levelOfMedication)
                    {
                        // Empty pieces, such as the one between two adjacent commas, are skipped
                        // rather than parsed.
                        if (!string.IsNullOrEmpty(level) && !string.IsNullOrWhiteSpace(level))
                        {
                            medicationLevels.Add(Convert.ToInt32(level));
                        }
                    }
                }
                return medicationLevels;
            }
            catch (Exception ex)
            {

                LoggingManager.Error(ex);
                return null;
            }

        }

        /// <summary>
        /// Like the medication save, this matches by form GUID, person and types.
        /// </summary>
        public async Task SaveBodyMapDescriptionDetailsToLocal(ValvodexPeopleInvolvedInAccidentDto valvodexPeopleInvolvedInAccidentDto, string valvodexIncidentAccidentGuid)
        {
            try
            {
                var peopleInvolvedInValvodexFormFromLocal = await LocalDatabaseService.Instance.ValvodexPeopleInvolvedInAccidentTable.Where(x => x.ValvodexFormGuid == valvodexIncidentAccidentGuid && x.Id == valvodexPeopleInvolvedInAccidentDto.Id && x.TypeOfPeople == valvodexPeopleInvolvedInAccidentDto.TypeOfPeople && x.PeopleInvolvedType == valvodexPeopleInvolvedInAccidentDto.PeopleInvolvedType).FirstOrDefaultAsync();
                if (peopleInvolvedInValvodexFormFromLocal != null)
                {
                    // Replaces any earlier description, so a null description in the DTO clears
                    // the stored text.
                    peopleInvolvedInValvodexFormFromLocal.BodyMapDescription = valvodexPeopleInvolvedInAccidentDto.BodyMapDescription;
                    await LocalDatabaseService.Instance.UpdateAsync(peopleInvolvedInValvodexFormFromLocal);
                }
            }
            catch (Exception ex)
            {

                LoggingManager.Error(ex);
            }
        }


        /// <summary>
        /// Returns a person's body map description for a form. The match uses only the form GUID
        /// and person Id, not the types. When one person has rows under several type pairs, the
        /// first row found supplies the text.
        /// </summary>
        public async Task< string> GetBodyMapDescriptionFromoLocal(string swatonFormGuid,int peopleInvolvedId)
        {
            try
            {
                var peopleInvolvedValvodexForm = await LocalDatabaseService.Instance.ValvodexPeopleInvolvedInAccidentTable.Where(x => x.ValvodexFormGuid == swatonFormGuid && x.Id == peopleInvolvedId).FirstOrDefaultAsync();
                return peopleInvolvedValvodexForm.BodyMapDescription;
            }
            catch (Exception ex)
            {

                LoggingManager.Error(ex);
                return string.Empty;
            }
        }


        /// <summary>
        /// Keeps one support plan row per form GUID. The first save inserts a row with a new
        /// ValvodexSupportPlanGuid. Later saves overwrite every copied field on that row while
        /// keeping its plan GUID and form GUID.
        /// </summary>
        public async Task SaveValvodexSupportPlanToLocal(ValvodexSupportPlanDto valvodexSupportPlanDto,string valvodexFormGuid)
        {
            try
            {
                // The plan is found by form GUID alone, so a form can never get a second plan row
                // through this method.
                var valvodexSupportPlanEntityFromLocal = await LocalDatabaseService.Instance.ValvodexSupportPlanTable.Where(x => x.ValvodexFormGuid == valvodexFormGuid).FirstOrDefaultAsync();
                if(valvodexSupportPlanEntityFromLocal == null)
                {
                    var valvodexSupportPlanEntity = new ValvodexSupportPlanEntity()
                    {
                        ValvodexSupportPlanGuid = Guid.NewGuid().ToString(),
                        Id = valvodexSupportPlanDto.Id,
                        ValvodexFormGuid = valvodexFormGuid,
                        IsSupportMailSendForTwoWeeks = valvodexSupportPlanDto.IsSupportMailSendForTwoWeeks,
                        IsSupportPlanRequired = valvodexSupportPlanDto.IsSupportPlanRequired,
                        IsSupportPlanUpdated = valvodexSupportPlanDto.IsSupportPlanUpdated,
                        SupportPlanCreatedAt = valvodexSupportPlanDto.SupportPlanCreatedAt,
                        SupportPlanCreatedById = valvodexSupportPlanDto.SupportPlanCreatedById,
                        SupportPlanRequiredNAComments = valvodexSupportPlanDto.SupportPlanRequiredNAComments,
                        SupportPlanRequiredNoComments = valvodexSupportPlanDto.SupportPlanRequiredNoComments,
                        SupportPlanRequiredYesComments = valvodexSupportPlanDto.SupportPlanRequiredYesComments,
                        SupportPlanUpdatedAt = valvodexSupportPlanDto.SupportPlanUpdatedAt,
                        SupportPlanUpdatedById = valvodexSupportPlanDto.SupportPlanUpdatedById,
                        ValvodexFormId = valvodexSupportPlanDto.ValvodexFormId
                    };
                    await LocalDatabaseService.Instance.InsertAsync(valvodexSupportPlanEntity);
                    return;
                }
                else
                {
                    // Id and ValvodexFormId are overwritten from the DTO as well, so the row holds
                    // the latest values the caller passed.
                    valvodexSupportPlanEntityFromLocal.Id = valvodexSupportPlanDto.Id;
                    valvodexSupportPlanEntityFromLocal.IsSupportMailSendForTwoWeeks = valvodexSupportPlanDto.IsSupportMailSendForTwoWeeks;
                    valvodexSupportPlanEntityFromLocal.IsSupportPlanRequired = valvodexSupportPlanDto.IsSupportPlanRequired;
                    valvodexSupportPlanEntityFromLocal.IsSupportPlanUpdated = valvodexSupportPlanDto.IsSupportPlanUpdated;
                    valvodexSupportPlanEntityFromLocal.SupportPlanCreatedAt = valvodexSupportPlanDto.SupportPlanCreatedAt;
                    valvodexSupportPlanEntityFromLocal.SupportPlanCreatedById = valvodexSupportPlanDto.SupportPlanCreatedById;
                    valvodexSupportPlanEntityFromLocal.SupportPlanRequiredNAComments = valvodexSupportPlanDto.SupportPlanRequiredNAComments;
                    valvodexSupportPlanEntityFromLocal.SupportPlanRequiredNoComments = valvodexSupportPlanDto.SupportPlanRequiredNoComments;
                    valvodexSupportPlanEntityFromLocal.SupportPlanRequiredYesComments = valvodexSupportPlanDto.SupportPlanRequiredYesComments;
                    valvodexSupportPlanEntityFromLocal.SupportPlanUpdatedAt = valvodexSupportPlanDto.SupportPlanUpdatedAt;
                    valvodexSupportPlanEntityFromLocal.SupportPlanUpdatedById = valvodexSupportPlanDto.SupportPlanUpdatedById;
                    valvodexSupportPlanEntityFromLocal.ValvodexFormId = valvodexSupportPlanDto.ValvodexFormId;
                    // UpdateAsync writes the modified stored entity back, keeping the plan GUID it
                    // was created with.
                    await LocalDatabaseService.Instance.UpdateAsync(valvodexSupportPlanEntityFromLocal);
                }
            }
            catch (Exception ex)
            {

                LoggingManager.Error(ex);
            }
        }

        /// <summary>
        /// Looks up the support plan by form GUID, as written by SaveValvodexSupportPlanToLocal.
        /// </summary>
        public async Task<ValvodexSupportPlanDto> GetSupportPlanDetailsFromLocal(string valvodexFormGuid)
        {
            try
            {
                var valvodexSupportPlanEntity = await LocalDatabaseService.Instance.ValvodexSupportPlanTable.Where(x => x.ValvodexFormGuid == valvodexFormGuid).FirstOrDefaultAsync();
                if(valvodexSupportPlanEntity != null)
                {
                    // The entity is copied into the DTO through a Newtonsoft.Json round trip,
                    // which matches properties by name. Entity properties the DTO lacks, such as
                    // the plan GUID unless the DTO has one of that name, are dropped.
                    return Newtonsoft.Json.JsonConvert.DeserializeObject<ValvodexSupportPlanDto>(Newtonsoft.Json.JsonConvert.SerializeObject(valvodexSupportPlanEntity));
                }
                // No stored plan gives a new empty DTO rather than null, so callers receive an
                // object either way.
                return new ValvodexSupportPlanDto();

            }
            catch (Exception ex)
            {

                LoggingManager.Error(ex);
                return new ValvodexSupportPlanDto();
            }
        }
    }
}
