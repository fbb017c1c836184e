/*
 * Copies audit instance overviews, employee grades, room mattress types and room records between
 * server DTOs and the local database, and reads cached rows back as DTOs. Loaders either upsert
 * single rows by key or clear and refill a whole table. Getters filter by the home in
 * ApplicationContext.CurrentHomeId or by a given home id, and map entity fields onto fresh DTOs,
 * parsing dates that are stored as strings. Several methods catch and log exceptions, then return
 * null, an empty list or nothing, so callers must check results rather than expect exceptions. The
 * two private refresh helpers prune local rows that no longer appear in a server list.
 */
using Evsavik.Dal;
using Evsavik.Dal.Entities;
using Evsavik.Dal.Entities.Audits;
using Evsavik.Dtos;
using Evsavik.Dtos.Audits;
using Evsavik.Dtos.GenericAudit;
using Evsavik.Helpers;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Evsavik.Services.Local.AuditLocalServices
{
    /// <summary>
    /// Generic Audits Local Service
    /// </summary>
    public partial class GenericAuditLocalServices
    {
        /// <summary>
        /// To Load Instances from Server
        /// </summary>
        /// <param name="auditInstace">Instances from server</param>
        /// <param name="auditTypeId">auditTypeId</param>
        /// <returns>if exists, updates else inserts in to Generic Audit Local Entity</returns>
        public async Task LoadInstanceToLocal(AuditInstanceOverviewDto auditInstace, int auditTypeId)
        {
            // Any exception from the lookup or the write is logged and swallowed, so the caller
            // cannot tell whether the row was stored.
            try
            {
                // The match needs both the server AuditInstanceId and the current home, so the
                // same instance id cached under another home counts as a new row here.
                var isOverviewExists = await LocalDatabaseService.Instance.GenericAuditInstanceOverViewTable.Where(x => x.AuditInstanceId == auditInstace.AuditInstanceId && x.HomeId == ApplicationContext.CurrentHomeId).FirstOrDefaultAsync();
                if (isOverviewExists == null)
                {
                    AuditInstaceOverViewEntity _instance = new AuditInstaceOverViewEntity();
                    // A local Guid is generated only when the row is new; the update branch never
                    // assigns AuditInstanceGuid, so an existing row keeps the Guid it was given
                    // first.
                    _instance.AuditInstanceGuid = Guid.NewGuid().ToString();
                    _instance.AuditTypeId = auditTypeId;
                    _instance.HomeId = ApplicationContext.CurrentHomeId;
                    _instance.AuditedByFullName = auditInstace.AuditedByFullName;
                    _instance.AuditInstanceId = auditInstace.AuditInstanceId;
                    _instance.AuditInstanceStatus = auditInstace.AuditInstanceStatus;
                    _instance.CreatedDate = auditInstace.CreatedDate;
                    _instance.Outcome1 = auditInstace.Outcome1;
                    _instance.Outcome2 = auditInstace.Outcome2;
                    _instance.Outcome2Description = auditInstace.Outcome2Description;
                    _instance.PdfType = auditInstace.PdfType;
                    _instance.ServiceUserFullName = auditInstace.ServiceUserFullName;
                    _instance.SubmittedDate = auditInstace.SubmittedDate;
                    _instance.HomeName = auditInstace.HomeName;
                    _instance.AuditTypeName = auditInstace.AuditTypeName;
                    // UserId is taken from the logged-in user in ApplicationContext, not from the
                    // server DTO.
                    _instance.UserId = ApplicationContext.CurrentLoggedInUsedId;
                    await LocalDatabaseService.Instance.InsertOrReplaceAsync(_instance);
                }
                else
                {
                    // A row flagged IsAuditInstanceUpdated is skipped entirely, so server values
                    // never overwrite it, including status, outcomes and submitted date.
                    if (!isOverviewExists.IsAuditInstanceUpdated)
                    {
                        isOverviewExists.AuditTypeId = auditTypeId;
                        isOverviewExists.HomeId = ApplicationContext.CurrentHomeId;
                        isOverviewExists.AuditedByFullName = auditInstace.AuditedByFullName;
                        isOverviewExists.AuditInstanceId = auditInstace.AuditInstanceId;
                        isOverviewExists.AuditInstanceStatus = auditInstace.AuditInstanceStatus;
                        isOverviewExists.CreatedDate = auditInstace.CreatedDate;
                        isOverviewExists.Outcome1 = auditInstace.Outcome1;
                        isOverviewExists.Outcome2 = auditInstace.Outcome2;
                        isOverviewExists.Outcome2Description = auditInstace.Outcome2Description;
                        isOverviewExists.PdfType = auditInstace.PdfType;
                        isOverviewExists.ServiceUserFullName = auditInstace.ServiceUserFullName;
                        isOverviewExists.SubmittedDate = auditInstace.SubmittedDate;
                        isOverviewExists.HomeName = auditInstace.HomeName;
                        isOverviewExists.AuditTypeName = auditInstace.AuditTypeName;
                        isOverviewExists.UserId = ApplicationContext.CurrentLoggedInUsedId;
                        await LocalDatabaseService.Instance.UpdateAsync(isOverviewExists);
                    }
                }
            }
            catch (Exception ex)
            {
                LoggingManager.Error(ex);
            }
        }
        /// <summary>
        /// To Get Instances list from Local
        /// </summary>
        /// <param name="auditTypeId">Audit Type ID</param>
        /// <returns>Session Instance Details list from local</returns>
        public async Task<List<AuditInstanceOverviewDto>> GetAuditInstancesFromLocalByAuditTypeId(int auditTypeId)
        {
            try
            {
                LoggingManager.Enter("GetAuditInstancesFromLocalByAuditTypeId", null);

                List<AuditInstanceOverviewDto> auditInstancesFromLocal = new List<AuditInstanceOverviewDto>();
                // Only rows for the current home and the given audit type are read; rows cached
                // under another home are not returned.
                var instancesFromlocal = await LocalDatabaseService.Instance.GenericAuditInstanceOverViewTable.Where(x => x.HomeId == ApplicationContext.CurrentHomeId && x.AuditTypeId == auditTypeId).ToListAsync();
                if (instancesFromlocal != null && instancesFromlocal.Count > 0)
                {
                    //converting instances to Audit Instance Overview Dto
                    foreach (var _instance in instancesFromlocal)
                    {
                        var source = new AuditInstanceOverviewDto();
                        source.AuditedByFullName = _instance.AuditedByFullName;
                        source.AuditInstanceId = _instance.AuditInstanceId;
                        source.AuditInstanceStatus = _instance.AuditInstanceStatus;
                        source.CreatedDate = _instance.CreatedDate;
                        source.Outcome1 = _instance.Outcome1;
                        source.Outcome2 = _instance.Outcome2;
                        source.Outcome2Description = _instance.Outcome2Description;
                        source.PdfType = _instance.PdfType;
                        source.ServiceUserFullName = _instance.ServiceUserFullName;
                        source.SubmittedDate = _instance.SubmittedDate;
                        source.HomeName = _instance.HomeName;
                        source.AuditTypeName = _instance.AuditTypeName;
                        source.AuditInstanceGuid = _instance.AuditInstanceGuid;
                        source.FrequencyId = _instance.FrequencyId;
                        // Each date is stored as a string; an empty or whitespace string leaves
                        // the DTO date at its default, while any other value is parsed by
                        // Convert.ToDateTime with the current culture, and a string it cannot
                        // parse throws into the catch so the whole call returns null.
                        if (!string.IsNullOrWhiteSpace(_instance.StartDateStr))
                        {
                            source.StartDate = Convert.ToDateTime(_instance.StartDateStr);
                        }
                        if (!string.IsNullOrWhiteSpace(_instance.DueDateStr))
                        {
                            source.DueDate = Convert.ToDateTime(_instance.DueDateStr);
                        }
                        if (!string.IsNullOrWhiteSpace(_instance.ActiveFromDateStr))
                        {
                            source.ActiveFromDate = Convert.ToDateTime(_instance.ActiveFromDateStr);
                        }
                        if (!string.IsNullOrWhiteSpace(_instance.ActiveToDateStr))
                        {
                            source.ActiveToDate = Convert.ToDateTime(_instance.ActiveToDateStr);
                        }
                        auditInstancesFromLocal.Add(source);
                    }
                }
                LoggingManager.Exit("GetAuditInstancesFromLocalByAuditTypeId", null);
                return auditInstancesFromLocal;
            }
            catch (Exception ex)
            {
                LoggingManager.Error(ex);
                // Null signals a failure, whereas no matching rows gives an empty list, so callers
                // should tell the two apart.
                return null;
            }
        }
        /// <summary>
        /// To Load Employees Grades To Local
        /// </summary>
        /// <param name="employeeGradesFromServer">employees Grades From Server</param>
        /// <returns>Loads in to Local DB</returns>
        public async Task LoadEmployeeGradesToLocal(List<EmployeeGradeDto> employeeGradesFromServer)
        {
            try
            {
                // A null or empty server list leaves the cached grades as they are instead of
                // clearing them.
                if (employeeGradesFromServer != null && employeeGradesFromServer.Count > 0)
                {
                    List<EmployeeGradeEntity> employeeGradeEntities = new List<EmployeeGradeEntity>();
                    foreach (var employeeGrade in employeeGradesFromServer)
                    {
                        EmployeeGradeEntity EmployeeGradesEntity = new EmployeeGradeEntity()
                        {
                            Id = employeeGrade.Id,
                            Grade = employeeGrade.Grade,
                            GradeTypeFk = employeeGrade.GradeTypeFk,
                            ManagerRoleId = employeeGrade.ManagerRoleId,
                            IsHomeBased = employeeGrade.IsHomeBased
                        };
                        employeeGradeEntities.Add(EmployeeGradesEntity);
                    }

                    // The table is cleared only after every DTO has been mapped, then refilled in
                    // one batch, so a load fully replaces the cached grades. If the server list
                    // holds grades with ids {1,2} and the table held {1,3}, the table ends with
                    // {1,2}.
                    await LocalDatabaseService.Instance.ClearAllContent<EmployeeGradeEntity>();
                    await LocalDatabaseService.Instance.InsertAllAsync<EmployeeGradeEntity>(employeeGradeEntities);
                }
            }
            catch (Exception ex)
            {
                LoggingManager.Error(ex);
            }
        }
        /// <summary>
        /// To Get Employees Grades from Local
        /// </summary>
        /// <returns>List of Employee Grades From Local</returns>
        public async Task<List<EmployeeGradeDto>> GetEmployeeGradesFromLocal()
        {
            try
            {
                var employeeGradesFromLocal = await LocalDatabaseService.Instance.EmployeeGradeTable.ToListAsync();
                // An empty table yields an empty list; only an exception produces null.
                if (employeeGradesFromLocal != null && employeeGradesFromLocal.Count > 0)
                {
                    var EmployeeGradeDtoList = new List<EmployeeGradeDto>();

                    foreach (var EmployeeGrade in employeeGradesFromLocal)
                    {
                        EmployeeGradeDto EmployeeGradeDto = new EmployeeGradeDto()
                        {
                            Id = EmployeeGrade.Id,
                            Grade = EmployeeGrade.Grade,
                            GradeTypeFk = EmployeeGrade.GradeTypeFk,
                            ManagerRoleId = EmployeeGrade.ManagerRoleId,
                            IsHomeBased = EmployeeGrade.IsHomeBased
                        };
                        EmployeeGradeDtoList.Add(EmployeeGradeDto);
                    }

                    return EmployeeGradeDtoList;
                }
                else
                {
                    return new List<EmployeeGradeDto>();
                }
            }
            catch (Exception ex)
            {
                LoggingManager.Error(ex);
                return null;
            }
        }
        /// <summary>
        /// To Get Audit details from local
        /// </summary>
        /// <param name="homeId">Id of the relevant Home</param>
        /// <returns>List Of AuditFrequency details from local</returns>
        public async Task<List<GenericAuditHomeFrequencyDto>> GetAuditDetailsFromLocal(int homeId)
        {
            try
            {
                List<GenericAuditHomeFrequencyDto> genericAuditHomeFrequencyDtos = new List<GenericAuditHomeFrequencyDto>();
                // Only the first scheduler row for the home is read; its JSON column holds the
                // whole frequency list for that home.
                var auditHomeScheduler = await LocalDatabaseService.Instance.AuditHomeSchedulerTable.Where(x => x.HomeId == homeId).FirstOrDefaultAsync();
                if (auditHomeScheduler != null)
                {
                    // JSON that cannot be parsed throws into the catch, which returns an empty
                    // list, so a parse failure and a home without a scheduler row look the same to
                    // the caller.
                    genericAuditHomeFrequencyDtos = JsonConvert.DeserializeObject<List<GenericAuditHomeFrequencyDto>>(auditHomeScheduler.GenericAuditHomeFrequencyJsonString);
                }
                return genericAuditHomeFrequencyDtos;
            }
            catch (Exception ex)
            {
                LoggingManager.Error(ex);
                return new List<GenericAuditHomeFrequencyDto>();
            }
        }


        /// <summary>
        /// Deletes local mattress types of the current home whose Id is absent from the given list,
        /// and adds or changes nothing. With local ids {1,2,3} and a list holding {1,3}, only the
        /// row with Id 2 is deleted. There is no try/catch here, so errors reach the caller.
        /// </summary>
        private async Task RefreshData(List<MattressTypeDto> mattresstypList)
        {
            var localroomMattressList = await GetMattressTypesFromLocal();
            foreach (var notInList in localroomMattressList)
            {
                var result = mattresstypList.Where(x => x.Id == notInList.Id).FirstOrDefault();
                if (result == null)
                {
                    // The delete also checks the current home, so types with the same Id under
                    // other homes are kept.
                    await LocalDatabaseService.Instance.RoomMattressTypesTable.DeleteAsync(x => x.Id == notInList.Id && x.HomeId == ApplicationContext.CurrentHomeId);
                }
            }
        }
        /// <summary>
        /// Removes local rooms missing from the given list. A room is removed only when neither its
        /// RoomId nor its RoomGuid appears in the list and it was not created locally. For example,
        /// a local room with RoomId 5 and a Guid unknown to the server is deleted if no listed room
        /// has RoomId 5.
        /// </summary>
        private async Task RefreshMattressRooms(List<RoomDetailsDto> roomMattressList)
        {
            var localList = await GetMattressRoomsFromLocal();
            // Rooms flagged IsCreatedLocally are never pruned, because the server list does not
            // yet contain them.
            var notInList = localList.Where(n => !roomMattressList.Select(n1 => n1.RoomId).Contains(n.RoomId) && !roomMattressList.Select(n1 => n1.RoomGuid).Contains(n.RoomGuid)).Where(x => !x.IsCreatedLocally);
            foreach (var roomMattress in notInList)
            {
                // The try/catch is per room, so one failed delete is logged and the loop moves on
                // to the remaining rooms.
                try
                {
                    // The entity passed to DeleteAsync carries only the Guid and RoomId of the
                    // room to remove.
                    RoomDetailsEntity roomDetailsEntity = new RoomDetailsEntity()
                    {
                        Guid = roomMattress.RoomGuid,
                        RoomId = roomMattress.RoomId
                    };
                    await LocalDatabaseService.Instance.DeleteAsync(roomDetailsEntity);
                }
                catch (Exception ex)
                {
                    LoggingManager.Error(ex);
                }
            }
        }

        public async Task<List<MattressTypeDto>> GetMattressTypesFromLocal()
        {
            try
            {

                var roomMattressList = new List<MattressTypeDto>();
                // Only types for the current home are read.
                var resultList = await LocalDatabaseService.Instance.RoomMattressTypesTable.Where(x => x.HomeId == ApplicationContext.CurrentHomeId).ToListAsync();
                if (resultList != null)
                {
                    foreach (var res in resultList)
                    {
                        MattressTypeDto mattressDto = new MattressTypeDto()
                        {
                            Description = res.Description,
                            Id = res.Id,
                            Name = res.Name
                        };
                        roomMattressList.Add(mattressDto);
                    }
                }

                // A home with no cached types yields an empty list.
                return roomMattressList;
            }
            catch (Exception ex)
            {
                LoggingManager.Error(ex);
                // Null means the read failed, and RefreshData enumerates this result directly.
                return null;
            }
        }
        /// <summary>
        /// Inserts a new room set-up row that links the room Guid to a mattress type, valid from
        /// the local current time and flagged as created locally but not updated, then returns the
        /// new row's Guid. Each call adds a row, and earlier set-ups for the same room stay in the
        /// table.
        /// </summary>
        public async Task<string> AssigningMattressTypeToRoomLocally(string roomGuid, int mattressTypeId)
        {
            RoomSetUpEntity newRoomSetUp = new RoomSetUpEntity()
            {
                Guid = Guid.NewGuid().ToString(),
                MattressTypeId = mattressTypeId,
                ValidFrom=DateTime.Now,
                IscreatedLocally=true,
                IsUpdatedLocally=false,
                RoomGuid=roomGuid    
            };
            await LocalDatabaseService.Instance.InsertAsync(newRoomSetUp);
            await LocalDatabaseService.Instance.CreateMattressRoomSetUpTable.ToListAsync();
            return newRoomSetUp.Guid;

        }
        /// <summary>
        /// Upserts a room keyed on its Guid. A missing row is inserted exactly as passed in; an
        /// existing row gets every other field copied from the argument. The Guid returned is the
        /// argument's, which matches the stored row in both branches.
        /// </summary>
        public async Task<string> AddRoomOrUpdateToLocal(RoomDetailsEntity roomDetailsDto)
        {
            
            var updateexisting = await LocalDatabaseService.Instance.RoomMattressTable.Where(x => x.Guid == roomDetailsDto.Guid).FirstOrDefaultAsync();
            if (updateexisting == null)
            {
                // On insert, IsUpdatedLocally keeps whatever value the caller set, unlike the
                // update branch.
                await LocalDatabaseService.Instance.InsertAsync(roomDetailsDto);
            }
            else
            {
                updateexisting.Guid = updateexisting.Guid;
                updateexisting.HomeId = roomDetailsDto.HomeId;
                updateexisting.IsActive = roomDetailsDto.IsActive;
                updateexisting.IscreatedLocally = roomDetailsDto.IscreatedLocally;
                // The update branch sets IsUpdatedLocally to true whatever value the incoming
                // entity holds, marking the row as changed on the device.
                updateexisting.IsUpdatedLocally = true;
                updateexisting.MattressDescription = roomDetailsDto.MattressDescription;
                updateexisting.MattressName = roomDetailsDto.MattressName;
                updateexisting.MattressTypeId = roomDetailsDto.MattressTypeId;
                updateexisting.NumberOfBeds = roomDetailsDto.NumberOfBeds;
                updateexisting.RoomId = roomDetailsDto.RoomId;
                updateexisting.RoomNumber = roomDetailsDto.RoomNumber;
                updateexisting.UserId = roomDetailsDto.UserId;
                updateexisting.ValidFrom = roomDetailsDto.ValidFrom;
                //update the entity if exists in db
                await LocalDatabaseService.Instance.UpdateAsync(updateexisting);
            }
            return roomDetailsDto.Guid;

        }
    }
}
