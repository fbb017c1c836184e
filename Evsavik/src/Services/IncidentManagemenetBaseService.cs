/*
 * Keeps a local copy of the incident form's lookup lists and of each home's people, and serves
 * both from that copy. GetBaseDataFromServer fetches the base data, LoadValvodexBaseDataToLocal
 * writes it table by table, and GetBaseDataFromLocal rebuilds the same shape from the tables. Both
 * directions use a JSON round trip, so the DTO and the local lists line up by member name. People
 * of a home come from the server in one call that refreshes all five kinds at once, and are then
 * read back per kind from three local tables. Every public method except
 * ConvertPeopleInvolvedDtoToEntity catches and logs failures, returning null, an empty result or
 * nothing instead of throwing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Evsavik.Common;
using Evsavik.Common.ApiUrls;
using Evsavik.Common.ApiWrappers;
using Evsavik.Controls;
using Evsavik.Dal;
using Evsavik.Dal.Entities;
using Evsavik.Dal.Entities.ValvodexIncidentBase;
using Evsavik.Dtos;
using Evsavik.Dtos.IncidentManagement.BaseData;
using Evsavik.Helpers;
using Evsavik.Models.IncidentBoard;
using Newtonsoft.Json;

namespace Evsavik.Services
{
    /// <summary>
    /// Base data of the incident form (lookup lists) and the people of a home that can be
    /// involved in an incident: fetched from the server when online, kept in the local database,
    /// and always read back from there.
    /// </summary>
    public class IncidentManagemenetBaseService
    {
        /// <summary>
        /// Shared instance used by the app. The class keeps no fields besides this one, so all the
        /// data it handles lives in the local database or on the server.
        /// </summary>
        public static readonly IncidentManagemenetBaseService Instance = new IncidentManagemenetBaseService();

        #region Base data

        /// <summary>
        /// Asks for the base data of the incident-management version named in AppConstants. Any
        /// failure is logged and gives null, which LoadValvodexBaseDataToLocal treats as nothing to
        /// store. The exit is logged only on success.
        /// </summary>
        public async Task<IncidentFormBaseData> GetBaseDataFromServer()
        {
            try
            {
                LoggingManager.Enter("GetBaseDataFromServer");
                var baseData = await ApiWrapper.GetResultsFromApiWithAuthorizationUsingGet<IncidentFormBaseData>(string.Format(ApiUrlsFromIncidentManagement.BaseDataUrl, AppConstants.ValvodexIncidentManagementVersion));
                LoggingManager.Exit("GetBaseDataFromServer");
                return baseData;
            }
            catch (Exception ex)
            {
                LoggingManager.Error(ex);
                return null;
            }
        }

        /// <summary>
        /// Replaces the stored lookup lists with the ones given. The lists map onto the entities by
        /// member name (see IncidentFormBaseLocalData). A list the server left out keeps its stored
        /// rows.
        /// </summary>
        public async Task LoadValvodexBaseDataToLocal(IncidentFormBaseData incidentFormBaseData)
        {
            try
            {
                LoggingManager.Enter("LoadValvodexBaseDataToLocal");
                if (incidentFormBaseData != null)
                {
                    // The DTO is written to JSON and read back as IncidentFormBaseLocalData, so
                    // each entity list is filled from the DTO member with the same JSON name. A
                    // member with no matching name comes through as null, and its table is left
                    // untouched.
                    var localData = JsonConvert.DeserializeObject<IncidentFormBaseLocalData>(JsonConvert.SerializeObject(incidentFormBaseData));

                    // Each table is cleared and refilled on its own, in this order. If one throws,
                    // the catch below logs it: the tables before it already hold the new rows, and
                    // those after it keep their old ones.
                    await ReplaceTableContent(localData.incidentTypes);
                    await ReplaceTableContent(localData.complainedPersonTypes);
                    await ReplaceTableContent(localData.natureOfComplaints);
                    await ReplaceTableContent(localData.abuseTypes);
                    await ReplaceTableContent(localData.incidentLocations);
                    await ReplaceTableContent(localData.medicationIncidentType);
                    await ReplaceTableContent(localData.financialIncidentType);
                    await ReplaceTableContent(localData.environmentalIncidentType);
                    await ReplaceTableContent(localData.restraintTypes);
                    await ReplaceTableContent(localData.prnTypes);
                    await ReplaceTableContent(localData.levelOfMedicalAttention);
                    await ReplaceTableContent(localData.selfProtectionTypes);
                    await ReplaceTableContent(localData.levelOfIncident);
                    await ReplaceTableContent(localData.gradeTypes);
                    await ReplaceTableContent(localData.valvodexNotificationTypes);
                    await ReplaceTableContent(localData.outcomes);
                    await ReplaceTableContent(localData.notificationTypes);
                    await ReplaceTableContent(localData.incidentWorkflowTasks);
                    await ReplaceTableContent(localData.states);
                    await ReplaceTableContent(localData.levelOfIncidentDescription);

                    // Fall types go through an explicit entity conversion instead of the JSON
                    // round trip. A null or empty FallTypes keeps the stored fall types, whereas
                    // an empty list for any table above clears that table.
                    if (incidentFormBaseData.FallTypes != null && incidentFormBaseData.FallTypes.Count > 0)
                    {
                        // LoadFallTypesListToLocal catches its own errors, so a failure there is
                        // logged inside it and never reaches the catch of this method.
                        await LoadFallTypesListToLocal(incidentFormBaseData.FallTypes);
                    }
                }
                LoggingManager.Exit("LoadValvodexBaseDataToLocal");
            }
            catch (Exception ex)
            {
                LoggingManager.Error(ex);
            }
        }

        /// <summary>
        /// Builds the base data from the stored lookup lists. Acquired types are not stored, so
        /// they stay null.
        /// </summary>
        public async Task<IncidentFormBaseData> GetBaseDataFromLocal()
        {
            try
            {
                LoggingManager.Enter("GetBaseDataFromLocal");
                // The tables are read one after another. A table with no rows gives an empty list
                // here.
                var localData = new IncidentFormBaseLocalData
                {
                    incidentTypes = await LocalDatabaseService.Instance.IncidentTypeTable.ToListAsync(),
                    complainedPersonTypes = await LocalDatabaseService.Instance.ComplainedPersonTypeTable.ToListAsync(),
                    natureOfComplaints = await LocalDatabaseService.Instance.NatureOfCompliantTable.ToListAsync(),
                    abuseTypes = await LocalDatabaseService.Instance.AbuseTypeTable.ToListAsync(),
                    incidentLocations = await LocalDatabaseService.Instance.IncidentLocationTable.ToListAsync(),
                    medicationIncidentType = await LocalDatabaseService.Instance.MedicationIncidentTypeTable.ToListAsync(),
                    financialIncidentType = await LocalDatabaseService.Instance.FinancialIncidentTypeTable.ToListAsync(),
                    environmentalIncidentType = await LocalDatabaseService.Instance.EnvironmentalIncidentTypeTable.ToListAsync(),
                    restraintTypes = await LocalDatabaseService.Instance.RestriantTypeTable.ToListAsync(),
                    prnTypes = await LocalDatabaseService.Instance.PrnTypeTable.ToListAsync(),
                    levelOfMedicalAttention = await LocalDatabaseService.Instance.LevelOfMedicalAttentionTable.ToListAsync(),
                    selfProtectionTypes = await LocalDatabaseService.Instance.SelfProtectionTypeTable.ToListAsync(),
                    levelOfIncident = await LocalDatabaseService.Instance.LevelOfIncidentTable.ToListAsync(),
                    gradeTypes = await LocalDatabaseService.Instance.GradeTypeTable.ToListAsync(),
                    valvodexNotificationTypes = await LocalDatabaseService.Instance.ValvodexNotificationTypeTable.ToListAsync(),
                    outcomes = await LocalDatabaseService.Instance.OutcomeTable.ToListAsync(),
                    notificationTypes = await LocalDatabaseService.Instance.NotificationTypeTable.ToListAsync(),
                    incidentWorkflowTasks = await LocalDatabaseService.Instance.IncidentWorkflowTaskTable.ToListAsync(),
                    states = await LocalDatabaseService.Instance.StateTable.ToListAsync(),
                    levelOfIncidentDescription = await LocalDatabaseService.Instance.LevelOfIncidentDescriptionTable.ToListAsync()
                };

                // The reverse JSON round trip maps the local lists back onto IncidentFormBaseData
                // by member name. Fall types are read separately and copied member by member.
                var baseData = JsonConvert.DeserializeObject<IncidentFormBaseData>(JsonConvert.SerializeObject(localData));
                var fallTypes = await LocalDatabaseService.Instance.FallTypetable.ToListAsync();
                baseData.FallTypes = fallTypes.Select(ConvertFallTypeEntityToDto).ToList();
                LoggingManager.Exit("GetBaseDataFromLocal");
                return baseData;
            }
            catch (Exception ex)
            {
                LoggingManager.Error(ex);
                // On failure the caller gets an empty object rather than null, unlike
                // GetBaseDataFromServer.
                return new IncidentFormBaseData();
            }
        }

        /// <summary>
        /// Replaces the stored fall types with the given list.
        /// </summary>
        public async Task LoadFallTypesListToLocal(List<FallTypeDto> fallTypes)
        {
            try
            {
                // A null list leaves the stored fall types as they are, while an empty list clears
                // them. Exceptions are logged here and not rethrown.
                if (fallTypes != null)
                {
                    await ReplaceTableContent(fallTypes.Select(ConvertFallTypeDtoToEntity).ToList());
                }
            }
            catch (Exception ex)
            {
                LoggingManager.Error(ex);
            }
        }

        /// <summary>
        /// Used by every lookup table. A null list means nothing was sent and changes nothing.
        /// Otherwise every row of T is deleted first, so rows missing from the new list do not
        /// linger, since insert-or-replace alone only adds or overwrites by key. Example: 5 stored
        /// rows and 3 new rows leave 3 rows, and an empty list leaves none. If the insert throws
        /// after the clear, the table stays empty and the exception goes to the caller.
        /// </summary>
        private async Task ReplaceTableContent<T>(List<T> rows)
        {
            if (rows != null)
            {
                await LocalDatabaseService.Instance.ClearAllContent<T>();
                if (rows.Count > 0)
                {
                    await LocalDatabaseService.Instance.InsertOrReplaceAllAsync(rows);
                }
            }
        }

        /// <summary>
        /// Copies the four members one to one. ConvertFallTypeEntityToDto is the exact inverse, so
        /// a stored and reloaded fall type keeps its Id, FallType, Active and LookupKey.
        /// </summary>
        private FallTypeEntity ConvertFallTypeDtoToEntity(FallTypeDto fallTypeDto)
        {
            return new FallTypeEntity()
            {
                Id = fallTypeDto.Id,
                FallType = fallTypeDto.FallType,
                Active = fallTypeDto.Active,
                LookupKey = fallTypeDto.LookupKey
            };
        }

        private FallTypeDto ConvertFallTypeEntityToDto(FallTypeEntity fallTypeEntity)
        {
            return new FallTypeDto()
            {
                Id = fallTypeEntity.Id,
                FallType = fallTypeEntity.FallType,
                Active = fallTypeEntity.Active,
                LookupKey = fallTypeEntity.LookupKey
            };
        }

        #endregion

        #region People of a home

        /// <summary>
        /// The five getters here differ only in the kind they pass on. Calling any of them
        /// refreshes all five kinds of the home when online, because the server returns them
        /// together.
        /// </summary>
        public async Task<List<PeopleInvolvedInModel>> GetAllServiceUsersFromHome(int homeId)
        {
            return await GetPeopleOfHome(homeId, (int)PeopleInvolvedInType.ServiceUser);
        }

        public async Task<List<PeopleInvolvedInModel>> GetAllEmployeesForHome(int homeId)
        {
            return await GetPeopleOfHome(homeId, (int)PeopleInvolvedInType.Employee);
        }

        public async Task<List<PeopleInvolvedInModel>> GetAllOtherPeopleListForHome(int homeId)
        {
            return await GetPeopleOfHome(homeId, (int)PeopleInvolvedInType.OtherProfessional);
        }

        public async Task<List<PeopleInvolvedInModel>> GetFamilyOrFriendListForHome(int homeId)
        {
            return await GetPeopleOfHome(homeId, (int)PeopleInvolvedInType.FamilyOrFriend);
        }

        public async Task<List<PeopleInvolvedInModel>> GetVisitorsListForHome(int homeId)
        {
            return await GetPeopleOfHome(homeId, (int)PeopleInvolvedInType.Visitors);
        }

        /// <summary>
        /// People of one kind (typeOfPeople) recorded on the form in one role (peopleInvolvedType),
        /// as saved by IncidentManagementLocalService.SavePeopleInvolvedInDetailsForForm. Rows are
        /// matched by the server form Id or by the local form GUID.
        /// </summary>
        public async Task<List<PeopleInvolvedInModel>> GetAllPeopleInvolvedDetails(ValvodexIncidentAccidentModel valvodexIncidentAccidentModel, int typeOfPeople, int peopleInvolvedType)
        {
            try
            {
                // A form may be known by its server Id, its local GUID, or both. A formId of 0
                // turns the Id match off and a null GUID turns the GUID match off; with both
                // missing, no row matches and an empty list comes back.
                var formId = Convert.ToInt32(valvodexIncidentAccidentModel.Id);
                var formGuid = valvodexIncidentAccidentModel.ValvodexIncidentAccidentGuid;
                // Kind and role must both match as well, so a person saved under one role is not
                // returned when another role is asked for.
                var peopleInvolved = await LocalDatabaseService.Instance.ValvodexIncidnetFormPeopleInvolvedTable
                    .Where(x => ((formId != 0 && x.ValvodexIncidentFormId == formId) || (formGuid != null && x.IncidnetFormId == formGuid))
                                && x.TypeOfPeople == typeOfPeople && x.PeopleInvolvedType == peopleInvolvedType)
                    .ToListAsync();
                var people = peopleInvolved.Select(ConvertPeopleInvolvedEntityToModel).ToList();

                // The rows hold no names: each comes from the stored people of the form's home.
                var homeId = valvodexIncidentAccidentModel.HomeId;
                // This reads only the local tables and does not refresh from the server, so names
                // reflect the last successful load of the home.
                var homePeople = await GetStoredPeopleOfHome(homeId, typeOfPeople);
                // The match is on Id, which for a saved row is the person's Id (see
                // ConvertPeopleInvolvedDtoToEntity). A row whose person is no longer stored for
                // the home gets an empty name rather than null: for example, row Id 12 with no
                // stored person 12.
                people.ForEach(x => x.FirstName = homePeople.FirstOrDefault(p => p.Id == x.Id)?.FirstName ?? string.Empty);
                return people;
            }
            catch (Exception ex)
            {
                // Any failure, including a null form model, is logged and gives an empty list.
                LoggingManager.Error(ex);
                return new List<PeopleInvolvedInModel>();
            }
        }

        /// <summary>
        /// The person's Id is kept both as Id and as PeopleDetails, which is what the local
        /// lookups of a form's people match on.
        /// </summary>
        public ValvodexIncidentFormPeopleInvolvedEntity ConvertPeopleInvolvedDtoToEntity(PeopleInvolvedInModel peopleInvolvedInModel)
        {
            // CreatedBy and UserId both take the user logged in at the time of conversion.
            return new ValvodexIncidentFormPeopleInvolvedEntity()
            {
                Id = peopleInvolvedInModel.Id,
                PeopleDetails = peopleInvolvedInModel.Id,
                TypeOfPeople = peopleInvolvedInModel.TypeOfPeople,
                PeopleInvolvedType = peopleInvolvedInModel.PeopleInvolvedType,
                BodyMapPoint = peopleInvolvedInModel.BodyMapValues,
                BodyMapDescription = peopleInvolvedInModel.BodyMapDescription,
                LevelOfMedicalAttentionGiven = peopleInvolvedInModel.MedicalAttentionLevel,
                CreatedBy = ApplicationContext.CurrentLoggedInUsedId,
                UserId = ApplicationContext.CurrentLoggedInUsedId
            };
        }

        /// <summary>
        /// FirstName is not set here; GetAllPeopleInvolvedDetails fills it from the home's stored
        /// people. PersonId comes from PeopleDetails, and selection always starts cleared.
        /// </summary>
        private PeopleInvolvedInModel ConvertPeopleInvolvedEntityToModel(ValvodexIncidentFormPeopleInvolvedEntity peopleInvolvedEntity)
        {
            return new PeopleInvolvedInModel()
            {
                Id = peopleInvolvedEntity.Id,
                PersonId = peopleInvolvedEntity.PeopleDetails,
                BodyMapValues = peopleInvolvedEntity.BodyMapPoint,
                BodyMapDescription = peopleInvolvedEntity.BodyMapDescription,
                MedicalAttentionLevel = peopleInvolvedEntity.LevelOfMedicalAttentionGiven,
                TypeOfPeople = peopleInvolvedEntity.TypeOfPeople,
                PeopleInvolvedType = peopleInvolvedEntity.PeopleInvolvedType,
                IsSelected = false
            };
        }

        /// <summary>
        /// The people of one kind (typeOfPeople) of the home: refreshed from the server when
        /// online, then read from the local database.
        /// </summary>
        private async Task<List<PeopleInvolvedInModel>> GetPeopleOfHome(int homeId, int typeOfPeople)
        {
            try
            {
                // If the refresh throws, the local read below is skipped and the catch gives an
                // empty list, even when stored people exist.
                await LoadPeopleOfHomeToLocal(homeId);
                return await GetStoredPeopleOfHome(homeId, typeOfPeople);
            }
            catch (Exception ex)
            {
                LoggingManager.Error(ex);
                return new List<PeopleInvolvedInModel>();
            }
        }

        /// <summary>
        /// The stored people of one kind (typeOfPeople) of the home: service users and staff have
        /// tables of their own, the other kinds share HomeOtherPeopleEntity by PeopleType.
        /// </summary>
        private async Task<List<PeopleInvolvedInModel>> GetStoredPeopleOfHome(int homeId, int typeOfPeople)
        {
            // Any kind other than service user or employee, including an unknown value, is looked
            // up in HomeOtherPeopleEntity by PeopleType. An unknown kind therefore yields an empty
            // list unless some rows carry that value.
            if (typeOfPeople == (int)PeopleInvolvedInType.ServiceUser)
            {
                var serviceUsers = await LocalDatabaseService.Instance.HomeServiceUserTable.Where(x => x.HomeId == homeId).ToListAsync();
                // Each model takes the requested kind as TypeOfPeople.
                return serviceUsers.Select(x => ConvertPersonToModel(x.Id, x.FirstName, x.ServiceUserIdentifier, x.BodyMapDescription, x.MedicalAttentionLevel, x.BodyMapValues, x.BodyMapNames, typeOfPeople)).ToList();
            }

            if (typeOfPeople == (int)PeopleInvolvedInType.Employee)
            {
                var employees = await LocalDatabaseService.Instance.HomeEmployeeTable.Where(x => x.HomeId == homeId).ToListAsync();
                return employees.Select(x => ConvertPersonToModel(x.Id, x.FirstName, x.ServiceUserIdentifier, x.BodyMapDescription, x.MedicalAttentionLevel, x.BodyMapValues, x.BodyMapNames, typeOfPeople)).ToList();
            }

            var otherPeople = await LocalDatabaseService.Instance.HomeOtherPeopleTable.Where(x => x.HomeId == homeId && x.PeopleType == typeOfPeople).ToListAsync();
            return otherPeople.Select(x => ConvertPersonToModel(x.Id, x.FirstName, x.ServiceUserIdentifier, x.BodyMapDescription, x.MedicalAttentionLevel, x.BodyMapValues, x.BodyMapNames, typeOfPeople)).ToList();
        }

        /// <summary>
        /// When online, stores the home's five people lists (service users, staff, other
        /// professionals, family or friends, visitors) that GetPeopleInvolvedDetails returns for
        /// the home, asked with no form (id 0). Offline, the stored lists are left as they are.
        /// </summary>
        private async Task LoadPeopleOfHomeToLocal(int homeId)
        {
            // Offline, the stored people stay as they are, so the read that follows works from the
            // last successful load.
            if (!NetworkConnectionIdentifier.NetworkConnectionStatus())
            {
                return;
            }

            // A form id of 0 asks for the home's people without any form; all five lists come back
            // in this one response.
            var peopleDetails = await ApiWrapper.GetResultsFromApiWithAuthorizationUsingGet<IncidentFormPeopleInvolvedDetailsDto>(
                string.Format(ApiUrlsFromIncidentManagement.GetPeopleInvolvedDetailsUrl, 0, homeId, AppConstants.ValvodexIncidentManagementVersion));
            // A null response keeps every stored list.
            if (peopleDetails == null)
            {
                return;
            }

            // Each list is handled on its own: a null list keeps that kind's stored rows, while a
            // non-null one replaces them.
            if (peopleDetails.ServiceUserList != null)
            {
                // The delete is limited to this home, so other homes' cached service users stay.
                // It runs before the insert so that people removed on the server also disappear
                // here. An empty list leaves the home with no service users stored.
                await LocalDatabaseService.Instance.SqlLiteAsyncConnection.ExecuteAsync("DELETE FROM HomeServiceUserEntity WHERE HomeId = ?", homeId);
                var serviceUsers = peopleDetails.ServiceUserList.Select(x => new HomeServiceUserEntity()
                {
                    Id = x.Id,
                    FirstName = x.FirstName,
                    ServiceUserIdentifier = x.ServiceUserIdentifier,
                    BodyMapDescription = x.BodyMapDescription,
                    MedicalAttentionLevel = x.MedicalAttentionLevel,
                    BodyMapValues = x.BodyMapValues,
                    BodyMapNames = x.BodyMapNames,
                    HomeId = homeId
                }).ToList();
                await LocalDatabaseService.Instance.InsertOrReplaceAllAsync(serviceUsers);
            }

            if (peopleDetails.StaffList != null)
            {
                // Same replace rule as for service users, applied to staff in HomeEmployeeEntity
                // and scoped to this home.
                await LocalDatabaseService.Instance.SqlLiteAsyncConnection.ExecuteAsync("DELETE FROM HomeEmployeeEntity WHERE HomeId = ?", homeId);
                var employees = peopleDetails.StaffList.Select(x => new HomeEmployeeEntity()
                {
                    Id = x.Id,
                    FirstName = x.FirstName,
                    ServiceUserIdentifier = x.ServiceUserIdentifier,
                    BodyMapDescription = x.BodyMapDescription,
                    MedicalAttentionLevel = x.MedicalAttentionLevel,
                    BodyMapValues = x.BodyMapValues,
                    BodyMapNames = x.BodyMapNames,
                    HomeId = homeId
                }).ToList();
                await LocalDatabaseService.Instance.InsertOrReplaceAllAsync(employees);
            }

            // The other three kinds share one table and are told apart by PeopleType. Each call
            // follows the same null-keeps, non-null-replaces rule.
            await LoadOtherPeopleOfHomeToLocal(homeId, (int)PeopleInvolvedInType.OtherProfessional, peopleDetails.OtherProfessionalList);
            await LoadOtherPeopleOfHomeToLocal(homeId, (int)PeopleInvolvedInType.FamilyOrFriend, peopleDetails.FamilyFriendsList);
            await LoadOtherPeopleOfHomeToLocal(homeId, (int)PeopleInvolvedInType.Visitors, peopleDetails.VisitorList);
        }

        private async Task LoadOtherPeopleOfHomeToLocal(int homeId, int peopleType, List<PeopleInvolvedInModel> people)
        {
            if (people == null)
            {
                return;
            }

            // Deleting by both home and PeopleType keeps the other kinds that share the table.
            // Example: refreshing visitors of home 4 removes only home 4's visitor rows and leaves
            // its family-or-friend and professional rows.
            await LocalDatabaseService.Instance.SqlLiteAsyncConnection.ExecuteAsync("DELETE FROM HomeOtherPeopleEntity WHERE HomeId = ? AND PeopleType = ?", homeId, peopleType);
            // PeopleType comes from the argument, not from the list, because GetStoredPeopleOfHome
            // filters on it.
            var otherPeople = people.Select(x => new HomeOtherPeopleEntity()
            {
                Id = x.Id,
                FirstName = x.FirstName,
                ServiceUserIdentifier = x.ServiceUserIdentifier,
                BodyMapDescription = x.BodyMapDescription,
                MedicalAttentionLevel = x.MedicalAttentionLevel,
                BodyMapValues = x.BodyMapValues,
                BodyMapNames = x.BodyMapNames,
                PeopleType = peopleType,
                HomeId = homeId
            }).ToList();
            await LocalDatabaseService.Instance.InsertOrReplaceAllAsync(otherPeople);
        }

        /// <summary>
        /// Id and PersonId both get the person's Id, matching how ConvertPeopleInvolvedDtoToEntity
        /// keeps it in both Id and PeopleDetails. Selection always starts cleared.
        /// </summary>
        private PeopleInvolvedInModel ConvertPersonToModel(int id, string firstName, string serviceUserIdentifier, string bodyMapDescription,
                                                           string medicalAttentionLevel, string bodyMapValues, string bodyMapNames, int typeOfPeople)
        {
            return new PeopleInvolvedInModel()
            {
                Id = id,
                PersonId = id,
                FirstName = firstName,
                ServiceUserIdentifier = serviceUserIdentifier,
                BodyMapDescription = bodyMapDescription,
                MedicalAttentionLevel = medicalAttentionLevel,
                BodyMapValues = bodyMapValues,
                BodyMapNames = bodyMapNames,
                TypeOfPeople = typeOfPeople,
                IsSelected = false
            };
        }

        #endregion
    }
}
