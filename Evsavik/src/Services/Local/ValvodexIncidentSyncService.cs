/*
 * Pushes incident/accident forms kept in the local database up to the server, one form at a time.
 * SyncValvodexLocalForms picks forms that are new or edited offline and maps each one to a DTO
 * with ConvertValvodexEntityToDto. It saves the form through IncidentBoardService to get a server
 * id, then uses that id for the form's dependent records: the support plan from
 * GetSupportPlanDetailsForValvodexIncidentForm, a linked action and its comments, people-involved
 * groups sent by SendPeopleInvolvedDetailsToServer, and body map and medical attention details.
 * Server ids are written back into local rows so later steps and later runs can match records. The
 * order is therefore form, then action, then people.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Evsavik.Common;
using Evsavik.Dal;
using Evsavik.Dal.Entities;
using Evsavik.Dtos;
using Evsavik.Dtos.Audits;
using Evsavik.Dtos.IncidentManagement;
using Evsavik.Helpers;
using Evsavik.Models.IncidentBoard;
using Evsavik.Services.Local.AuditLocalServices;

namespace Evsavik.Services.Local
{
    /// <summary>
    /// Holds no per-run state of its own: everything it reads or changes lives in local database
    /// rows or on the server, so repeated calls start fresh from the database each time.
    /// </summary>
    public class ValvodexIncidentSyncService
    {
        /// <summary>
        /// Shared entry point. The class declares no instance fields, so callers sharing this one
        /// object carry nothing over between runs.
        /// </summary>
        public static readonly ValvodexIncidentSyncService Instance = new ValvodexIncidentSyncService();
        /// <summary>
        /// A single try block wraps the whole loop. An exception on any form, for example an
        /// unparseable date or body map value, ends processing of that form and of every form after
        /// it in the list. The exception is only logged, and the returned task still completes
        /// normally, so callers cannot tell a partial run from a full one.
        /// </summary>
        public async Task SyncValvodexLocalForms()
        {
            try
            {
                // Enter is paired with the Exit call at the end of the try block, so Exit is
                // logged only when the loop finishes without an exception.
                LoggingManager.Enter("SyncValvodexLocalForms", null);

                // Selects the forms that need sending. An Id of 0 or null marks a form the server
                // has not yet assigned an id to. IsUpdatedInLocal marks a form changed on the
                // device after it was synced. Forms with a null DateOfIncident are skipped
                // whatever their other flags. For example, a form with Id 0 and a date is picked,
                // a form with Id 57 and IsUpdatedInLocal false is not, and a form with Id 0 but no
                // date is not.
                var _valvodexLocalForms = await LocalDatabaseService.Instance.ValvodexIncidentAccidentTable.Where(x => (x.Id == 0 || x.Id == null || x.IsUpdatedInLocal) && x.DateOfIncident != null).ToListAsync();
                // Removes duplicates from the materialised list according to the entity type's
                // equality, so each form is processed at most once per run.
                _valvodexLocalForms = _valvodexLocalForms.Distinct().ToList();

                foreach (var localForm in _valvodexLocalForms)
                {
                    // ConvertValvodexEntityToDto copies the entity's fields into the DTO that the
                    // incident board service expects. It returns null if the mapping throws.
                    var valvodexIncidentDtoDeserializedDto = ConvertValvodexEntityToDto(localForm);

                    var incidentId = await IncidentBoardService.Instance.SaveWantonIncidentAccident(valvodexIncidentDtoDeserializedDto);
                    if (incidentId > 0)
                    {
                        // Writes the server id back into the local entity. Later steps in this
                        // pass read localForm.Id for the people-involved calls, and a non-zero Id
                        // keeps the form out of the "new" branch of the selection query on later
                        // runs.
                        localForm.Id = incidentId;
                        // The DTO leaves ConvertValvodexEntityToDto without an Id, so the id is
                        // set on it here before the second save below.
                        valvodexIncidentDtoDeserializedDto.Id = incidentId;

                        // Sends the form a second time, now carrying the server id returned by the
                        // first save.
                        await IncidentBoardService.Instance.SaveWantonIncidentAccident(valvodexIncidentDtoDeserializedDto);

                        // Cleared only after a successful save. Together with the non-zero Id,
                        // this drops the form out of the selection on the next run unless it is
                        // edited again.
                        localForm.IsUpdatedInLocal = false;

                        // Persists both the new Id and the cleared flag in a single write.
                        await LocalDatabaseService.Instance.InsertOrReplaceAsync(localForm);

                        await LocalDatabaseService.Instance.ValvodexIncidentAccidentTable.Where(x => x.ValvodexIncidentAccidentGuid == valvodexIncidentDtoDeserializedDto.ValvodexIncidentAccidentGuid)
                            .FirstOrDefaultAsync();
                    }
                    // Save support plan for incidenr form
                    var supportPlanDetails = await GetSupportPlanDetailsForValvodexIncidentForm(localForm.ValvodexIncidentAccidentGuid);
                    // The support plan is looked up for every selected form, but it is sent only
                    // when this pass's save returned an id. A failed save leaves the plan unsent
                    // for this run.
                    if (supportPlanDetails != null && incidentId > 0)
                    {
                        // Overwrites whatever form id the local plan row held. The plan may have
                        // been recorded before the form had a server id.
                        supportPlanDetails.ValvodexFormId = incidentId;
                        
                        // Submits the incident form under the app's incident management version
                        // before the support plan is saved against it.
                        await IncidentBoardService.Instance.SubmitInsidentFormToserver(incidentId, AppConstants.ValvodexIncidentManagementVersion);

                        await IncidentBoardService.Instance.SaveValvodexSupportPlantoServer(supportPlanDetails);
                    }
                    // A form links to an action only through ActionGuid. An empty or whitespace
                    // guid skips the whole action step.
                    if (!string.IsNullOrWhiteSpace(localForm.ActionGuid))
                    {
                        // The action is found by its guid in the local audit action table. If no
                        // row matches, the form is left without an ActionId change.
                        var localaction = await LocalDatabaseService.Instance.GenericAuditActionTable.Where(x => x.ActionGuid == localForm.ActionGuid).FirstOrDefaultAsync();
                        if (localaction != null)
                        {
                            // DateDue is stored as text locally but the server action takes a
                            // nullable DateTime. Blank text stays null.
                            DateTime? dateDue = null;
                            if (!string.IsNullOrWhiteSpace(localaction.DateDue))
                            {
                                // Convert.ToDateTime parses with the current culture and throws
                                // FormatException on text it cannot read. The outer catch then
                                // ends the whole sync run.
                                dateDue = Convert.ToDateTime(localaction.DateDue);

                            }
                            // An ActionId of 0 means the action exists only on the device, so it
                            // is created on the server here. Any other value means it is already
                            // there and only needs linking to the form.
                            if (localaction.ActionId == 0)
                            {
                                // Copies the local action into the server model. A few names
                                // differ between the two: CompletitionPercentage feeds
                                // CompletedPercent, and OwnerFk feeds OwnerFK. ConnectedAudits
                                // starts as an empty list.
                                Actions action = new Actions()
                                {
                                    ActionDescription = localaction.ActionDescription,
                                    ActionIdView = localaction.ActionIdView,
                                    ActionTipComment = localaction.ActionTipComment,
                                    ActionTitle = localaction.ActionTitle,
                                    AuditInstanceId = localaction.AuditInstanceId,
                                    CategoryFk = localaction.CategoryFk,
                                    CompletedPercent = localaction.CompletitionPercentage,
                                    CreatedByFk = localaction.CreatedByFk,
                                    DateDue = dateDue,
                                    EmployeeFk = localaction.EmployeeFk,
                                    EndDate = localaction.EndDate,
                                    ExternalReportId = localaction.ExternalReportId,
                                    FirstUpdateRequest = localaction.FirstUpdateRequest,
                                    FlagClearedDate = localaction.FlagClearedDate,
                                    Flagged = localaction.Flagged,
                                    FlagSetDate = localaction.FlagSetDate,
                                    HomeId = localaction.HomeId,
                                    IsArchived = localaction.IsArchived,
                                    LastUpdateRequest = localaction.LastUpdateRequest,
                                    OwnerFK = localaction.OwnerFk,
                                    OwnerString = localaction.OwnerString,
                                    PriorityFK = localaction.PriorityFK,
                                    QuestionInstanceGuid = localaction.QuestionInstanceGuid,
                                    QuestionInstanceId = localaction.QuestionInstanceId,
                                    RelatedKloes = localaction.RelatedKloes,
                                    ResponsibleString = localaction.ResponsibleString,
                                    SecondUpdateRequest = localaction.SecondUpdateRequest,
                                    StartDate = localaction.StartDate,
                                    StateFk = localaction.StateFk,
                                    StatusFk = localaction.StatusFk,
                                    ThirdUpdateRequest = localaction.ThirdUpdateRequest,
                                    TipAddedByEmployeeId = localaction.TipAddedByEmployeeId,
                                    TipAddedByEmployeeName = localaction.TipAddedByEmployeeName,
                                    TipAddedDate = localaction.TipAddedDate,
                                    ConnectedAudits = new List<Dtos.AuditAction>(),
                                    LevelId = localaction.LevelId,
                                    LessonsLearnt = localaction.LessonsLearnt,
                                    IsCqcBreach = localaction.IsCqcBreach
                                };

                                // The response is treated as the new action's server id. A null
                                // response writes nothing: the local action keeps ActionId 0 and
                                // the form's ActionId is not changed in this pass.
                                var saveActionResponse = await HomeVisitService.Instance.CreateNewAction(action);
                                if (saveActionResponse != null)
                                {
                                    // Convert.ToInt32 accepts the response object as long as it is
                                    // a number or numeric text. Anything else throws into the
                                    // outer catch.
                                    localaction.ActionId = Convert.ToInt32(saveActionResponse);

                                    await LocalDatabaseService.Instance.UpdateAsync(localaction);

                                    // Points the form at the server action so the form row records
                                    // which action it raised.
                                    localForm.ActionId = Convert.ToInt32(localaction.ActionId);

                                    // Comments are tied to their action by guid. Each one gets the
                                    // server ActionFK before SyncComments runs, so the comments
                                    // are synced against the action's server id rather than 0.
                                    var commentsEntities = await LocalDatabaseService.Instance.ActionCommentTable.Where(x => x.ActionGuid == localaction.ActionGuid).ToListAsync();
                                    if (commentsEntities != null && commentsEntities.Count > 0)
                                    {
                                        foreach (var item in commentsEntities)
                                        {
                                            item.ActionFK = localaction.ActionId;
                                            await LocalDatabaseService.Instance.UpdateAsync(item);
                                        }
                                        await GenericAuditSyncService.Instance.SyncComments(localaction.ActionGuid);
                                    }
                                    // Persists the form's new ActionId. This is a second write to
                                    // the form row after the InsertOrReplace above.
                                    await LocalDatabaseService.Instance.UpdateAsync(localForm);
                                }
                            }
                            else
                            {
                                // The action is already on the server, so only its id is copied
                                // onto the form.
                                localForm.ActionId = localaction.ActionId;

                                await LocalDatabaseService.Instance.UpdateAsync(localForm);
                            }
                        }
                    }

                    // Save People Involved in In Incident
                    var peopleInvolvedEntities = await LocalDatabaseService.Instance.ValvodexIncidnetFormPeopleInvolvedTable.Where(x => x.IncidnetFormId == localForm.ValvodexIncidentAccidentGuid).ToListAsync();

                    // Convert.ToInt32 of a null Id gives 0, which skips the people block below. A
                    // form that already had a server id from an earlier run keeps that Id, so its
                    // people are still sent even when this pass's save returned zero or less.
                    var incidentFormId = Convert.ToInt32(localForm.Id);

                    // People are sent only when the form has a server id and has at least one
                    // local people-involved row.
                    if (incidentFormId > 0 && peopleInvolvedEntities != null && peopleInvolvedEntities.Count > 0)
                    {
                        // People-involved rows are split into fifteen groups: three involvement
                        // types (staff involved, service users affected, service users involved)
                        // times five injury types. Each group goes in its own request. For
                        // example, two staff self-injured rows with Ids 4 and 9 become one call
                        // carrying "4,9". Rows whose type pair matches none of these fifteen
                        // groups are not sent.
                        var staffSelfinjured = peopleInvolvedEntities.Where(x => x.PeopleInvolvedType == (int)PeopleInvolvedEnum.StaffInvolved && x.TypeOfPeople == (int)InjuryType.SelfInjured).ToList();

                        if (staffSelfinjured != null && staffSelfinjured.Count > 0)
                        {
                            // The filter guarantees that every row in the group has the same type
                            // pair, so the first row's values stand for the whole group.
                            await SendPeopleInvolvedDetailsToServer(staffSelfinjured, staffSelfinjured[0].TypeOfPeople, staffSelfinjured[0].PeopleInvolvedType, incidentFormId);
                        }

                        // Staff rows whose injury type is Perpetrator, sent as their own group.
                        var staffperpetrator = peopleInvolvedEntities.Where(x => x.PeopleInvolvedType == (int)PeopleInvolvedEnum.StaffInvolved && x.TypeOfPeople == (int)InjuryType.Perpetrator).ToList();

                        if (staffperpetrator != null && staffperpetrator.Count > 0)
                        {
                            await SendPeopleInvolvedDetailsToServer(staffperpetrator, staffperpetrator[0].TypeOfPeople, staffperpetrator[0].PeopleInvolvedType, incidentFormId);
                        }

                        var staffThirdPerson = peopleInvolvedEntities.Where(x => x.PeopleInvolvedType == (int)PeopleInvolvedEnum.StaffInvolved && x.TypeOfPeople == (int)InjuryType.ThirdPerson).ToList();

                        if (staffThirdPerson != null && staffThirdPerson.Count > 0)
                        {
                            await SendPeopleInvolvedDetailsToServer(staffThirdPerson, staffThirdPerson[0].TypeOfPeople, staffThirdPerson[0].PeopleInvolvedType, incidentFormId);
                        }

                        var staffColleague = peopleInvolvedEntities.Where(x => x.PeopleInvolvedType == (int)PeopleInvolvedEnum.StaffInvolved && x.TypeOfPeople == (int)InjuryType.Colleague).ToList();

                        if (staffColleague != null && staffColleague.Count > 0)
                        {
                            await SendPeopleInvolvedDetailsToServer(staffColleague, staffColleague[0].TypeOfPeople, staffColleague[0].PeopleInvolvedType, incidentFormId);
                        }

                        // Last of the five staff-involved groups. The same five injury types are
                        // repeated below for the other two involvement types.
                        var staffOther = peopleInvolvedEntities.Where(x => x.PeopleInvolvedType == (int)PeopleInvolvedEnum.StaffInvolved && x.TypeOfPeople == (int)InjuryType.Other).ToList();
                        if (staffOther != null && staffOther.Count > 0)
                        {
                            await SendPeopleInvolvedDetailsToServer(staffOther, staffOther[0].TypeOfPeople, staffOther[0].PeopleInvolvedType, incidentFormId);
                        }

                        // The same five injury-type groups, this time for rows marked as service
                        // users affected.
                        var serviceSelfinjured = peopleInvolvedEntities.Where(x => x.PeopleInvolvedType == (int)PeopleInvolvedEnum.ServiceUsersAffected && x.TypeOfPeople == (int)InjuryType.SelfInjured).ToList();
                        if (serviceSelfinjured != null && serviceSelfinjured.Count > 0)
                        {
                            await SendPeopleInvolvedDetailsToServer(serviceSelfinjured, serviceSelfinjured[0].TypeOfPeople, serviceSelfinjured[0].PeopleInvolvedType, incidentFormId);
                        }

                        var servicePerpetrator = peopleInvolvedEntities.Where(x => x.PeopleInvolvedType == (int)PeopleInvolvedEnum.ServiceUsersAffected && x.TypeOfPeople == (int)InjuryType.Perpetrator).ToList();
                        if (servicePerpetrator != null && servicePerpetrator.Count > 0)
                        {
                            await SendPeopleInvolvedDetailsToServer(servicePerpetrator, servicePerpetrator[0].TypeOfPeople, servicePerpetrator[0].PeopleInvolvedType, incidentFormId);
                        }

                        var serviceThirdPersonAffected = peopleInvolvedEntities.Where(x => x.PeopleInvolvedType == (int)PeopleInvolvedEnum.ServiceUsersAffected && x.TypeOfPeople == (int)InjuryType.ThirdPerson).ToList();
                        if (serviceThirdPersonAffected != null && serviceThirdPersonAffected.Count > 0)
                        {
                            await SendPeopleInvolvedDetailsToServer(serviceThirdPersonAffected, serviceThirdPersonAffected[0].TypeOfPeople, serviceThirdPersonAffected[0].PeopleInvolvedType, incidentFormId);
                        }

                        var serviceAffectedColleague = peopleInvolvedEntities.Where(x => x.PeopleInvolvedType == (int)PeopleInvolvedEnum.ServiceUsersAffected && x.TypeOfPeople == (int)InjuryType.Colleague).ToList();
                        if (serviceAffectedColleague != null && serviceAffectedColleague.Count > 0)
                        {
                            await SendPeopleInvolvedDetailsToServer(serviceAffectedColleague, serviceAffectedColleague[0].TypeOfPeople, serviceAffectedColleague[0].PeopleInvolvedType, incidentFormId);
                        }

                        var serviceAffectedOther = peopleInvolvedEntities.Where(x => x.PeopleInvolvedType == (int)PeopleInvolvedEnum.ServiceUsersAffected && x.TypeOfPeople == (int)InjuryType.Other).ToList();
                        if (serviceAffectedOther != null && serviceAffectedOther.Count > 0)
                        {
                            await SendPeopleInvolvedDetailsToServer(serviceAffectedOther, serviceAffectedOther[0].TypeOfPeople, serviceAffectedOther[0].PeopleInvolvedType, incidentFormId);
                        }

                        // The same five injury-type groups again, for rows marked as service users
                        // involved.
                        var serviceUserInvolvedSelfInjured = peopleInvolvedEntities.Where(x => x.PeopleInvolvedType == (int)PeopleInvolvedEnum.ServiceUsersInvolved && x.TypeOfPeople == (int)InjuryType.SelfInjured).ToList();
                        if (serviceUserInvolvedSelfInjured != null && serviceUserInvolvedSelfInjured.Count > 0)
                        {
                            await SendPeopleInvolvedDetailsToServer(serviceUserInvolvedSelfInjured, serviceUserInvolvedSelfInjured[0].TypeOfPeople, serviceUserInvolvedSelfInjured[0].PeopleInvolvedType, incidentFormId);
                        }

                        var serviceUserInvolvedPerpetrator = peopleInvolvedEntities.Where(x => x.PeopleInvolvedType == (int)PeopleInvolvedEnum.ServiceUsersInvolved && x.TypeOfPeople == (int)InjuryType.Perpetrator).ToList();
                        if (serviceUserInvolvedPerpetrator != null && serviceUserInvolvedPerpetrator.Count > 0)
                        {
                            await SendPeopleInvolvedDetailsToServer(serviceUserInvolvedPerpetrator, serviceUserInvolvedPerpetrator[0].TypeOfPeople, serviceUserInvolvedPerpetrator[0].PeopleInvolvedType, incidentFormId);
                        }

                        var serviceUserInvolvedThirdPerson = peopleInvolvedEntities.Where(x => x.PeopleInvolvedType == (int)PeopleInvolvedEnum.ServiceUsersInvolved && x.TypeOfPeople == (int)InjuryType.ThirdPerson).ToList();
                        if (serviceUserInvolvedThirdPerson != null && serviceUserInvolvedThirdPerson.Count > 0)
                        {
                            await SendPeopleInvolvedDetailsToServer(serviceUserInvolvedThirdPerson, serviceUserInvolvedThirdPerson[0].TypeOfPeople, serviceUserInvolvedThirdPerson[0].PeopleInvolvedType, incidentFormId);
                        }

                        var serviceUserInvolvedColleague = peopleInvolvedEntities.Where(x => x.PeopleInvolvedType == (int)PeopleInvolvedEnum.ServiceUsersInvolved && x.TypeOfPeople == (int)InjuryType.Colleague).ToList();
                        if (serviceUserInvolvedColleague != null && serviceUserInvolvedColleague.Count > 0)
                        {
                            await SendPeopleInvolvedDetailsToServer(serviceUserInvolvedColleague, serviceUserInvolvedColleague[0].TypeOfPeople, serviceUserInvolvedColleague[0].PeopleInvolvedType, incidentFormId);
                        }

                        var serviceUserInvolvedOther = peopleInvolvedEntities.Where(x => x.PeopleInvolvedType == (int)PeopleInvolvedEnum.ServiceUsersInvolved && x.TypeOfPeople == (int)InjuryType.Other).ToList();
                        if (serviceUserInvolvedOther != null && serviceUserInvolvedOther.Count > 0)
                        {
                            await SendPeopleInvolvedDetailsToServer(serviceUserInvolvedOther, serviceUserInvolvedOther[0].TypeOfPeople, serviceUserInvolvedOther[0].PeopleInvolvedType, incidentFormId);
                        }

                        // Reads back the server's people-involved records for this form so local
                        // rows can be matched to the ids the server assigned.
                        var peopleInvolvedFromServer = await IncidentBoardService.Instance.GetPeopleInvolvedfromServer(Convert.ToInt32(localForm.Id));
                        // Collects the server record ids of matched people for the second save
                        // further down. It starts empty and stays empty if nothing matches.
                        var peopleInvolvedList = string.Empty;
                        if (peopleInvolvedFromServer != null && peopleInvolvedFromServer.Count > 0)
                        {
                            // This step reads a different local table from the one grouped above.
                            // It is keyed by the form's guid and is read here only to match
                            // against the server records.
                            var localPeopleInvolvedDetails = await LocalDatabaseService.Instance.ValvodexPeopleInvolvedInAccidentTable.Where(x => x.ValvodexFormGuid == localForm.ValvodexIncidentAccidentGuid).ToListAsync();

                            foreach (var peopleInvolved in localPeopleInvolvedDetails)
                            {
                                // A server record matches when its PersonId equals the local row's
                                // Id and both type fields agree; the first match wins. For
                                // example, local Id 12 with a given type pair matches the server
                                // record that has PersonId 12 and the same pair. If that record's
                                // Id is 301, the local row becomes 301.
                                var headerDetails = peopleInvolvedFromServer.FirstOrDefault(x => x.PersonId == peopleInvolved.Id && x.PeopleInvolvedType == peopleInvolved.PeopleInvolvedType && x.TypeOfPeople == peopleInvolved.TypeOfPeople);

                                if (headerDetails != null)
                                {
                                    peopleInvolved.PeopleInvolvedIdFromServer = headerDetails.Id;
                                    // After this update, both Id and PeopleInvolvedIdFromServer
                                    // hold the server record id, and the row's original Id value
                                    // is replaced.
                                    peopleInvolved.Id = headerDetails.Id;
                                    await LocalDatabaseService.Instance.UpdateAsync(peopleInvolved);
                                }
                            }

                            // Re-reads the rows so the list reflects the Ids just rewritten from
                            // server records.
                            var serviceUserInvolved = await LocalDatabaseService.Instance.ValvodexPeopleInvolvedInAccidentTable.Where(x => x.ValvodexFormGuid == localForm.ValvodexIncidentAccidentGuid).ToListAsync();

                            var peopleInvolvedFromLocal = new ValvodexPeopleInvolvedInAccidentDto();

                            // Every DTO sent in the rest of this block carries the form's server
                            // id.
                            peopleInvolvedFromLocal.ValvodexIncidentFormId = Convert.ToInt32(localForm.Id);

                            // Builds a comma-separated id list with no leading comma. For example,
                            // rows with Ids 301 and 302 give "301,302".
                            foreach (var peopleInvoved in serviceUserInvolved)
                            {
                                if (string.IsNullOrWhiteSpace(peopleInvolvedFromLocal.Ids))
                                {
                                    peopleInvolvedFromLocal.Ids = peopleInvoved.Id.ToString();
                                }
                                else
                                {
                                    peopleInvolvedFromLocal.Ids = peopleInvolvedFromLocal.Ids + "," + peopleInvoved.Id.ToString();
                                }
                            }

                            // The first people-involved save is skipped when the form has no rows
                            // in this table.
                            if (serviceUserInvolved.Count > 0)
                            {
                                await IncidentBoardService.Instance.SaveValvodexPeopleInvolvedInServer(peopleInvolvedFromLocal);
                            }

                            // This second list uses the server record ids, but only for people
                            // matched to a local row above, which keeps that id as
                            // PeopleInvolvedIdFromServer.
                            foreach (var peopleInvolvedDetails in peopleInvolvedFromServer)
                            {
                                // This lookup filters on PeopleInvolvedIdFromServer alone, without
                                // the form guid filter used above. A server record is listed if
                                // any local row carries its id.
                                var isPeopleInvolvedExist = await LocalDatabaseService.Instance.ValvodexPeopleInvolvedInAccidentTable.Where(x => x.PeopleInvolvedIdFromServer == peopleInvolvedDetails.Id).FirstOrDefaultAsync();

                                if (isPeopleInvolvedExist != null)
                                {
                                    if (string.IsNullOrWhiteSpace(peopleInvolvedList))
                                    {
                                        peopleInvolvedList = peopleInvolvedDetails.Id.ToString();
                                    }
                                    else
                                    {
                                        peopleInvolvedList = peopleInvolvedList + "," + peopleInvolvedDetails.Id.ToString();
                                    }
                                }
                            }
                            // Replaces the DTO's Ids with the list of matched server ids and sends
                            // it again. When nothing matched, the second save is skipped and the
                            // first list stands.
                            if (!string.IsNullOrWhiteSpace(peopleInvolvedList))
                            {
                                peopleInvolvedFromLocal.Ids = peopleInvolvedList;

                                await IncidentBoardService.Instance.SaveValvodexPeopleInvolvedInServer(peopleInvolvedFromLocal);
                            }

                            // For each person with body map points, parses the comma-separated
                            // point list into integers and sends it.
                            foreach (var serviceUser in serviceUserInvolved)
                            {
                                if (!string.IsNullOrWhiteSpace(serviceUser.BodyMapPoint))
                                {
                                    var levelOfMedinicalAttetion = new List<int>();

                                    foreach (var item in serviceUser.BodyMapPoint.Split(',').ToList())
                                    {
                                        // Convert.ToInt32 throws FormatException on any blank or
                                        // non-numeric piece. For example, "3,5," splits into "3",
                                        // "5" and "", and the empty piece ends the sync run
                                        // through the outer catch.
                                        levelOfMedinicalAttetion.Add(Convert.ToInt32(item));
                                    }

                                    var bodyMapPoints = new ValvodexPeopleInvolvedInAccidentDto
                                    {
                                        BodyMapPoints = levelOfMedinicalAttetion,
                                        Id = serviceUser.Id,
                                        ValvodexIncidentFormId = Convert.ToInt32(localForm.Id),
                                    };

                                    await IncidentBoardService.Instance.SaveBodyMapPointsToServer(bodyMapPoints);
                                }
                            }

                            // For each person with body map points, sends three things in turn
                            // using one reused DTO: the points, the level of medical attention,
                            // and the body map description. People with no body map points get
                            // none of the three calls, even if their medical attention or
                            // description fields are filled in.
                            foreach (var serviceUser in serviceUserInvolved)
                            {
                                if (!string.IsNullOrWhiteSpace(serviceUser.BodyMapPoint))
                                {
                                    var levelOfMedinicalAttetion = new List<int>();

                                    foreach (var item in serviceUser.BodyMapPoint.Split(',').ToList())
                                    {
                                        levelOfMedinicalAttetion.Add(Convert.ToInt32(item));
                                    }

                                    var updateBodyMapDetails = new ValvodexPeopleInvolvedInAccidentDto
                                    {
                                        BodyMapPoints = levelOfMedinicalAttetion,
                                        Id = serviceUser.Id,
                                        ValvodexIncidentFormId = Convert.ToInt32(localForm.Id),
                                    };

                                    await IncidentBoardService.Instance.SaveBodyMapPointsToServer(updateBodyMapDetails);

                                    // Ids is reused here to carry the medical attention text.
                                    // BodyMapPoints and Id stay set from above, so the call still
                                    // identifies the person and the form.
                                    updateBodyMapDetails.Ids = serviceUser.LevelOfMedicalAttentionGiven;

                                    await IncidentBoardService.Instance.SaveLevelOfMedialAttentionToServer(updateBodyMapDetails);

                                    // Clears the medical attention text so the description call
                                    // carries only the description, alongside the same person and
                                    // form ids.
                                    updateBodyMapDetails.Ids = string.Empty;

                                    updateBodyMapDetails.BodyMapDescription = serviceUser.BodyMapDescription;

                                    await IncidentBoardService.Instance.SaveBodyMapDescriptionToServer(updateBodyMapDetails);
                                }
                            }
                        }
                    }
                }

                // Reached only when every selected form was processed without an exception.
                LoggingManager.Exit("SyncValvodexLocalForms", null);
            }
            catch (Exception e)
            {
                // Logs the exception and swallows it. Forms already handled in this run keep their
                // local updates, and the remaining forms wait for the next call.
                LoggingManager.Error(e);
            }
        }

        /// <summary>
        /// Sends one group of people-involved rows as a single request. The Ids are joined with
        /// commas, and the group's involvement type and injury type are passed in separately. An
        /// empty or null list sends nothing. Errors are logged and swallowed, so a failing group
        /// does not stop the other groups sent for the same form.
        /// </summary>
        private async Task SendPeopleInvolvedDetailsToServer(List<ValvodexIncidentFormPeopleInvolvedEntity> peopleInvolvedEntities, int typeOfPeople, int peopleInvolvedType, int incidentFormId)
        {
            try
            {
                if (peopleInvolvedEntities != null && peopleInvolvedEntities.Count > 0)
                {
                    ValvodexPeopleInvolvedInAccidentDto peopleDetailsDto = new ValvodexPeopleInvolvedInAccidentDto();

                    foreach (var peopleInvolvedDetails in peopleInvolvedEntities)
                    {
                        // The first id starts the list and each later one is appended after a
                        // comma. For example, Ids 4, 9 and 11 give "4,9,11".
                        if (string.IsNullOrWhiteSpace(peopleDetailsDto.Ids))
                        {
                            peopleDetailsDto.Ids = peopleInvolvedDetails.Id.ToString();
                        }
                        else
                        {
                            peopleDetailsDto.Ids = peopleDetailsDto.Ids + "," + peopleInvolvedDetails.Id.ToString();
                        }
                    }

                    // incidentFormId is already an int, so this conversion leaves the value
                    // unchanged.
                    peopleDetailsDto.ValvodexIncidentFormId = Convert.ToInt32(incidentFormId);

                    peopleDetailsDto.PeopleInvolvedType = peopleInvolvedType;

                    peopleDetailsDto.TypeOfPeople = typeOfPeople;

                    // One server call per group. The caller makes up to fifteen of these per form.
                    await IncidentBoardService.Instance.SavePeopleInvolvedInFormToServer(peopleDetailsDto);
                }
            }
            catch (Exception e)
            {
                LoggingManager.Error(e);
            }
        }

        /// <summary>
        /// Copies the local form entity into the DTO sent to the server, property by property to
        /// the same-named property. A column added to the entity reaches the server only once it is
        /// listed here. The form's own Id is not among the copied properties; the caller sets it
        /// after the first save. Any exception is logged and turns into a null result.
        /// </summary>
        private ValvodexIncidentAccident ConvertValvodexEntityToDto(ValvodexIncidentAccidentEntity valvodexIncidentAccidentEntity)
        {
            try
            {
                var convertedValvodexDto = new ValvodexIncidentAccident
                {
                    ActionId = valvodexIncidentAccidentEntity.ActionId,
                    ActionTitle = valvodexIncidentAccidentEntity.ActionTitle,
                    AgencyStaffName = valvodexIncidentAccidentEntity.AgencyStaffName,
                    AltercationDetails = valvodexIncidentAccidentEntity.AltercationDetails,
                    AntecedentDetails = valvodexIncidentAccidentEntity.AntecedentDetails,
                    AntecedentOtherDetails = valvodexIncidentAccidentEntity.AntecedentOtherDetails,
                    AnyNewRiskDescription = valvodexIncidentAccidentEntity.AnyNewRiskDescription,
                    AreMediaAware = valvodexIncidentAccidentEntity.AreMediaAware,
                    AreMediaOrPoliceAwareDescription = valvodexIncidentAccidentEntity.AreMediaOrPoliceAwareDescription,
                    ArePoliceAware = valvodexIncidentAccidentEntity.ArePoliceAware,
                    AreWitnessStatementsRequired = valvodexIncidentAccidentEntity.AreWitnessStatementsRequired,
                    BedRailsDetails = valvodexIncidentAccidentEntity.BedRailsDetails,
                    BehaviourDetails = valvodexIncidentAccidentEntity.BehaviourDetails,
                    BehaviourOtherDetails = valvodexIncidentAccidentEntity.BehaviourOtherDetails,
                    BodyMapPoint = valvodexIncidentAccidentEntity.BodyMapPoint,
                    CanEdit = valvodexIncidentAccidentEntity.CanEdit,
                    CanView = valvodexIncidentAccidentEntity.CanView,
                    ChestStaffMembers = valvodexIncidentAccidentEntity.ChestStaffMembers,
                    CreatedAt = valvodexIncidentAccidentEntity.CreatedAt,
                    CreatedById = valvodexIncidentAccidentEntity.CreatedById,
                    DataConfidentialityDetails = valvodexIncidentAccidentEntity.DataConfidentialityDetails,
                    DateOfIncident = valvodexIncidentAccidentEntity.DateOfIncident,
                    DescriptionOfAntecedent = valvodexIncidentAccidentEntity.DescriptionOfAntecedent,
                    DescriptionOfBehaviour = valvodexIncidentAccidentEntity.DescriptionOfBehaviour,
                    DescriptionOfEnvironmentalRestriction = valvodexIncidentAccidentEntity.DescriptionOfEnvironmentalRestriction,
                    DescriptionOfIncident = valvodexIncidentAccidentEntity.DescriptionOfIncident,
                    DescriptionOfIntervention = valvodexIncidentAccidentEntity.DescriptionOfIntervention,
                    DescriptionOfSettingEvent = valvodexIncidentAccidentEntity.DescriptionOfSettingEvent,
                    DidServiceUserExpressHowFelt = valvodexIncidentAccidentEntity.DidServiceUserExpressHowFelt,
                    DoesFallOutsideBSP = valvodexIncidentAccidentEntity.DoesFallOutsideBSP,
                    DoesFallOutsideTrainingOfStaffMember = valvodexIncidentAccidentEntity.DoesFallOutsideTrainingOfStaffMember,
                    DueDate = valvodexIncidentAccidentEntity.DueDate,
                    DurationHours = valvodexIncidentAccidentEntity.DurationHours,
                    DurationInMinutes = valvodexIncidentAccidentEntity.DurationInMinutes,
                    DurationMinutes = valvodexIncidentAccidentEntity.DurationMinutes,
                    DurationSeconds = valvodexIncidentAccidentEntity.DurationSeconds,
                    EnvironmentalIncidentType = valvodexIncidentAccidentEntity.EnvironmentalIncidentType,
                    EnvironmentalRestrictionLocationDetails = valvodexIncidentAccidentEntity.EnvironmentalRestrictionLocationDetails,
                    EnvironmentalRestrictionOnOrOffSite = valvodexIncidentAccidentEntity.EnvironmentalRestrictionOnOrOffSite,
                    FallOutsideBSPDescription = valvodexIncidentAccidentEntity.FallOutsideBSPDescription,
                    FallOutsideTrainingOfStaffMemberDescription = valvodexIncidentAccidentEntity.FallOutsideTrainingOfStaffMemberDescription,
                    FinancialAbuseDetails = valvodexIncidentAccidentEntity.FinancialAbuseDetails,
                    FinancialIncidentType = valvodexIncidentAccidentEntity.FinancialIncidentType,
                    FormNotRelatedToServiceUsers = valvodexIncidentAccidentEntity.FormNotRelatedToServiceUsers,
                    Grade = valvodexIncidentAccidentEntity.Grade,
                    HasEnvironmentalRestrictionRequired = valvodexIncidentAccidentEntity.HasEnvironmentalRestrictionRequired,
                    HasEquipmentNotTakenOutOfUseDetails = valvodexIncidentAccidentEntity.HasEquipmentNotTakenOutOfUseDetails,
                    HasEquipmentTakenOutOfUse = valvodexIncidentAccidentEntity.HasEquipmentTakenOutOfUse,
                    HeadStaffMembers = valvodexIncidentAccidentEntity.HeadStaffMembers,
                    HomeId = valvodexIncidentAccidentEntity.HomeId,
                    HourWhenTimeOfIncident = valvodexIncidentAccidentEntity.HourWhenTimeOfIncident,
                    IncidentLocationId = valvodexIncidentAccidentEntity.IncidentLocationId,
                    InjuryTypeIds = valvodexIncidentAccidentEntity.InjuryTypeIds,
                    InterventionDetails = valvodexIncidentAccidentEntity.InterventionDetails,
                    InterventionOtherDetails = valvodexIncidentAccidentEntity.InterventionOtherDetails,
                    IsActive = valvodexIncidentAccidentEntity.IsActive,
                    IsAgencyStaffSelected = valvodexIncidentAccidentEntity.IsAgencyStaffSelected,
                    IsAnyNewRisk = valvodexIncidentAccidentEntity.IsAnyNewRisk,
                    IsCallConfirmed = valvodexIncidentAccidentEntity.IsCallConfirmed,
                    IsCaresysNotesConfirmed = valvodexIncidentAccidentEntity.IsCaresysNotesConfirmed,
                    IsFiveDaysCheckIsCompleted = valvodexIncidentAccidentEntity.IsFiveDaysCheckIsCompleted,
                    IsInClosedInvestigation = valvodexIncidentAccidentEntity.IsInClosedInvestigation,
                    IsInUnderInvestigation = valvodexIncidentAccidentEntity.IsInUnderInvestigation,
                    IsInvestigationRequired = valvodexIncidentAccidentEntity.IsInvestigationRequired,
                    IsLessonsLearnedForServiceUser = valvodexIncidentAccidentEntity.IsLessonsLearnedForServiceUser,
                    IsLessonsLearnedForWholeService = valvodexIncidentAccidentEntity.IsLessonsLearnedForWholeService,
                    IsRegulatoryNotificationRequireToSent = valvodexIncidentAccidentEntity.IsRegulatoryNotificationRequireToSent,
                    IsRiddorReview = valvodexIncidentAccidentEntity.IsRiddorReview,
                    IsSeventyTwoHourCheckIsCompleted = valvodexIncidentAccidentEntity.IsSeventyTwoHourCheckIsCompleted,
                    IsSixtyHourCheckIsCompleted = valvodexIncidentAccidentEntity.IsSixtyHourCheckIsCompleted,
                    IsSubmitted = valvodexIncidentAccidentEntity.IsSubmitted,
                    IsSubmittedStepChecked = valvodexIncidentAccidentEntity.IsSubmittedStepChecked,
                    IsTwentyFourhourCheckIsCompleted = valvodexIncidentAccidentEntity.IsTwentyFourhourCheckIsCompleted,
                    IsUpdatedInLocal = valvodexIncidentAccidentEntity.IsUpdatedInLocal,
                    IsUserOpenedNotificationsTab = valvodexIncidentAccidentEntity.IsUserOpenedNotificationsTab,
                    LeftArmStaffMembers = valvodexIncidentAccidentEntity.LeftArmStaffMembers,
                    LeftLegStaffMembers = valvodexIncidentAccidentEntity.LeftLegStaffMembers,
                    LessonsLearnedFamilyFriendsIds = valvodexIncidentAccidentEntity.LessonsLearnedFamilyFriendsIds,
                    LessonsLearnedForServiceUserDescription = valvodexIncidentAccidentEntity.LessonsLearnedForServiceUserDescription,
                    LessonsLearnedForWholeServiceDescription = valvodexIncidentAccidentEntity.LessonsLearnedForWholeServiceDescription,
                    LessonsLearnedOtherProfessionalIds = valvodexIncidentAccidentEntity.LessonsLearnedOtherProfessionalIds,
                    LessonsLearnedServiceUserIds = valvodexIncidentAccidentEntity.LessonsLearnedServiceUserIds,
                    LessonsLearnedStaffIds = valvodexIncidentAccidentEntity.LessonsLearnedStaffIds,
                    LessonsLearnedVisitorIds = valvodexIncidentAccidentEntity.LessonsLearnedVisitorIds,
                    LessonsLearntFromIncident = valvodexIncidentAccidentEntity.LessonsLearntFromIncident,
                    LevelOfIncident = valvodexIncidentAccidentEntity.LevelOfIncident,
                    LevelOfMedicalAttentionGiven = valvodexIncidentAccidentEntity.LevelOfMedicalAttentionGiven,
                    LocationDetails = valvodexIncidentAccidentEntity.LocationDetails,
                    MedicationTypeOfIncident = valvodexIncidentAccidentEntity.MedicationTypeOfIncident,
                    MinuteWhenTimeOfIncident = valvodexIncidentAccidentEntity.MinuteWhenTimeOfIncident,
                    MoniteredStaffDetails = valvodexIncidentAccidentEntity.MoniteredStaffDetails,
                    NotCountSort = valvodexIncidentAccidentEntity.NotCountSort,
                    NumberOfPeopleRecordsAffected = valvodexIncidentAccidentEntity.NumberOfPeopleRecordsAffected,
                    NumberOfWitnessStatementsRequired = valvodexIncidentAccidentEntity.NumberOfWitnessStatementsRequired,
                    NumberRelatedNotifications = valvodexIncidentAccidentEntity.NumberRelatedNotifications,
                    OnOrOffSite = valvodexIncidentAccidentEntity.OnOrOffSite,
                    OtherInjuryTypeName = valvodexIncidentAccidentEntity.OtherInjuryTypeName,
                    OtherLocationName = valvodexIncidentAccidentEntity.OtherLocationName,
                    PeopleInvolved = valvodexIncidentAccidentEntity.PeopleInvolved,
                    PersonResponsibleForAdministeringMedicine = valvodexIncidentAccidentEntity.PersonResponsibleForAdministeringMedicine,
                    PressureSoreServiceType = valvodexIncidentAccidentEntity.PressureSoreServiceType,
                    PrnOtherTypeDetail = valvodexIncidentAccidentEntity.PrnOtherTypeDetail,
                    PropertyDamageDetails = valvodexIncidentAccidentEntity.PropertyDamageDetails,
                    PsychologicalOptionSelected = valvodexIncidentAccidentEntity.PsychologicalOptionSelected,
                    RiddorReportableDescription = valvodexIncidentAccidentEntity.RiddorReportableDescription,
                    RightArmStaffMembers = valvodexIncidentAccidentEntity.RightArmStaffMembers,
                    RightLegStaffMembers = valvodexIncidentAccidentEntity.RightLegStaffMembers,
                    RpiUsedDescription = valvodexIncidentAccidentEntity.RpiUsedDescription,
                    SensitivityFactor = valvodexIncidentAccidentEntity.SensitivityFactor,
                    SensitivityFactorDesription = valvodexIncidentAccidentEntity.SensitivityFactorDesription,
                    ServiceUserExpressHowFeltDescription = valvodexIncidentAccidentEntity.ServiceUserExpressHowFeltDescription,
                    ServiceUserId = valvodexIncidentAccidentEntity.ServiceUserId,
                    SettingEventDetails = valvodexIncidentAccidentEntity.SettingEventDetails,
                    SettingEventOtherDetails = valvodexIncidentAccidentEntity.SettingEventOtherDetails,
                    ValvodexIncidentAccidentGuid = valvodexIncidentAccidentEntity.ValvodexIncidentAccidentGuid,
                    ThisWasNearMiss = valvodexIncidentAccidentEntity.ThisWasNearMiss,
                    TypeOfAbuse = valvodexIncidentAccidentEntity.TypeOfAbuse,
                    TypeOfFall = valvodexIncidentAccidentEntity.TypeOfFall,
                    TypeOfIncident = valvodexIncidentAccidentEntity.TypeOfIncident,
                    TypeOfPrn = valvodexIncidentAccidentEntity.TypeOfPrn,
                    TypeOfRestraint = valvodexIncidentAccidentEntity.TypeOfRestraint,
                    TypeOfSelfProtections = valvodexIncidentAccidentEntity.TypeOfSelfProtections,
                    UpdatedAt = valvodexIncidentAccidentEntity.UpdatedAt,
                    UpdatedById = valvodexIncidentAccidentEntity.UpdatedById,
                    VisibleInjuriesForServiceUserDescription = valvodexIncidentAccidentEntity.VisibleInjuriesForServiceUserDescription,
                    WasAnyPropertyDamage = valvodexIncidentAccidentEntity.WasAnyPropertyDamage,
                    WasBedRailsInvolved = valvodexIncidentAccidentEntity.WasBedRailsInvolved,
                    WasFaultyEquipmentInvolved = valvodexIncidentAccidentEntity.WasFaultyEquipmentInvolved,
                    WasKinInformed = valvodexIncidentAccidentEntity.WasKinInformed,
                    WasLigatureInvolved = valvodexIncidentAccidentEntity.WasLigatureInvolved,
                    WasPPEWorn = valvodexIncidentAccidentEntity.WasPPEWorn,
                    WasPPEWornDescription = valvodexIncidentAccidentEntity.WasPPEWornDescription,
                    WasPrnGiven = valvodexIncidentAccidentEntity.WasPrnGiven,
                    WasRpiUsed = valvodexIncidentAccidentEntity.WasRpiUsed,
                    WereAnyInjuriesSustained = valvodexIncidentAccidentEntity.WereAnyInjuriesSustained,
                    WereSelfProtectionSkillsUsed = valvodexIncidentAccidentEntity.WereSelfProtectionSkillsUsed,
                    WereVisibleInjuriesForServiceUser = valvodexIncidentAccidentEntity.WereVisibleInjuriesForServiceUser,
                    WorkflowId = valvodexIncidentAccidentEntity.WorkflowId,
                    WorkflowPersonName = valvodexIncidentAccidentEntity.WorkflowPersonName,
                    ActionGuid = valvodexIncidentAccidentEntity.ActionGuid
                };

                // The DTO holds only the listed properties. Any DTO property not named here keeps
                // its default value.
                return convertedValvodexDto;
            }
            catch (Exception e)
            {
                LoggingManager.Error(e);
                // Null is returned on failure, and SyncValvodexLocalForms passes this result
                // straight to the save call.
                return null;

            }

        }

        /// <summary>
        /// Loads the support plan recorded locally for a form, looked up by the form's guid, and
        /// copies it into the server DTO. It returns null both when no plan exists and when the
        /// read fails, so the caller treats the two cases the same way and skips the support plan
        /// step.
        /// </summary>
        private async Task<ValvodexSupportPlanDto> GetSupportPlanDetailsForValvodexIncidentForm(string supportGuid)
        {
            try
            {
                // Created before the lookup but returned only when a plan row is found.
                var _valvodexSupportPlanDto = new ValvodexSupportPlanDto();

                // If several plan rows share the guid, only the first row the query yields is
                // used.
                var savedSupport = await LocalDatabaseService.Instance.ValvodexSupportPlanTable.Where(x => x.ValvodexFormGuid == supportGuid).FirstOrDefaultAsync();

                if (savedSupport != null)
                {
                    _valvodexSupportPlanDto.Id = savedSupport.Id;

                    // The caller overwrites this with the form's new server id before sending.
                    _valvodexSupportPlanDto.ValvodexFormId = savedSupport.ValvodexFormId;

                    _valvodexSupportPlanDto.IsSupportPlanRequired = savedSupport.IsSupportPlanRequired;

                    _valvodexSupportPlanDto.SupportPlanCreatedAt = savedSupport.SupportPlanCreatedAt;

                    _valvodexSupportPlanDto.SupportPlanCreatedById = savedSupport.SupportPlanCreatedById;

                    _valvodexSupportPlanDto.IsSupportPlanUpdated = savedSupport.IsSupportPlanUpdated;

                    _valvodexSupportPlanDto.SupportPlanUpdatedAt = savedSupport.SupportPlanUpdatedAt;

                    _valvodexSupportPlanDto.SupportPlanUpdatedById = savedSupport.SupportPlanUpdatedById;

                    _valvodexSupportPlanDto.IsSupportMailSendForTwoWeeks = savedSupport.IsSupportMailSendForTwoWeeks;

                    _valvodexSupportPlanDto.SupportPlanRequiredYesComments = savedSupport.SupportPlanRequiredYesComments;

                    _valvodexSupportPlanDto.SupportPlanRequiredNoComments = savedSupport.SupportPlanRequiredNoComments;

                    _valvodexSupportPlanDto.SupportPlanRequiredNAComments = savedSupport.SupportPlanRequiredNAComments;

                    return _valvodexSupportPlanDto;
                }

                // No plan row exists for this form, so there is nothing to send.
                return null;
            }
            catch (Exception e)
            {
                // A failed read is logged and reported as "no plan", so the form's remaining sync
                // steps still run.
                LoggingManager.Error(e);

                return null;
            }

        }
    }
}
