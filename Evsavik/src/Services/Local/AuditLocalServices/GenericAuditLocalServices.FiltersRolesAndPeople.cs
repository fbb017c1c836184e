/*
 * Caches audit reference data and user-entered records in the local database for an audit feature.
 * The filter configuration method fills a four-entry filter table from the server, or from
 * built-in defaults, the first time it runs online with an empty table, and then always answers
 * from the local table. The role and section loaders map server DTOs to entities and write each
 * batch with a single InsertOrReplaceAllAsync call. The employee and resident methods build new
 * rows tagged with a fresh Guid and the owning audit instance. LoadSelectedAnswers stores the
 * answers for one question instance and attaches their linked actions, taking each from the local
 * action table first and from the server otherwise. Every method catches and logs its own
 * exceptions instead of passing them to the caller.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Evsavik.Controls;
using Evsavik.Dal;
using Evsavik.Dal.Entities;
using Evsavik.Dal.Entities.Audits;
using Evsavik.Dtos;
using Evsavik.Dtos.Audits;
using Evsavik.Helpers;
using Evsavik.Models;
using Newtonsoft.Json;

namespace Evsavik.Services.Local.AuditLocalServices
{
    public partial class GenericAuditLocalServices
    {
        /// <summary>
        /// Gets the audit filter configuration details, either from server or local DB
        /// </summary>
        /// <returns>List of GenericAuditFilterConfigurationDto</returns>
        public async Task<List<GenericAuditFilterConfigurationDto>> GetAuditFilterConfigurationDetails()
        {
            // Any exception from the network check, the server call or the database is logged in
            // the catch block, and control falls through to the empty-list return at the end.
            try
            {
                // Get content data from server, if available
                if (NetworkConnectionIdentifier.NetworkConnectionStatus())
                {
                    // The server is consulted only while the local filter table is empty. Once any
                    // rows exist, later calls never refresh them from the server here.
                    var filterConfigurationListLocal = await LocalDatabaseService.Instance.GenericAuditFilterConfigurationTable.ToListAsync();
                    if (filterConfigurationListLocal.Count == 0)
                    {
                        // A null server response becomes an empty list, so each of the four
                        // FirstOrDefault lookups below misses and all four built-in defaults are
                        // used.
                        var filterConfigurationListServer = await GenericAuditService.Instance.GetAuditFilterConfigurationFromServer() ??
                                                            new List<GenericAuditFilterConfigurationDto>();
                        
                        // Filled in a fixed order with exactly one entry for each filter type 1 to
                        // 4, whether or not the server supplied that type.
                        var auditConfigurationDetailsFromServer = new List<GenericAuditFilterConfigurationDto>();
                        
                        // All Type actions
                        var allTypeActionsFilterServer = filterConfigurationListServer.FirstOrDefault(x => x.FilterType == 1);
                        // Only the first server entry with FilterType 1 is considered, and only if
                        // DefaultFilter has visible text. For example, an entry whose
                        // DefaultFilter is " " fails IsNullOrWhiteSpace and the built-in default
                        // is used instead. Later entries of the same type are ignored.
                        if (allTypeActionsFilterServer != null && !string.IsNullOrWhiteSpace(allTypeActionsFilterServer.DefaultFilter))
                        {
                            // The server's Id is overwritten with the filter type number, so the
                            // stored rows carry Ids 1 to 4 whatever Ids the server sent.
                            allTypeActionsFilterServer.Id = 1;
                            auditConfigurationDetailsFromServer.Add(allTypeActionsFilterServer);
                        }
                        else
                        {
                            // Fallback for type 1 when the server entry is absent or blank; the
                            // default string is stored exactly as written.
                            auditConfigurationDetailsFromServer.Add(new GenericAuditFilterConfigurationDto
                            {
                                Id = 1,
                                FilterType = 1,
                                DefaultFilter = "-1"
                            });
                        }

                        // All Level actions
                        var levelActionsFilterServer = filterConfigurationListServer.FirstOrDefault(x => x.FilterType == 2);
                        // The same first-match and non-blank rule as for type 1, applied to
                        // FilterType 2.
                        if (levelActionsFilterServer != null && !string.IsNullOrWhiteSpace(levelActionsFilterServer.DefaultFilter))
                        {
                            // Id is pinned to 2 to match the filter type, as for type 1.
                            levelActionsFilterServer.Id = 2;
                            auditConfigurationDetailsFromServer.Add(levelActionsFilterServer);
                        }
                        else
                        {
                            // Fallback for type 2, used when the server gives no usable type 2
                            // entry.
                            auditConfigurationDetailsFromServer.Add(new GenericAuditFilterConfigurationDto
                            {
                                Id = 2,
                                FilterType = 2,
                                DefaultFilter = "-1,1,2,3,4,5"
                            });
                        }

                        // Action status
                        var actionStatusFilterServer = filterConfigurationListServer.FirstOrDefault(x => x.FilterType == 3);
                        // The same first-match and non-blank rule, applied to FilterType 3.
                        if (actionStatusFilterServer != null && !string.IsNullOrWhiteSpace(actionStatusFilterServer.DefaultFilter))
                        {
                            // Id is pinned to 3 to match the filter type.
                            actionStatusFilterServer.Id = 3;
                            auditConfigurationDetailsFromServer.Add(actionStatusFilterServer);
                        }
                        else
                        {
                            // Fallback for type 3, stored verbatim.
                            auditConfigurationDetailsFromServer.Add(new GenericAuditFilterConfigurationDto
                            {
                                Id = 3,
                                FilterType = 3,
                                DefaultFilter = "Open,Closed"
                            });
                        }

                        // Action priority
                        var actionPriorityFilterServer = filterConfigurationListServer.FirstOrDefault(x => x.FilterType == 4);
                        // The same first-match and non-blank rule, applied to FilterType 4.
                        if (actionPriorityFilterServer != null && !string.IsNullOrWhiteSpace(actionPriorityFilterServer.DefaultFilter))
                        {
                            // Id is pinned to 4 to match the filter type.
                            actionPriorityFilterServer.Id = 4;
                            auditConfigurationDetailsFromServer.Add(actionPriorityFilterServer);
                        }
                        else
                        {
                            // Fallback for type 4, stored verbatim.
                            auditConfigurationDetailsFromServer.Add(new GenericAuditFilterConfigurationDto
                            {
                                Id = 4,
                                FilterType = 4,
                                DefaultFilter = "-1"
                            });
                        }

                        // Config count check
                        var configCountCheck = await LocalDatabaseService.Instance.GenericAuditFilterConfigurationTable.ToListAsync();
                        // The table is read again after the awaited server call, so the insert
                        // only happens if it is still empty at this point. The built list always
                        // holds four entries by now, so the remaining conditions are met whenever
                        // the table is empty.
                        if (configCountCheck.Count == 0 && auditConfigurationDetailsFromServer != null && auditConfigurationDetailsFromServer.Count > 0)
                        {
                            if (configCountCheck.Count <= 0)
                            {
                                // Empty state, add all
                                var configListToAdd =JsonConvert.DeserializeObject<List<GenericAuditFilterConfigurationEntity>>(JsonConvert.SerializeObject(auditConfigurationDetailsFromServer));
                                
                                // The JSON round trip above copies values between properties with
                                // matching names. DTO properties that have no counterpart on the
                                // entity are dropped.
                                if (configListToAdd != null && configListToAdd.Count > 0)
                                {
                                    // Add locally
                                    await LocalDatabaseService.Instance.InsertAllAsync(configListToAdd);
                                }
                            }
                        }
                    }
                }
                
                // Get everything from local DB now and display. This step is done to maintain uniformity
                var filterConfigurationList = await LocalDatabaseService.Instance.GenericAuditFilterConfigurationTable.ToListAsync();
                // Rows seeded just now and rows cached by earlier calls go through the same
                // conversion. An empty table, such as on a first run while offline, skips this
                // block and reaches the empty-list return.
                if (filterConfigurationList.Count > 0)
                {
                    // A reverse JSON round trip turns entities back into DTOs. No ordering is
                    // applied, so rows come back in whatever order the table query yields them.
                    var configListToDisplay =JsonConvert.DeserializeObject<List<GenericAuditFilterConfigurationDto>>(JsonConvert.SerializeObject(filterConfigurationList));
                    
                    if (configListToDisplay != null && configListToDisplay.Count > 0)
                    {
                        return configListToDisplay;
                    }
                }
            }
            catch (Exception ex)
            {
                LoggingManager.Error(ex);
            }
            // Callers get an empty list, never null, when offline with nothing cached, when the
            // table is still empty, or after a logged exception.
            return new List<GenericAuditFilterConfigurationDto>();
        }

        /// <summary>
        /// Load the user roles from server to local, for mapping -> display.
        /// This method is also used to remove older roles and replace with new roles if latest data is fetched
        /// </summary>
        /// <param name="userRolesFromServer"></param>
        /// <returns></returns>
        public async Task LoadUserRolesToLocal(List<ManagerRoleDto> userRolesFromServer)
        {
            // Exceptions are logged and swallowed, so the caller cannot tell whether the roles
            // were stored.
            try
            {
                // Enter and Exit are both inside the try block, so Exit is not logged when an
                // exception occurs.
                LoggingManager.Enter(nameof(LoadUserRolesToLocal));

                // Convert and load masters
                if (userRolesFromServer != null && userRolesFromServer.Count > 0)
                {
                    // Collects both newly created and updated entities, so one write at the end
                    // covers both cases.
                    var userRoleEntitiesToLoad = new List<ManagerRoleEntity>();
                    // Each lookup matches the current home, the current logged-in user and the
                    // role Id. A row with the same role Id cached for another user or home is a
                    // separate row and is not touched. Only roles in the incoming list are
                    // written; rows for other role Ids are left as they are. A null or empty list
                    // writes nothing.
                    foreach (var userRole in userRolesFromServer)
                    {
                        // Get role from the local DB
                        var userRoleFromLocal = await (LocalDatabaseService.Instance.ManagerRoleTable.Where(x =>
                                x.HomeId == ApplicationContext.CurrentHomeId && x.UserId == ApplicationContext.CurrentLoggedInUsedId && x.Id == userRole.Id)
                            .FirstOrDefaultAsync());
                        // No matching row means this role is new for this user and home, so it
                        // gets a freshly generated Guid.
                        if (userRoleFromLocal == null)
                        {
                            // This is a new local role, need to add
                            var managerRoleEntity = new ManagerRoleEntity
                            {
                                Guid = Guid.NewGuid().ToString(),
                                Id = userRole.Id,
                                RoleName = userRole.RoleName,
                                RoleIcon = userRole.RoleIcon,
                                SelectedByDefault = userRole.SelectedByDefault,
                                Description = userRole.Description,
                                CanArchiveActions = userRole.CanArchiveActions,
                                CanArchiveComplaints = userRole.CanArchiveComplaints,
                                UserId = ApplicationContext.CurrentLoggedInUsedId,
                                HomeId = ApplicationContext.CurrentHomeId
                            };
                            // The new entity is stamped with the current user and home, which is
                            // what the lookup above matches on the next call.
                            userRoleEntitiesToLoad.Add(managerRoleEntity);
                        }
                        else
                        {
                            // Update existing role
                            userRoleFromLocal.Id = userRole.Id;
                            // An existing row keeps its Guid, UserId and HomeId. Only the role's
                            // descriptive fields and archive permissions are refreshed from the
                            // server copy.
                            userRoleFromLocal.RoleName = userRole.RoleName;
                            userRoleFromLocal.RoleIcon = userRole.RoleIcon;
                            userRoleFromLocal.SelectedByDefault = userRole.SelectedByDefault;
                            userRoleFromLocal.Description = userRole.Description;
                            userRoleFromLocal.CanArchiveActions = userRole.CanArchiveActions;
                            userRoleFromLocal.CanArchiveComplaints = userRole.CanArchiveComplaints;
                            // The updated local entity is queued alongside the new ones, so it is
                            // written back in the same batch.
                            userRoleEntitiesToLoad.Add(userRoleFromLocal);
                        }
                    }
                    
                    // Load to local
                    await LocalDatabaseService.Instance.InsertOrReplaceAllAsync(userRoleEntitiesToLoad);
                }

                // Reached only when no exception was thrown, including when the incoming list was
                // null or empty.
                LoggingManager.Exit(nameof(LoadUserRolesToLocal));
            }
            catch (Exception ex)
            {
                LoggingManager.Error(ex);
            }
        }

        /// <summary>
        /// Load all the sections from server to local, for mapping -> display.
        /// </summary>
        /// <param name="sectionsFromServer"></param>
        /// <returns></returns>
        public async Task LoadAllSectionsToLocal(List<GenericAuditSectionDto> sectionsFromServer)
        {
            // Exceptions are logged and swallowed, as in the role loader.
            try
            {
                // Paired with the Exit call below; both sit inside the try block.
                LoggingManager.Enter(nameof(LoadAllSectionsToLocal));

                // Convert and load masters
                if (sectionsFromServer != null && sectionsFromServer.Count > 0)
                {
                    // Unlike the role loader, no local lookup is done. Each entity is built only
                    // from the server DTO and written in one batch.
                    var genericAuditSectionEntitiesToLoad = new List<GenericAuditSectionsEntity>();
                    // A null or empty input list skips the loop and the write altogether.
                    foreach (var genericAuditSection in sectionsFromServer)
                    {
                        // Copies the scalar section fields one-for-one. ActionRules has no direct
                        // column and is handled separately below.
                        var genericAuditSectionEntity = new GenericAuditSectionsEntity
                        {
                            Id = genericAuditSection.Id,
                            Name = genericAuditSection.Name,
                            Description = genericAuditSection.Description,
                            GenericAuditTypeId = genericAuditSection.GenericAuditTypeId,
                            IsActive = genericAuditSection.IsActive,
                            FolderId = genericAuditSection.FolderId,
                            OrderIndex = genericAuditSection.OrderIndex
                        };

                        // Add Lookups
                        if (genericAuditSection.ActionRules != null && genericAuditSection.ActionRules.Count > 0)
                        {
                            // ActionRules is stored as a JSON string. A section whose rule list is
                            // null or empty leaves ActionRulesString unset here, so readers of
                            // this column must handle a missing value.
                            genericAuditSectionEntity.ActionRulesString =
                                JsonConvert.SerializeObject(genericAuditSection.ActionRules);
                        }

                        // Every incoming section is queued, whether it is active or inactive.
                        genericAuditSectionEntitiesToLoad.Add(genericAuditSectionEntity);
                    }

                    // Load to local
                    await LocalDatabaseService.Instance.InsertOrReplaceAllAsync(genericAuditSectionEntitiesToLoad);
                }

                // Reached only when no exception was thrown.
                LoggingManager.Exit(nameof(LoadAllSectionsToLocal));
            }
            catch (Exception ex)
            {
                // Errors are logged only and are not reported back to the caller.
                LoggingManager.Error(ex);
            }
        }

        /// <summary>
        /// Add new employee to local database
        /// </summary>
        /// <param name="employee"></param>
        /// <param name="auditInstance"></param>
        /// <returns></returns>
        public async Task AddNewEmployeeToLocal(Employee employee, AuditInstanceModel auditInstance)
        {
            // A null employee or audit instance causes an exception that is caught and logged
            // below, and nothing is stored.
            try
            {
                // Logs entry into the method; the matching Exit is skipped if an exception occurs.
                LoggingManager.Enter(nameof(AddNewEmployeeToLocal));
                // Holds exactly one DTO, in the list form that LoadEmployeesToLocal accepts.
                var employeeDtoList = new List<EmployeeDto>();

                // A fresh EmployeeGuid ties this entity to the DTO handed to LoadEmployeesToLocal
                // below. The audit instance Guid and Id link it to its audit. The remaining fields
                // are copied one-for-one from the Employee model.
                var employeeEntity = new NewEmployeeEntity()
                {
                    EmployeeGuid = Guid.NewGuid().ToString(),
                    AuditInstanceGuid = auditInstance.AuditInstanceGuid,
                    AuditInstanceId = auditInstance.AuditInstanceId,
                    
                    Department = employee.Department,
                    Title = employee.Title,
                    Division = employee.Division,
                    Status = employee.Status,
                    HireDate = employee.HireDate,
                    PersonalProfile = employee.PersonalProfile,
                    FirstName = employee.FirstName,
                    LastName = employee.LastName,
                    FullName = employee.FullName,
                    Prefix = employee.Prefix,
                    HomePhone = employee.HomePhone,
                    MobilePhone = employee.MobilePhone,
                    Email = employee.Email,
                    Skype = employee.Skype,
                    BirthDate = employee.BirthDate,
                    PictureId = employee.PictureId,
                    Address_Line = employee.Address_Line,
                    Address_City = employee.Address_City,
                    Address_County = employee.Address_County,
                    Address_Area = employee.Address_Area,
                    Address_PostCode = employee.Address_PostCode,
                    ProbationReasonId = employee.ProbationReasonId,
                    HomeId = employee.HomeId,
                    Address_LocalAuthority = employee.Address_LocalAuthority,
                    Grade = employee.Grade,
                    Gender = employee.Gender,
                    MaritalStatus = employee.MaritalStatus,
                    NINumber = employee.NINumber,
                    PayMethod = employee.PayMethod,
                    Rate = employee.Rate,
                    ContractedHours = employee.ContractedHours,
                    Term = employee.Term,
                    CRB = employee.CRB,
                    IDType = employee.IDType,
                    IDReferenceNo = employee.IDReferenceNo,
                    IDExpiryDate = employee.IDExpiryDate,
                    Nationality = employee.Nationality,
                    Company = employee.Company,
                    EmploymentTerms = employee.EmploymentTerms,
                    IsOnLeave = employee.IsOnLeave,
                    UserId = employee.UserId,
                    IsAdmin = employee.IsAdmin,
                    MinisterId = employee.MinisterId,
                    MobileAppAccess = employee.MobileAppAccess,
                    IsPinRequired = employee.IsPinRequired,
                    PINNumber = employee.PINNumber,
                    IsPinUptoDate = employee.IsPinUptoDate,
                    CQCRegistration = employee.CQCRegistration,
                    Comments = employee.Comments,
                    CreatedDateTime = employee.CreatedDateTime,
                    UpdatedDateTime = employee.UpdatedDateTime,
                    HmRegisteredDate = employee.HmRegisteredDate,
                    TotalEmployees = employee.TotalEmployees,
                    HomeName = employee.HomeName,
                    CourseId = employee.CourseId,
                    GradeTextual = employee.GradeTextual,
                    TrainingCourseName = employee.TrainingCourseName,
                    RegionId = employee.RegionId,
                    UpdateFlag = employee.UpdateFlag,
                    IsUnderEmployeeSelected = employee.IsUnderEmployeeSelected,
                    IsCloseEmployeeSelected = employee.IsCloseEmployeeSelected,
                    IsUnderOrCloseEmployeeSelected = employee.IsUnderOrCloseEmployeeSelected,
                    IsInvestigationTabUserSelected = employee.IsInvestigationTabUserSelected,
                    IsSelected = employee.IsSelected,
                    EmployeeIdentifier = employee.EmployeeIdentifier,
                    IsEmployeeValid = employee.IsEmployeeValid,
                    UserName = employee.UserName,
                    UserPassword = employee.UserPassword,
                    RoleName = employee.RoleName,
                    IsUserValid = employee.IsUserValid,
                    EmployeeGradeIdsString = employee.EmployeeGradeIdsString
                };

                // The DTO carries only a subset of the employee. Id comes from the Employee model,
                // NINumber is taken from EmployeeIdentifier, and EmailId from Email.
                var employeeDto = new EmployeeDto()
                {
                    Id = employee.Id,
                    FullName = employeeEntity.FirstName + employeeEntity.LastName,
                    NINumber = employeeEntity.EmployeeIdentifier,
                    EmailId = employeeEntity.Email
                };
                // LoadEmployeesToLocal runs before the entity is written. If it throws, the catch
                // block is reached and the NewEmployeeEntity is never stored.
                employeeDtoList.Add(employeeDto);

                // Load to local
                await LoadEmployeesToLocal(employeeDtoList, employeeEntity.EmployeeGuid);
                // Add to entity list
                await LocalDatabaseService.Instance.InsertOrReplaceAsync(employeeEntity);
                // Reached only after both writes have finished.
                LoggingManager.Exit(nameof(AddNewEmployeeToLocal));
            }
            catch (Exception ex)
            {
                // Failures are logged only; the caller sees a normal completion.
                LoggingManager.Error(ex);
            }
        }

        /// <summary>
        /// Add new resident to local database
        /// </summary>
        /// <param name="newResident"></param>
        /// <param name="auditInstanceGuid"></param>
        /// <returns></returns>
        public async Task AddNewResidentToLocal(AddNewResidentToAuditInstanceDto newResident, string auditInstanceGuid)
        {
            // A null newResident or a null Resident inside it throws, and the exception is caught
            // and logged with nothing stored.
            try
            {
                // Logs entry; the matching Exit is skipped if an exception occurs.
                LoggingManager.Enter(nameof(AddNewResidentToLocal));

                // AuditInstanceId comes from the DTO while AuditInstanceGuid comes from the
                // separate parameter. A new ResidentGuid is generated on every call.
                var newResidentEntity = new NewResidentEntity()
                {
                    ResidentGuid = Guid.NewGuid().ToString(),
                    AuditInstanceId = newResident.AuditInstanceId,
                    AuditInstanceGuid = auditInstanceGuid,
                    Id = newResident.Resident.Id,
                    Name = newResident.Resident.Name,
                    ResidentTypeId = newResident.Resident.ResidentTypeId,
                    DateOfBirth = newResident.Resident.DateOfBirth,
                    HomeId = newResident.Resident.HomeId,
                    HomeName = newResident.Resident.HomeName,
                    ResidentTypeName = newResident.Resident.ResidentTypeName
                };

                // Add to entity list
                await LocalDatabaseService.Instance.InsertOrReplaceAsync(newResidentEntity);
                // Reached only after the insert has completed.
                LoggingManager.Exit(nameof(AddNewResidentToLocal));
            }
            catch (Exception ex)
            {
                // Errors are logged and swallowed.
                LoggingManager.Error(ex);
            }
        }

        /// <summary>
        /// Load all selected answers from server to local, for mapping -> display.
        /// </summary>
        /// <param name="selectedAnswers"></param>
        /// <param name="questionInstanceDetailsEntity"></param>
        /// <param name="auditTypeId"></param>
        /// <returns></returns>
        private async Task LoadSelectedAnswers(IEnumerable<AnswerListDto> selectedAnswers, QuestionInstanceDetailsEntity questionInstanceDetailsEntity, int auditTypeId)
        {
            // Exceptions from the local queries, the server fetch or the writes are all logged and
            // swallowed in the catch block.
            try
            {
                // Logs entry; the matching Exit is skipped if an exception occurs.
                LoggingManager.Enter(nameof(LoadSelectedAnswers));
                // Materialises the sequence once so it is enumerated a single time. A null
                // selectedAnswers makes ToList throw, which is caught below.
                var selectedAnswerList = selectedAnswers.ToList();
                if (selectedAnswerList != null && selectedAnswerList.Count > 0)
                {
                    
                    // Answers and actions are gathered into two separate batches and written after
                    // the loop.
                    var selectedAnswerDetailsEntitiesToLoad = new List<SelectedAnswersListEntity>();
                    // Holds both existing local actions and actions newly built from server data.
                    var auditActionsEntities = new List<AuditActionsEntity>();
                    foreach (var selectedAnswer in selectedAnswerList)
                    {
                        // QuestionInstanceGuid comes from the parent entity and links the answer
                        // to the local question instance, while QuestionInstanceId comes from the
                        // answer DTO. The four suggested-action fields are null when
                        // SuggestedAction is null.
                        var selectedAnswerDetailsEntity = new SelectedAnswersListEntity
                        {
                            QuestionInstanceGuid = questionInstanceDetailsEntity.QuestionInstanceGuid,
                            AnswerDescription = selectedAnswer.AnswerDescription,
                            Value = selectedAnswer.Value,
                            AnswerSetId = selectedAnswer.AnswerSetId,
                            ShowSubQuestion = selectedAnswer.ShowSubQuestion,
                            ProduceAction = selectedAnswer.ProduceAction,
                            HexColor = selectedAnswer.HexColor,
                            ShowIncorporateIntoHomeActionPlan = selectedAnswer.ShowIncorporateIntoHomeActionPlan,
                            AnswerId = selectedAnswer.AnswerId,
                            QuestionInstanceId = selectedAnswer.QuestionInstanceId,
                            QuestionTypeId = selectedAnswer.QuestionTypeId,
                            TextValue = selectedAnswer.TextValue,
                            ActionCreated = selectedAnswer.ActionCreated,
                            ActionId = selectedAnswer.ActionId,
                            IncorporateIntoHomeActionPlan = selectedAnswer.IncorporateIntoHomeActionPlan,
                            ShowScore = selectedAnswer.ShowScore,
                            PredefineActionCreation = selectedAnswer.PredefineActionCreation,
                            QuestionScoreId = selectedAnswer.QuestionScoreId,
                            Comment = selectedAnswer.Comment,
                            ActionRecommended = selectedAnswer.ActionRecommended,
                            SuggestedActionTitle = selectedAnswer.SuggestedAction?.Title,
                            SuggestedActionDescription = selectedAnswer.SuggestedAction?.Description,
                            PriorityFk = selectedAnswer.SuggestedAction?.PriorityFk,
                            PriorityDesc = selectedAnswer.SuggestedAction?.PriorityDesc,
                        };
                        // Every answer is queued, whether or not it has a linked action.
                        selectedAnswerDetailsEntitiesToLoad.Add(selectedAnswerDetailsEntity);

                        // Add actions locally
                        if (selectedAnswerDetailsEntity.ActionId.HasValue)
                        {
                           // The local action table is checked first, and the server is only
                           // called on a miss. Lookups read the table only, not entities queued
                           // earlier in this loop. So two answers with the same uncached ActionId
                           // each trigger a server call and each yield a separate entity with its
                           // own ActionGuid.
                           var action = await LocalDatabaseService.Instance.GenericAuditActionTable.Where(x=>x.ActionId == selectedAnswerDetailsEntity.ActionId).FirstOrDefaultAsync();
                            if(action!=null)
                            {
                                // An action already cached locally keeps all its other fields and
                                // is only re-pointed at this question instance's Guid.
                                action.QuestionInstanceGuid = selectedAnswerDetailsEntity.QuestionInstanceGuid;
                                auditActionsEntities.Add(action);
                            }
                            else
                            {
                                // One server request is made for each answer whose action is not
                                // cached. A null result skips that action, and the answer is still
                                // stored without it.
                                var actionDto= await GenericAuditService.Instance.GetActionDetails(Convert.ToInt32(selectedAnswerDetailsEntity.ActionId));
                                if (actionDto != null)
                                {
                                    // A new ActionGuid is generated. AuditTypeId comes from the
                                    // method parameter and QuestionInstanceGuid from the answer;
                                    // the other fields are copied from the server DTO. DateDue is
                                    // stored as the string form of its date part, with time set to
                                    // midnight and formatted by the current culture, and stays
                                    // null when DateDue is null.
                                    var auditActionEntity = new AuditActionsEntity
                                    {
                                        ActionGuid = Guid.NewGuid().ToString(),
                                        ActionDescription = actionDto.ActionDescription,
                                        ActionId = actionDto.ActionId,
                                        ActionIdView = actionDto.ActionIdView,
                                        ActionOwnerFullName = actionDto.ActionOwnerFullName,
                                        ActionOwnerGradeId = actionDto.ActionOwnerGradeId,
                                        ActionOwnerGradeName = actionDto.ActionOwnerGradeName,
                                        ActionResponsibleEmpFullName = actionDto.ActionResponsibleEmpFullName,
                                        ActionResponsibleEmpGradeId = actionDto.ActionResponsibleEmpGradeId,
                                        ActionResponsibleEmpGradeName = actionDto.ActionResponsibleEmpGradeName,
                                        ActionTitle = actionDto.ActionTitle,
                                        ArchivedDate = actionDto.ArchivedDate,
                                        AreaManagerEmail = actionDto.AreaManagerEmail,
                                        AreaManagerFullName = actionDto.AreaManagerFullName,
                                        AuditInstanceId = actionDto.AuditInstanceId,
                                        CategoryDesc = actionDto.CategoryDesc,
                                        CategoryFk = actionDto.CategoryFk,
                                        CategoryIconPath = actionDto.CategoryIconPath,
                                        CategoryShort = actionDto.CategoryShort,
                                        CompletitionPercentage = actionDto.CompletitionPercentage,
                                        CreatedByFk = actionDto.CreatedByFk,
                                        CreatedByFullName = actionDto.CreatedByFullName,
                                        DateDue = actionDto.DateDue?.Date.ToString(),
                                        EmployeeFk = actionDto.EmployeeFk,
                                        EndDate = actionDto.EndDate,
                                        ExternalReportId = actionDto.ExternalReportId,
                                        FirstUpdateRequest = actionDto.FirstUpdateRequest,
                                        FlagClearedDate = actionDto.FlagClearedDate,
                                        Flagged = actionDto.Flagged,
                                        FlagSetDate = actionDto.FlagSetDate,
                                        HomeId = actionDto.HomeId,
                                        HomeManagerEmail = actionDto.HomeManagerEmail,
                                        HomeName = actionDto.HomeName,
                                        IsArchived = actionDto.IsArchived,
                                        KLOEDesc = actionDto.KLOEDesc,
                                        KLOEIconPath = actionDto.KLOEIconPath,
                                        KLOEId = actionDto.KLOEId,
                                        LastUpdateRequest = actionDto.LastUpdateRequest,
                                        LoggedUserEmail = actionDto.LoggedUserEmail,
                                        LoggedUserFullName = actionDto.LoggedUserFullName,
                                        ManagerRoleName = actionDto.ManagerRoleName,
                                        OwnerFk = actionDto.OwnerFk,
                                        OwnerString = actionDto.OwnerString,
                                        PriorityDesc = actionDto.PriorityDesc,
                                        PriorityFK = actionDto.PriorityFK,
                                        PriorityShort = actionDto.PriorityShort,
                                        QuestionInstanceId = actionDto.QuestionInstanceId,
                                        RegionName = actionDto.RegionName,
                                        RelatedKloes = actionDto.RelatedKloes,
                                        ResponsibleString = actionDto.ResponsibleString,
                                        SecondUpdateRequest = actionDto.SecondUpdateRequest,
                                        StartDate = actionDto.StartDate,
                                        StateDescription = actionDto.StateDescription,
                                        StateDescriptionShort = actionDto.StateDescriptionShort,
                                        StateFk = actionDto.StateFk,
                                        StatusDescription = actionDto.StatusDescription,
                                        StatusDescriptionShort = actionDto.StatusDescriptionShort,
                                        StatusFk = actionDto.StatusFk,
                                        ThirdUpdateRequest = actionDto.ThirdUpdateRequest,
                                        ActionTipComment = actionDto.ActionTipComment,
                                        TipAddedDate = actionDto.TipAddedDate,
                                        TipAddedByEmployeeId = actionDto.TipAddedByEmployeeId,
                                        TipAddedByEmployeeName = actionDto.TipAddedByEmployeeName,
                                        QuestionInstanceGuid = selectedAnswerDetailsEntity.QuestionInstanceGuid,
                                        AuditTypeId = auditTypeId,
                                        LevelId = actionDto.LevelId, 
                                        LessonsLearnt =actionDto.LessonsLearnt, 
                                        IsCqcBreach =actionDto.IsCqcBreach, 
                                        RiskLevelLikelihoodId =actionDto.RiskLevelLikelihoodId, 
                                        RiskLevelImpactDescriptorId =actionDto.RiskLevelImpactDescriptorId
                                    };
                                    // Queued for the batch write after the loop; nothing is
                                    // written per answer.
                                    auditActionsEntities.Add(auditActionEntity);
                                }
                            }
                        }
                    }
                    // Load to local - answers
                    await LocalDatabaseService.Instance.InsertOrReplaceAllAsync(selectedAnswerDetailsEntitiesToLoad);

                    // Load to local - Actions
                    if (auditActionsEntities.Count > 0)
                    {
                        // Actions are written only after the answer batch succeeds. If that write
                        // throws, no actions are stored.
                        await LocalDatabaseService.Instance.InsertOrReplaceAllAsync(auditActionsEntities);
                    }
                }

                // Reached only when no exception was thrown, including when the answer list was
                // empty.
                LoggingManager.Exit(nameof(LoadSelectedAnswers));
            }
            catch (Exception ex)
            {
                // Errors are logged only, so a partial write, where answers are stored but actions
                // are not, is not reported to the caller.
                LoggingManager.Error(ex);
            }
        }
    }
}
