using Evsavik.Common.ApiWrappers;
using Evsavik.Dal;
using Evsavik.Dal.Entities;
using Evsavik.Dtos;
using Evsavik.Helpers;
using Newtonsoft.Json;
using SQLite;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Runtime;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;

namespace Evsavik.Services.Local
{
    public class IncidentAccidentService
    {
        public static readonly IncidentAccidentService Instance = new IncidentAccidentService();
        public async Task SyncData()
        {
            try
            {
                // Drafts are sent first and only when they already exist on the server (IsNewform
                // false). Forms still marked new are handled by the second pass so each row goes
                // out once per sync.
                var offlineData = await LocalDatabaseService.Instance.IncidentAccidentTable.Where(x => x.IsSaveDraft == true && x.IsNewform == false).ToListAsync();
                if (offlineData != null)
                {
                    foreach (var item in offlineData)
                    {
                        var form = this.ConvertIncidentAccidentToDto(item);
                        await ApiWrapper.PostentityToApi<IncidentAccidentDto>("api/IncidentManagement/AddOrUpdateIncidentForm", form);
                    }
                }
                // New forms are sent on their own because the server's reply carries the ids it
                // assigned, and those ids must be written back to the local rows.
                var offlineNewData = await LocalDatabaseService.Instance.IncidentAccidentTable.Where(x => x.IsNewform == true).ToListAsync();
                if (offlineNewData != null)
                {
                    foreach (var item in offlineNewData)
                    {
                        var form = this.ConvertIncidentAccidentToDto(item);
                        // The reply body is kept only for new forms; draft uploads above ignore
                        // it.
                        var responseMessage = await ApiWrapper.PostentityToApi<IncidentAccidentDto>("api/IncidentManagement/AddOrUpdateIncidentForm", form);
                        // An empty or null reply leaves the row marked new, so the form is sent
                        // again on the next sync.
                        if (!String.IsNullOrEmpty(responseMessage))
                        {
                            var responseMessageObj = JsonConvert.DeserializeObject<IncidentAccidentDto>(responseMessage);
                            // A reply with Id or WorkflowId of -1 is taken as not accepted and the
                            // local row is left unchanged. A null WorkflowId passes this check.
                            if (responseMessageObj != null && responseMessageObj.Id != -1 && responseMessageObj.WorkflowId != -1)
                            {
                                // The server id replaces the local one so later drafts of this
                                // form match the first pass and go out as updates.
                                item.Id = responseMessageObj.Id;
                                item.WorkflowId = responseMessageObj.WorkflowId;
                                // Clearing the flag before saving keeps the next sync from posting
                                // this form as new again.
                                item.IsNewform = false;
                                await LocalDatabaseService.Instance.SqlLiteAsyncConnection.UpdateAsync(item);
                                // The workflow is looked up by its FormIdGuid equal to the
                                // form's IdGuid. Only a workflow that points back to this form
                                // is moved to the server id here.
                                var workFlow = await LocalDatabaseService.Instance.WorkflowTable.Where(x => x.FormIdGuid == item.IdGuid).FirstOrDefaultAsync();
                                if (workFlow != null)
                                {
                                    // A null WorkflowId from the server is stored as -1.
                                    workFlow.Id = responseMessageObj.WorkflowId ?? -1;
                                    workFlow.IsNewWorkFlow = false;
                                    await LocalDatabaseService.Instance.SqlLiteAsyncConnection.UpdateAsync(workFlow);
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception e)
            {
                LoggingManager.Error(e);
                // Errors are logged and rethrown, so one failed post stops the rest of the sync.
                // Rows already updated stay updated.
                throw;
            }
        }

        public async Task AddOrUpdateIncidentAccident(IncidentAccidentDto incidentAccidentDto)
        {
            try
            {
                if (incidentAccidentDto != null)
                {
                    // A row matches on either the numeric Id or the IdGuid. New local forms have
                    // no server Id yet and can only be found by guid.
                    var incidentAccident = await LocalDatabaseService.Instance.IncidentAccidentTable.Where(x => x.Id == incidentAccidentDto.Id || x.IdGuid == incidentAccidentDto.IdGuid).FirstOrDefaultAsync();
                    if (incidentAccident != null)
                    {
                        // Only the first non-null field in this chain is copied, in the order
                        // written. A DTO with several fields set updates just the first one.
                        // Callers are expected to send one changed field per call.
                        if (incidentAccidentDto.CauseOfInjuryId != null)
                        {
                            incidentAccident.CauseOfInjuryId = incidentAccidentDto.CauseOfInjuryId;
                        }
                        else if (incidentAccidentDto.IncidentWayId != null)
                        {
                            incidentAccident.IncidentWayId = incidentAccidentDto.IncidentWayId;
                        }
                        else if (incidentAccidentDto.IncidentLocationId != null)
                        {
                            incidentAccident.IncidentLocationId = incidentAccidentDto.IncidentLocationId;
                        }
                        else if (incidentAccidentDto.IsIncidentWitnessed != null)
                        {
                            incidentAccident.IsIncidentWitnessed = incidentAccidentDto.IsIncidentWitnessed;
                        }
                        else if (incidentAccidentDto.WitnessName != null)
                        {
                            incidentAccident.WitnessName = incidentAccidentDto.WitnessName;
                        }
                        else if (incidentAccidentDto.DateOfIncident != null)
                        {
                            incidentAccident.DateOfIncident = incidentAccidentDto.DateOfIncident;
                        }
                        else if (incidentAccidentDto.HourOfIncident != null)
                        {
                            incidentAccident.HourOfIncident = incidentAccidentDto.HourOfIncident;
                        }
                        else if (incidentAccidentDto.MinuteOfIncident != null)
                        {
                            incidentAccident.MinuteOfIncident = incidentAccidentDto.MinuteOfIncident;
                        }
                        else if (incidentAccidentDto.IsSomeoneContacted != null)
                        {
                            incidentAccident.IsSomeoneContacted = incidentAccidentDto.IsSomeoneContacted;
                        }
                        else if (incidentAccidentDto.ContactedName != null)
                        {
                            incidentAccident.ContactedName = incidentAccidentDto.ContactedName;
                        }
                        else if (incidentAccidentDto.ContactedPhone != null)
                        {
                            incidentAccident.ContactedPhone = incidentAccidentDto.ContactedPhone;
                        }
                        else if (incidentAccidentDto.ContactedDate != null)
                        {
                            incidentAccident.ContactedDate = incidentAccidentDto.ContactedDate;
                        }
                        else if (incidentAccidentDto.HourContactedTime != null)
                        {
                            incidentAccident.HourContactedTime = incidentAccidentDto.HourContactedTime;
                        }
                        else if (incidentAccidentDto.MinuteContactedTime != null)
                        {
                            incidentAccident.MinuteContactedTime = incidentAccidentDto.MinuteContactedTime;
                        }
                        else if (incidentAccidentDto.RecurrenceInLocation != null)
                        {
                            incidentAccident.RecurrenceInLocation = incidentAccidentDto.RecurrenceInLocation;
                        }
                        else if (incidentAccidentDto.RecurrenceInTime != null)
                        {
                            incidentAccident.RecurrenceInTime = incidentAccidentDto.RecurrenceInTime;
                        }
                        else if (incidentAccidentDto.RecurrenceInType != null)
                        {
                            incidentAccident.RecurrenceInType = incidentAccidentDto.RecurrenceInType;
                        }
                        else if (incidentAccidentDto.ActionTakenId != null)
                        {
                            incidentAccident.ActionTakenId = incidentAccidentDto.ActionTakenId;
                        }
                        else if (incidentAccidentDto.Details != null)
                        {
                            incidentAccident.Details = incidentAccidentDto.Details;
                        }
                        else if (incidentAccidentDto.IncidentOutcome != null)
                        {
                            incidentAccident.IncidentOutcome = incidentAccidentDto.IncidentOutcome;
                        }
                        else if (incidentAccidentDto.IsNotificationRequired != null)
                        {
                            incidentAccident.IsNotificationRequired = incidentAccidentDto.IsNotificationRequired;
                        }
                        else if (incidentAccidentDto.IsCCGNotificationRequired != null)
                        {
                            incidentAccident.IsCCGNotificationRequired = incidentAccidentDto.IsCCGNotificationRequired;
                        }
                        else if (incidentAccidentDto.IsAdmissionToHospitalCreated != null)
                        {
                            incidentAccident.IsAdmissionToHospitalCreated = incidentAccidentDto.IsAdmissionToHospitalCreated;
                        }
                        else if (incidentAccidentDto.HourWhenMedicalActionRequested != null)
                        {
                            incidentAccident.HourWhenMedicalActionRequested = incidentAccidentDto.HourWhenMedicalActionRequested;
                        }
                        else if (incidentAccidentDto.MinuteWhenMedicalActionRequested != null)
                        {
                            incidentAccident.MinuteWhenMedicalActionRequested = incidentAccidentDto.MinuteWhenMedicalActionRequested;
                        }
                        else if (incidentAccidentDto.MedicalIntervention != null)
                        {
                            incidentAccident.MedicalIntervention = incidentAccidentDto.MedicalIntervention;
                        }
                        else if (incidentAccidentDto.DateTransferedToHospital != null)
                        {
                            incidentAccident.DateTransferedToHospital = incidentAccidentDto.DateTransferedToHospital;
                        }
                        else if (incidentAccidentDto.HourTransferedToHospital != null)
                        {
                            incidentAccident.HourTransferedToHospital = incidentAccidentDto.HourTransferedToHospital;
                        }
                        else if (incidentAccidentDto.MinuteTransferedToHospital != null)
                        {
                            incidentAccident.MinuteTransferedToHospital = incidentAccidentDto.MinuteTransferedToHospital;
                        }
                        else if (incidentAccidentDto.IsBelongUsedAtHome != null)
                        {
                            incidentAccident.IsBelongUsedAtHome = incidentAccidentDto.IsBelongUsedAtHome;
                        }
                        else if (incidentAccidentDto.IsBelongCoordinatorAdvised != null)
                        {
                            incidentAccident.IsBelongCoordinatorAdvised = incidentAccidentDto.IsBelongCoordinatorAdvised;
                        }
                        else if (incidentAccidentDto.RiskAssessmentCompleted != null)
                        {
                            incidentAccident.RiskAssessmentCompleted = incidentAccidentDto.RiskAssessmentCompleted;
                        }
                        else if (incidentAccidentDto.IsCarePlanReviewed != null)
                        {
                            incidentAccident.IsCarePlanReviewed = incidentAccidentDto.IsCarePlanReviewed;
                        }
                        // Any update marks the row as a draft, which places it in the first pass
                        // of SyncData once it is no longer new.
                        incidentAccident.IsSaveDraft = true;
                        await LocalDatabaseService.Instance.SqlLiteAsyncConnection.UpdateAsync(incidentAccident);
                    }
                    else
                    {
                        // No local row matched, so a fresh form is created with its own guid and
                        // flagged new until the server returns an id.
                        var addIncidentAccident = new IncidentAccidentEntity()
                        {
                            ServiceUserId = incidentAccidentDto.ServiceUserId,
                            HomeId = incidentAccidentDto.HomeId,
                            IsActive = true,
                            CreatedAt = DateTimeOffset.Now,
                            CreatedById = ApplicationContext.CurrentLoggedInUsedId,
                            IdGuid = Guid.NewGuid().ToString(),
                            IsNewform = true,
                        };
                        // Each new form gets a workflow in state 1 that points back to it through
                        // FormIdGuid.
                        var workflow = new IncidentManagementWorkflowEntity()
                        {
                            FormIdGuid = addIncidentAccident.IdGuid,
                            WorkflowGuid = Guid.NewGuid().ToString(),
                            CreatedById = ApplicationContext.CurrentLoggedInUsedId,
                            CreatedAt = DateTimeOffset.Now,
                            FormName = "Incident/Accident Form",
                            PersonId = ApplicationContext.CurrentLoggedInUsedId,
                            StateId = 1,
                            IsNewWorkFlow = true
                        };
                        // The form is inserted before its workflow. The two inserts are separate
                        // calls, so a failure in the second leaves a form with no workflow row.
                        await LocalDatabaseService.Instance.SqlLiteAsyncConnection.InsertAsync(addIncidentAccident);
                        await LocalDatabaseService.Instance.SqlLiteAsyncConnection.InsertAsync(workflow);
                    }
                }
            }
            catch (Exception e)
            {
                LoggingManager.Error(e);
                throw;
            }
        }

        /// <summary>
        /// Creates an empty local form and its workflow and returns the form's guid, which callers
        /// use to address the form before it has a server id. A null DTO throws, because this
        /// method does not check for null.
        /// </summary>
        public async Task<string> AddIncidentForms(IncidentAccidentDto incidentAccidentDto)
        {

            var addIncidentAccident = new IncidentAccidentEntity()
            {
                ServiceUserId = incidentAccidentDto.ServiceUserId,
                HomeId = incidentAccidentDto.HomeId,
                IsActive = true,
                CreatedAt = DateTimeOffset.Now,
                CreatedById = ApplicationContext.CurrentLoggedInUsedId,
                IdGuid = Guid.NewGuid().ToString(),
                IsNewform = true,
            };
            var workflow = new IncidentManagementWorkflowEntity()
            {
                FormIdGuid = addIncidentAccident.IdGuid,
                WorkflowGuid = Guid.NewGuid().ToString(),
                CreatedById = ApplicationContext.CurrentLoggedInUsedId,
                CreatedAt = DateTimeOffset.Now,
                FormName = "Incident/Accident Form",
                PersonId = ApplicationContext.CurrentLoggedInUsedId,
                StateId = 1,
                IsNewWorkFlow = true
            };
            await LocalDatabaseService.Instance.SqlLiteAsyncConnection.InsertAsync(addIncidentAccident);
            await LocalDatabaseService.Instance.SqlLiteAsyncConnection.InsertAsync(workflow);
            // The guid, not the numeric Id, is returned because the form has no server id yet.
            return addIncidentAccident.IdGuid;
        }

        /// <summary>
        /// Stores forms downloaded from the server together with the cause, home and workflow rows
        /// they carry. A null list throws.
        /// </summary>
        public async Task LoadIncidentForms(List<IncidentAccidentDto> incidentAccidentDtos)
        {
            try
            {
                foreach (var incident in incidentAccidentDtos)
                {
                    {
                        var incidentAccidententity = ConvertDtoToIncidentAccidententity(incident);
                        // The same Id-or-guid match as AddOrUpdateIncidentAccident decides between
                        // update and insert.
                        var existing = await LocalDatabaseService.Instance.IncidentAccidentTable.Where(x => x.Id == incident.Id || x.IdGuid == incident.IdGuid).FirstOrDefaultAsync();
                        if (existing != null)
                        {
                            incidentAccidententity.IdGuid = existing.IdGuid;
                            await LocalDatabaseService.Instance.SqlLiteAsyncConnection.UpdateAsync(incidentAccidententity);
                        }
                        else
                        {
                            // Server forms may arrive without a guid, so a new one is made before
                            // insert. Each insert of an unmatched form gets a different guid.
                            incidentAccidententity.IdGuid = Guid.NewGuid().ToString();
                            await LocalDatabaseService.Instance.SqlLiteAsyncConnection.InsertOrReplaceAsync(incidentAccidententity);
                        }
                    }
                    // Lookup rows nested in a form are upserted by Id. A later form carrying the
                    // same id overwrites the earlier copy.
                    var causeOfInjuryentity = ConvertDtoToCauseOfInjuryentity(incident.CauseOfInjury);
                    if (causeOfInjuryentity != null)
                    {
                        await LocalDatabaseService.Instance.SqlLiteAsyncConnection.InsertOrReplaceAsync(causeOfInjuryentity);
                    }
                    // The home comes from the service user, not from the form's HomeId, and is
                    // skipped when either is null.
                    var homeentity = ConvertDtoToHomeentity(incident.ServiceUser?.Home);
                    if (homeentity != null)
                    {
                        await LocalDatabaseService.Instance.SqlLiteAsyncConnection.InsertOrReplaceAsync(homeentity);
                    }

                    var workFlowentity = ConvertDtoToWorkFlowentity(incident.Workflow);
                    if (workFlowentity != null)
                    {
                        // Workflows are matched on Id or WorkflowGuid. ConvertDtoToWorkFlowentity
                        // does not copy a guid, so a downloaded workflow matches by Id.
                        var existingWorkflow = await LocalDatabaseService.Instance.WorkflowTable.Where(x => x.Id == workFlowentity.Id || x.WorkflowGuid == workFlowentity.WorkflowGuid).FirstOrDefaultAsync();
                        if (existingWorkflow != null)
                        {
                            workFlowentity.WorkflowGuid = existingWorkflow.WorkflowGuid;
                            await LocalDatabaseService.Instance.SqlLiteAsyncConnection.UpdateAsync(workFlowentity);
                        }
                        else
                        {
                            // An unmatched workflow gets a fresh guid before insert.
                            workFlowentity.WorkflowGuid = Guid.NewGuid().ToString();
                            await LocalDatabaseService.Instance.SqlLiteAsyncConnection.InsertOrReplaceAsync(workFlowentity);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                LoggingManager.Error(ex);
                throw;
            }
        }

        /// <summary>
        /// Builds DTOs for every local form and fills in service user, home, household, cause,
        /// workflow and workflow state from the local tables. Missing related rows leave those
        /// properties null.
        /// </summary>
        public async Task<List<IncidentAccidentDto>> GetIncidentForms()
        {
            var incidentAccidentDtos = new List<IncidentAccidentDto>();
            try
            {
                var incidentAccidents = await LocalDatabaseService.Instance.IncidentAccidentTable.ToListAsync();
                foreach (var incident in incidentAccidents)
                {
                    var incidentAccidentDto = ConvertIncidentAccidentToDto(incident);
                    var serviceUser = await LocalDatabaseService.Instance.ServiceUserTable.Where(x => x.Id == incidentAccidentDto.ServiceUserId).FirstOrDefaultAsync();
                    incidentAccidentDto.ServiceUser = ConvertServiceUserentityToDto(serviceUser);
                    // The home is looked up by the form's HomeId but attached to the service user,
                    // so it is dropped when there is no local service user.
                    var servicehome = await LocalDatabaseService.Instance.HomeTable.Where(x => x.Id == incidentAccidentDto.HomeId).FirstOrDefaultAsync();
                    if (incidentAccidentDto.ServiceUser != null)
                    {
                        incidentAccidentDto.ServiceUser.Home = ConvertHomeentityToDto(servicehome);
                    }

                    // The household lookup needs both a service user and a HouseholdId.
                    if (incidentAccidentDto.ServiceUser?.HouseholdId != null)
                    {
                        var householdentity = await LocalDatabaseService.Instance.HouseholdTable.Where(x => x.Id == incidentAccidentDto.ServiceUser.HouseholdId).FirstOrDefaultAsync();
                        incidentAccidentDto.ServiceUser.Household = ConvertHouseholdentityToDto(householdentity);
                    }
                    if (incidentAccidentDto.CauseOfInjuryId != null)
                    {
                        var causeOfInjury = await LocalDatabaseService.Instance.CasueOfInjuryTable.Where(x => x.Id == incidentAccidentDto.CauseOfInjuryId).FirstOrDefaultAsync();
                        incidentAccidentDto.CauseOfInjury = ConvertCauseOfInjuryentityToDto(causeOfInjury);
                    }
                    // ConvertIncidentAccidentToDto does not set WorkflowGuid. So this lookup runs
                    // only when the form has a WorkflowId, and then matches on Id alone unless the
                    // DTO guid is set elsewhere.
                    if (incidentAccidentDto.WorkflowId != null || incidentAccidentDto.WorkflowGuid != null)
                    {
                        var wf = await LocalDatabaseService.Instance.WorkflowTable.Where(x => x.Id == incidentAccidentDto.WorkflowId || x.WorkflowGuid == incidentAccidentDto.WorkflowGuid).FirstOrDefaultAsync();
                        incidentAccidentDto.Workflow = ConvertWorkFlowentityToDto(wf);
                    }
                    {
                        // The state is read only after a workflow was found, because it hangs off
                        // Workflow.
                        if (incidentAccidentDto.Workflow?.StateId != null)
                        {
                            var wf = await LocalDatabaseService.Instance.WorkflowStateTable.Where(x => x.Id == incidentAccidentDto.Workflow.StateId).FirstOrDefaultAsync();
                            incidentAccidentDto.Workflow.State = ConvertWorkFlowStateentityToDto(wf);
                        }
                    }
                    incidentAccidentDtos.Add(incidentAccidentDto);
                }
                return incidentAccidentDtos;
            }
            catch (Exception ex)
            {
                LoggingManager.Error(ex);
                throw;
            }
        }
        /// <summary>
        /// Returns all workflows for a form, found by form name and either the server form id or
        /// the local form guid. Forms not yet synced are found through the guid.
        /// </summary>
        public async Task<List<IncidentManagementWorkflow>> GetWorkFlowFromLocal(string formName, int incidentId, string formIdGuid)
        {
            var listOfWorkflowDtos = new List<IncidentManagementWorkflow>();
            var workflows = await LocalDatabaseService.Instance.WorkflowTable.Where(x => x.FormName == formName && (x.FormId == incidentId || x.FormIdGuid == formIdGuid)).ToListAsync();
            foreach (var workflow in workflows)
            {
                var workflowDto = ConvertWorkFlowentityToDto(workflow);
                // A missing state row gives a null State rather than an error.
                var workflowState = await LocalDatabaseService.Instance.WorkflowStateTable.Where(x => x.Id == workflowDto.StateId).FirstOrDefaultAsync();
                workflowDto.State = ConvertWorkFlowStateentityToDto(workflowState);
                listOfWorkflowDtos.Add(workflowDto);
            }
            return listOfWorkflowDtos;
        }

        /// <summary>
        /// The Load methods below upsert server lookup lists by primary key. Rows dropped on the
        /// server are never deleted here. Null entries are skipped, and a null list throws.
        /// </summary>
        public async Task LoadHouseholds(List<Household> households)
        {
            try
            {
                foreach (var household in households)
                {
                    var householdentity = ConvertDtoToHouseholdentity(household);
                    if (householdentity != null)
                    {
                        await LocalDatabaseService.Instance.SqlLiteAsyncConnection.InsertOrReplaceAsync(householdentity);
                    }
                }
            }
            catch (Exception e)
            {
                LoggingManager.Error(e);
                throw;
            }
        }
        /// <summary>
        /// The Get methods below return every row of a lookup table as DTOs, in the order SQLite
        /// returns them. An empty table gives an empty list.
        /// </summary>
        public async Task<List<AccidentLocation>> GetLocations()
        {
            try
            {
                var accidentLocations = new List<AccidentLocation>();
                var accidentLocationss = await LocalDatabaseService.Instance.AccidentLocationTable.ToListAsync();
                foreach (var accidentLocation in accidentLocationss)
                {
                    var accidentLocationDto = ConvertLocationToDto(accidentLocation);
                    accidentLocations.Add(accidentLocationDto);
                }
                return accidentLocations;
            }
            catch (Exception e)
            {
                LoggingManager.Error(e);
                throw;
            }
        }
        public async Task<List<AbuseActionTaken>> GetActions()
        {
            try
            {
                var actions = new List<AbuseActionTaken>();
                var abuseActionTakens = await LocalDatabaseService.Instance.AbuseActionTable.ToListAsync();
                foreach (var abuseActionTaken in abuseActionTakens)
                {
                    var abuseActionTakenDto = ConvertActionentityToDto(abuseActionTaken);
                    actions.Add(abuseActionTakenDto);
                }
                return actions;
            }
            catch (Exception e)
            {
                LoggingManager.Error(e);
                throw;
            }
        }
        /// <summary>
        /// Villages are stored as HomeListItem rows in VillageTable.
        /// </summary>
        public async Task<List<HomeListItem>> GetVillages()
        {
            try
            {
                var homes = new List<HomeListItem>();
                var villages = await LocalDatabaseService.Instance.VillageTable.ToListAsync();
                foreach (var village in villages)
                {
                    var villageDto = ConvertVillageentityToDto(village);
                    homes.Add(villageDto);
                }
                return homes;
            }
            catch (Exception e)
            {
                LoggingManager.Error(e);
                throw;
            }
        }
        public async Task<List<Household>> GetHouseholds()
        {
            try
            {
                var households = new List<Household>();
                var householdEntities = await LocalDatabaseService.Instance.HouseholdTable.ToListAsync();
                foreach (var householdEntity in householdEntities)
                {
                    var householdDto = ConvertHouseholdentityToDto(householdEntity);
                    households.Add(householdDto);
                }
                return households;
            }
            catch (Exception e)
            {
                LoggingManager.Error(e);
                throw;
            }
        }
        /// <summary>
        /// Each service user is returned with its home and, when HouseholdId is set, its household.
        /// Both are null when the row is not stored locally.
        /// </summary>
        public async Task<List<ServiceUser>> GetUsers()
        {
            try
            {
                var serviceUsers = new List<ServiceUser>();
                var serviceUserEntites = await LocalDatabaseService.Instance.ServiceUserTable.ToListAsync();
                foreach (var user in serviceUserEntites)
                {
                    var actionTaken = ConvertServiceUserentityToDto(user);
                    // The home lookup runs even when HomeId is null. In that case the query
                    // matches no row.
                    var home = await LocalDatabaseService.Instance.HomeTable.Where(x => x.Id == actionTaken.HomeId).FirstOrDefaultAsync();
                    actionTaken.Home = ConvertHomeentityToDto(home);
                    if (user.HouseholdId != null)
                    {
                        var householdentity = await LocalDatabaseService.Instance.HouseholdTable.Where(x => x.Id == user.HouseholdId).FirstOrDefaultAsync();
                        actionTaken.Household = ConvertHouseholdentityToDto(householdentity);
                    }
                    serviceUsers.Add(actionTaken);
                }
                return serviceUsers;
            }
            catch (Exception e)
            {
                LoggingManager.Error(e);
                throw;
            }
        }

        public async Task<List<IncidentWay>> GetIncidentWays()
        {
            try
            {
                var incidentWays = new List<IncidentWay>();
                var incidentWayEntities = await LocalDatabaseService.Instance.IncidentWayTable.ToListAsync();
                foreach (var incidentWayEntity in incidentWayEntities)
                {
                    var incidentWay = ConvertIncidentWayToDto(incidentWayEntity);
                    incidentWays.Add(incidentWay);
                }
                return incidentWays;
            }
            catch (Exception e)
            {
                LoggingManager.Error(e);
                throw;
            }
        }

        public async Task<List<HurtType>> GetHurtTypes()
        {
            try
            {
                var hurtTypes = new List<HurtType>();
                var hurtTypeEntities = await LocalDatabaseService.Instance.HurtTypeTable.ToListAsync();
                foreach (var hurtTypeEntity in hurtTypeEntities)
                {
                    var hurtType = ConvertHurtTypeentityToDto(hurtTypeEntity);
                    hurtTypes.Add(hurtType);
                }
                return hurtTypes;
            }
            catch (Exception e)
            {
                LoggingManager.Error(e);
                throw;
            }
        }

        public async Task<List<MedicalIntervention>> GetMedicalInterventions()
        {
            try
            {
                var medicalInterventions = new List<MedicalIntervention>();
                var medicalInterventionEntities = await LocalDatabaseService.Instance.MedicalInterventionTable.ToListAsync();
                foreach (var medicalInterventionEntity in medicalInterventionEntities)
                {
                    var medicalIntervention = ConvertMedicalInterventionentityToDto(medicalInterventionEntity);
                    medicalInterventions.Add(medicalIntervention);
                }
                return medicalInterventions;
            }
            catch (Exception e)
            {
                LoggingManager.Error(e);
                throw;
            }
        }
        public async Task LoadHomes(List<Home> homes)
        {
            try
            {
                foreach (var home in homes)
                {
                    var homeentity = ConvertDtoToHomeentity(home);
                    if (homeentity != null)
                    {
                        await LocalDatabaseService.Instance.SqlLiteAsyncConnection.InsertOrReplaceAsync(homeentity);
                    }
                }
            }
            catch (Exception e)
            {
                LoggingManager.Error(e);
                throw;
            }
        }
        public async Task LoadAbuseActions(List<AbuseActionTaken> abuseActionTakens)
        {
            try
            {
                foreach (var abuseActionTaken in abuseActionTakens)
                {
                    var abuseActionTakenEntity = ConvertDtoActionentity(abuseActionTaken);
                    if (abuseActionTakenEntity != null)
                    {
                        await LocalDatabaseService.Instance.SqlLiteAsyncConnection.InsertOrReplaceAsync(abuseActionTakenEntity);
                    }
                }
            }
            catch (Exception e)
            {
                LoggingManager.Error(e);
                throw;
            }
        }
        public async Task LoadLocations(List<AccidentLocation> locations)
        {
            try
            {
                foreach (var location in locations)
                {
                    var locationEntity = ConvertDtoToLocationentity(location);
                    if (locationEntity != null)
                    {
                        await LocalDatabaseService.Instance.SqlLiteAsyncConnection.InsertOrReplaceAsync(locationEntity);
                    }
                }
            }
            catch (Exception e)
            {
                LoggingManager.Error(e);
                throw;
            }
        }
        public async Task LoadCauseOfInjuries(List<CauseOfInjury> causes)
        {
            try
            {
                foreach (var cause in causes)
                {
                    var causeEntity = ConvertDtoToCauseOfInjuryentity(cause);
                    if (causeEntity != null)
                    {
                        await LocalDatabaseService.Instance.SqlLiteAsyncConnection.InsertOrReplaceAsync(causeEntity);
                    }
                }
            }
            catch (Exception e)
            {
                LoggingManager.Error(e);
                throw;
            }
        }
        public async Task LoadVillages(List<HomeListItem> villages)
        {
            try
            {
                foreach (var village in villages)
                {
                    var villageEntity = ConvertDtoVillageentity(village);
                    if (villageEntity != null)
                    {
                        await LocalDatabaseService.Instance.SqlLiteAsyncConnection.InsertOrReplaceAsync(villageEntity);
                    }
                }
            }
            catch (Exception e)
            {
                LoggingManager.Error(e);
                throw;
            }
        }
        public async Task LoadUsers(List<ServiceUser> users)
        {
            try
            {
                foreach (var user in users)
                {
                    var userEntity = ConvertDtoServiceUserentity(user);
                    if (userEntity != null)
                    {
                        await LocalDatabaseService.Instance.SqlLiteAsyncConnection.InsertOrReplaceAsync(userEntity);
                    }
                }
            }
            catch (Exception e)
            {
                LoggingManager.Error(e);
                throw;
            }
        }

        public async Task LoadHurtTypes(List<HurtType> hurtTypes)
        {
            try
            {
                foreach (var hurtType in hurtTypes)
                {
                    var hurtTypeEntity = ConvertDtoToHurtTypeentity(hurtType);
                    if (hurtTypeEntity != null)
                    {
                        await LocalDatabaseService.Instance.SqlLiteAsyncConnection.InsertOrReplaceAsync(hurtTypeEntity);
                    }
                }
            }
            catch (Exception e)
            {
                LoggingManager.Error(e);
                throw;
            }
        }

        public async Task LoadIncidentWays(List<IncidentWay> incidentWays)
        {
            try
            {
                foreach (var incidentWay in incidentWays)
                {
                    var incidentWayEntity = ConvertDtoIncidentWayentity(incidentWay);
                    if (incidentWayEntity != null)
                    {
                        await LocalDatabaseService.Instance.SqlLiteAsyncConnection.InsertOrReplaceAsync(incidentWayEntity);
                    }
                }
            }
            catch (Exception e)
            {
                LoggingManager.Error(e);
                throw;
            }
        }

        public async Task LoadMedicalInterventions(List<MedicalIntervention> medicalInterventions)
        {
            try
            {
                foreach (var medicalIntervention in medicalInterventions)
                {
                    var medicalInterventionEntity = ConvertDtoMedicalInterventionentity(medicalIntervention);
                    if (medicalInterventionEntity != null)
                    {
                        await LocalDatabaseService.Instance.SqlLiteAsyncConnection.InsertOrReplaceAsync(medicalInterventionEntity);
                    }
                }
            }
            catch (Exception e)
            {
                LoggingManager.Error(e);
                throw;
            }
        }

        public async Task LoadReasons(List<ReasonForAdmission> reasonForAdmissions)
        {
            try
            {
                foreach (var reasonForAdmission in reasonForAdmissions)
                {
                    var reasonForAdmissionEntity = ConvertDtoReasonentity(reasonForAdmission);
                    if (reasonForAdmissionEntity != null)
                    {
                        await LocalDatabaseService.Instance.SqlLiteAsyncConnection.InsertOrReplaceAsync(reasonForAdmissionEntity);
                    }
                }
            }
            catch (Exception e)
            {
                LoggingManager.Error(e);
                throw;
            }
        }

        public async Task LoadPlacesOfCares(List<PlaceOfCare> placeOfCares)
        {
            try
            {
                foreach (var placeOfCare in placeOfCares)
                {
                    var placeOfCareEntity = ConvertDtoToPlaceOfCareentity(placeOfCare);
                    if (placeOfCareEntity != null)
                    {
                        await LocalDatabaseService.Instance.SqlLiteAsyncConnection.InsertOrReplaceAsync(placeOfCareEntity);
                    }
                }
            }
            catch (Exception e)
            {
                LoggingManager.Error(e);
                throw;
            }
        }

        public async Task LoadTreatments(List<TreatmentReceived> treatments)
        {
            try
            {
                foreach (var treatment in treatments)
                {
                    var treatmentEntity = ConvertDtoTreatmententity(treatment);
                    if (treatmentEntity != null)
                    {
                        await LocalDatabaseService.Instance.SqlLiteAsyncConnection.InsertOrReplaceAsync(treatmentEntity);
                    }
                }
            }
            catch (Exception e)
            {
                LoggingManager.Error(e);
                throw;
            }
        }
        /// <summary>
        /// Maps a server workflow to a row. WorkflowGuid, FormIdGuid and IsNewWorkFlow are not
        /// copied and keep their defaults.
        /// </summary>
        private IncidentManagementWorkflowEntity ConvertDtoToWorkFlowentity(IncidentManagementWorkflow workflow)
        {
            try
            {
                if (workflow == null)
                {
                    return null;
                }
                return new IncidentManagementWorkflowEntity
                {
                    Id = workflow.Id,
                    Comment = workflow.Comment,
                    CreatedById = workflow.CreatedById,
                    CreatedAt = workflow.CreatedAt,
                    FormName = workflow.FormName,
                    FormId = workflow.FormId,
                    PersonId = workflow.PersonId,
                    StateId = workflow.StateId
                };
            }
            catch (Exception e)
            {
                LoggingManager.Error(e);
                throw;
            }
        }
        /// <summary>
        /// Maps a row back to a workflow DTO. The guid fields and the State are not set here;
        /// callers fill State separately.
        /// </summary>
        private IncidentManagementWorkflow ConvertWorkFlowentityToDto(IncidentManagementWorkflowEntity workflow)
        {
            try
            {
                if (workflow == null)
                {
                    return null;
                }
                return new IncidentManagementWorkflow
                {
                    Id = workflow.Id,
                    Comment = workflow.Comment,
                    CreatedById = workflow.CreatedById,
                    CreatedAt = workflow.CreatedAt,
                    FormName = workflow.FormName,
                    FormId = workflow.FormId,
                    PersonId = workflow.PersonId,
                    StateId = workflow.StateId,
                };
            }
            catch (Exception e)
            {
                LoggingManager.Error(e);
                throw;
            }
        }
        /// <summary>
        /// Builds a state row from a workflow's nested State. A workflow with a null State throws
        /// here, and the exception is logged and rethrown.
        /// </summary>
        private WorkFlowStateEntity ConvertDtoToWorkFlowStateentity(IncidentManagementWorkflow workflow)
        {
            try
            {
                if (workflow == null)
                {
                    return null;
                }
                return new WorkFlowStateEntity
                {
                    Id = workflow.StateId,
                    Name = workflow.State.Name,
                    Color = workflow.State.Color,
                    IsActive = workflow.State.IsActive,
                    LookupKey = workflow.State.LookupKey,
                    UniqueIdentifier = workflow.State.UniqueIdentifier
                };
            }
            catch (Exception e)
            {
                LoggingManager.Error(e);
                throw;
            }
        }
        /// <summary>
        /// A null row gives null, so callers can assign the result straight to Workflow.State.
        /// </summary>
        private IncidentManagementState ConvertWorkFlowStateentityToDto(WorkFlowStateEntity workflow)
        {
            try
            {
                if (workflow == null)
                {
                    return null;
                }
                return new IncidentManagementState
                {
                    Id = workflow.Id,
                    Name = workflow.Name,
                    Color = workflow.Color,
                    IsActive = workflow.IsActive,
                    LookupKey = workflow.LookupKey,
                    UniqueIdentifier = workflow.UniqueIdentifier
                };
            }
            catch (Exception e)
            {
                LoggingManager.Error(e);
                throw;
            }
        }
        /// <summary>
        /// The lookup converters below copy fields one to one and return null for null input.
        /// Fields not listed keep their defaults.
        /// </summary>
        private TreatmentReceivedEntity ConvertDtoTreatmententity(TreatmentReceived treatment)
        {
            try
            {
                if (treatment == null)
                {
                    return null;
                }
                return new TreatmentReceivedEntity
                {
                    Id = treatment.Id,
                    Name = treatment.Name,
                    LookupKey = treatment.LookupKey,
                    IsActive = treatment.IsActive,
                    UniqueIdentifier = treatment.UniqueIdentifier
                };
            }
            catch (Exception e)
            {
                LoggingManager.Error(e);
                throw;
            }
        }
        private TreatmentReceived ConvertTreatmententityToDto(TreatmentReceivedEntity treatment)
        {
            try
            {
                if (treatment == null)
                {
                    return null;
                }
                return new TreatmentReceived
                {
                    Id = treatment.Id,
                    Name = treatment.Name,
                    LookupKey = treatment.LookupKey,
                    IsActive = treatment.IsActive,
                    UniqueIdentifier = treatment.UniqueIdentifier
                };
            }
            catch (Exception e)
            {
                LoggingManager.Error(e);
                throw;
            }
        }
        private HomeListItemEntity ConvertDtoVillageentity(HomeListItem home)
        {
            try
            {
                if (home == null)
                {
                    return null;
                }
                return new HomeListItemEntity
                {
                    Id = home.Id,
                    Name = home.Name,
                    IsActive = home.IsActive
                };
            }
            catch (Exception e)
            {
                LoggingManager.Error(e);
                throw;
            }
        }
        private HomeListItem ConvertVillageentityToDto(HomeListItemEntity home)
        {
            try
            {
                if (home == null)
                {
                    return null;
                }
                return new HomeListItem
                {
                    Id = home.Id,
                    Name = home.Name,
                    IsActive = home.IsActive
                };
            }
            catch (Exception e)
            {
                LoggingManager.Error(e);
                throw;
            }
        }
        private PlaceOfCareEntity ConvertDtoToPlaceOfCareentity(PlaceOfCare placeOfCare)
        {
            try
            {
                if (placeOfCare == null)
                {
                    return null;
                }
                return new PlaceOfCareEntity
                {
                    Id = placeOfCare.Id,
                    Name = placeOfCare.Name,
                    LookupKey = placeOfCare.LookupKey,
                    IsActive = placeOfCare.IsActive,
                    UniqueIdentifier = placeOfCare.UniqueIdentifier
                };
            }
            catch (Exception e)
            {
                LoggingManager.Error(e);
                throw;
            }
        }
        private PlaceOfCare ConvertPlaceOfCareentityToDto(PlaceOfCareEntity placeOfCare)
        {
            try
            {
                if (placeOfCare == null)
                {
                    return null;
                }
                return new PlaceOfCare
                {
                    Id = placeOfCare.Id,
                    Name = placeOfCare.Name,
                    LookupKey = placeOfCare.LookupKey,
                    IsActive = placeOfCare.IsActive,
                    UniqueIdentifier = placeOfCare.UniqueIdentifier
                };
            }
            catch (Exception e)
            {
                LoggingManager.Error(e);
                throw;
            }
        }
        private ReasonForAdmissionEntity ConvertDtoReasonentity(ReasonForAdmission reasonForAdmission)
        {
            try
            {
                if (reasonForAdmission == null)
                {
                    return null;
                }
                return new ReasonForAdmissionEntity
                {
                    Id = reasonForAdmission.Id,
                    Name = reasonForAdmission.Name,
                    LookupKey = reasonForAdmission.LookupKey,
                    IsActive = reasonForAdmission.IsActive,
                    UniqueIdentifier = reasonForAdmission.UniqueIdentifier
                };
            }
            catch (Exception e)
            {
                LoggingManager.Error(e);
                throw;
            }
        }
        /// <summary>
        /// Takes and returns the DTO type, so it copies one ReasonForAdmission into another.
        /// </summary>
        private ReasonForAdmission ConvertReasonentityToDto(ReasonForAdmission reasonForAdmission)
        {
            try
            {
                if (reasonForAdmission == null)
                {
                    return null;
                }
                return new ReasonForAdmission
                {
                    Id = reasonForAdmission.Id,
                    Name = reasonForAdmission.Name,
                    LookupKey = reasonForAdmission.LookupKey,
                    IsActive = reasonForAdmission.IsActive,
                    UniqueIdentifier = reasonForAdmission.UniqueIdentifier
                };
            }
            catch (Exception e)
            {
                LoggingManager.Error(e);
                throw;
            }
        }
        private MedicalInterventionEntity ConvertDtoMedicalInterventionentity(MedicalIntervention medicalIntervention)
        {
            try
            {
                if (medicalIntervention == null)
                {
                    return null;
                }
                return new MedicalInterventionEntity
                {
                    Id = medicalIntervention.Id,
                    Name = medicalIntervention.Name,
                    LookupKey = medicalIntervention.LookupKey,
                    IsActive = medicalIntervention.IsActive,
                    UniqueIdentifier = medicalIntervention.UniqueIdentifier
                };
            }
            catch (Exception e)
            {
                LoggingManager.Error(e);
                throw;
            }
        }
        private MedicalIntervention ConvertMedicalInterventionentityToDto(MedicalInterventionEntity medicalIntervention)
        {
            try
            {
                if (medicalIntervention == null)
                {
                    return null;
                }
                return new MedicalIntervention
                {
                    Id = medicalIntervention.Id,
                    Name = medicalIntervention.Name,
                    LookupKey = medicalIntervention.LookupKey,
                    IsActive = medicalIntervention.IsActive,
                    UniqueIdentifier = medicalIntervention.UniqueIdentifier
                };
            }
            catch (Exception e)
            {
                LoggingManager.Error(e);
                throw;
            }
        }
        private IncidentWayEntity ConvertDtoIncidentWayentity(IncidentWay incidentWay)
        {
            try
            {
                if (incidentWay == null)
                {
                    return null;
                }
                return new IncidentWayEntity
                {
                    Id = incidentWay.Id,
                    Name = incidentWay.Name,
                    Description = incidentWay.Description,
                    IsActive = incidentWay.IsActive,
                    LookupKey = incidentWay.LookupKey
                };
            }
            catch (Exception e)
            {
                LoggingManager.Error(e);
                throw;
            }
        }
        private IncidentWay ConvertIncidentWayToDto(IncidentWayEntity incidentWay)
        {
            try
            {
                if (incidentWay == null)
                {
                    return null;
                }
                return new IncidentWay
                {
                    Id = incidentWay.Id,
                    Name = incidentWay.Name,
                    Description = incidentWay.Description,
                    IsActive = incidentWay.IsActive,
                    LookupKey = incidentWay.LookupKey
                };
            }
            catch (Exception e)
            {
                LoggingManager.Error(e);
                throw;
            }
        }
        /// <summary>
        /// Only Id, Name and LookupKey are stored for hurt types.
        /// </summary>
        private HurtTypeEntity ConvertDtoToHurtTypeentity(HurtType hurtType)
        {
            try
            {
                if (hurtType == null)
                {
                    return null;
                }
                return new HurtTypeEntity
                {
                    Id = hurtType.Id,
                    Name = hurtType.Name,
                    LookupKey = hurtType.LookupKey
                };
            }
            catch (Exception e)
            {
                LoggingManager.Error(e);
                throw;
            }
        }

        private HurtType ConvertHurtTypeentityToDto(HurtTypeEntity hurtType)
        {
            try
            {
                if (hurtType == null)
                {
                    return null;
                }
                return new HurtType
                {
                    Id = hurtType.Id,
                    Name = hurtType.Name,
                    LookupKey = hurtType.LookupKey
                };
            }
            catch (Exception e)
            {
                LoggingManager.Error(e);
                throw;
            }
        }
        /// <summary>
        /// All service user fields are copied, including archive and service dates, so an upsert
        /// replaces the whole stored row.
        /// </summary>
        private ServiceUserEntity ConvertDtoServiceUserentity(ServiceUser user)
        {
            try
            {
                if (user == null)
                {
                    return null;
                }
                return new ServiceUserEntity
                {
                    Id = user.Id,
                    FirstName = user.FirstName,
                    LastName = user.LastName,
                    UniqueIdentifier = user.UniqueIdentifier,
                    HomeId = user.HomeId,
                    HouseholdId = user.HouseholdId,
                    RoomNumber = user.RoomNumber,
                    DateBeganUsingService = user.DateBeganUsingService,
                    DateOfBirth = user.DateOfBirth,
                    CreatedAt = user.CreatedAt,
                    CreatedById = user.CreatedById,
                    EthnicityId = user.EthnicityId,
                    GenderId = user.GenderId,
                    FundingId = user.FundingId,
                    DateStoppedUsingService = user.DateStoppedUsingService,
                    ReasonStoppedUsingService = user.ReasonStoppedUsingService,
                    IsArchived = user.IsArchived
                };
            }
            catch (Exception e)
            {
                LoggingManager.Error(e);
                throw;
            }
        }

        private ServiceUser ConvertServiceUserentityToDto(ServiceUserEntity user)
        {
            try
            {
                if (user == null)
                {
                    return null;
                }
                return new ServiceUser
                {
                    Id = user.Id,
                    FirstName = user.FirstName,
                    LastName = user.LastName,
                    UniqueIdentifier = user.UniqueIdentifier,
                    HomeId = user.HomeId,
                    HouseholdId = user.HouseholdId,
                    RoomNumber = user.RoomNumber,
                    DateBeganUsingService = user.DateBeganUsingService,
                    DateOfBirth = user.DateOfBirth,
                    CreatedAt = user.CreatedAt,
                    CreatedById = user.CreatedById,
                    EthnicityId = user.EthnicityId,
                    GenderId = user.GenderId,
                    FundingId = user.FundingId,
                    DateStoppedUsingService = user.DateStoppedUsingService,
                    ReasonStoppedUsingService = user.ReasonStoppedUsingService,
                    IsArchived = user.IsArchived
                };
            }
            catch (Exception e)
            {
                LoggingManager.Error(e);
                throw;
            }
        }
        /// <summary>
        /// Causes keep only Id and Cause text.
        /// </summary>
        private CauseOfInjuryEntity ConvertDtoToCauseOfInjuryentity(CauseOfInjury causeOfInjury)
        {
            try
            {
                if (causeOfInjury == null)
                {
                    return null;
                }
                return new CauseOfInjuryEntity
                {
                    Id = causeOfInjury.Id,
                    Cause = causeOfInjury.Cause,
                };
            }
            catch (Exception e)
            {
                LoggingManager.Error(e);
                throw;
            }
        }

        private CauseOfInjury ConvertCauseOfInjuryentityToDto(CauseOfInjuryEntity causeOfInjury)
        {
            try
            {
                if (causeOfInjury == null)
                {
                    return null;
                }
                return new CauseOfInjury
                {
                    Id = causeOfInjury.Id,
                    Cause = causeOfInjury.Cause,
                };
            }
            catch (Exception e)
            {
                LoggingManager.Error(e);
                throw;
            }
        }
        private AccidentLocationEntity ConvertDtoToLocationentity(AccidentLocation location)
        {
            try
            {
                if (location == null)
                {
                    return null;
                }
                return new AccidentLocationEntity
                {
                    Id = location.Id,
                    LocationName = location.LocationName,
                };
            }
            catch (Exception e)
            {
                LoggingManager.Error(e);
                throw;
            }
        }
        private AccidentLocation ConvertLocationToDto(AccidentLocationEntity location)
        {
            try
            {
                if (location == null)
                {
                    return null;
                }
                return new AccidentLocation
                {
                    Id = location.Id,
                    LocationName = location.LocationName,
                };
            }
            catch (Exception e)
            {
                LoggingManager.Error(e);
                throw;
            }
        }
        private AbuseActionTakenEntity ConvertDtoActionentity(AbuseActionTaken abuseActionTaken)
        {
            try
            {
                if (abuseActionTaken == null)
                {
                    return null;
                }
                return new AbuseActionTakenEntity
                {
                    Id = abuseActionTaken.Id,
                    Name = abuseActionTaken.Name,
                };
            }
            catch (Exception e)
            {
                LoggingManager.Error(e);
                throw;
            }
        }
        private AbuseActionTaken ConvertActionentityToDto(AbuseActionTakenEntity abuseActionTaken)
        {
            try
            {
                if (abuseActionTaken == null)
                {
                    return null;
                }
                return new AbuseActionTaken
                {
                    Id = abuseActionTaken.Id,
                    Name = abuseActionTaken.Name,
                };
            }
            catch (Exception e)
            {
                LoggingManager.Error(e);
                throw;
            }
        }
        /// <summary>
        /// Households keep their HomeId, which ties each one to a home.
        /// </summary>
        private HouseholdEntity ConvertDtoToHouseholdentity(Household household)
        {
            try
            {
                if (household == null)
                {
                    return null;
                }
                return new HouseholdEntity
                {
                    Id = household.Id,
                    Description = household.Description,
                    HomeId = household.HomeId,
                    IsActive = household.IsActive,
                    LookupKey = household.LookupKey,
                    Name = household.Name,
                };
            }
            catch (Exception e)
            {
                LoggingManager.Error(e);
                throw;
            }
        }
        private Household ConvertHouseholdentityToDto(HouseholdEntity household)
        {
            try
            {
                if (household == null)
                {
                    return null;
                }
                return new Household
                {
                    Id = household.Id,
                    Description = household.Description,
                    HomeId = household.HomeId,
                    IsActive = household.IsActive,
                    LookupKey = household.LookupKey,
                    Name = household.Name,
                };
            }
            catch (Exception e)
            {
                LoggingManager.Error(e);
                throw;
            }
        }
        /// <summary>
        /// Every home field is copied so the stored row mirrors the server copy after an upsert.
        /// </summary>
        private HomeEntity ConvertDtoToHomeentity(Home home)
        {
            try
            {
                if (home == null)
                {
                    return null;
                }
                return new HomeEntity
                {
                    Id = home.Id,
                    Email = home.Email,
                    Address_Area = home.Address_Area,
                    Address_City = home.Address_City,
                    Address_County = home.Address_County,
                    Address_Line = home.Address_Line,
                    Address_LocalAuthority = home.Address_LocalAuthority,
                    Address_Postcode = home.Address_Postcode,
                    Capacity = home.Capacity,
                    CQCLocationID = home.CQCLocationID,
                    Name = home.Name,
                    Phone = home.Phone,
                    Website = home.Website,
                    StartDate = home.StartDate,
                    Population = home.Population,
                    RegionId = home.RegionId,
                    Fax = home.Fax,
                    Status = home.Status,
                    TotalEmployees = home.TotalEmployees,
                    RegulatedActivities = home.RegulatedActivities,
                    ProviderId = home.ProviderId,
                    HomeManagerEmail = home.HomeManagerEmail,
                    CQCLocationURL = home.CQCLocationURL,
                    IsActive = home.IsActive,
                };
            }
            catch (Exception e)
            {
                LoggingManager.Error(e);
                throw;
            }
        }
        private Home ConvertHomeentityToDto(HomeEntity home)
        {
            try
            {
                if (home == null)
                {
                    return null;
                }
                return new Home
                {
                    Id = home.Id,
                    Email = home.Email,
                    Address_Area = home.Address_Area,
                    Address_City = home.Address_City,
                    Address_County = home.Address_County,
                    Address_Line = home.Address_Line,
                    Address_LocalAuthority = home.Address_LocalAuthority,
                    Address_Postcode = home.Address_Postcode,
                    Capacity = home.Capacity,
                    CQCLocationID = home.CQCLocationID,
                    Name = home.Name,
                    Phone = home.Phone,
                    Website = home.Website,
                    StartDate = home.StartDate,
                    Population = home.Population,
                    RegionId = home.RegionId,
                    Fax = home.Fax,
                    Status = home.Status,
                    TotalEmployees = home.TotalEmployees,
                    RegulatedActivities = home.RegulatedActivities,
                    ProviderId = home.ProviderId,
                    HomeManagerEmail = home.HomeManagerEmail,
                    CQCLocationURL = home.CQCLocationURL,
                    IsActive = home.IsActive,
                };
            }
            catch (Exception e)
            {
                LoggingManager.Error(e);
                throw;
            }
        }
        /// <summary>
        /// Used when storing downloaded forms. IdGuid is copied as sent and may be null;
        /// LoadIncidentForms assigns one before insert. Local-only flags such as IsSaveDraft and
        /// IsNewform are not copied and keep their defaults.
        /// </summary>
        private IncidentAccidentEntity ConvertDtoToIncidentAccidententity(IncidentAccidentDto incidentAccidentDto)
        {
            try
            {
                if (incidentAccidentDto == null)
                {
                    return null;
                }
                return new IncidentAccidentEntity
                {
                    IdGuid = incidentAccidentDto.IdGuid,
                    Id = incidentAccidentDto.Id,
                    ServiceUserId = incidentAccidentDto.ServiceUserId,
                    HomeId = incidentAccidentDto.HomeId,
                    CauseOfInjuryId = incidentAccidentDto.CauseOfInjuryId,
                    IncidentWayId = incidentAccidentDto.IncidentWayId,
                    DateOfIncident = incidentAccidentDto.DateOfIncident,
                    HourOfIncident = incidentAccidentDto.HourOfIncident,
                    MinuteOfIncident = incidentAccidentDto.MinuteOfIncident,
                    IncidentLocationId = incidentAccidentDto.IncidentLocationId,
                    IsIncidentWitnessed = incidentAccidentDto.IsIncidentWitnessed,
                    WitnessName = incidentAccidentDto.WitnessName,
                    IsSomeoneContacted = incidentAccidentDto.IsSomeoneContacted,
                    ContactedName = incidentAccidentDto.ContactedName,
                    ContactedPhone = incidentAccidentDto.ContactedPhone,
                    ContactedBy = incidentAccidentDto.ContactedBy,
                    ContactedDate = incidentAccidentDto.ContactedDate,
                    HourContactedTime = incidentAccidentDto.HourContactedTime,
                    MinuteContactedTime = incidentAccidentDto.MinuteContactedTime,
                    RecurrenceInType = incidentAccidentDto.RecurrenceInType,
                    RecurrenceInLocation = incidentAccidentDto.RecurrenceInLocation,
                    RecurrenceInTime = incidentAccidentDto.RecurrenceInTime,
                    IncidentOutcome = incidentAccidentDto.IncidentOutcome,
                    ActionTakenId = incidentAccidentDto.ActionTakenId,
                    IsAdmissionToHospitalCreated = incidentAccidentDto.IsAdmissionToHospitalCreated,
                    AdmissionToHospitalId = incidentAccidentDto.AdmissionToHospitalId,
                    IsActive = incidentAccidentDto.IsActive,
                    HourWhenMedicalActionRequested = incidentAccidentDto.HourWhenMedicalActionRequested,
                    MinuteWhenMedicalActionRequested = incidentAccidentDto.MinuteWhenMedicalActionRequested,
                    DateTransferedToHospital = incidentAccidentDto.DateTransferedToHospital,
                    HourTransferedToHospital = incidentAccidentDto.HourTransferedToHospital,
                    MinuteTransferedToHospital = incidentAccidentDto.MinuteTransferedToHospital,
                    MedicalIntervention = incidentAccidentDto.MedicalIntervention,
                    IsBelongUsedAtHome = incidentAccidentDto.IsBelongUsedAtHome,
                    IsBelongCoordinatorAdvised = incidentAccidentDto.IsBelongCoordinatorAdvised,
                    IsCarePlanReviewed = incidentAccidentDto.IsCarePlanReviewed,
                    RiskAssessmentCompleted = incidentAccidentDto.RiskAssessmentCompleted,
                    IsNotificationRequired = incidentAccidentDto.IsNotificationRequired,
                    NotificationId = incidentAccidentDto.NotificationId,
                    IsCCGNotificationRequired = incidentAccidentDto.IsCCGNotificationRequired,
                    CCGNotificationId = incidentAccidentDto.CCGNotificationId,
                    NumberRelatedNotifications = incidentAccidentDto.NumberRelatedNotifications,
                    CreatedById = incidentAccidentDto.CreatedById,
                    CreatedAt = incidentAccidentDto.CreatedAt,
                    UpdatedById = incidentAccidentDto.UpdatedById,
                    UpdatedAt = incidentAccidentDto.UpdatedAt,
                    Details = incidentAccidentDto.Details,
                    WorkflowId = incidentAccidentDto.WorkflowId

                };
            }
            catch (Exception e)
            {
                LoggingManager.Error(e);
                throw;
            }
        }
        /// <summary>
        /// Used both for upload and for display. WorkflowGuid and the nested lookups are not set
        /// here; GetIncidentForms fills the nested objects afterwards.
        /// </summary>
        private IncidentAccidentDto ConvertIncidentAccidentToDto(IncidentAccidentEntity incidentAccidententity)
        {
            try
            {
                if (incidentAccidententity == null)
                {
                    return null;
                }
                return new IncidentAccidentDto
                {
                    IdGuid = incidentAccidententity.IdGuid,
                    Id = incidentAccidententity.Id,
                    ServiceUserId = incidentAccidententity.ServiceUserId,
                    HomeId = incidentAccidententity.HomeId,
                    CauseOfInjuryId = incidentAccidententity.CauseOfInjuryId,
                    IncidentWayId = incidentAccidententity.IncidentWayId,
                    DateOfIncident = incidentAccidententity.DateOfIncident,
                    HourOfIncident = incidentAccidententity.HourOfIncident,
                    MinuteOfIncident = incidentAccidententity.MinuteOfIncident,
                    IncidentLocationId = incidentAccidententity.IncidentLocationId,
                    IsIncidentWitnessed = incidentAccidententity.IsIncidentWitnessed,
                    WitnessName = incidentAccidententity.WitnessName,
                    IsSomeoneContacted = incidentAccidententity.IsSomeoneContacted,
                    ContactedName = incidentAccidententity.ContactedName,
                    ContactedPhone = incidentAccidententity.ContactedPhone,
                    ContactedBy = incidentAccidententity.ContactedBy,
                    ContactedDate = incidentAccidententity.ContactedDate,
                    HourContactedTime = incidentAccidententity.HourContactedTime,
                    MinuteContactedTime = incidentAccidententity.MinuteContactedTime,
                    RecurrenceInType = incidentAccidententity.RecurrenceInType,
                    RecurrenceInLocation = incidentAccidententity.RecurrenceInLocation,
                    RecurrenceInTime = incidentAccidententity.RecurrenceInTime,
                    IncidentOutcome = incidentAccidententity.IncidentOutcome,
                    ActionTakenId = incidentAccidententity.ActionTakenId,
                    IsAdmissionToHospitalCreated = incidentAccidententity.IsAdmissionToHospitalCreated,
                    AdmissionToHospitalId = incidentAccidententity.AdmissionToHospitalId,
                    IsActive = incidentAccidententity.IsActive,
                    HourWhenMedicalActionRequested = incidentAccidententity.HourWhenMedicalActionRequested,
                    MinuteWhenMedicalActionRequested = incidentAccidententity.MinuteWhenMedicalActionRequested,
                    DateTransferedToHospital = incidentAccidententity.DateTransferedToHospital,
                    HourTransferedToHospital = incidentAccidententity.HourTransferedToHospital,
                    MinuteTransferedToHospital = incidentAccidententity.MinuteTransferedToHospital,
                    MedicalIntervention = incidentAccidententity.MedicalIntervention,
                    IsBelongUsedAtHome = incidentAccidententity.IsBelongUsedAtHome,
                    IsBelongCoordinatorAdvised = incidentAccidententity.IsBelongCoordinatorAdvised,
                    IsCarePlanReviewed = incidentAccidententity.IsCarePlanReviewed,
                    RiskAssessmentCompleted = incidentAccidententity.RiskAssessmentCompleted,
                    IsNotificationRequired = incidentAccidententity.IsNotificationRequired,
                    NotificationId = incidentAccidententity.NotificationId,
                    IsCCGNotificationRequired = incidentAccidententity.IsCCGNotificationRequired,
                    CCGNotificationId = incidentAccidententity.CCGNotificationId,
                    NumberRelatedNotifications = incidentAccidententity.NumberRelatedNotifications,
                    CreatedById = incidentAccidententity.CreatedById,
                    CreatedAt = incidentAccidententity.CreatedAt,
                    UpdatedById = incidentAccidententity.UpdatedById,
                    UpdatedAt = incidentAccidententity.UpdatedAt,
                    Details = incidentAccidententity.Details,
                    WorkflowId = incidentAccidententity.WorkflowId

                };
            }
            catch (Exception e)
            {
                LoggingManager.Error(e);
                throw;
            }
        }
    }
}
