/*
 * Wraps the mobile app's calls to the audit, action, employee, resident, room and mock-inspection
 * endpoints behind one shared instance, turning each HTTP exchange into a typed result. Most
 * methods send a single request through ApiWrapperForAuditApp, ApiWrapperForHomeVisit or
 * ApiWrapper, log any exception through LoggingManager, and then return an empty object, an empty
 * list, null, 0, false or true instead of throwing, so callers must check the result rather than
 * catch. Several methods also keep the local SQLite store in step with the server: they replace
 * feature, action-level, risk, soft-label, service-user and mock-inspection rows after a fetch,
 * and some read those rows back when NetworkConnectionIdentifier reports no connection. SaveAnswer
 * and GetAuditInstanceDetails additionally depend on state held elsewhere, namely the question
 * list in ApplicationContext and the section rows in the local database.
 */
using Evsavik.Common;
using Evsavik.Common.ApiUrls;
using Evsavik.Common.ApiWrappers;
using Evsavik.Controls;
using Evsavik.Dal;
using Evsavik.Dal.Entities;
using Evsavik.Dal.Entities.Audits;
using Evsavik.Dtos;
using Evsavik.Dtos.Audits;
using Evsavik.Dtos.GenericAudit;
using Evsavik.Dtos.HomeVisit;
using Evsavik.Dtos.IncidentManagement;
using Evsavik.Helpers;
using Evsavik.Models;
using Evsavik.Services.Local;
using Evsavik.Services.Local.AuditLocalServices;
using Evsavik.Services.Local.KloeWizard;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using ServiceUser = Evsavik.Dtos.IncidentManagement.ServiceUser;

namespace Evsavik.Services
{
    /// <summary>
    /// Declares no fields apart from Instance, so its methods share no state of their own; anything
    /// they share goes through ApplicationContext, LocalDatabaseService and the local service
    /// singletons.
    /// </summary>
    public class GenericAuditService
    {
        /// <summary>
        /// Shared instance used by callers and by the class itself, as in GetAuditInstanceDetails
        /// calling Instance.GetAllSections and LoadRiskDetailsFromServer calling
        /// Instance.GetAllFiltersForRequiredActions.
        /// </summary>
        public static readonly GenericAuditService Instance = new GenericAuditService();

        /// <summary>
        /// Reads the homes list from the GenericAudit controller. Whatever the wrapper yields, null
        /// included, is returned unchanged; only an exception is turned into an empty list.
        /// </summary>
        public async Task<List<HomeListItem>> GetUserHomes()
        {
            try
            {
                return await ApiWrapperForAuditApp.GetResultsFromApiWithAuthorizationUsingGet<List<HomeListItem>>("api/GenericAudit/GetUserHomes");
            }
            catch (Exception ex)
            {
                LoggingManager.Error(ex);
                return new List<HomeListItem>();
            }
        }

        /// <summary>
        /// Same lookup served by the Homes controller, with a flag appended to the query. A bool in
        /// an interpolated string renders as True or False, so passing true gives
        /// "api/homes/GetUserHomes?includeHeadOffices=True". Failure yields an empty list.
        /// </summary>
        public async Task<List<HomeListItem>> GetUserHomesForMockInspection( bool includeHeadOffices)
        {
            try
            {
                return await ApiWrapperForAuditApp.GetResultsFromApiWithAuthorizationUsingGet<List<HomeListItem>>($"api/homes/GetUserHomes?includeHeadOffices={includeHeadOffices}");
            }
            catch (Exception ex)
            {
                LoggingManager.Error(ex);
                return new List<HomeListItem>();
            }
        }

        /// <summary>
        /// Calls the Homes controller path without the includeHeadOffices flag, so the server
        /// applies its own default for that parameter; an exception yields an empty list.
        /// </summary>
        public async Task<List<HomeListItem>> GetServiceUserHomes()
        {
            try
            {
                return await ApiWrapperForAuditApp.GetResultsFromApiWithAuthorizationUsingGet<List<HomeListItem>>("api/Homes/GetUserHomes");
            }
            catch (Exception ex)
            {
                LoggingManager.Error(ex);
                return new List<HomeListItem>();
            }
        }

        /// <summary>
        /// Fetches the filter configuration used by the audit screens; on any exception the caller
        /// gets an empty list rather than null.
        /// </summary>
        public async Task<List<GenericAuditFilterConfigurationDto>> GetAuditFilterConfigurationFromServer()
        {
            try
            {
                return await ApiWrapperForAuditApp.GetResultsFromApiWithAuthorizationUsingGet<List<GenericAuditFilterConfigurationDto>>($"api/GenericAudit/GetAuditFilterConfiguration");
            }
            catch (Exception ex)
            {
                LoggingManager.Error(ex);
                return new List<GenericAuditFilterConfigurationDto>();
            }
        }

        /// <summary>
        /// Chooses the endpoint from ApplicationContext.IsFromGenericDashBoard. The dashboard path
        /// sends both ids, so homeId 12 with the default roleId gives
        /// "GetMyAuditSchedules?HomeId=12&amp;RoleId=0"; the other path sends only homeId, and
        /// roleId is then ignored.
        /// </summary>
        public async Task<List<AuditPlannerOverviewDto>> GetGenericAuditTypesForHome(int homeId, int roleId = 0)
        {
            try
            {
                // The empty list is overwritten by whichever branch runs, so it only matters if
                // neither request assigns; an exception in either request skips to the catch
                // instead.
                List<AuditPlannerOverviewDto> genericAuditTypes = new List<AuditPlannerOverviewDto>();
                if (ApplicationContext.IsFromGenericDashBoard)
                {
                    genericAuditTypes = await ApiWrapperForAuditApp.GetResultsFromApiWithAuthorizationUsingGet<List<AuditPlannerOverviewDto>>($"api/GenericAudit/GetMyAuditSchedules?HomeId={homeId}&RoleId={roleId}");
                }
                else
                {
                    genericAuditTypes = await ApiWrapperForAuditApp.GetResultsFromApiWithAuthorizationUsingGet<List<AuditPlannerOverviewDto>>($"api/GenericAudit/GetConductAuditsOverview?homeId={homeId}");
                }

                // May be null if the wrapper returned null for the chosen endpoint; only
                // exceptions are mapped to an empty list.
                return genericAuditTypes;
            }
            catch (Exception ex)
            {
                LoggingManager.Error(ex);
                return new List<AuditPlannerOverviewDto>();
            }
        }

        /// <summary>
        /// Mobile form of the schedule query, returning a single AuditHomeDataDto; on failure a
        /// fresh, empty AuditHomeDataDto is returned, never null.
        /// </summary>
        public async Task<AuditHomeDataDto> GetMyAuditSchedulesForMobile(int homeId, int roleId = 0)
        {
            try
            {
                return await ApiWrapperForAuditApp.GetResultsFromApiWithAuthorizationUsingGet<AuditHomeDataDto>($"api/GenericAudit/GetMyAuditSchedulesForMobile?HomeId={homeId}&RoleId={roleId}");

            }
            catch (Exception ex)
            {
                LoggingManager.Error(ex);
                return new AuditHomeDataDto();
            }
        }

        /// <summary>
        /// Uses the same URL as the dashboard branch of GetGenericAuditTypesForHome but reads the
        /// body as GenericAuditHomeFrequencyDto items, so both methods depend on one server
        /// response shape.
        /// </summary>
        public async Task<List<GenericAuditHomeFrequencyDto>> GetMyAuditSchedules(int homeId, int roleId = 0)
        {
            try
            {
                return await ApiWrapperForAuditApp.GetResultsFromApiWithAuthorizationUsingGet<List<GenericAuditHomeFrequencyDto>>($"api/GenericAudit/GetMyAuditSchedules?HomeId={homeId}&RoleId={roleId}");

            }
            catch (Exception ex)
            {
                LoggingManager.Error(ex);
                return new List<GenericAuditHomeFrequencyDto>();
            }
        }

        /// <summary>
        /// Parameters arrive as auditTypeId then homeId, but the query lists homeId first; callers
        /// must pass them in the declared order, since both are plain ints and a swap would
        /// compile.
        /// </summary>
        public async Task<List<AuditInstanceOverviewDto>> GetAuditInstancesByHomeAndAuditType(int auditTypeId, int homeId)
        {
            try
            {
                return await ApiWrapperForAuditApp.GetResultsFromApiWithAuthorizationUsingGet<List<AuditInstanceOverviewDto>>($"api/GenericAudit/GetAuditInstances?homeId={homeId}&auditTypeId={auditTypeId}");
            }
            catch (Exception ex)
            {
                // Called through the Helpers namespace prefix, which reaches the same
                // LoggingManager used by the other catch blocks in this class.
                Helpers.LoggingManager.Error(ex);
                return new List<AuditInstanceOverviewDto>();
            }
        }

        /// <summary>
        /// Builds the full details of one audit instance and, when isLoadQuestions is true, merges
        /// in the question answers and per-section action data. The merge step also reloads the
        /// section catalogue into the local database so that each section's action rules can be
        /// read back from there.
        /// </summary>
        public async Task<AuditInstanceDetailsDto> GetAuditInstanceDetails(int instanceId, bool isLoadQuestions = true)
        {
            try
            {
                // The task is started but not awaited here, so the details request runs while the
                // questions request below is awaited; both must finish before the merge.
                var instanceDetailsTask = ApiWrapperForAuditApp.GetResultsFromApiWithAuthorizationUsingGet<AuditInstanceDetailsDto>($"api/GenericAudit/GetAuditInstanceDetails?auditInstanceId={instanceId}");
                GenericAuditDetailsDto genericAuditInstanceDto = null;
                // With isLoadQuestions false the questions object stays null, the merge block
                // below is skipped, and the details come back exactly as the server sent them.
                if (isLoadQuestions)
                {
                    genericAuditInstanceDto = await GetAuditInstanceActionQuestions(instanceId);
                }

                // Awaited only after the questions call, which is what allows the two requests to
                // overlap.
                var instanceDetails = await instanceDetailsTask;
                // Merging needs both responses. GetAuditInstanceActionQuestions catches its own
                // errors and returns null, so a failed questions call leaves the details unmerged
                // rather than failing the whole method.
                if (instanceDetails != null && genericAuditInstanceDto != null)
                {
                    // The question list from the action-questions endpoint replaces whatever list
                    // came with the details response.
                    instanceDetails.Questions = genericAuditInstanceDto.Questions;

                    // Section data is merged only when both the details and the questions response
                    // carry at least one section entry; otherwise the sections stay as sent.
                    if (instanceDetails.Sections != null && instanceDetails.Sections.ToList().Count > 0 && genericAuditInstanceDto.AuditSectionInstances != null && genericAuditInstanceDto.AuditSectionInstances.ToList().Count > 0)
                    {
                        // Refreshes the full section catalogue and stores it locally before the
                        // loop, because the loop reads each section's ActionRulesString from the
                        // local table. If the fetch returns null or nothing, the table keeps
                        // whatever an earlier load stored.
                        List<GenericAuditSectionDto> sections = await Instance.GetAllSections();
                        if (sections != null && sections.Count > 0)
                        {
                            await GenericAuditLocalServices.Instance.LoadAllSectionsToLocal(sections);
                        }
                        // Iterates a copy of the sections, so assigning to section properties
                        // inside the loop does not disturb the enumeration.
                        foreach (var section in instanceDetails.Sections.ToList())
                        {
                            // A section is updated only when the questions response has a section
                            // instance whose SectionId equals the section's Id; sections without
                            // such a match keep their server values.
                            if (genericAuditInstanceDto.AuditSectionInstances.ToList().FirstOrDefault(x => x.SectionId == section.Id) != null)
                            {
                                // Copies ActionId from the first matching section instance; if
                                // several instances share a SectionId, the first one wins.
                                instanceDetails.Sections.ToList()[instanceDetails.Sections.ToList().IndexOf(section)].ActionId = genericAuditInstanceDto.AuditSectionInstances.ToList().FirstOrDefault(x => x.SectionId == section.Id)
                                                                                                                                                           .ActionId;
                                // Copies the Comment from the same first matching section
                                // instance.
                                instanceDetails.Sections.ToList()[instanceDetails.Sections.ToList().IndexOf(section)].Comment = genericAuditInstanceDto.AuditSectionInstances.ToList().FirstOrDefault(x => x.SectionId == section.Id).Comment;
                                // Looks up the locally stored section row with the same Id to
                                // reach its serialized action rules.
                                var sectionDetails = await LocalDatabaseService.Instance.GenericAuditSectionsTable.Where(x => x.Id == section.Id).FirstOrDefaultAsync();
                                // A missing row, or a blank ActionRulesString, leaves the
                                // section's ActionRules as the server sent it.
                                if (sectionDetails != null && !string.IsNullOrWhiteSpace(sectionDetails.ActionRulesString))
                                {
                                    // The stored string must be a JSON array of SectionActionRule;
                                    // malformed JSON throws, which the catch turns into an empty
                                    // details object for the whole call.
                                    instanceDetails.Sections.ToList()[instanceDetails.Sections.ToList().IndexOf(section)].ActionRules = JsonConvert.DeserializeObject<List<SectionActionRule>>(sectionDetails.ActionRulesString);
                                }
                            }
                        }
                    }
                }
                // Can be null if the details request returned null, because only exceptions are
                // replaced by a fallback.
                return instanceDetails;
            }
            catch (Exception ex)
            {
                LoggingManager.Error(ex);
                // On an exception the caller receives an empty AuditInstanceDetailsDto rather than
                // null, so a null check alone will not reveal the failure.
                return new AuditInstanceDetailsDto();
            }
        }

        /// <summary>
        /// Loads residents for a home through the incident board service, stores them locally, and
        /// then returns them as read back from the local store in ResidentDto form instead of
        /// returning the server objects directly.
        /// </summary>
        public async Task<List<ResidentDto>> GetResidentsList(int homeId)
        {
            try
            {
                List<ResidentDto> residentsList = new List<ResidentDto>();
                // The home id goes to the service as a string.
                var residents = (await IncidentBoardService.Instance.GetServiceUsersByHomes(homeId.ToString()));
                // A null or empty server result leaves the local store untouched and yields the
                // empty list made above.
                if (residents != null && residents.Count > 0)
                {
                    // The local write finishes before the read on the next line, so the read sees
                    // the rows just stored.
                    await IncidentManagementLocalService.Instance.LoadServiceUsersToLocal(residents);
                    residentsList = await IncidentManagementLocalService.Instance.LoadServiceUsersFromLocalAsResidentDto();
                }
                return residentsList;
            }
            catch (Exception ex)
            {
                LoggingManager.Error(ex);
                return new List<ResidentDto>();
            }
        }

        /// <summary>
        /// Employee list for one home; an exception gives an empty list.
        /// GetAllFiltersForAuditActions calls this with ApplicationContext.CurrentHomeId.
        /// </summary>
        public async Task<List<EmployeeDto>> GetEmployeeList(int homeId)
        {
            try
            {
                return await ApiWrapperForAuditApp.GetResultsFromApiWithAuthorizationUsingGet<List<EmployeeDto>>($"api/GenericAudit/GetEmployeesByHome?homeId={homeId}");
            }
            catch (Exception ex)
            {
                LoggingManager.Error(ex);
                return new List<EmployeeDto>();
            }
        }

        /// <summary>
        /// Refreshes the local feature table from the server and returns the server list.
        /// CheckForActionLevelsAvaiability reads that table, so this must run before it for an
        /// up-to-date answer.
        /// </summary>
        public async Task<List<FeatureInfoEntity>> LoadFeaturesInformationFromServer()
        {
            List<FeatureInfoEntity> featureInfoEntities = new List<FeatureInfoEntity>();
            try
            {
                // GetFeatureInformationFromServer turns exceptions into an empty list, so an error
                // there shows up here as "nothing to store".
                List<FeatureInfoEntity> feauresInformationFromServer = await GetFeatureInformationFromServer();
                // The table is replaced only when at least one feature arrives; an empty or null
                // response keeps the previous rows.
                if (feauresInformationFromServer != null && feauresInformationFromServer.Count > 0)
                {
                    // Every existing row is deleted before the insert so the table mirrors the
                    // latest server set exactly, with no stale features left behind.
                    await LocalDatabaseService.Instance.SqlLiteAsyncConnection.DeleteAllAsync<FeatureInfoEntity>();
                    await LocalDatabaseService.Instance.InsertAllAsync<FeatureInfoEntity>(feauresInformationFromServer);
                }

                // Returns the server result even when it is empty or null; the initial empty list
                // is returned only when an exception occurs before this assignment.
                featureInfoEntities = feauresInformationFromServer;

            }
            catch (Exception ex)
            {
                LoggingManager.Error(ex);
            }

            return featureInfoEntities;
        }

        /// <summary>
        /// Private fetch of the features assigned to the user; an exception yields an empty list,
        /// which makes the caller skip the table replacement.
        /// </summary>
        private async Task<List<FeatureInfoEntity>> GetFeatureInformationFromServer()
        {
            try
            {
                return await ApiWrapperForAuditApp.GetResultsFromApiWithAuthorizationUsingGet<List<FeatureInfoEntity>>("api/Feature/GetAssignedFeatures");
            }
            catch (Exception ex)
            {
                LoggingManager.Error(ex);
                return new List<FeatureInfoEntity>();
            }
        }

        /// <summary>
        /// Resident type lookup; an exception yields an empty list.
        /// </summary>
        public async Task<List<ResidentTypeDto>> GetResidentsTypeList()
        {
            try
            {
                return await ApiWrapperForAuditApp.GetResultsFromApiWithAuthorizationUsingGet<List<ResidentTypeDto>>($"api/GenericAudit/GetResidentTypes");
            }
            catch (Exception ex)
            {
                LoggingManager.Error(ex);
                return new List<ResidentTypeDto>();
            }
        }

        /// <summary>
        /// Action filters scoped to one home, using a different endpoint from GetAllFilters and
        /// GetAllFiltersForRequiredActions; null on failure.
        /// </summary>
        public async Task<ActionPlanViewFiltersDto> GetAllFiltersForActions(int currentHomeId)
        {
            try
            {
                return await ApiWrapperForAuditApp.GetResultsFromApiWithAuthorizationUsingGet<ActionPlanViewFiltersDto>($"api/Action/GetAllFilteredForActions?homeId={currentHomeId}");
            }
            catch (Exception ex)
            {
                LoggingManager.Error(ex);
                return null;
            }
        }
        /// <summary>
        /// Answers from local data only: true only when a stored feature row has FeatureName equal
        /// to AppConstants.ActionLevelsFeatureString and Version exactly "2.0.0". The match is on
        /// the literal string, so a stored "2.0" or "2.0.1" gives false, as do an empty table and
        /// any exception.
        /// </summary>
        public async Task<bool> CheckForActionLevelsAvaiability()
        {
            try
            {
                List<FeatureInfoEntity> actionFeatureInfo = await LocalDatabaseService.Instance.FeatureInformationTable.ToListAsync();
                if (actionFeatureInfo.Count > 0)
                {
                    if (actionFeatureInfo.Any(x => x.FeatureName == AppConstants.ActionLevelsFeatureString && x.Version == "2.0.0"))
                    {
                        return true;
                    }
                }
                return false;
            }
            catch (Exception ex)
            {
                LoggingManager.Error(ex);
                return false;
            }
        }

        /// <summary>
        /// Returns action levels, preferring the local table when offline and refreshing it from
        /// the server otherwise.
        /// </summary>
        public async Task<List<ActionLevelEntity>> GetActionLevelsList()
        {
            try
            {
                List<ActionLevelEntity> actionLevelEntities;
                // Offline with stored rows returns them at once. Offline with an empty table falls
                // through and still attempts the server refresh below.
                if (!NetworkConnectionIdentifier.NetworkConnectionStatus())
                {
                    actionLevelEntities = (await LocalDatabaseService.Instance.ActionLevelTable.ToListAsync());
                    if (actionLevelEntities.Count > 0)
                    {
                        return actionLevelEntities;
                    }
                }
                // Refreshes the local table; see GetUserActionLevelDetails, which clears the table
                // whenever this call completes without an exception.
                await GetUserActionLevelDetails();
                // The result is always read back from the local table, so callers get entity
                // objects with PermissionsString, not the server DTOs.
                actionLevelEntities = (await LocalDatabaseService.Instance.ActionLevelTable.ToListAsync());
                if (actionLevelEntities.Count > 0)
                {
                    return actionLevelEntities;
                }
            }
            catch (Exception ex)
            {
                LoggingManager.Error(ex);
            }
            // Reached when the table is still empty after the refresh or when an exception occurs;
            // callers always get a list, never null.
            return new List<ActionLevelEntity>();
        }

        /// <summary>
        /// Assembles the filter set for the audit actions screen from seven server lookups. All
        /// seven are started before any is awaited, so the requests overlap and the total wait is
        /// roughly that of the slowest one.
        /// </summary>
        public async Task<ActionPlanViewFiltersDto> GetAllFiltersForAuditActions()
        {
            try
            {
                List<EmployeeDto> employees = new List<EmployeeDto>();
                ActionPlanViewFiltersDto actionPlanViewFiltersDto = new ActionPlanViewFiltersDto();
                // The result of the feature refresh is not used here; it is awaited below so that
                // the local feature table has been replaced by the time this method returns.
                var actionLevelFeaturesFromServer = LoadFeaturesInformationFromServer();
                var categories = GetAllActionCategoriesFromServer();
                // Scoped to ApplicationContext.CurrentHomeId, which must already be set when this
                // runs.
                var employeeDtos = GetEmployeeList(ApplicationContext.CurrentHomeId);
                var auditSections = GetActionKloeForMobile();
                var priorities = GetActionPrioritiesFromServer();
                var actionStatuses = GetActionStatusesFromServer();
                var actionPlanViewFilters = GetAllFiltersForRequiredActions();
                // Categories, KLOEs, priorities and statuses come from helpers that catch their
                // own errors and return empty lists, so one failed lookup leaves that list empty
                // without aborting the others.
                actionPlanViewFiltersDto.Categories = await categories;
                employees = await employeeDtos;
                actionPlanViewFiltersDto.KLOEs = await auditSections;
                actionPlanViewFiltersDto.Priorities = await priorities;
                actionPlanViewFiltersDto.Statuses = await actionStatuses;
                await actionLevelFeaturesFromServer;
                // The homes list is always set to an empty list; no homes lookup is made here.
                actionPlanViewFiltersDto.HomesList = new List<HomeListItem>();

                // A null or empty employee list yields an empty Employee filter; otherwise each
                // employee is cut down to Id and FullName.
                if (employees != null && employees.Count > 0)
                {
                    actionPlanViewFiltersDto.Employee = employees.Select(ConvertEmployeeDto).ToList();
                }
                else
                {
                    actionPlanViewFiltersDto.Employee = new List<EmployeeParams>();
                }
                // Only the three risk-level lists are taken from the required-actions filter
                // response; if that response is null, the ?. leaves all three null instead of
                // throwing.
                var actionPlanViewFiltersDtoFromServer = await actionPlanViewFilters;
                actionPlanViewFiltersDto.RiskLevelImpacts = actionPlanViewFiltersDtoFromServer?.RiskLevelImpacts;
                actionPlanViewFiltersDto.RiskLevelDescriptors = actionPlanViewFiltersDtoFromServer?.RiskLevelDescriptors;
                actionPlanViewFiltersDto.RiskLevelLikelihoods = actionPlanViewFiltersDtoFromServer?.RiskLevelLikelihoods;
                return actionPlanViewFiltersDto;
            }
            catch (Exception ex)
            {
                LoggingManager.Error(ex);
                // Null only when something throws outside the helpers' own catch blocks.
                return null;
            }
        }

        /// <summary>
        /// Keeps only FullName and Id; all other employee fields are dropped from the filter entry.
        /// </summary>
        private EmployeeParams ConvertEmployeeDto(EmployeeDto employeeDto)
        {
            return new EmployeeParams()
            {
                FullName = employeeDto.FullName,
                Id = employeeDto.Id
            };
        }

        /// <summary>
        /// Outcome statuses that an audit instance can be set to; an exception yields an empty
        /// list.
        /// </summary>
        public async Task<List<AuditOutcomesDto>> GetOutcomeList()
        {
            try
            {
                return await ApiWrapperForAuditApp.GetResultsFromApiWithAuthorizationUsingGet<List<AuditOutcomesDto>>($"api/GenericAudit/GetAuditOutcomeStatuses");
            }
            catch (Exception ex)
            {
                LoggingManager.Error(ex);
                return new List<AuditOutcomesDto>();
            }
        }

        /// <summary>
        /// Posts the changed outcome and returns the server's raw response string, or null if the
        /// post throws.
        /// </summary>
        public async Task<string> SaveOutcome(ChangeAuditInstanceVMDto changeAuditInstanceVMDto)
        {
            try
            {
                return await ApiWrapperForAuditApp.PostentityToApi("api/GenericAudit/UpdateAuditOutcome", changeAuditInstanceVMDto);

            }
            catch (Exception ex)
            {
                LoggingManager.Error(ex);
                return null;
            }
        }

        /// <summary>
        /// Saves one answer locally, sends it to the server when possible, and then updates the
        /// matching sub-question in ApplicationContext.GenericAuditViewModelViewModel.QuestionsList
        /// so the screen shows it. That view model must be set before this is called.
        /// </summary>
        public async Task SaveAnswer(QuestionInstanceDetailsDto questionInstanceDetailsDto)
        {
            try
            {
                // A null answer does nothing at all.
                if (questionInstanceDetailsDto != null)
                {
                    // Set before both the server post and the local save so that both copies carry
                    // the flag.
                    questionInstanceDetailsDto.IsAccessible = true;
                    // The server is contacted only when online and the answer belongs to a
                    // server-side instance; with AuditInstanceId 0 the answer goes only to local
                    // storage.
                    if (NetworkConnectionIdentifier.NetworkConnectionStatus() && questionInstanceDetailsDto.AuditInstanceId != 0)
                    {
                        // The post runs on a separate task that is not awaited, so this method
                        // moves on to the local save without waiting for the server, and errors
                        // from the post are only logged inside that task.
                        Task.Factory.StartNew(async () =>
                        {
                            try
                            {
                                await ApiWrapperForAuditApp.PostentityToApi("api/GenericAudit/SaveAnswer", questionInstanceDetailsDto);
                            }
                            catch (Exception ex)
                            {
                                LoggingManager.Error(ex);
                            }
                        });
                    }
                    // Runs on every path with a non-null answer, online or not, and is awaited, so
                    // the local copy is written before the view model is touched.
                    await GenericAuidtInstanceLocalService.Instance.SaveAnswerInLocal(questionInstanceDetailsDto);
                    // Answers with a QuestionInstanceGuid are matched by guid: the parent by
                    // ParentQuestionInstanceGuid and the sibling by QuestionInstanceGuid. Answers
                    // without one use the id-based branch further down.
                    if (!string.IsNullOrWhiteSpace(questionInstanceDetailsDto.QuestionInstanceGuid))
                    {
                        // Both the parent question and its SubQuestions must exist; otherwise only
                        // storage is updated and the view model stays as it was.
                        if (ApplicationContext.GenericAuditViewModelViewModel.QuestionsList.FirstOrDefault(x => x.QuestionInstanceGuid == questionInstanceDetailsDto.ParentQuestionInstanceGuid) != null
                            && ApplicationContext.GenericAuditViewModelViewModel.QuestionsList.FirstOrDefault(x => x.QuestionInstanceGuid == questionInstanceDetailsDto.ParentQuestionInstanceGuid).SubQuestions != null)
                        {
                            // Works on a copy of the sub-questions so the changed list can be
                            // assigned back as a whole.
                            List<QuestionInstanceDetailsDto> subQuestionDtoList = ApplicationContext.GenericAuditViewModelViewModel.QuestionsList.FirstOrDefault(x => x.QuestionInstanceGuid == questionInstanceDetailsDto.ParentQuestionInstanceGuid).SubQuestions.ToList();
                            if (subQuestionDtoList != null && subQuestionDtoList.Count > 0)
                            {
                                // Finds the position of the sub-question with the same guid and
                                // puts the saved answer object in its place.
                                int index = subQuestionDtoList.IndexOf(subQuestionDtoList.FirstOrDefault(x => x.QuestionInstanceGuid == questionInstanceDetailsDto.QuestionInstanceGuid));
                                subQuestionDtoList[index] = questionInstanceDetailsDto;
                                // Assigning the list back to the parent's SubQuestions is what
                                // makes the parent hold the new answer object.
                                ApplicationContext.GenericAuditViewModelViewModel.QuestionsList.FirstOrDefault(x => x.QuestionInstanceGuid == questionInstanceDetailsDto.ParentQuestionInstanceGuid).SubQuestions = subQuestionDtoList;
                                // Resets the parent's frame colour to transparent once one of its
                                // sub-questions has been saved.
                                ApplicationContext.GenericAuditViewModelViewModel.QuestionsList.FirstOrDefault(x => x.QuestionInstanceGuid == questionInstanceDetailsDto.ParentQuestionInstanceGuid).BackgroundFrameColor = Color.Transparent;
                                return;
                            }
                        }
                    }
                    else if (ApplicationContext.GenericAuditViewModelViewModel.QuestionsList.FirstOrDefault(x => x.QuestionTypeId == questionInstanceDetailsDto.ParentId) != null
                        && ApplicationContext.GenericAuditViewModelViewModel.QuestionsList.FirstOrDefault(x => x.QuestionTypeId == questionInstanceDetailsDto.ParentId).SubQuestions != null)
                    {
                        // Id-based matching: the parent is the first question whose QuestionTypeId
                        // equals the answer's ParentId, and the sibling is the sub-question with
                        // the same Id. For example, an answer with ParentId 7 and Id 42 replaces
                        // sub-question 42 under the first question whose QuestionTypeId is 7.
                        List<QuestionInstanceDetailsDto> subQuestionDtoList = ApplicationContext.GenericAuditViewModelViewModel.QuestionsList.FirstOrDefault(x => x.QuestionTypeId == questionInstanceDetailsDto.ParentId).SubQuestions.ToList();
                        if (subQuestionDtoList != null && subQuestionDtoList.Count > 0)
                        {
                            // Matched on Id here rather than on guid, because this branch handles
                            // answers without a QuestionInstanceGuid.
                            int index = subQuestionDtoList.IndexOf(subQuestionDtoList.FirstOrDefault(x => x.Id == questionInstanceDetailsDto.Id));
                            subQuestionDtoList[index] = questionInstanceDetailsDto;
                            ApplicationContext.GenericAuditViewModelViewModel.QuestionsList.FirstOrDefault(x => x.QuestionTypeId == questionInstanceDetailsDto.ParentId).SubQuestions = subQuestionDtoList;
                            // As in the guid branch, the parent's frame colour is reset to
                            // transparent after the replacement.
                            ApplicationContext.GenericAuditViewModelViewModel.QuestionsList.FirstOrDefault(x => x.QuestionTypeId == questionInstanceDetailsDto.ParentId).BackgroundFrameColor = Color.Transparent;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Any exception, including one from the local save, is logged and swallowed, so
                // the caller cannot tell from the returned task whether the answer was stored.
                LoggingManager.Error(ex);
            }
        }

        /// <summary>
        /// Links an existing resident to an audit instance; returns the raw response or null on
        /// failure.
        /// </summary>
        public async Task<string> SaveResidentToAuditInstance(SaveAuditInstanceResidentDto saveAuditInstanceResidentDto)
        {
            try
            {
                return await ApiWrapperForAuditApp.PostentityToApi("api/GenericAudit/SaveResidentToAuditInstance", saveAuditInstanceResidentDto);
            }
            catch (Exception ex)
            {
                LoggingManager.Error(ex);
                return null;
            }
        }

        /// <summary>
        /// Creates a new resident and attaches it to an audit instance in a single post; null on
        /// failure.
        /// </summary>
        public async Task<string> AddNewResidentToAuditInstance(AddNewResidentToAuditInstanceDto addNewResidentToAuditInstanceDto)
        {
            try
            {
                return await ApiWrapperForAuditApp.PostentityToApi("api/GenericAudit/AddNewResidentToAuditInstance", addNewResidentToAuditInstanceDto);
            }
            catch (Exception ex)
            {
                LoggingManager.Error(ex);
                return null;
            }
        }

        /// <summary>
        /// Name says update, but the call posts to the assign-employee endpoint; returns the raw
        /// response or null.
        /// </summary>
        public async Task<string> UpdateEmployeeToAuditInstance(AssignEmployeeToAuditDto assignEmployeeToAuditDto)
        {
            try
            {
                return await ApiWrapperForAuditApp.PostentityToApi("api/GenericAudit/AssignEmployeeToAuditInstance", assignEmployeeToAuditDto);
            }
            catch (Exception ex)
            {
                LoggingManager.Error(ex);
                return null;
            }
        }

        /// <summary>
        /// Sends the chosen date for an instance; the body is a SaveAuditInstanceDto, not a
        /// dedicated date type.
        /// </summary>
        public async Task<string> AssignDateToAuditInstanceToServer(SaveAuditInstanceDto assignDateToAuditDto)
        {
            try
            {
                return await ApiWrapperForAuditApp.PostentityToApi("api/GenericAudit/AssignDateToAuditInstance", assignDateToAuditDto);
            }
            catch (Exception ex)
            {
                LoggingManager.Error(ex);
                return null;
            }
        }

        /// <summary>
        /// Discards an instance by posting a status-change DTO; null on failure.
        /// </summary>
        public async Task<string> DiscardAuditInstance(ChangeAuditInstanceStatusDto changeAuditInstanceStatusDto)
        {
            try
            {
                return await ApiWrapperForAuditApp.PostentityToApi("api/GenericAudit/DiscardAuditInstance", changeAuditInstanceStatusDto);
            }
            catch (Exception ex)
            {
                LoggingManager.Error(ex);
                return null;
            }
        }

        /// <summary>
        /// Despite the name, this is a GET that asks the server to send the email; both values go
        /// in the query, with the bool rendered as True or False.
        /// </summary>
        public async Task<string> SendMail(int instanceId, bool submitOnlyRelatedActions)
        {
            try
            {
                return await ApiWrapperForAuditApp.GetResultsFromApiWithAuthorizationUsingGet<string>($"api/GenericAudit/SendEmail?instanceId={instanceId}&submitOnlyRelatedActions={submitOnlyRelatedActions}");
            }
            catch (Exception ex)
            {
                LoggingManager.Error(ex);
                return null;
            }
        }

        /// <summary>
        /// Posts the new employee and deserializes the response string back into an Employee. Any
        /// failure, including invalid JSON in the response, yields a blank Employee rather than
        /// null.
        /// </summary>
        public async Task<Employee> AddEmployee(Employee employeeDto)
        {
            try
            {
                return JsonConvert.DeserializeObject<Employee>(await ApiWrapperForAuditApp.PostentityToApi("api/GenericAudit/CreateEmployee", employeeDto));
            }
            catch (Exception ex)
            {
                LoggingManager.Error(ex);
                return new Employee();
            }
        }

        /// <summary>
        /// Always sends employeeId=0 with the email. On an exception it returns true, so callers
        /// treat an unreachable server the same as an address that already exists.
        /// </summary>
        public async Task<bool> CheckEmailExistsOrNot(string emailId)
        {
            try
            {
                return await ApiWrapperForAuditApp.GetResultsFromApiWithAuthorizationUsingGet<bool>($"api/Employee/UserEmailExist?email={emailId}&employeeId=0");
            }
            catch (Exception ex)
            {
                LoggingManager.Error(ex);
                return true;
            }
        }

        /// <summary>
        /// Posts the whole instance details object to the instance update endpoint; null on
        /// failure.
        /// </summary>
        public async Task<string> UpdateAuditor(AuditInstanceDetailsDto auditInstanceDetailsDto)
        {
            try
            {
                return await ApiWrapperForAuditApp.PostentityToApi("api/GenericAudit/UpdateAuditInstance", auditInstanceDetailsDto);
            }
            catch (Exception ex)
            {
                LoggingManager.Error(ex);
                return null;
            }
        }

        /// <summary>
        /// All actions for a home, optionally including completed ones; on failure an empty
        /// overview object is returned instead of null.
        /// </summary>
        public async Task<AuditInstanceActionOverViewDto> GetInstanceAuditActions(int homeId, bool includeCompleted)
        {
            try
            {
                return await ApiWrapperForAuditApp.GetResultsFromApiWithAuthorizationUsingGet<AuditInstanceActionOverViewDto>($"api/Action/GetAllActions?HomeId={homeId}&IncludeCompleted={includeCompleted}");
            }
            catch (Exception ex)
            {
                LoggingManager.Error(ex);
                return new AuditInstanceActionOverViewDto();
            }
        }

        /// <summary>
        /// Feature names the user may use; null on failure, unlike most list lookups here, which
        /// return an empty list.
        /// </summary>
        public async Task<List<string>> GetUserPermittedFeatures()
        {
            try
            {
                return await ApiWrapperForAuditApp.GetResultsFromApiWithAuthorizationUsingGet<List<string>>($"api/UserManagement/GetUserPermittedFeatures");
            }
            catch (Exception ex)
            {
                LoggingManager.Error(ex);
                return null;
            }
        }

        /// <summary>
        /// Posts a new room; returns the raw response or null.
        /// </summary>
        public async Task<string> AddRoom(RoomsDto roomsdto)
        {
            try
            {
                return await ApiWrapperForAuditApp.PostentityToApi("api/GenericAudit/AddRoom", roomsdto);
            }
            catch (Exception ex)
            {
                LoggingManager.Error(ex);
                return null;
            }
        }

        /// <summary>
        /// Fetches an instance's answered questions and section instances, then fills FilesCount on
        /// each question. GetAuditInstanceDetails uses this to merge questions and section data.
        /// </summary>
        public async Task<GenericAuditDetailsDto> GetAuditInstanceActionQuestions(int auditInstanceId)
        {
            try
            {
                GenericAuditDetailsDto genericAuditInstanceDto = await ApiWrapperForAuditApp.GetResultsFromApiWithAuthorizationUsingGet<GenericAuditDetailsDto>($"api/GenericAudit/GetAuditInstanceActionQuestions?auditInstanceId={auditInstanceId}");
                // FilesCount is filled only when at least one question came back.
                if (genericAuditInstanceDto != null && genericAuditInstanceDto.Questions != null && genericAuditInstanceDto.Questions.ToList().Count > 0)
                {
                    // Sets each question's FilesCount from its Files collection, or 0 when Files
                    // is null; a question with three files gets 3.
                    genericAuditInstanceDto.Questions.ToList().ForEach(x => x.FilesCount = x.Files?.ToList().Count ?? 0);
                }
                return genericAuditInstanceDto;
            }
            catch (Exception ex)
            {
                LoggingManager.Error(ex);
                return null;
            }
        }

        /// <summary>
        /// Sends a resident created offline and returns the server's typed copy of it, or null on
        /// failure.
        /// </summary>
        public async Task<ResidentDto> SyncResident(ResidentDto residentDto)
        {
            try
            {
                return await ApiWrapperForAuditApp.PostentityToServerApi("api/GenericAudit/OfflineSyncResident", residentDto);
            }
            catch (Exception ex)
            {
                LoggingManager.Error(ex);
                return null;
            }
        }

        /// <summary>
        /// Single action lookup by id; null on failure.
        /// </summary>
        public async Task<ActionOverviewDto> GetActionDetails(int actionId)
        {
            try
            {
                return await ApiWrapperForAuditApp.GetResultsFromApiWithAuthorizationUsingGet<ActionOverviewDto>($"api/Action/GetAction?ActionId={actionId}");
            }
            catch (Exception ex)
            {
                LoggingManager.Error(ex);
                return null;
            }
        }

        /// <summary>
        /// Posts to the same SaveAnswer endpoint as SaveAnswer, but awaited and with a typed
        /// GenericQuestionDto result, so the caller gets the server's version back.
        /// </summary>
        public async Task<GenericQuestionDto> CreateNewAction(GenericQuestionDto auditActionDetails)
        {
            try
            {
                return await ApiWrapperForAuditApp.PostentityToServerApi("api/GenericAudit/SaveAnswer", auditActionDetails);
            }
            catch (Exception ex)
            {
                LoggingManager.Error(ex);
                return null;
            }
        }

        /// <summary>
        /// Posts with no body; the action id and isActive=False travel in the query.
        /// ArchiveFunction reaches the same endpoint with a GET.
        /// </summary>
        public async Task<string> DeleteAction(SelectedAnswerDto selectedAnswerDto)
        {
            try
            {
                return await ApiWrapperForAuditApp.PostentityToApi<string>($"api/Action/DiscardAction?actionId={selectedAnswerDto.ActionId}&isActive={false}");

            }
            catch (Exception ex)
            {
                LoggingManager.Error(ex);
                return null;
            }
        }

        /// <summary>
        /// Accidents linked to an action; an exception gives an empty list.
        /// </summary>
        public async Task<List<RelatedAccidentsDto>> GetRelatedAccidents(int actionId)
        {
            try
            {
                return await ApiWrapperForAuditApp.GetResultsFromApiWithAuthorizationUsingGet<List<RelatedAccidentsDto>>($"api/AccidentActions/GetRelatedAccidents?actionId={actionId}");

            }
            catch (Exception ex)
            {
                LoggingManager.Error(ex);
                return new List<RelatedAccidentsDto>();
            }
        }

        /// <summary>
        /// Uses ApiWrapperForHomeVisit rather than the audit wrapper; null on failure.
        /// </summary>
        public async Task<List<ActionTimeline>> GetActionTimeLineList(int actionId)
        {
            try
            {
                return await ApiWrapperForHomeVisit.GetResultsFromApiWithAuthorizationUsingGet<List<ActionTimeline>>($"api/ActionTimeline/GetActionTimeline?actionId={actionId}");

            }
            catch (Exception ex)
            {
                LoggingManager.Error(ex);
                return null;
            }
        }

        /// <summary>
        /// Unscoped action filter set; null on failure.
        /// </summary>
        public async Task<ActionPlanViewFiltersDto> GetAllFilters()
        {
            try
            {
                return await ApiWrapperForAuditApp.GetResultsFromApiWithAuthorizationUsingGet<ActionPlanViewFiltersDto>($"api/Action/GetAllFiltered");
            }
            catch (Exception ex)
            {
                LoggingManager.Error(ex);
                return null;
            }
        }

        /// <summary>
        /// Uses a dedicated wrapper method for the action filter response. Both
        /// GetAllFiltersForAuditActions and LoadRiskDetailsFromServer rely on this result.
        /// </summary>
        public async Task<ActionPlanViewFiltersDto> GetAllFiltersForRequiredActions()
        {
            try
            {
                return await ApiWrapperForAuditApp.GetResultsFromApiWithAuthorizationUsingGetToGetActionFilters<ActionPlanViewFiltersDto>($"api/Action/GetAllRequiredActionFiltered");
            }
            catch (Exception ex)
            {
                LoggingManager.Error(ex);
                return null;
            }
        }

        /// <summary>
        /// Comments on one action; null on failure.
        /// </summary>
        public async Task<List<ActionCommentDto>> GetSelectedActionComments(int actionId)
        {
            try
            {
                return await ApiWrapperForAuditApp.GetResultsFromApiWithAuthorizationUsingGet<List<ActionCommentDto>>($"api/ActionComment/GetActionComments?actionId={actionId}");
            }
            catch (Exception ex)
            {
                LoggingManager.Error(ex);
                return null;
            }
        }

        /// <summary>
        /// The server replies with the new instance id as text; Convert.ToInt32 turns "57" into 57.
        /// A null reply gives 0, and non-numeric text throws, which is also caught as 0, so 0 means
        /// no id was obtained.
        /// </summary>
        public async Task<int> CreateNewAuditInstance(CreateAuditInstanceRequestDto newInstanceRequestDto)
        {
            try
            {
                return Convert.ToInt32(await ApiWrapperForAuditApp.PostentityToApi("api/GenericAudit/CreateNewAuditInstance", newInstanceRequestDto));

            }
            catch (Exception ex)
            {
                LoggingManager.Error(ex);
                return 0;
            }
        }

        /// <summary>
        /// Mobile variant that returns the full created instance, parsed from the response string
        /// into CreateNewAuditInstanceDetailsDto.
        /// </summary>
        public async Task<CreateNewAuditInstanceDetailsDto> CreateNewAuditInstanceFromMobile(CreateAuditInstanceRequestDto newInstanceRequestDto)
        {
            try
            {
                var instanceDetails = await ApiWrapperForAuditApp.PostentityToApi("api/GenericAudit/CreateNewAuditInstanceForMobile", newInstanceRequestDto);
                // Settings passed explicitly so that nulls in the response are included while
                // deserializing.
                var settings = new JsonSerializerSettings
                {
                    NullValueHandling = NullValueHandling.Include,
                };
                return JsonConvert.DeserializeObject<CreateNewAuditInstanceDetailsDto>(instanceDetails, settings);

            }
            catch (Exception ex)
            {
                LoggingManager.Error(ex);
                return null;
            }
        }

        /// <summary>
        /// Summary of a finished instance; null on failure.
        /// </summary>
        public async Task<AuditSummaryDto> GetAuditSummary(int auditinstanceId)
        {
            try
            {
                return await ApiWrapperForAuditApp.GetResultsFromApiWithAuthorizationUsingGet<AuditSummaryDto>($"api/GenericAudit/GetAuditSummaryDetails?auditInstanceId={auditinstanceId}");

            }
            catch (Exception ex)
            {
                LoggingManager.Error(ex);
                return null;
            }
        }

        /// <summary>
        /// Fills four local risk lookup tables and the cached action filters from the server. Each
        /// risk table is fetched only while it is empty, so once filled it is not refreshed by this
        /// method.
        /// </summary>
        public async Task LoadRiskDetailsFromServer()
        {
            try
            {
                // Categories are loaded only when the local category table has no rows.
                if ((await LocalDatabaseService.Instance.RiskCategorytable.ToListAsync()).Count == 0)
                {
                    // GetCategories and the three helpers below have no catch of their own, so an
                    // exception from any of them skips every later step of this method.
                    List<CategoriesDto> categoriesFromServer = await GetCategories();
                    if (categoriesFromServer != null && categoriesFromServer.Count > 0)
                    {
                        // Copies only Id, Name and Description into the local entity.
                        List<RiskCategoryEntity> categorydetails = new List<RiskCategoryEntity>();

                        foreach (CategoriesDto categories in categoriesFromServer)
                        {
                            RiskCategoryEntity category = new RiskCategoryEntity()
                            {
                                Id = categories.Id,
                                Name = categories.Name,
                                Description = categories.Description
                            };
                            categorydetails.Add(category);
                        }
                        // The table is cleared on the second connection before the insert, so only
                        // the new set remains.
                        await LocalDatabaseService.Instance.ClearAllContentInSecondConnectionString<RiskCategoryEntity>();
                        await LocalDatabaseService.Instance.InsertAllInSecondConnectionAsync<RiskCategoryEntity>(categorydetails);

                    }
                }
                // Likelihoods follow the same rule: loaded only while the local table has no rows.
                if ((await LocalDatabaseService.Instance.RiskLilelihoodTable.ToListAsync()).Count == 0)
                {
                    List<RiskLikelihoodDto> likeDetailsFromServer = await GetRiskLikelyHood();
                    if (likeDetailsFromServer != null && likeDetailsFromServer.Count > 0)
                    {
                        List<LikelihoodEntity> likeLilelihoodDetails = new List<LikelihoodEntity>();
                        foreach (RiskLikelihoodDto like in likeDetailsFromServer)
                        {

                            // Keeps Value and LookupKey in addition to Id and Description.
                            LikelihoodEntity likeDetails = new LikelihoodEntity()
                            {
                                Id = like.Id,
                                Description = like.Description,
                                Value = like.Value,
                                LookupKey = like.LookupKey,
                            };
                            likeLilelihoodDetails.Add(likeDetails);
                        }
                        // Same clear-then-insert order on the second connection as for categories.
                        await LocalDatabaseService.Instance.ClearAllContentInSecondConnectionString<LikelihoodEntity>();

                        await LocalDatabaseService.Instance.InsertAllInSecondConnectionAsync<LikelihoodEntity>(likeLilelihoodDetails);
                    }
                }
                // Impacts are loaded only while their local table is empty.
                if ((await LocalDatabaseService.Instance.RiskImpactsTable.ToListAsync()).Count == 0)
                {
                    List<ImpactsDto> impactsFromServer = await GetRiskImpacts();
                    if (impactsFromServer != null && impactsFromServer.Count > 0)
                    {
                        List<RiskImpactsEntity> impacts = new List<RiskImpactsEntity>();
                        foreach (ImpactsDto impactsDto in impactsFromServer)
                        {
                            RiskImpactsEntity impact = new RiskImpactsEntity()
                            {
                                Id = impactsDto.Id,
                                Name = impactsDto.Name,
                                Description = impactsDto.Description,
                            };
                            impacts.Add(impact);

                        }

                        // Clears the impacts table before inserting the new rows.
                        await LocalDatabaseService.Instance.ClearAllContentInSecondConnectionString<RiskImpactsEntity>();

                        await LocalDatabaseService.Instance.InsertAllInSecondConnectionAsync<RiskImpactsEntity>(impacts);
                    }
                }
                // Levels of hazard are loaded only while their local table is empty.
                if ((await LocalDatabaseService.Instance.RiskLevelOfhazardTabel.ToListAsync()).Count == 0)
                {
                    List<LevelOfHazardDto> hazardfromServer = await GetLevelOfHazards();
                    if (hazardfromServer != null && hazardfromServer.Count > 0)
                    {
                        List<RiskLevelOfHazardEntity> hazardEntities = new List<RiskLevelOfHazardEntity>();
                        foreach (LevelOfHazardDto dto in hazardfromServer)
                        {
                            // Only Id, Description and Value are kept for each level of hazard.
                            RiskLevelOfHazardEntity hazard = new RiskLevelOfHazardEntity()
                            {
                                Id = dto.Id,
                                Description = dto.Description,
                                Value = dto.Value,
                            };
                            hazardEntities.Add(hazard);
                        }
                        // Clears the level-of-hazard table before inserting the new rows.
                        await LocalDatabaseService.Instance.ClearAllContentInSecondConnectionString<RiskLevelOfHazardEntity>();
                        await LocalDatabaseService.Instance.InsertAllInSecondConnectionAsync<RiskLevelOfHazardEntity>(hazardEntities);
                    }
                }


                // The cached action filters are checked after the risk tables on every call,
                // whatever the state of those tables.
                var foldersData = await HomeVisitLocalService.Instance.GetFiltersFromLocal();
                // A refetch is needed if the cached filters are missing or if any one of
                // Categories, Employee, HomesList, KLOEs, Priorities or Statuses is null or empty.
                if (foldersData == null || foldersData.Categories == null || foldersData.Categories.ToList().Count == 0 || foldersData.Employee == null || foldersData.Employee.ToList().Count == 0 || foldersData.HomesList == null || foldersData.HomesList.ToList().Count == 0 || foldersData.KLOEs == null || foldersData.KLOEs.ToList().Count == 0 || foldersData.Priorities == null || foldersData.Priorities.ToList().Count == 0 || foldersData.Statuses == null || foldersData.Statuses.ToList().Count == 0)
                {
                    // Offline, incomplete cached filters are left as they are.
                    if (NetworkConnectionIdentifier.NetworkConnectionStatus())
                    {
                        // The server result is passed to the local store as returned, with no null
                        // or emptiness check here.
                        foldersData = await Instance.GetAllFiltersForRequiredActions();
                        await HomeVisitLocalService.Instance.LoadActionFiltersToLocal(foldersData);

                    }
                }
            }
            catch (Exception ex)
            {
                LoggingManager.Error(ex);
            }
        }

        /// <summary>
        /// Risk category lookup with no exception handling; errors reach the caller, which for
        /// LoadRiskDetailsFromServer ends in its catch.
        /// </summary>
        public async Task<List<CategoriesDto>> GetCategories()
        {
            return await ApiWrapperForAuditApp.GetResultsFromApiWithAuthorizationUsingGet<List<CategoriesDto>>($"api/GenericAudit/GetRiskCategories");
        }
        /// <summary>
        /// Risk likelihood lookup; exceptions propagate to the caller.
        /// </summary>
        public async Task<List<RiskLikelihoodDto>> GetRiskLikelyHood()
        {
            return await ApiWrapperForAuditApp.GetResultsFromApiWithAuthorizationUsingGet<List<RiskLikelihoodDto>>($"api/GenericAudit/GetRiskLikelihood");
        }
        /// <summary>
        /// Risk impact lookup; exceptions propagate to the caller.
        /// </summary>
        public async Task<List<ImpactsDto>> GetRiskImpacts()
        {
            return await ApiWrapperForAuditApp.GetResultsFromApiWithAuthorizationUsingGet<List<ImpactsDto>>($"api/GenericAudit/GetRiskImpacts");
        }
        /// <summary>
        /// Level-of-hazard lookup; exceptions propagate to the caller.
        /// </summary>
        public async Task<List<LevelOfHazardDto>> GetLevelOfHazards()
        {
            return await ApiWrapperForAuditApp.GetResultsFromApiWithAuthorizationUsingGet<List<LevelOfHazardDto>>($"api/GenericAudit/GetLevelOfHazard");
        }

        /// <summary>
        /// Posts the overall comment for an instance; returns the raw response or null.
        /// </summary>
        public async Task<string> SaveOverAllcomment(AuditInstanceCommentDto auditInstanceDto)
        {
            try
            {
                return await ApiWrapperForAuditApp.PostentityToApi("api/GenericAudit/CreateInstanceComment", auditInstanceDto);
            }
            catch (Exception ex)
            {
                LoggingManager.Error(ex);
                return null;
            }
        }

        /// <summary>
        /// Posts a new risk; null on failure.
        /// </summary>
        public async Task<string> InsertRisk(RiskDto riskDetails)
        {
            try
            {
                return await ApiWrapperForAuditApp.PostentityToApi("api/GenericAudit/InsertRisk", riskDetails);
            }
            catch (Exception ex)
            {
                LoggingManager.Error(ex);
                return null;
            }
        }

        /// <summary>
        /// Actions for one audit type in one home; null on failure, unlike GetRelatedAccidents,
        /// which returns an empty list.
        /// </summary>
        public async Task<List<ActionOverviewDto>> GetActionsBasedOnAuditTypeId(int homeId, int auditTypeId)
        {
            try
            {
                return await ApiWrapperForAuditApp.GetResultsFromApiWithAuthorizationUsingGet<List<ActionOverviewDto>>($"api/GenericAudit/GetActionsByAuditTypeIds?homeId={homeId}&auditTypeId={auditTypeId}");

            }
            catch (Exception ex)
            {
                LoggingManager.Error(ex);
                return null;
            }
        }

        /// <summary>
        /// Uses ApiWrapperForHomeVisit; returns the section and KLOE links of an existing action,
        /// or null.
        /// </summary>
        public async Task<List<SectionKloesDto>> GetSectionKloesForExistedActions(int actionId)
        {
            try
            {
                return await ApiWrapperForHomeVisit.GetResultsFromApiWithAuthorizationUsingGet<List<SectionKloesDto>>($"api/Action/GetSectionKloesForExistingAction?id={actionId}");
            }
            catch (Exception ex)
            {
                LoggingManager.Error(ex);
                return null;
            }
        }

        /// <summary>
        /// Attachment list for one question instance; null on failure.
        /// </summary>
        public async Task<List<GAQuestionInstanceFileDto>> GetAttachmentsForSelectedQuestion(int questionInstanceId)
        {
            try
            {
                return await ApiWrapperForAuditApp.GetResultsFromApiWithAuthorizationUsingGet<List<GAQuestionInstanceFileDto>>($"api/GenericAudit/GetQuestionInstanceFiles?questionInstanceId={questionInstanceId}");
            }
            catch (Exception ex)
            {
                LoggingManager.Error(ex);
                return null;
            }
        }

        /// <summary>
        /// Prepares the file details before upload: RowId is set to the question instance id, and
        /// spaces in the file name become underscores, so "wound photo 1.jpg" is sent as
        /// "wound_photo_1.jpg". A null FileName throws, which is caught and returns null.
        /// </summary>
        public async Task<string> UploadAttachmentForSelectedQuestion(AuditFileDetailsDto fileDetails)
        {
            try
            {
                fileDetails.RowId = fileDetails.QuestionInstanceId;
                fileDetails.FileName = fileDetails.FileName.Replace(' ', '_');
                return await ApiWrapperForAuditApp.PostentityToApi("api/GenericAudit/UploadQuestionInstanceFileForMobile", fileDetails);

            }
            catch (Exception ex)
            {
                LoggingManager.Error(ex);
                return null;
            }
        }

        /// <summary>
        /// Posts with no body, the file id in the query; null on failure.
        /// </summary>
        public async Task<string> DeleteFileForSelectedQuestion(int fileId)
        {
            try
            {
                return await ApiWrapperForAuditApp.PostentityToApi<string>($"api/GenericAudit/RemoveQuestionInstanceFile?fileId={fileId}");
            }
            catch (Exception ex)
            {
                LoggingManager.Error(ex);
                return null;
            }
        }

        /// <summary>
        /// Rooms of a home together with their status; null on failure.
        /// </summary>
        public async Task<List<RoomDetailsDto>> GetRoomdetailsForHomeWithStatus(int homeId)
        {
            try
            {
                return await ApiWrapperForAuditApp.GetResultsFromApiWithAuthorizationUsingGet<List<RoomDetailsDto>>($"api/GenericAudit/GetRoomDetailsForHomeWithStatus?homeId={homeId}");
            }
            catch (Exception ex)
            {
                LoggingManager.Error(ex);
                return null;
            }
        }

        /// <summary>
        /// Deletion is requested with a GET carrying the room id; the response string is returned,
        /// or null.
        /// </summary>
        public async Task<string> DeleteRoom(int roomId)
        {
            try
            {
                return await ApiWrapperForAuditApp.GetResultsFromApiWithAuthorizationUsingGet<string>($"api/GenericAudit/DeleteRoom?roomId={roomId}");
            }
            catch (Exception ex)
            {
                LoggingManager.Error(ex);
                return null;
            }
        }

        /// <summary>
        /// Past mattress audit instances for one room; null on failure.
        /// </summary>
        public async Task<List<AuditInstanceOverviewDto>> GetMattressTypeHistory(int homeId, int roomId)
        {
            try
            {
                return await ApiWrapperForAuditApp.GetResultsFromApiWithAuthorizationUsingGet<List<AuditInstanceOverviewDto>>($"api/GenericAudit/ViewMattressAuditTypeHistory?homeId={homeId}&roomId={roomId}");
            }
            catch (Exception ex)
            {
                LoggingManager.Error(ex);
                return null;
            }
        }

        /// <summary>
        /// Id of an existing instance for the room. The wrapper already yields an int, so the
        /// conversion leaves it unchanged, and an exception returns 0.
        /// </summary>
        public async Task<int> GetPreviousAuditInstance(int homeId, int roomId)
        {
            try
            {
                return Convert.ToInt32(await ApiWrapperForAuditApp.GetResultsFromApiWithAuthorizationUsingGet<int>($"api/GenericAudit/FetchPreExistingAuditInstance?homeId={homeId}&roomId={roomId}"));
            }
            catch (Exception ex)
            {
                LoggingManager.Error(ex);
                return 0;
            }
        }

        /// <summary>
        /// The value passed as auditInstanceId goes out as the auditTypeId query parameter. An
        /// exception returns false, which callers read as not permitted.
        /// </summary>
        public async Task<bool> IsUserCanConductAudit(int homeId, int auditInstanceId)
        {
            try
            {
                return await ApiWrapperForAuditApp.GetResultsFromApiWithAuthorizationUsingGet<bool>($"api/GenericAudit/IsUserCanConductAudit?homeId={homeId}&auditTypeId={auditInstanceId}");
            }
            catch (Exception ex)
            {
                LoggingManager.Error(ex);
                return false;
            }
        }

        /// <summary>
        /// Mattress types available for assignment; null on failure.
        /// </summary>
        public async Task<List<MattressTypeDto>> GetMattressTypes()
        {
            try
            {
                return await ApiWrapperForAuditApp.GetResultsFromApiWithAuthorizationUsingGet<List<MattressTypeDto>>($"api/GenericAudit/GetMattressTypes");
            }
            catch (Exception ex)
            {
                LoggingManager.Error(ex);
                return null;
            }
        }


        /// <summary>
        /// The URL comes from a format string: roomId fills its first placeholder and
        /// mattressTypeId its second. The post carries no body.
        /// </summary>
        public async Task<string> AssignMatressTypetoRoom(int roomId, int mattressTypeId)
        {
            try
            {
                return await ApiWrapperForAuditApp.PostentityToApi<string>(string.Format(ApiUrlsForAuditApp.AssignMatressTypeToRoomUrl, roomId, mattressTypeId));
            }
            catch (Exception ex)
            {
                LoggingManager.Error(ex);
                return null;
            }
        }

        /// <summary>
        /// Posts the room changes to the URL held in ApiUrlsForAuditApp; null on failure.
        /// </summary>
        public async Task<string> UpdateRooms(RoomsDto rooms)
        {
            try
            {
                return await ApiWrapperForAuditApp.PostentityToApi(ApiUrlsForAuditApp.UpdateRoomsUrl, rooms);
            }
            catch (Exception ex)
            {
                LoggingManager.Error(ex);
                return null;
            }
        }

        /// <summary>
        /// auditTypeId fills the first placeholder of the configured URL; the response holds the
        /// audit type with its questions, or null on failure.
        /// </summary>
        public async Task<AuditTypesDto> GetAuditTypeQuestions(int auditTypeId)
        {
            try
            {
                return await ApiWrapperForAuditApp.GetResultsFromApiWithAuthorizationUsingGet<AuditTypesDto>(string.Format(ApiUrlsForAuditApp.GetAuditTypeQuestionsListForLocal, auditTypeId));

            }
            catch (Exception ex)
            {
                LoggingManager.Error(ex);
                return null;
            }
        }

        /// <summary>
        /// Answer sets from the configured URL; null on failure.
        /// </summary>
        public async Task<List<AnswersSetDto>> LoadAllAnwerTyepes()
        {
            try
            {
                return await ApiWrapperForAuditApp.GetResultsFromApiWithAuthorizationUsingGet<List<AnswersSetDto>>(ApiUrlsForAuditApp.GetAnswersSetUrl);
            }
            catch (Exception ex)
            {
                LoggingManager.Error(ex);
                return null;
            }
        }

        /// <summary>
        /// Sends an instance built offline and returns the server's copy, which the caller can use
        /// to pick up server-assigned values; null on failure.
        /// </summary>
        public async Task<AuditInstanceDetailsDto> SyncLocalAuditInstanceToServer(AuditInstanceDetailsDto auditInstanceDetails)
        {
            try
            {
                return await ApiWrapperForAuditApp.PostentityToServerApi("api/GenericAudit/OfflineSyncAuditInstance", auditInstanceDetails);
            }
            catch (Exception ex)
            {
                LoggingManager.Error(ex);
                return null;
            }
        }

        /// <summary>
        /// Same offline-sync pattern for a single question instance; null on failure.
        /// </summary>
        public async Task<QuestionInstanceDetailsDto> SyncLocalQuestionInstanceToServer(QuestionInstanceDetailsDto questionInstanceDetailsDto)
        {
            try
            {
                return await ApiWrapperForAuditApp.PostentityToServerApi("api/GenericAudit/OfflineSyncQuestionInstance", questionInstanceDetailsDto);

            }
            catch (Exception ex)
            {
                LoggingManager.Error(ex);
                return null;
            }
        }

        /// <summary>
        /// Generic answers from the configured URL; null on failure.
        /// </summary>
        public async Task<List<GenericAnswersDto>> GetGenericAnswers()
        {
            try
            {
                return await ApiWrapperForAuditApp.GetResultsFromApiWithAuthorizationUsingGet<List<GenericAnswersDto>>(ApiUrlsForAuditApp.GetGenericAnswersUrl);

            }
            catch (Exception ex)
            {
                LoggingManager.Error(ex);
                return null;
            }

        }

        /// <summary>
        /// The section catalogue that GetAuditInstanceDetails stores locally before reading each
        /// section's action rules; null on failure.
        /// </summary>
        public async Task<List<GenericAuditSectionDto>> GetAllSections()
        {
            try
            {
                return await ApiWrapperForAuditApp.GetResultsFromApiWithAuthorizationUsingGet<List<GenericAuditSectionDto>>("api/GenericAudit/GetAuditSections");
            }
            catch (Exception ex)
            {

                LoggingManager.Error(ex);
                return null;
            }
        }

        /// <summary>
        /// Sends the action with a PUT, bracketed by Enter and Exit log calls. If the PUT throws,
        /// Exit is not logged and null is returned.
        /// </summary>
        public async Task<string> UpdateAction(Actions actions)
        {
            try
            {
                LoggingManager.Enter("UpdateAction");
                string response = await ApiWrapperForAuditApp.PutentityToApi<Actions>("api/Action/UpdateAction", actions);
                LoggingManager.Exit("UpdateAction");
                return response;
            }
            catch (Exception ex)
            {
                LoggingManager.Error(ex);
                return null;
            }
        }

        /// <summary>
        /// PUTs a list of timeline entries in one request and returns the raw response, or null.
        /// </summary>
        public async Task<string> NewActionTimeLine(List<ActionTimeline> actions)
        {
            try
            {
                LoggingManager.Enter("NewActionTimeLine");
                string response = await ApiWrapperForAuditApp.PutentityToApi("api/ActionTimeline/NewActionTimeline", actions);
                LoggingManager.Exit("NewActionTimeLine");
                return response;
            }
            catch (Exception ex)
            {
                LoggingManager.Error(ex);
                return null;
            }
        }

        /// <summary>
        /// Archives by calling DiscardAction with isActive=False, using the comment's ActionFK as
        /// the action id; unlike DeleteAction this goes through GetResultsFromApiWithAuthorization.
        /// </summary>
        public async Task<string> ArchiveFunction(ActionCommentDto actionCommentDto)
        {
            try
            {
                LoggingManager.Enter("ArchiveFunction");
                string response = await ApiWrapperForAuditApp.GetResultsFromApiWithAuthorization<string>($"api/Action/DiscardAction?actionId={actionCommentDto.ActionFK}&isActive={false}");
                LoggingManager.Exit("ArchiveFunction");
                return response;
            }
            catch (Exception ex)
            {
                LoggingManager.Error(ex);
                return null;
            }
        }

        /// <summary>
        /// Roles for ApplicationContext.CurrentHomeId, which must be set first; null on failure.
        /// </summary>
        public async Task<List<ManagerRoleDto>> GetUserRoles()
        {
            try
            {
                return await ApiWrapperForAuditApp.GetResultsFromApiWithAuthorizationUsingGet<List<ManagerRoleDto>>($"api/Employee/GetUserRoles?homeId={ApplicationContext.CurrentHomeId}");
            }
            catch (Exception ex)
            {
                LoggingManager.Error(ex);
                return null;
            }
        }

        /// <summary>
        /// Home-related details for the signed-in user; null on failure.
        /// </summary>
        public async Task<HomeDetailsDto> GetHomeRelatedDetailsFromServer()
        {
            try
            {
                return await ApiWrapperForAuditApp.GetResultsFromApiWithAuthorizationUsingGet<HomeDetailsDto>("api/GenericAudit/GetHomeRelatedDetailsFromServer");


            }
            catch (Exception ex)
            {
                LoggingManager.Error(ex);
                return null;
            }
        }

        /// <summary>
        /// Mandatory field settings the user is permitted to see; null on failure.
        /// </summary>
        public async Task<List<MandatoryFieldsConfigDto>> GetManditaryFielddetails()
        {
            try
            {
                return await ApiWrapperForAuditApp.GetResultsFromApiWithAuthorizationUsingGet<List<MandatoryFieldsConfigDto>>($"api/MandatoryFieldsConfiguration/GetPermittedMandatoryFields");

            }
            catch (Exception ex)
            {
                LoggingManager.Error(ex);
                return null;
            }

        }

        /// <summary>
        /// Uses a dedicated wrapper method for this response; null on failure.
        /// </summary>
        public async Task<AuditDetailsDto> GetAuditRelatedDetailsFromServer(int homeId)
        {
            try
            {
                return await ApiWrapperForAuditApp.GetResultsFromApiWithAuthorizationUsingGetToGetAuditRelatedDetails<AuditDetailsDto>($"api/GenericAudit/GetAuditRelatedDetailsFromServer?homeId={homeId}");

            }
            catch (Exception ex)
            {
                LoggingManager.Error(ex);
                return null;
            }

        }

        /// <summary>
        /// Employee grades; null on failure.
        /// </summary>
        public async Task<List<EmployeeGradeDto>> GetEmployeeGrades()
        {
            try
            {
                var employeeGradesFromServer = await ApiWrapperForAuditApp.GetResultsFromApiWithAuthorizationUsingGet<List<EmployeeGradeDto>>("/api/Employee/GetAllGrades");
                return employeeGradesFromServer;
            }
            catch (Exception ex)
            {
                LoggingManager.Error(ex);
                return null;
            }
        }

        /// <summary>
        /// A null response and an exception both become an empty list, so
        /// GetAllFiltersForAuditActions always receives a list here.
        /// </summary>
        public async Task<List<ActionCategory>> GetAllActionCategoriesFromServer()
        {
            try
            {
                var categories = await ApiWrapperForAuditApp.GetResultsFromApiWithAuthorizationUsingGet<List<ActionCategory>>("api/GenericAudit/GetAllActionCategoriesForMobile");

                if (categories != null)
                {
                    return categories;
                }
                return new List<ActionCategory>();
            }
            catch (Exception ex)
            {
                LoggingManager.Error(ex);
                return new List<ActionCategory>();
            }
        }

        /// <summary>
        /// Goes through ApiWrapper instead of the audit wrapper and uses
        /// ApplicationContext.CurrentHomeId; null and errors both give an empty list.
        /// </summary>
        public async Task<List<EmployeeParams>> GetEmployeesListByHomeId()
        {
            try
            {
                List<EmployeeParams> employeeList = await ApiWrapper.GetResultsFromApiWithAuthorizationUsingGet<List<EmployeeParams>>($"api/GenericAudit/GetEmployeesByHomeIdForMobile?homeId={ApplicationContext.CurrentHomeId}");
                if (employeeList != null)
                {
                    return employeeList;
                }
                return new List<EmployeeParams>();
            }
            catch (Exception ex)
            {
                LoggingManager.Error(ex);
                return new List<EmployeeParams>();
            }
        }

        /// <summary>
        /// KLOE sections for the action filters; never returns null.
        /// </summary>
        public async Task<List<AuditSection>> GetActionKloeForMobile()
        {
            try
            {
                List<AuditSection> sectionKloes = await ApiWrapper.GetResultsFromApiWithAuthorizationUsingGet<List<AuditSection>>("api/GenericAudit/GetActionKloeForMobile");
                if (sectionKloes != null)
                {
                    return sectionKloes;
                }
                return new List<AuditSection>();
            }
            catch (Exception ex)
            {
                LoggingManager.Error(ex);
                return new List<AuditSection>();
            }
        }
        /// <summary>
        /// Action priorities; a null response and errors both give an empty list.
        /// </summary>
        public async Task<List<ActionPriority>> GetActionPrioritiesFromServer()
        {
            try
            {
                List<ActionPriority> prorities = await ApiWrapper.GetResultsFromApiWithAuthorizationUsingGet<List<ActionPriority>>("api/GenericAudit/GetActionPrioritiesForMobile");
                if (prorities != null)
                {
                    return prorities;
                }
                return new List<ActionPriority>();
            }
            catch (Exception ex)
            {
                LoggingManager.Error(ex);
                return new List<ActionPriority>();
            }
        }
        /// <summary>
        /// Action statuses; a null response and errors both give an empty list.
        /// </summary>
        public async Task<List<ActionStatus>> GetActionStatusesFromServer()
        {
            try
            {
                List<ActionStatus> statuses = await ApiWrapper.GetResultsFromApiWithAuthorizationUsingGet<List<ActionStatus>>("api/GenericAudit/GetAllActionStatusesForMobile");
                if (statuses != null)
                {
                    return statuses;
                }
                return new List<ActionStatus>();
            }
            catch (Exception ex)
            {
                LoggingManager.Error(ex);
                return new List<ActionStatus>();
            }
        }

        /// <summary>
        /// Replaces the local action-level table with the user's levels from the server.
        /// GetUserActionLevelsFromServer never returns null, so this check always passes.
        /// </summary>
        public async Task GetUserActionLevelDetails()
        {
            try
            {
                List<ActionLevel> actionLevels = await GetUserActionLevelsFromServer();
                if (actionLevels != null)
                {
                    // Cleared before the insert. Because a failed or empty fetch arrives as an
                    // empty list, it still clears the table, and GetActionLevelsList then returns
                    // an empty list.
                    await LocalDatabaseService.Instance.SqlLiteAsyncConnection.DeleteAllAsync<ActionLevelEntity>();
                    if (actionLevels.Count > 0)
                    {
                        // Each level is converted so that its permissions can be stored as a JSON
                        // string.
                        List<ActionLevelEntity> actionLevelEntities = actionLevels.Select(ConvertActionLevelDtoToEntity).ToList();
                        await LocalDatabaseService.Instance.InsertAllAsync<ActionLevelEntity>(actionLevelEntities);
                    }

                }
            }
            catch (Exception ex)
            {
                LoggingManager.Error(ex);
            }
        }

        /// <summary>
        /// Copies the scalar fields of an action level and serializes its permissions to JSON for
        /// storage.
        /// </summary>
        private ActionLevelEntity ConvertActionLevelDtoToEntity(ActionLevel actionLevel)
        {
            ActionLevelEntity actionLevelEntity = new ActionLevelEntity()
            {
                Id = actionLevel.Id,
                Name = actionLevel.Name,
                ShowLevelSelector = actionLevel.ShowLevelSelector,
                ShowTipsBox = actionLevel.ShowTipsBox,
            };
            // Null or empty permissions leave PermissionsString unset instead of storing "[]".
            if (actionLevel.Permissions != null && actionLevel.Permissions.Count > 0)
            {
                actionLevelEntity.PermissionsString = JsonConvert.SerializeObject(actionLevel.Permissions);
            }
            return actionLevelEntity;
        }

        /// <summary>
        /// Queries by ApplicationContext.CurrentLoggedInUsedId; a null response and an exception
        /// both give an empty list.
        /// </summary>
        public async Task<List<ActionLevel>> GetUserActionLevelsFromServer()
        {
            try
            {
                List<ActionLevel> actionLevels = await ApiWrapper.GetResultsFromApiWithAuthorizationUsingGet<List<ActionLevel>>($"api/GenericAudit/GetAllUserActionLevelsForMobile?userId={ApplicationContext.CurrentLoggedInUsedId}");
                if (actionLevels != null)
                {
                    return actionLevels;
                }
                return new List<ActionLevel>();
            }
            catch (Exception ex)
            {
                LoggingManager.Error(ex);
                return new List<ActionLevel>();
            }
        }

        /// <summary>
        /// Audit folders; a null response is passed through, and only an exception gives an empty
        /// list.
        /// </summary>
        public async Task<List<AuditFolder>> GetAuditFoldersFromServer()
        {
            try
            {
                List<AuditFolder> auditFolders = await ApiWrapperForAuditApp.GetResultsFromApiWithAuthorizationUsingGet<List<AuditFolder>>("api/GenericAudit/GetAuditFolders");
                return auditFolders;
            }
            catch (Exception ex)
            {
                LoggingManager.Error(ex);
                return new List<AuditFolder>();
            }
        }

        /// <summary>
        /// Section folders for one audit type; an exception gives an empty list.
        /// </summary>
        public async Task<List<AuditSectionFolderDto>> GetAuditSectionFoldersFromServer(int auditTypeId)
        {
            try
            {
                return await ApiWrapperForAuditApp.GetResultsFromApiWithAuthorizationUsingGet<List<AuditSectionFolderDto>>($"api/GenericAudit/GetAuditSectionFolders?auditTypeId={auditTypeId}");
            }
            catch (Exception ex)
            {
                LoggingManager.Error(ex);
                return new List<AuditSectionFolderDto>();
            }
        }

        /// <summary>
        /// Parses the response text as a bool: "true" or "True" gives true, a null reply gives
        /// false, and any other text throws FormatException, which is caught and also gives false.
        /// </summary>
        public async Task<bool> SaveSuggestedActionTimeLineDetailsToServer(SuggestedActionTimeLineDto suggestedActionTimeLineDto)
        {
            try
            {
                return Convert.ToBoolean(await ApiWrapperForAuditApp.PostentityToApi("api/GenericAudit/SaveSuggestedActionTimeline", suggestedActionTimeLineDto));
            }
            catch (Exception ex)
            {
                LoggingManager.Error(ex);
                return false;
            }
        }

        /// <summary>
        /// Returns the configurable labels used for residents, employees and homes. Online it
        /// refreshes the single stored row from the server, and offline it reads that row back;
        /// built-in labels are used when neither source has one.
        /// </summary>
        public async Task<SoftLabelsDto> GetConfiguredSoftLabelsFromServer()
        {
            // Returned only if an exception occurs; its label properties are then left at their
            // defaults.
            SoftLabelsDto softLabelsDto = new SoftLabelsDto();
            try
            {
                // Creates the table on first use so the reads and writes below have a target.
                if (LocalDatabaseService.Instance.SoftLabelTable == null)
                {
                    LocalDatabaseService.Instance.SoftLabelTable = await LocalDatabaseService.Instance.EnsureTableExist<SoftLabelEntity>();
                }
                if (NetworkConnectionIdentifier.NetworkConnectionStatus())
                {
                    SoftLabelEntity softlabelEntity = new SoftLabelEntity();
                    // The fetch happens before the table is cleared, so an exception from the
                    // request leaves the stored labels untouched.
                    SoftLabelsDto softLabelDtoFromServer = await ApiWrapper.GetResultsFromApiWithAuthorizationUsingGet<SoftLabelsDto>("api/Employee/GetConfiguredSoftlabels");
                    // Clearing first means the insert below leaves exactly one row.
                    await LocalDatabaseService.Instance.ClearAllContent<SoftLabelEntity>();
                    if (softLabelDtoFromServer != null)
                    {
                        softlabelEntity = new SoftLabelEntity()
                        {
                            Id = softLabelDtoFromServer.Id,
                            ServiceUserLabel = softLabelDtoFromServer.ServiceUserLabel,
                            EmployeeLabel = softLabelDtoFromServer.EmployeeLabel,
                            HomeLabel = softLabelDtoFromServer.HomeLabel,
                            PluralHomeLabel = softLabelDtoFromServer.PluralHomeLabel,
                            PluralEmployeeLabel = softLabelDtoFromServer.PluralEmployeeLabel,
                            PluralServiceUserLabel = softLabelDtoFromServer.PluralServiceUserLabel,
                        };
                        await LocalDatabaseService.Instance.InsertOrReplaceAsync(softlabelEntity);
                    }
                    else
                    {
                        // A null server reply still overwrites local data, storing the built-in
                        // labels with Id 1.
                        softlabelEntity = new SoftLabelEntity()
                        {
                            Id = 1,
                            ServiceUserLabel = "Resident",
                            EmployeeLabel = "Employee",
                            HomeLabel = "Home",
                            PluralHomeLabel = "Homes",
                            PluralEmployeeLabel = "Employees",
                            PluralServiceUserLabel = "Residents",
                        };
                        await LocalDatabaseService.Instance.InsertOrReplaceAsync(softlabelEntity);
                    }


                    // Built from the entity just stored, so the caller sees exactly what is now
                    // cached.
                    return new SoftLabelsDto()
                    {
                        Id = softlabelEntity.Id,
                        ServiceUserLabel = softlabelEntity.ServiceUserLabel,
                        EmployeeLabel = softlabelEntity.EmployeeLabel,
                        HomeLabel = softlabelEntity.HomeLabel,
                        PluralHomeLabel = softlabelEntity.PluralHomeLabel,
                        PluralEmployeeLabel = softlabelEntity.PluralEmployeeLabel,
                        PluralServiceUserLabel = softlabelEntity.PluralServiceUserLabel,
                    };
                }
                else
                {
                    // Offline: the first stored row is used, normally the only one.
                    SoftLabelEntity softlabelEntity = await LocalDatabaseService.Instance.SoftLabelTable.FirstOrDefaultAsync();
                    if (softlabelEntity != null)
                    {
                        softLabelsDto = new SoftLabelsDto()
                        {
                            Id = softlabelEntity.Id,
                            ServiceUserLabel = softlabelEntity.ServiceUserLabel,
                            EmployeeLabel = softlabelEntity.EmployeeLabel,
                            HomeLabel = softlabelEntity.HomeLabel,
                            PluralHomeLabel = softlabelEntity.PluralHomeLabel,
                            PluralEmployeeLabel = softlabelEntity.PluralEmployeeLabel,
                            PluralServiceUserLabel = softlabelEntity.PluralServiceUserLabel,
                        };
                    }
                    else
                    {
                        // Built-in labels are returned but not stored when no row exists offline.
                        softLabelsDto = new SoftLabelsDto()
                        {
                            Id = 1,
                            ServiceUserLabel = "Resident",
                            EmployeeLabel = "Employee",
                            HomeLabel = "Home",
                            PluralHomeLabel = "Homes",
                            PluralEmployeeLabel = "Employees",
                            PluralServiceUserLabel = "Residents",
                 
                        };
                    }
                }

            }
            catch (Exception ex)
            {
                LoggingManager.Error(ex);
            }
            return softLabelsDto;
        }

        /// <summary>
        /// Downloads the attachment as raw bytes through the audit wrapper's download method; null
        /// on failure.
        /// </summary>
        public async Task<byte[]> GetAttachmentUrlFromServer(string fileName, int questionInstanceId)
        {
            try
            {

                return await ApiWrapperForAuditApp.DownlaodAttachmentsFromServer($"api/GenericAudit/DownloadAttachment?fileName={fileName}&questionInstanceId={questionInstanceId}");
            }
            catch (Exception ex)
            {
                LoggingManager.Error(ex);
                return null;
            }
        }

        /// <summary>
        /// Same endpoint as GetAttachmentUrlFromServer, but read through the GET helper as a string
        /// for iOS.
        /// </summary>
        public async Task<string> GetAttachmentUrlFromServerForiOS(string fileName, int questionInstanceId)
        {
            try
            {

                return await ApiWrapperForAuditApp.GetResultsFromApiWithAuthorizationUsingGet<string>($"api/GenericAudit/DownloadAttachment?fileName={fileName}&questionInstanceId={questionInstanceId}");
            }
            catch (Exception ex)
            {
                LoggingManager.Error(ex);
                return null;
            }
        }

        /// <summary>
        /// Fetches the configuration key list through ApiWrapper; an exception gives an empty list.
        /// </summary>
        public async Task<List<AppConfigDto>> GetConifigurationDetailsFromServer()
        {
            try
            {
                return await ApiWrapper.GetResultsFromApiWithAuthorizationUsingGet<List<AppConfigDto>>($"api/ConfigureKeys/GetConfigKeys?keys=");

            }
            catch (Exception ex)
            {
                LoggingManager.Error(ex);
                return new List<AppConfigDto>();
            }
        }

        /// <summary>
        /// Single configuration value by key; null on failure.
        /// </summary>
        public async Task<string> GetConfigKeyValueFromServer(string key)
        {
            try
            {
                return await ApiWrapper.GetResultsFromApiWithAuthorizationUsingGet<string>($"api/ConfigureKeys/GetConfigKey?key={key}");
            }
            catch (Exception ex)
            {
                LoggingManager.Error(ex);
                return null;
            }
        }

        /// <summary>
        /// Returns service users, refreshing the local table from the server when online and then
        /// preferring the local copy. Duplicates by Id are dropped while building the result.
        /// </summary>
        public async Task<List<ServiceUserDto>> GetServiceUsers()
        {
            try
            {
                List<ServiceUserDto> serviceUsersList = new List<ServiceUserDto>();
                List<ServiceUserDto> serviceUsersListFromServer = new List<ServiceUserDto>();
                if (NetworkConnectionIdentifier.NetworkConnectionStatus())
                {
                    List<ServiceUserDto> serviceUsersFromServer = await ApiWrapper.GetResultsFromApiWithAuthorizationUsingGet<List<ServiceUserDto>>("api/IncidentManagement/GetServiceUsers");
                    // The table is replaced only when the server returns at least one user;
                    // otherwise the old rows remain.
                    if (serviceUsersFromServer != null && serviceUsersFromServer.Count > 0)
                    {
                        await LocalDatabaseService.Instance.ClearAllContent<ServiceUsersEntity>();
                        serviceUsersListFromServer = serviceUsersFromServer;
                        List<ServiceUsersEntity> serviceUserEntities = new List<ServiceUsersEntity>();
                        if (serviceUsersListFromServer != null && serviceUsersListFromServer.Count > 0)
                        {
                            foreach (ServiceUserDto serviceUserDto in serviceUsersListFromServer)
                            {
                                // Every refresh assigns a new GUID to each user before storing, so
                                // a user's ServiceUserGuid changes from one online refresh to the
                                // next.
                                serviceUserDto.ServiceUserGuid = Guid.NewGuid().ToString();
                                ServiceUsersEntity serviceUserEntity = ConvertServiceUsersDtotoEntity(serviceUserDto);
                                serviceUserEntities.Add(serviceUserEntity);
                            }
                            await LocalDatabaseService.Instance.InsertAllAsync<ServiceUsersEntity>(serviceUserEntities);
                        }

                    }
                }
                // The result is built from the local table, including on the online path, after
                // the refresh above.
                List<ServiceUserDto> serviceUsersFromLocal = await Services.Local.IncidentManagementLocalService.Instance.GetAllServiceUsersFromLocal();
                serviceUsersFromLocal = serviceUsersFromLocal.Distinct().ToList();
                if (serviceUsersFromLocal != null && serviceUsersFromLocal.Count > 0)
                {
                    // Keeps the first row seen for each Id; local rows with Ids 5, 5 and 9 give
                    // two users, 5 and 9.
                    foreach (ServiceUserDto serviceUser in serviceUsersFromLocal)
                    {
                        if (serviceUsersList.FirstOrDefault(x => x.Id == serviceUser.Id) == null)
                        {
                            serviceUsersList.Add(serviceUser);
                        }
                    }
                }
                // The server list is used only when the local read came back empty.
                if (serviceUsersListFromServer != null && serviceUsersListFromServer.Count > 0)
                {
                    if (serviceUsersFromLocal == null || serviceUsersFromLocal.Count <= 0)
                    {
                        serviceUsersList = serviceUsersListFromServer;
                    }
                }
                return serviceUsersList;
            }
            catch (Exception ex)
            {
                LoggingManager.Error(ex);
                // An exception yields null, not an empty list.
                return null;
            }
        }

        /// <summary>
        /// Sends the filter object to the homes-for-audits endpoint and returns the homes with
        /// their counts; null on failure.
        /// </summary>
        public async Task<List<AuditHomesAndStatusDto>> GetAuditHomesAndCountFromServer(MyAuditFilterDto myAuditFilterDto)
        {
            try
            {
                return await ApiWrapperForAuditApp.GetHomeFromServerForAudits<List<AuditHomesAndStatusDto>>("api/GenericAudit/GetUserHomesForMobile", myAuditFilterDto);
            }
            catch (Exception ex)
            {
                LoggingManager.Error(ex);
                return null;
            }
        }


        /// <summary>
        /// Maps a service user DTO to its table entity field by field, carrying the ServiceUserGuid
        /// set by GetServiceUsers.
        /// </summary>
        private ServiceUsersEntity ConvertServiceUsersDtotoEntity(ServiceUserDto serviceUser)
        {
            ServiceUsersEntity serviceUserT = new ServiceUsersEntity()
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
            return serviceUserT;
        }

        /// <summary>
        /// Maps a service user DTO to the incident-management ServiceUser, turning Household and
        /// ArchiveUserReason into strings with ToString; any exception yields a blank ServiceUser.
        /// </summary>
        private ServiceUser ConvertToDto(ServiceUserDto serviceUserDto)
        {
            try
            {
                ServiceUser serviceUserT = new ServiceUser()
                {
                    CreatedAt = serviceUserDto.CreatedAt,
                    CreatedById = serviceUserDto.CreatedById,
                    DateBeganUsingService = serviceUserDto.DateBeganUsingService,
                    DateOfBirth = serviceUserDto.DateOfBirth,
                    DateStoppedUsingService = serviceUserDto?.DateStoppedUsingService,
                    EthnicityId = serviceUserDto?.EthnicityId,
                    FirstName = serviceUserDto?.FirstName,
                    FundingId = serviceUserDto?.FundingId,
                    GenderId = serviceUserDto.GenderId,
                    HomeId = serviceUserDto.HomeId,
                    HouseholdId = serviceUserDto?.HouseholdId,
                    Household = serviceUserDto?.Household?.ToString(),
                    Id = serviceUserDto.Id,
                    IsArchived = serviceUserDto.IsArchived,
                    LastName = serviceUserDto.LastName,
                    ReasonStoppedUsingService = serviceUserDto.ReasonStoppedUsingService,
                    RoomNumber = serviceUserDto.RoomNumber,
                    UniqueIdentifier = serviceUserDto.UniqueIdentifier,
                    ArchiveComment = serviceUserDto.ArchiveComment,
                    ArchivedAt = serviceUserDto.ArchivedAt,
                    ArchivedById = serviceUserDto.ArchivedById,
                    ArchiveUserReason = serviceUserDto?.ArchiveUserReason?.ToString(),
                    ArchiveUserReasonId = serviceUserDto.ArchiveUserReasonId,
                    GenderName = serviceUserDto.GenderName,
                    HomeName = serviceUserDto.HomeName,
                    IsServiceUserValid = serviceUserDto.IsServiceUserValid
                };

                return serviceUserT;
            }
            catch (Exception ex)
            {
                LoggingManager.Error(ex);
                return new ServiceUser();
            }

        }

        /// <summary>
        /// Mock inspections for a home. Online, the server list is stored locally per home; the
        /// local list is then preferred, and the server list, empty when offline, is the fallback.
        /// </summary>
        public async Task<List<AuditV2>> ListOfMockInspections(int homeId)
        {
            try
            {
                List<AuditV2> mockInspectionsList = new List<AuditV2>();
                if (NetworkConnectionIdentifier.NetworkConnectionStatus())
                {
                    List<AuditV2> mockInspectionsFromServer = await ApiWrapper.GetResultsFromApiWithAuthorizationUsingGet<List<AuditV2>>($"api/NewAudit/GetHomeAudits?id={homeId}");
                    if (mockInspectionsFromServer != null)
                    {
                        mockInspectionsList = mockInspectionsFromServer;
                        // Stored per home so the offline read below can filter by homeId.
                        await GenericAuditLocalServices.Instance.LoadMockInspectionsToToLocal(mockInspectionsFromServer, homeId);
                    }
                }

                List<AuditV2> listOfInspectionsFromLocal = await GenericAuditLocalServices.Instance.GetMockInspectionFromLocal(homeId);
                // A non-empty local list wins even when the server responded; otherwise the server
                // list is returned.
                return listOfInspectionsFromLocal?.Count > 0 ? listOfInspectionsFromLocal : mockInspectionsList;
            }
            catch (Exception ex)
            {

                LoggingManager.Error(ex);
            }
            // Reached only after an exception.
            return null;
        }

        /// <summary>
        /// Prompt status rows for one section of an audit. Online returns the server response
        /// directly, even when it is null or empty, and caches it only when non-empty; offline
        /// reads the cache.
        /// </summary>
        public async Task<List<AuditKLOEStatusOverviewDto>> GetPromptsForSection(int auditId, int sectionId)
        {
            try
            {
                List<AuditKLOEStatusOverviewDto> mockInspectionsList = new List<AuditKLOEStatusOverviewDto>();
                if (NetworkConnectionIdentifier.NetworkConnectionStatus())
                {
                    // Sends AuditId and SectionId in the query; an empty reply is not written to
                    // local storage.
                    var response = await ApiWrapper.GetResultsFromApiWithAuthorizationUsingGet<List<AuditKLOEStatusOverviewDto>>($"api/NewAudit/GetPromptsForSection?AuditId={auditId}&SectionId={sectionId}");
                    if (response != null && response.Count > 0)
                    {
                        await GenericAuditLocalServices.Instance.LoadAuditKloeStatusOverViewToLocal(response, auditId, sectionId);
                    }
                    return response;
                }

                var auditKloeOverview = await GenericAuditLocalServices.Instance.GetAuditKloeStatusOverViewFromLocal(auditId, sectionId);
                if (auditKloeOverview?.Count > 0)
                {
                    return auditKloeOverview;
                }
                // Offline with nothing cached gives an empty list; null is returned only after an
                // exception.
                return mockInspectionsList;
            }
            catch (Exception ex)
            {

                LoggingManager.Error(ex);
            }
            return null;


        }

        /// <summary>
        /// Scoring info for one section; online returns the server object and caches it when
        /// non-null, offline reads the cache and returns null if nothing is stored.
        /// </summary>
        public async Task<AuditSectionScoringInfo> GetSectionInfoForAudit(int auditId, int sectionId)
        {
            try
            {
                if (NetworkConnectionIdentifier.NetworkConnectionStatus())
                {
                    var response = await ApiWrapper.GetResultsFromApiWithAuthorizationUsingGet<AuditSectionScoringInfo>($"api/NewAudit/GetSectionInfoForAudit?auditId={auditId}&sectionId={sectionId}");
                    if (response != null)
                    {
                        await GenericAuditLocalServices.Instance.LoadAuditSectionScoringInfoToLocal(response, auditId, sectionId);
                    }
                    return response;
                }
                else
                {
                    var auditSectionScoringInfo = await GenericAuditLocalServices.Instance.GetAuditSectionScoringInfoDataFromLocal(auditId, sectionId);
                    if (auditSectionScoringInfo != null)
                    {
                        return auditSectionScoringInfo;
                    }
                }
            }
            catch (Exception ex)
            {

                LoggingManager.Error(ex);
            }
            return null;
        }

        /// <summary>
        /// Online with a non-zero auditId fetches and caches the initial data; auditId 0 always
        /// takes the local path, even when online.
        /// </summary>
        public async Task<AuditInitialInfo> GetInitialData(int auditId)
        {
            try
            {

                if (NetworkConnectionIdentifier.NetworkConnectionStatus() && auditId != 0)
                {
                    var response = await ApiWrapper.GetResultsFromApiWithAuthorizationUsingGet<AuditInitialInfo>($"api/NewAudit/GetInitialData?auditId={auditId}");
                    if (response != null)
                    {
                        await GenericAuditLocalServices.Instance.LoadInitialDataToLocal(response, auditId);
                    }
                    return response;
                }
                else
                {
                    // The local read takes no auditId, so it returns whatever initial data is
                    // stored, regardless of which audit was requested.
                    var initialDetails = await GenericAuditLocalServices.Instance.GetAuditsInitialDataFromLocal();
                    if (initialDetails != null)
                    {
                        return initialDetails;
                    }
                }
            }
            catch (Exception ex)
            {

                LoggingManager.Error(ex);
            }
            return null;
        }
        /// <summary>
        /// Tags for one section of an audit. Online with a non-zero audit.Id, the server list is
        /// written to local storage first; the result is always read from local storage. A null
        /// audit throws, which is caught and returns null.
        /// </summary>
        public async Task<List<AuditTag>> GetTagsForAudit(AuditV2 audit, int sectionId)
        {
            try
            {
                if (NetworkConnectionIdentifier.NetworkConnectionStatus() && audit.Id != 0)
                {
                    var response = await ApiWrapper.GetResultsFromApiWithAuthorizationUsingGet<List<AuditTag>>($"api/NewAudit/GetTagsForAudit?auditId={audit.Id}&sectionId={sectionId}");
                    if (response != null)
                    {
                        await KloeWizardLocalService.Instance.LoadAuditTagsIntoLocal(response, audit, sectionId);
                    }

                }

                // Read from the local service on both online and offline paths, so the caller gets
                // the stored tags.
                return await KloeWizardLocalService.Instance.GetAuditTagsFromServer(audit, sectionId);

            }
            catch (Exception ex)
            {

                LoggingManager.Error(ex);
            }
            return null;
        }
        /// <summary>
        /// Updates one tag's status with a PUT; offline nothing is sent or stored and null is
        /// returned.
        /// </summary>
        public async Task<AuditTag> SaveTagQuestionInServer(int tagId, int statusId)
        {
            try
            {
                if (NetworkConnectionIdentifier.NetworkConnectionStatus())
                {
                    return await ApiWrapperForAuditApp.PutDataToserver<AuditTag>($"api/NewAudit/UpdateTag?tagId={tagId}&newStatus={statusId}");
                }
            }
            catch (Exception ex)
            {

                LoggingManager.Error(ex);

            }
            return null;

        }
        /// <summary>
        /// Creation is requested with a GET carrying scoring type, audit type and home; the
        /// server's new id is returned, or 0 on failure.
        /// </summary>
        public async Task<int> CreateNewMockInspectionInServer(int scoringType, int auditType, int homeId)
        {
            try
            {
                return await ApiWrapper.GetResultsFromApiWithAuthorizationUsingGet<int>($"api/NewAudit/CreateNewAuditForHome?auditScoringType={scoringType}&auditType={auditType}&homeId={homeId}");

            }
            catch (Exception ex)
            {

                LoggingManager.Error(ex);
                return 0;
            }
        }

        /// <summary>
        /// Posts the section instance and discards the response; exceptions are only logged, so
        /// callers cannot tell whether it succeeded.
        /// </summary>
        public async Task UpdateSectionInstance(AuditSectionInstances auditSectionInstances)
        {
            try
            {
                await ApiWrapperForAuditApp.PostentityToApi<AuditSectionInstances>("api/GenericAudit/UpdateSectionInstance", auditSectionInstances);
            }
            catch (Exception ex)
            {
                LoggingManager.Error(ex);
            }
        }
    }
}
