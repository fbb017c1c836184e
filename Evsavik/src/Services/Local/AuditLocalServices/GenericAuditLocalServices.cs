/*
 * Moves audit reference data between server DTOs and the app's local database. The Load… methods
 * map incoming DTO lists to entities and write them through LocalDatabaseService. The Get… and
 * Convert… methods read entities back and map them to DTOs. GetAuditHomesAlongWithCount alone
 * picks its source: it calls GenericAuditService when NetworkConnectionIdentifier reports a
 * connection and reads the cached table otherwise. Many methods scope rows by
 * ApplicationContext.CurrentHomeId, so that value must be set before they run. Methods wrapped in
 * try/catch log failures through LoggingManager instead of rethrowing, while the plain local
 * readers let exceptions reach the caller.
 */
using Evsavik.Controls;
using Evsavik.Dal;
using Evsavik.Dal.Entities.Audits;
using Evsavik.Dtos;
using Evsavik.Dtos.Audits;
using Evsavik.Helpers;
using Evsavik.Services.Local.AuditLocalServices;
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
        /// Takes the records from the server when online and saves them in the local database, otherwise reads them from the local database.
        /// </summary>
        /// <param name="myAuditFilterDto"></param>
        /// <returns></returns>
        public async Task<List<AuditHomesAndStatusDto>> GetAuditHomesAlongWithCount(MyAuditFilterDto myAuditFilterDto)
        {
            // Both lists start empty, so a failed or empty fetch returns an empty list rather than
            // null.
            List<AuditHomesAndStatusDto> auditHomesAndStatusDtos = new List<AuditHomesAndStatusDto>();
            List<AuditHomesAndStatusCountEntity> homesList = new List<AuditHomesAndStatusCountEntity>();
            try
            {
                // When online, the server is the only source and the cache is written but not
                // read. If the server returns null or nothing, homesList stays empty and the
                // method returns an empty list without looking at the stored rows.
                if (NetworkConnectionIdentifier.NetworkConnectionStatus())
                {
                    List<AuditHomesAndStatusDto> auditHomesAndStatusDtoFromService = await GenericAuditService.Instance.GetAuditHomesAndCountFromServer(myAuditFilterDto);
                    if (auditHomesAndStatusDtoFromService != null && auditHomesAndStatusDtoFromService.Count > 0)
                    {
                        // The DTO-to-entity mapping is a JSON round trip, so properties match by
                        // name. A property with no counterpart on the other type is dropped or
                        // left at its default.
                        var serilaizeData = JsonConvert.SerializeObject(auditHomesAndStatusDtoFromService);
                        homesList = JsonConvert.DeserializeObject<List<AuditHomesAndStatusCountEntity>>(serilaizeData);

                        if (homesList != null && homesList.Count > 0)
                        {
                            // Only the rows just fetched are written. Nothing is deleted from the
                            // table here.
                            await LocalDatabaseService.Instance.InsertOrReplaceAllAsync(homesList);
                        }
                    }
                }
                else
                {

                    homesList = await LocalDatabaseService.Instance.AuditHomesAndStatusCountTable.ToListAsync();
                }

                //Based on the Homes,finding the status based on count.
                if (homesList != null && homesList.Count > 0)
                {
                    // Whichever branch filled homesList, the same JSON round trip maps the
                    // entities back to DTOs for the caller.
                    var serilaizeData = JsonConvert.SerializeObject(homesList);
                    auditHomesAndStatusDtos = JsonConvert.DeserializeObject<List<AuditHomesAndStatusDto>>(serilaizeData);
                }
            }
            catch (Exception ex)
            {
                // Errors from the network call, the conversion or the database are logged and
                // swallowed. The caller gets whatever auditHomesAndStatusDtos held at that point,
                // which is the empty list unless the final conversion finished.
                LoggingManager.Error(ex);
            }

            return auditHomesAndStatusDtos;
        }

        /// <summary>
        ///  Loading residents that are list to localDb
        /// </summary>
        /// <returns></returns>
        public async Task LoadResidentsToLocal(List<ResidentDto> residents)
        {
            try
            {
                LoggingManager.Enter("LoadResidentsToLocal");
                // Collects one entity per incoming resident, either a new entity or the updated
                // stored one.
                List<ResidentEntity> residentEntities = new List<ResidentEntity>();
                foreach (var resident in residents)
                {
                    // A new Guid is generated for every resident, but it is used only when no
                    // stored row has the same Id. An existing row keeps its own Guid.
                    ResidentEntity residentEntity = new ResidentEntity()
                    {
                        Guid = Guid.NewGuid().ToString(),
                        DateOfBirth = resident.DateOfBirth,
                        HomeId = resident.HomeId,
                        HomeName = resident.HomeName,
                        Id = resident.Id,
                        Name = resident.Name,
                        ResidentTypeId = resident.ResidentTypeId,
                        ResidentTypeName = resident.ResidentTypeName
                    };

                    // The lookup is by server Id alone, not by home, so a resident whose HomeId
                    // changed updates the same row rather than creating a second one.
                    ResidentEntity existingResident = await LocalDatabaseService.Instance.ResidentsTable.Where(x => x.Id == resident.Id).FirstOrDefaultAsync();
                    if (existingResident != null)
                    {
                        existingResident.Id = resident.Id;
                        existingResident.Name = resident.Name;
                        existingResident.ResidentTypeId = resident.ResidentTypeId;
                        existingResident.ResidentTypeName = resident.ResidentTypeName;
                        existingResident.DateOfBirth = resident.DateOfBirth;
                        existingResident.HomeId = resident.HomeId;
                        existingResident.HomeName = resident.HomeName;
                        residentEntities.Add(existingResident);
                    }
                    else
                    {
                        residentEntities.Add(residentEntity);
                    }

                    await LocalDatabaseService.Instance.InsertOrReplaceAllAsync(residentEntities);
                }

                LoggingManager.Exit("LoadResidentsToLocal");
            }
            catch (Exception ex)
            {
                LoggingManager.Error(ex);
            }
        }

        /// <summary>
        /// Loading ResidentTypes that are list to LocalDB.
        /// </summary>
        /// <param name="residentTypes"></param>
        /// <returns></returns>
        public async Task LoadResidentTypesToLocal(List<ResidentTypeDto> residentTypes)
        {
            try
            {
                LoggingManager.Enter("LoadResidentTypesToLocal");
                List<ResidentTypeEntity> residentTypeEntities = new List<ResidentTypeEntity>();
                foreach (var residentType in residentTypes)
                {
                    // Existence is checked per pair of type Id and current home, so the same type
                    // Id can be stored once for each home. A type that is already stored is
                    // skipped entirely, and its Name is not refreshed.
                    var storedResidentType = await LocalDatabaseService.Instance.ResidentTypeTable.Where(x => x.Id == residentType.Id && x.HomeId == ApplicationContext.CurrentHomeId).FirstOrDefaultAsync();
                    if (storedResidentType == null)
                    {
                        // New rows are stamped with the current home, not a home taken from the
                        // DTO.
                        ResidentTypeEntity residentTypeEntity = new ResidentTypeEntity()
                        {
                            Guid = System.Guid.NewGuid().ToString(),
                            Id = residentType.Id,
                            Name = residentType.Name,
                            HomeId = ApplicationContext.CurrentHomeId
                        };
                        residentTypeEntities.Add(residentTypeEntity);
                    }
                    LoggingManager.Exit("LoadResidentTypesToLocal");
                }
                // All new types are written in one batch after the loop. If every type already
                // exists, the list is empty.
                await LocalDatabaseService.Instance.InsertOrReplaceAllAsync(residentTypeEntities);
            }
            catch (Exception ex)
            {
                LoggingManager.Error(ex);
            }
        }

        /// <summary>
        /// Current fetched Emp will be mapped with this model and inserted to the localdb
        /// </summary>
        /// <returns></returns>
        public async Task LoadEmployeesToLocal(List<EmployeeDto> employeeList, string localEmployeeString = null)
        {
            try
            {
                List<EmployeesEntity> employeesEntities = new List<EmployeesEntity>();
                // When no localEmployeeString is passed, each AuditEmployeeTable row whose Guid
                // matches an EmployeeGuid in NewEmployeeTable is deleted first. This clears
                // employees created on the device before the server list is merged in. Passing any
                // localEmployeeString, even an empty one, skips this cleanup.
                if (localEmployeeString == null)
                {
                    List<NewEmployeeEntity> employeeCreatedInLocal = await LocalDatabaseService.Instance.NewEmployeeTable.ToListAsync();
                    // Read once into memory, so each match below is an in-memory search rather
                    // than a query per locally created employee.
                    List<EmployeesEntity> employeesCreatedFromNewEmploeeTable = await LocalDatabaseService.Instance.AuditEmployeeTable.ToListAsync();
                    foreach (var employee in employeeCreatedInLocal)
                    {
                        EmployeesEntity existingEmployees = employeesCreatedFromNewEmploeeTable.FirstOrDefault(x => x.Guid == employee.EmployeeGuid);

                        if (existingEmployees != null)
                        {
                            // Rows are deleted one at a time as matches are found, before any
                            // server employee is processed.
                            await LocalDatabaseService.Instance.DeleteAsync(existingEmployees);
                        }
                    }
                }



                foreach (var employee in employeeList)
                {
                    // The match is by LocalId, which holds the server Id, across all homes. A
                    // matched row is updated in place and keeps its Guid, NI number and email.
                    EmployeesEntity existingEmployee = await LocalDatabaseService.Instance.AuditEmployeeTable.Where(x => x.LocalId == employee.Id).FirstOrDefaultAsync();

                    if (existingEmployee == null)
                    {
                        EmployeesEntity employeesEntity = new EmployeesEntity()
                        {
                            Guid = string.IsNullOrEmpty(localEmployeeString) ? System.Guid.NewGuid().ToString() : localEmployeeString,
                            LocalId = employee.Id,
                            LocalFullName = employee.FullName,
                            LocalHomeId = ApplicationContext.CurrentHomeId,
                            LocalNINumber = employee.NINumber,
                            LocalEmail = employee.EmailId
                        };
                        employeesEntities.Add(employeesEntity);
                    }
                    else
                    {
                        existingEmployee.LocalId = employee.Id;
                        existingEmployee.LocalFullName = employee.FullName;
                        // The stored row is moved to the current home, whatever home it was saved
                        // under before.
                        existingEmployee.LocalHomeId = ApplicationContext.CurrentHomeId;
                        employeesEntities.Add(existingEmployee);
                    }
                }
                // New and updated rows go through one upsert call at the end.
                await LocalDatabaseService.Instance.InsertOrReplaceAllAsync(employeesEntities);
            }
            catch (Exception ex)
            {
                LoggingManager.Error(ex);
            }
        }

        /// <summary>
        /// Employee List that is fetched from the server will be inserted to LocalDB
        /// </summary>
        /// <param name="employeeList"></param>
        /// <returns></returns>
        public async Task LoadEmployeesToLocalForHome(List<EmployeeDto> employeeList, string localEmployeeString = null)
        {
            try
            {
                List<EmployeesEntity> employeesEntities = new List<EmployeesEntity>();
                #region deleteFunction
                // Same cleanup of locally created employees as in LoadEmployeesToLocal, with the
                // same condition on localEmployeeString.
                if (localEmployeeString == null)
                {
                    List<NewEmployeeEntity> employeeCreatedInLocal = await LocalDatabaseService.Instance.NewEmployeeTable.ToListAsync();
                    List<EmployeesEntity> employeesCreatedFromNewEmploeeTable = await LocalDatabaseService.Instance.AuditEmployeeTable.ToListAsync();
                    foreach (var employee in employeeCreatedInLocal)
                    {
                        EmployeesEntity existingEmployees = employeesCreatedFromNewEmploeeTable.FirstOrDefault(x => x.Guid == employee.EmployeeGuid);

                        if (existingEmployees != null)
                        {
                            await LocalDatabaseService.Instance.DeleteAsync(existingEmployees);
                        }
                    }
                }
                #endregion
                // With an empty employeeList the loop body never runs, so the delete is not
                // executed and the home's stored employees stay as they are.
                foreach (var employee in employeeList)
                {
                    //The employees of the current home are deleted before they are loaded again.
                    await LocalDatabaseService.Instance.ExecuteAsync("DELETE FROM EmployeesEntity where LocalHomeId=" + ApplicationContext.CurrentHomeId);
                    // Unlike LoadEmployeesToLocal, no lookup is made. Every employee becomes a new
                    // row for the current home with a new or given Guid, and plain InsertAllAsync
                    // is used instead of an upsert.
                    EmployeesEntity employeesEntity = new EmployeesEntity()
                    {
                        Guid = string.IsNullOrEmpty(localEmployeeString) ? System.Guid.NewGuid().ToString() : localEmployeeString,
                        LocalId = employee.Id,
                        LocalFullName = employee.FullName,
                        LocalHomeId = ApplicationContext.CurrentHomeId,
                        LocalNINumber = employee.NINumber,
                        LocalEmail = employee.EmailId
                    };
                    employeesEntities.Add(employeesEntity);
                }
                await LocalDatabaseService.Instance.InsertAllAsync(employeesEntities);
            }
            catch (Exception ex)
            {
                LoggingManager.Error(ex);
            }
        }

        /// <summary>
        ///  Loads the outcomes to the local table
        /// </summary>
        /// <param name="auditOutComes"></param>
        /// <returns></returns>
        public async Task LoadOutcomesToLocal(List<AuditOutcomesDto> auditOutComes)
        {
            try
            {
                List<AuditOutComesEntity> outComesEntities = new List<AuditOutComesEntity>();
                foreach (var outComes in auditOutComes)
                {
                    // The new entity is built before the lookup. If a stored row exists, this
                    // entity only supplies values and is not inserted.
                    AuditOutComesEntity auditOutcomes = new AuditOutComesEntity()
                    {
                        Guid = System.Guid.NewGuid().ToString(),
                        DemandsAction = outComes.DemandsAction,
                        DemandsAudit = outComes.DemandsAudit,
                        Description = outComes.Description,
                        HexColor = outComes.HexColor,
                        Id = outComes.Id,
                        InitialState = outComes.InitialState,
                        Name = outComes.Name,
                        PDFClassName = outComes.PDFClassName
                    };

                    // Outcomes are matched by Id with no home filter. A stored row is overwritten
                    // field by field, so it keeps its original Guid.
                    AuditOutComesEntity existingOutcome = await LocalDatabaseService.Instance.AuditOutComesTable.Where(x => x.Id == outComes.Id).FirstOrDefaultAsync();
                    if (existingOutcome == null)
                    {
                        outComesEntities.Add(auditOutcomes);
                    }
                    else
                    {
                        existingOutcome.Id = auditOutcomes.Id;
                        existingOutcome.DemandsAction = auditOutcomes.DemandsAction;
                        existingOutcome.DemandsAudit = auditOutcomes.DemandsAudit;

                        existingOutcome.HexColor = auditOutcomes.HexColor;
                        existingOutcome.Description = auditOutcomes.Description;
                        existingOutcome.InitialState = auditOutcomes.InitialState;
                        existingOutcome.Name = auditOutcomes.Name;

                        existingOutcome.PDFClassName = auditOutcomes.PDFClassName;
                        outComesEntities.Add(existingOutcome);
                    }
                }
                // New and updated outcomes are written together in one upsert after the loop.
                await LocalDatabaseService.Instance.InsertOrReplaceAllAsync(outComesEntities);
            }
            catch (Exception ex)
            {
                LoggingManager.Error(ex);
            }
        }

        /// <summary>
        /// Based on the generic data,we are getting the information
        /// </summary>
        /// <param name="roomGuid"></param>
        /// <param name="currentHomeId"></param>
        /// <param name="frequesncyId"></param>
        /// <returns></returns>
        public async Task<List<AuditInstanceOverviewDto>> GetMattressAuditHistoryBasedOnRoomIdAndHomeId(string roomGuid, int currentHomeId, int? frequesncyId = null)
        {
            try
            {
                LoggingManager.Enter("GetMattressAuditHistoryBasedOnRoomIdAndHomeId");
                List<AuditInstanceOverviewDto> auditInstanceOverViewList = new List<AuditInstanceOverviewDto>();
                List<AuditInstaceOverViewEntity> result = new List<AuditInstaceOverViewEntity>();
                // A null frequesncyId drops the frequency filter and returns every overview row
                // for the room and home. A non-null value narrows the result to that frequency.
                if (frequesncyId != null)
                {
                    result = await LocalDatabaseService.Instance.GenericAuditInstanceOverViewTable
                                                        .Where(x => x.RoomGuid == roomGuid)
                                                        .Where(x => x.HomeId == currentHomeId)
                                                        .Where(x => x.FrequencyId == frequesncyId)
                                                        .ToListAsync();

                }
                else
                {
                    result = await LocalDatabaseService.Instance.GenericAuditInstanceOverViewTable
                                                        .Where(x => x.RoomGuid == roomGuid)
                                                        .Where(x => x.HomeId == currentHomeId)
                                                        .ToListAsync();
                }

                if (result != null && result.Count > 0)
                {
                    foreach (var historyDto in result)
                    {
                        // Only the listed fields are copied. Any other columns on the entity do
                        // not reach the DTO.
                        AuditInstanceOverviewDto auditInstanceOverView = new AuditInstanceOverviewDto()
                        {
                            AuditedByFullName = historyDto.AuditedByFullName,
                            AuditInstanceId = historyDto.AuditInstanceId,
                            AuditInstanceStatus = historyDto.AuditInstanceStatus,
                            CreatedDate = historyDto.CreatedDate,
                            Outcome1 = historyDto.Outcome1,
                            Outcome2 = historyDto.Outcome2,
                            Outcome2Description = historyDto.Outcome2Description,
                            PdfType = historyDto.PdfType,
                            ServiceUserFullName = historyDto.ServiceUserFullName,
                            SubmittedDate = historyDto.SubmittedDate,
                            HomeName = historyDto.HomeName,
                            AuditTypeName = historyDto.AuditTypeName,
                            AuditInstanceGuid = historyDto.AuditInstanceGuid
                        };
                        auditInstanceOverViewList.Add(auditInstanceOverView);
                    }
                }
                // With no matching rows, the method returns an empty list, not null.
                LoggingManager.Exit("GetMattressAuditHistoryBasedOnRoomIdAndHomeId");
                return auditInstanceOverViewList;
            }
            catch (Exception ex)
            {
                LoggingManager.Error(ex);
                // A failure here returns null, so callers have to handle both null and an empty
                // list.
                return null;
            }
        }

        /// <summary>
        /// Mapping the answerEntities with AnswersModel
        /// </summary>
        /// <param name="genericAnswersList"></param>
        /// <returns></returns>
        public async Task LoadGenericAnswersListInLocal(List<GenericAnswersDto> genericAnswersList)
        {
            try
            {
                // A null or empty list leaves the stored answers untouched. Otherwise the answers
                // table on the second connection is cleared and refilled wholesale.
                if (genericAnswersList != null && genericAnswersList.Count > 0)
                {
                    // Mapping happens before the clear, so an exception while mapping leaves the
                    // old answers in place.
                    List<GenericAnswersEntity> genericAnswersListEntities = genericAnswersList.Select(ConvertGenericAnswerDtoToEntity).ToList();
                    await LocalDatabaseService.Instance.ClearAllContentInSecondConnectionString<GenericAnswersEntity>();
                    // Stored through the second-connection methods, so these answers sit on a
                    // different connection from the other tables this class writes.
                    await LocalDatabaseService.Instance.InsertAllInSecondConnectionAsync(genericAnswersListEntities);

                }
            }
            catch (Exception ex)
            {
                LoggingManager.Error(ex);

            }
        }

        /// <summary>
        /// Converting the Genericentity with AnswerDto
        /// </summary>
        /// <param name="genericAnswer"></param>
        /// <returns></returns>
        private GenericAnswersEntity ConvertGenericAnswerDtoToEntity(Evsavik.Dtos.Audits.GenericAnswersDto genericAnswer)
        {
            // A straight field copy. Unlike the other entity builders here, no Guid is generated.
            return new GenericAnswersEntity()
            {
                Id = genericAnswer.Id,
                Description = genericAnswer.Description,
                AfterValue = genericAnswer.AfterValue,
                Value = genericAnswer.Value,
                LookupKey = genericAnswer.LookupKey,
                AnswerSetId = genericAnswer.AnswerSetId,
                ShowSubQuestion = genericAnswer.ShowSubQuestion,
                ProduceAction = genericAnswer.ProduceAction,
                IsPositive = genericAnswer.IsPositive,
                ShowIncorporateIntoHomeActionPlan = genericAnswer.ShowIncorporateIntoHomeActionPlan,
                HexColor = genericAnswer.HexColor,
                ShowScore = genericAnswer.ShowScore,
                PredefineActionCreation = genericAnswer.PredefineActionCreation
            };
        }

        /// <summary>
        /// It Will Load the residents in the localDb
        /// </summary>
        /// <returns></returns>
        public async Task<List<ResidentDto>> GetResidentsListFromLocal()
        {
            List<ResidentDto> Localresidents = new List<ResidentDto>();
            // Scoped to the current home. There is no try/catch, so database errors propagate to
            // the caller.
            List<ResidentEntity> residents = await LocalDatabaseService.Instance.ResidentsTable.Where(x => x.HomeId == ApplicationContext.CurrentHomeId).ToListAsync();
            if (residents != null)
            {
                foreach (var residentEntity in residents)
                {
                    ResidentDto resident = new ResidentDto()
                    {
                        DateOfBirth = residentEntity.DateOfBirth,
                        HomeId = residentEntity.HomeId,
                        HomeName = residentEntity.HomeName,
                        Id = residentEntity.Id,
                        Name = residentEntity.Name,
                        ResidentTypeId = residentEntity.ResidentTypeId,
                        ResidentTypeName = residentEntity.ResidentTypeName
                    };

                    // Keeps only the first row per resident Id, so duplicate stored rows for one
                    // Id yield a single DTO.
                    if (!Localresidents.Any(x => x.Id == residentEntity.Id))
                    {
                        Localresidents.Add(resident);
                    }
                }
            }

            return Localresidents;
        }

        /// <summary>
        /// Employee are loaded for the localDb
        /// </summary>
        /// <returns></returns>
        public async Task<List<EmployeeDto>> GetEmployeesListBasedOnHomeId()
        {
            List<EmployeeDto> localEmpList = new List<EmployeeDto>();
            // Filtered on LocalHomeId, which both employee loaders set to the current home.
            List<EmployeesEntity> employeeEntities = await LocalDatabaseService.Instance.AuditEmployeeTable.Where(x => x.LocalHomeId == ApplicationContext.CurrentHomeId).ToListAsync();
            if (employeeEntities != null)
            {
                foreach (var employee in employeeEntities)
                {
                    EmployeeDto employeeDto = new EmployeeDto()
                    {
                        FullName = GetEmployeeNameWithUniqueIdentifier(employee),
                        Id = employee.LocalId,
                    };

                    // Keeps the first row per LocalId, so an employee stored twice for this home
                    // appears once.
                    if (!localEmpList.Any(x => x.Id == employee.LocalId))
                    {
                        localEmpList.Add(employeeDto);
                    }
                }
            }
            return localEmpList;
        }

        /// <summary>
        /// Employee name with NI Number
        /// </summary>
        /// <param name="employeeEntity"></param>
        /// <returns></returns>
        private string GetEmployeeNameWithUniqueIdentifier(EmployeesEntity employeeEntity)
        {
            string empNamewithUniqueIdentifier = string.Empty;
            if (employeeEntity != null)
            {
                // Example: LocalFullName "A B" with LocalNINumber "X1" gives "A B - X1"; a null,
                // empty or whitespace NI number gives just "A B". A null entity yields an empty
                // string.
                empNamewithUniqueIdentifier = string.IsNullOrWhiteSpace(employeeEntity.LocalNINumber) ? employeeEntity.LocalFullName : employeeEntity.LocalFullName + " - " + employeeEntity.LocalNINumber;
            }

            return empNamewithUniqueIdentifier;
        }

        /// <summary>
        /// Entity is mapped with the DTO
        /// </summary>
        /// <returns></returns>
        public async Task<List<AuditOutcomesDto>> ConvertOutcomesEntityEntityToModel()
        {
            List<AuditOutcomesDto> localAuditOutcomesList = new List<AuditOutcomesDto>();
            // Reads every stored outcome with no home filter, matching how LoadOutcomesToLocal
            // stores them without a home.
            List<AuditOutComesEntity> auditOutComesEntities = await LocalDatabaseService.Instance.AuditOutComesTable.ToListAsync();
            if (auditOutComesEntities != null)
            {
                foreach (var outComEntity in auditOutComesEntities)
                {
                    AuditOutcomesDto auditOutcomes = new AuditOutcomesDto()
                    {
                        Id = outComEntity.Id,
                        Name = outComEntity.Name,
                        DemandsAction = outComEntity.DemandsAction,
                        DemandsAudit = outComEntity.DemandsAudit,
                        Description = outComEntity.Description,
                        HexColor = outComEntity.HexColor,
                        InitialState = outComEntity.InitialState,
                        PDFClassName = outComEntity.PDFClassName
                    };
                    localAuditOutcomesList.Add(auditOutcomes);
                }
            }
            return localAuditOutcomesList;
        }

        /// <summary>
        /// These are populated for the matresses areas
        /// </summary>
        /// <returns></returns>
        public async Task<List<ResidentTypeDto>> ConvertResidentTypessEntityEntityToModel()
        {
            List<ResidentTypeDto> localResidentTypesList = new List<ResidentTypeDto>();
            // Filtered by the current home, matching the HomeId that LoadResidentTypesToLocal
            // stamps on each row it creates.
            List<ResidentTypeEntity> residentTypeEntities = await LocalDatabaseService.Instance.ResidentTypeTable.Where(x => x.HomeId == ApplicationContext.CurrentHomeId).ToListAsync();
            if (residentTypeEntities != null)
            {
                foreach (var emp in residentTypeEntities)
                {
                    ResidentTypeDto residentTypeDto = new ResidentTypeDto()
                    {
                        Id = emp.Id,
                        Name = emp.Name
                    };
                    localResidentTypesList.Add(residentTypeDto);
                }
            }
            return localResidentTypesList;
        }

        public async Task LoadMatressRoomDetailsToLocal(List<RoomDetailsDto> roomDetails)
        {
            try
            {
                foreach (var details in roomDetails)
                {
                    // Rooms are matched by RoomId alone and written one at a time: insert for a
                    // new room, update for a stored one. Rooms stored earlier in the loop are
                    // already visible to later lookups.
                    RoomDetailsEntity roomMattress = await LocalDatabaseService.Instance.RoomMattressTable.Where(x => x.RoomId == details.RoomId).FirstOrDefaultAsync();
                    if (roomMattress == null)
                    {
                        RoomDetailsEntity roomEntity = new RoomDetailsEntity()
                        {
                            Guid = System.Guid.NewGuid().ToString(),
                            IsActive = details.IsActive,
                            MattressAuditStatus = details.MattressAuditStatus,
                            MattressAuditStatusKey = details.MattressAuditStatusKey,
                            MattressDescription = details.MattressDescription,
                            MattressName = details.MattressName,
                            MattressTypeId = details.MattressTypeId,
                            NumberOfBeds = details.NumberOfBeds,
                            RoomId = details.RoomId,
                            RoomNumber = details.RoomNumber,
                            HomeId = ApplicationContext.CurrentHomeId,
                            UserId = ApplicationContext.CurrentLoggedInUsedId,
                            RoomSetUpId=details.RoomSetupId
                        };
                        await LocalDatabaseService.Instance.InsertOrReplaceAsync(roomEntity);
                    }
                    else
                    {
                        roomMattress.IsActive = details.IsActive;
                        roomMattress.MattressAuditStatus = details.MattressAuditStatus;
                        roomMattress.MattressAuditStatusKey = details.MattressAuditStatusKey;
                        roomMattress.MattressDescription = details.MattressDescription;
                        roomMattress.MattressName = details.MattressName;
                        roomMattress.MattressTypeId = details.MattressTypeId;
                        roomMattress.NumberOfBeds = details.NumberOfBeds;
                        roomMattress.RoomId = details.RoomId;
                        roomMattress.RoomNumber = details.RoomNumber;
                        // An existing room is re-stamped with the current home and user, replacing
                        // whatever values it had.
                        roomMattress.HomeId = ApplicationContext.CurrentHomeId;
                        roomMattress.UserId = ApplicationContext.CurrentLoggedInUsedId;
                        roomMattress.RoomSetUpId = details.RoomSetupId;
                        await LocalDatabaseService.Instance.UpdateAsync(roomMattress);
                    }
                }
                // Runs only after every room has been written, and receives the full incoming
                // list. If any write throws, control jumps to the catch and this call is skipped.
                await RefreshMattressRooms(roomDetails);
            }
            catch (Exception ex)
            {
                LoggingManager.Error(ex);
            }
        }
    }
}
