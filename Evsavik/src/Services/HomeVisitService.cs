/*
 * Manages manager home visit reports and their action plans over HTTP. It lists homes and reports;
 * creates, updates, deletes and emails reports; creates, comments on, filters, updates and
 * archives actions; and handles offline sync and visit check-in logs. Every method calls
 * ApiWrapperForHomeVisit, and most wrap the call in LoggingManager Enter and Exit, so a failing
 * call leaves an Enter followed by an Error with no Exit. Most methods turn an exception into
 * null, but GetActionsByHomeId and GetPdfReportsListByHomeId log it and rethrow. Several methods
 * parse string replies with Newtonsoft JSON. The class keeps no state, and callers use the shared
 * Instance.
 */
using Evsavik.Common.ApiWrappers;
using Evsavik.Dtos;
using Evsavik.Dtos.Audits;
using Evsavik.Dtos.HomeVisit;
using Evsavik.Helpers;
using Newtonsoft.Json;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Actions = Evsavik.Dtos.Actions;

namespace Evsavik.Services
{
    public class HomeVisitService
    {


        /// <summary>
        /// Homes are read from the Info dialog-fields route, whose DTO carries homes_list. A null
        /// reply gives an empty list, while an exception gives null, so callers can tell "no data"
        /// from "failed". homes_list itself is passed on as it is and may be null.
        /// </summary>
        public async Task<List<HomeListItem>> GetUserHomes()
        {
            try
            {
                LoggingManager.Enter("GetUserHomes");
                var response = await ApiWrapperForHomeVisit.GetResultsFromApiWithAuthorizationUsingGet<HomeVisitInfoDto>("api/ManagerHomeReportDialogFields/Info");
                if (response != null)
                {
                    LoggingManager.Exit("GetUserHomes");
                    return response.homes_list;

                }

                LoggingManager.Exit("GetUserHomes");
                return new List<HomeListItem>();
            }
            catch (Exception ex)
            {
                LoggingManager.Error(ex);
                return null;
            }
        }

        public async Task<List<ManagerHomeVisitReportInfoDto>> GetReportsByHomeId(int homeId)
        {
            try
            {
                LoggingManager.Enter("GetReportsByHomeId");
                // The reply is read as IEnumerable and copied with ToList so callers get a List. A
                // null reply gives an empty list, and an exception gives null.
                var response = await ApiWrapperForHomeVisit.GetResultsFromApiWithAuthorizationUsingGet<IEnumerable<ManagerHomeVisitReportInfoDto>>($"api/ManagerHomeVisitReport/GetManagerReportByHomeId?homeID={homeId}");
                if (response != null)
                {
                    LoggingManager.Exit("GetReportsByHomeId");
                    return response.ToList();
                }
                LoggingManager.Exit("GetReportsByHomeId");
                return new List<ManagerHomeVisitReportInfoDto>();
            }
            catch (Exception ex)
            {
                LoggingManager.Error(ex);
                return null;
            }
        }

        /// <summary>
        /// Returns the count from GetInitActionCount, with homeId sent as the SMRId query
        /// parameter. An int result has no null to signal failure, so any exception is logged and
        /// rethrown, and callers must catch it.
        /// </summary>
        public async Task<int> GetActionsByHomeId(int homeId)
        {
            try
            {
                LoggingManager.Enter("GetActionsByHomeId");
                var response = await ApiWrapperForHomeVisit.GetResultsFromApiWithAuthorizationUsingGet<int>($"api/ManagerHomeVisitReport/GetInitActionCount?SMRId={homeId}");

                LoggingManager.Exit("GetActionsByHomeId");
                return response;
            }
            catch (Exception ex)
            {
                LoggingManager.Error(ex);
                // A bare throw rethrows the original exception with its stack trace intact for the
                // caller.
                throw;
            }
        }

        /// <summary>
        /// homeId is sent as SMRId. A null reply gives an empty list, but an exception is logged
        /// and rethrown rather than turned into null.
        /// </summary>
        public async Task<List<PdfReportListDto>> GetPdfReportsListByHomeId(int homeId)
        {
            try
            {
                LoggingManager.Enter("GetPdfReportsListByHomeId");
                var response = await ApiWrapperForHomeVisit.GetResultsFromApiWithAuthorizationUsingGet<List<PdfReportListDto>>($"api/ManagerHomeVisitReport/GetSMRPDFReportList?SMRId={homeId}");
                if (response != null)
                {
                    LoggingManager.Exit("GetPdfReportsListByHomeId");
                    return response;
                }
                LoggingManager.Exit("GetPdfReportsListByHomeId");
                return new List<PdfReportListDto>();
            }
            catch (Exception ex)
            {
                LoggingManager.Error(ex);
                throw;
            }
        }

        /// <summary>
        /// The caller supplies the full route. This method only PUTs the report to it and returns
        /// the raw response string, or null if the call throws.
        /// </summary>
        public async Task<string> UpdateForm(string uri, ManagerHomeVisitReport managerHomeVisitReport)
        {
            try
            {
                LoggingManager.Enter("UpdateForm");
                var response = await ApiWrapperForHomeVisit.PutentityToApi<ManagerHomeVisitReport>(uri, managerHomeVisitReport);
                LoggingManager.Exit("UpdateForm");
                return response;

            }
            catch (Exception ex)
            {
                LoggingManager.Error(ex);
                return null;
            }
        }

        public async Task<NewReportIdDto> CreateNewReport(ManagerHomeVisitReport managerHomeVisitReport)
        {
            try
            {
                LoggingManager.Enter("CreateNewReport");
                // The response body is JSON carrying the new report id. If response is null,
                // DeserializeObject throws, and the catch turns that into a null result.
                var response = await ApiWrapperForHomeVisit.PostentityToApi<ManagerHomeVisitReport>("api/ManagerHomeVisitReport/New", managerHomeVisitReport);
                // Exit is logged before parsing. If the body fails to parse, the log holds both an
                // Exit and an Error for this call.
                LoggingManager.Exit("CreateNewReport");
                return JsonConvert.DeserializeObject<NewReportIdDto>(response);

            }
            catch (Exception ex)
            {
                LoggingManager.Error(ex);
                return null;
            }
        }

        /// <summary>
        /// The uri argument is not used. srmId is sent as homeID and reportId as reportId, in the
        /// order the callers' uri gives them.
        /// </summary>
        public async Task<string> GeneratePdf(string uri, int srmId, int reportId)
        {
            try
            {
                LoggingManager.Enter("GeneratePdf");
                // The request goes to the SendEmail route through
                // GetResultsFromApiWithAuthorization, not the UsingGet variant the list reads use.
                // For srmId 5 and reportId 12, the route is
                // api/ManagerHomeVisitReport/SendEmail?homeID=5&reportId=12.
                var response = await ApiWrapperForHomeVisit.GetResultsFromApiWithAuthorization<string>($"api/ManagerHomeVisitReport/SendEmail?homeID={srmId}&reportId={reportId}");
                LoggingManager.Exit("GeneratePdf");
                return response;

            }
            catch (Exception ex)
            {
                LoggingManager.Error(ex);
                return null;
            }
        }

        public async Task<string> DeleteReport(string uri, int id)
        {
            try
            {
                LoggingManager.Enter("DeleteReport");
                // The id is carried in the query string of a DELETE request, and the response
                // string is returned unchanged.
                var response = await ApiWrapperForHomeVisit.DeleteEntityFromApi<string>($"api/ManagerHomeVisitReport/Delete?id={id}");
                LoggingManager.Exit("DeleteReport");
                return response;
            }
            catch (Exception ex)
            {
                LoggingManager.Error(ex);
                return null;
            }
        }

        public async Task<string> CreateAdditionalReport(int id)
        {
            try
            {
                LoggingManager.Enter("CreateAdditionalReport");
                // The new report is requested with the SMRId alone, so the POST body is null. Here
                // string is only the body type argument; the method returns the raw reply.
                var response = await ApiWrapperForHomeVisit.PostentityToApi<string>($"api/ManagerHomeVisitReport/CreateAdditionalReport?SMRId={id}", null);
                LoggingManager.Exit("CreateAdditionalReport");
                return response;
            }
            catch (Exception ex)
            {
                LoggingManager.Error(ex);
                return null;
            }
        }

        public async Task<List<SectionKloesDto>> GetSectionKloes()
        {
            try
            {
                LoggingManager.Enter("GetSectionKloes");
                // The result is passed on unchanged, so a null reply and a caught exception look
                // the same to the caller.
                var response = await ApiWrapperForHomeVisit.GetResultsFromApiWithAuthorizationUsingGet<List<SectionKloesDto>>("api/Action/GetSectionKloes");
                LoggingManager.Exit("GetSectionKloes");
                return response;
            }
            catch (Exception ex)
            {
                LoggingManager.Error(ex);
                return null;
            }
        }
        public async Task<ActionPlanViewFiltersDto> GetAllActions(int homeId)
        {


            try
            {
                LoggingManager.Enter("GetAllActions");
                var response = await ApiWrapperForHomeVisit.GetResultsFromApiWithAuthorizationUsingGet<ActionPlanViewFiltersDto>("api/Action/GetAllFiltered");
                LoggingManager.Exit("GetAllActions");
                return response;
            }
            catch (Exception ex)
            {
                LoggingManager.Error(ex);
                return null;
            }


        }
        /// <summary>
        /// AuditInstanceId is cleared on the caller's own object before sending, so the caller sees
        /// that change afterwards. The single action is sent inside a one-item list.
        /// </summary>
        public async Task<string> CreateNewAction(Actions action)
        {
            try
            {
                var actionList = new List<Actions>();
                LoggingManager.Enter("CreateNewAction");
                action.AuditInstanceId = null;
                actionList.Add(action);
                var response = await ApiWrapperForHomeVisit.PostentityToApi<List<Actions>>("api/Action/CreateNewAction", actionList);
                LoggingManager.Exit("CreateNewAction");
                // The reply is parsed as a JSON string, so a body of "done" with quotes becomes
                // done without them. A null body makes DeserializeObject throw, which the catch
                // turns into null.
                return JsonConvert.DeserializeObject<string>(response);
            }
            catch (Exception ex)
            {
                LoggingManager.Error(ex);
                return null;
            }
        }

        public async Task<List<ActionOverviewDto>> GetFilteredActionOverviewPlan(ActionPlanFilterDto actionPlanFilterDto)
        {
            try
            {
                LoggingManager.Enter("GetFilteredActionOverviewPlan");
                // Filtering is done with a POST whose body is the filter. The reply string is then
                // parsed into the overview list, and a null or non-list reply throws during
                // parsing and gives null.
                var response = await ApiWrapperForHomeVisit.PostentityToApi<ActionPlanFilterDto>("api/ActionPlan/GetFilteredActionOverviewPlan", actionPlanFilterDto);
                LoggingManager.Exit("GetFilteredActionOverviewPlan");
                return JsonConvert.DeserializeObject<List<ActionOverviewDto>>(response);

            }
            catch (Exception ex)
            {
                LoggingManager.Error(ex);
                return null;
            }
        }

        public async Task<List<ActionCommentDto>> GetSelectedActionComments(int actionId)
        {
            try
            {
                LoggingManager.Enter("GetSelectedActionComments");
                // actionId goes into the query string. Comments come back as the wrapper returns
                // them, or null on failure.
                var response = await ApiWrapperForHomeVisit.GetResultsFromApiWithAuthorizationUsingGet<List<ActionCommentDto>>($"api/ActionComment/GetActionComments?actionId={actionId}");
                LoggingManager.Exit("GetSelectedActionComments");
                return response;
            }
            catch (Exception ex)
            {
                LoggingManager.Error(ex);
                return null;
            }
        }

        public async Task<List<ActionTimeline>> GetActionTimeLineList(int actionId)
        {
            try
            {
                LoggingManager.Enter("GetActionTimeLineList");
                // The timeline for one action is read by actionId in the query string. It is
                // returned unchanged, or null when the call throws.
                var response = await ApiWrapperForHomeVisit.GetResultsFromApiWithAuthorizationUsingGet<List<ActionTimeline>>($"api/ActionTimeline/GetActionTimeline?actionId={actionId}");
                LoggingManager.Exit("GetActionTimeLineList");
                return response;
            }
            catch (Exception ex)
            {
                LoggingManager.Error(ex);
                return null;
            }
        }

        public async Task<ActionCommentDto> AddActionComment(ActionCommentDto actionComment)
        {
            try
            {
                LoggingManager.Enter("AddActionComment");
                // PostentityToServerApi uses ActionCommentDto as both the body and the result
                // type, so the saved comment comes back as an object rather than a string.
                var response = await ApiWrapperForHomeVisit.PostentityToServerApi<ActionCommentDto>("api/ActionComment/NewActionComment", actionComment);
                LoggingManager.Exit("AddActionComment");
                return response;
            }
            catch (Exception ex)
            {
                LoggingManager.Error(ex);
                return null;
            }
        }
        public async Task<List<AccidentGeneralDetailsDto>> GetRelatedAccidentDetails(int selectedActionId)
        {
            try
            {
                LoggingManager.Enter("GetRelatedAccidentDetails");
                // selectedActionId is sent as the actionId query parameter, and the related
                // accidents come back unchanged.
                var response = await ApiWrapperForHomeVisit.GetResultsFromApiWithAuthorizationUsingGet<List<AccidentGeneralDetailsDto>>($"api/AccidentActions/GetRelatedAccidents?actionId={selectedActionId}");
                LoggingManager.Exit("GetRelatedAccidentDetails");
                return response;
            }
            catch (Exception ex)
            {
                LoggingManager.Error(ex);
                return null;
            }
        }

        public async Task<string> UpdateAction(Actions actions)
        {
            try
            {
                LoggingManager.Enter("UpdateAction");
                // The whole action is sent in a PUT body, and the raw response string is returned,
                // or null on failure.
                var response = await ApiWrapperForHomeVisit.PutentityToApi<Actions>("api/Action/UpdateAction", actions);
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
        /// Only the last request's response is returned. An empty list sends nothing and returns
        /// null. If one request throws, the ones before it have already been sent, yet the method
        /// still returns null.
        /// </summary>
        public async Task<string> ArchiveActions(List<int> actions)
        {
            try
            {
                LoggingManager.Enter("ArchiveActions");
                // The route takes one action id, so each action is archived (isActive false) by its
                // own request; the ids also go in the PUT body.
                string response = null;
                foreach (int actionId in actions)
                {
                    response = await ApiWrapperForHomeVisit.PutentityToApi<List<int>>(string.Format("api/Action/DiscardAction?actionId={0}&isActive={1}", actionId, false), actions);
                }
                LoggingManager.Exit("ArchiveActions");
                return response;
            }
            catch (Exception ex)
            {
                LoggingManager.Error(ex);
                return null;
            }
        }

        public async Task<string> ArchiveFunction(ActionCommentDto actionCommentDto)
        {
            try
            {
                LoggingManager.Enter("ArchiveFunction");
                // The comment DTO is sent in a PUT body to ArchiveFunction, and the raw response
                // is returned.
                var response = await ApiWrapperForHomeVisit.PutentityToApi<ActionCommentDto>($"api/Action/ArchiveFunction", actionCommentDto);
                LoggingManager.Exit("ArchiveFunction");
                return response;
            }
            catch (Exception ex)
            {
                LoggingManager.Error(ex);
                return null;
            }
        }

        public async Task<ManagerHomeVisitReport> SyncLocalReportToServer(ManagerHomeVisitReport managerHomeVisitReport)
        {
            try
            {
                // Neither sync method logs Enter or Exit. The report the server returns is handed
                // back as a typed object, or null if the call throws.
                var response = await ApiWrapperForHomeVisit.PostentityToServerApi<ManagerHomeVisitReport>("api/ManagerHomeVisitReport/OfflineSyncHomeVisitReportFromMobile", managerHomeVisitReport);
                return response;
            }
            catch (Exception ex)
            {
                LoggingManager.Error(ex);
                return null;
            }
        }

        public async Task<Actions> SyncLocalActionsToServer(Actions actionOverViewEntity)
        {
            try
            {
                // The action is posted to the offline action sync route, and the server's returned
                // Actions object is passed back, or null on failure.
                var response = await ApiWrapperForHomeVisit.PostentityToServerApi<Actions>("api/ManagerHomeVisitReport/OfflineSyncHomeVisitActionFromMobile", actionOverViewEntity);
                return response;
            }
            catch (Exception ex)
            {
                LoggingManager.Error(ex);
                return null;
            }
        }

        public async Task<string> SaveUserVisitLogs(UserVisitTimeDetailsDto userVisitTimeDetailsDto)
        {
            try
            {
                // Check-in and check-out details are posted without the Enter and Exit logging,
                // and the raw response string is returned.
                return await ApiWrapperForHomeVisit.PostentityToApi<UserVisitTimeDetailsDto>("api/ManagerHomeVisitReport/AddOrUpdateCheckInCheckOutDetails", userVisitTimeDetailsDto);
            }
            catch (Exception ex)
            {
                LoggingManager.Error(ex);
                return null;
            }
        }

        public async Task<UserVisitTimeDetailsDto> GetUserVisitLogs(int id)
        {
            try
            {
                return await ApiWrapperForHomeVisit.GetResultsFromApiWithAuthorizationUsingGet<UserVisitTimeDetailsDto>("getUserVisitDetailsApi");
            }
            catch (Exception ex)
            {
                LoggingManager.Error(ex);
                return null;
            }
        }
        /// <summary>
        /// Shared instance. The class has no other fields, so concurrent callers share only this
        /// reference.
        /// </summary>
        public static readonly HomeVisitService Instance = new HomeVisitService();
    }
}
