namespace Evsavik.Services
{
    using Evsavik.Common.ApiWrappers;
    using Evsavik.Dtos;
    using Evsavik.Dtos.Audits;
    using Evsavik.Dtos.IncidentManagement;
    using Evsavik.Dtos.IncidentManagement.BaseData;
    using IncidentManagementState = Evsavik.Dtos.IncidentManagement.IncidentManagementState;
    using Reviewer = Evsavik.Dtos.IncidentManagement.Reviewer;
    using ServiceUser = Evsavik.Dtos.IncidentManagement.ServiceUser;
    using Evsavik.Helpers;
    using Evsavik.Models.IncidentBoard;
    using System;
    using System.Collections.Generic;
    using System.Threading.Tasks;

    /// <summary>
    /// Stateless wrapper over the incident-management web endpoints. Every call goes through an
    /// authorised API wrapper. No method throws to the caller: exceptions are logged and turned
    /// into a per-method default, and those defaults differ (null, an empty list, an empty object,
    /// 0 or false). Check which one applies before testing a result.
    /// </summary>
    public class IncidentBoardService
    {
        /// <summary>
        /// A single shared instance is enough because the class holds no fields, so concurrent
        /// calls from different pages do not interfere with each other.
        /// </summary>
        public static readonly IncidentBoardService Instance = new IncidentBoardService();

        /// <summary>
        /// Gets the all incident and accident forms.
        /// </summary>
        /// <param name="valvodexFilter">The valvodex filter.</param>
        /// <returns>Valvodex incident accident list.</returns>
        public async Task<ValvodexIncidentAccidentDto>
         GetAllIncidentForms(ValvodexFilter valvodexFilter)
        {
            // On failure this returns null rather than an empty DTO, so callers must null-check
            // before reading the list of forms.
            try
            {
                // The filter is sent as the POST body, not as query parameters, so filter fields
                // need no URL encoding.
                var results = await ApiWrapper.GetResultsFromApiWithAuthorizationUsingPost<ValvodexIncidentAccidentDto>($"api/IncidentManagement/GetValvodexIncidentAccidents", valvodexFilter);
                return results;
            }
            catch (Exception ex)
            {
                LoggingManager.Error(ex);
                return null;
            }
        }

        /// <summary>
        /// Get all homes
        /// </summary>
        /// <returns>List of homes.</returns>
        public async Task<List<HomeListItem>> GetUserHomes()
        {
            try
            {
                // This call goes through ApiWrapperForAuditApp, unlike every other call here,
                // which uses ApiWrapper. Moving it to the other wrapper may change which base
                // address and authorisation it uses.
                var result = await ApiWrapperForAuditApp.GetResultsFromApiWithAuthorizationUsingGet<List<HomeListItem>>($"api/Homes/GetUserHomes");
                return result;
            }
            catch (Exception ex)
            {
                LoggingManager.Error(ex);
                // An empty list, not null, so home pickers can bind the result directly even when
                // the request fails.
                return new List<HomeListItem>();
            }
        }

        /// <summary>
        /// Gets the service users.
        /// </summary>
        /// <returns>List of service users</returns>
        public async Task<List<ServiceUser>> GetServiceUsers()
        {
            try
            {
                var result = await ApiWrapper.GetResultsFromApiWithAuthorizationUsingGet<List<ServiceUser>>($"api/IncidentManagement/GetServiceUsers");
                return result;
            }
            catch (Exception ex)
            {
                LoggingManager.Error(ex);
                return new List<ServiceUser>();
            }
        }

        /// <summary>
        /// Gets the service users by homes.
        /// </summary>
        /// <param name="homeIds">The home ids.</param>
        /// <returns>List of service users</returns>
        public async Task<List<ServiceUser>> GetServiceUsersByHomes(string homeIds)
        {
            try
            {
                // The string is placed in the query as given under the parameter name homeId, with
                // no encoding. Callers must pass it already in the form the endpoint expects;
                // characters such as '&' or spaces would change the query.
                var result = await ApiWrapper.GetResultsFromApiWithAuthorizationUsingGet<List<ServiceUser>>($"api/IncidentManagement/GetServiceUsersByHome?homeId={homeIds}");
                return result;
            }
            catch (Exception ex)
            {
                LoggingManager.Error(ex);
                return new List<ServiceUser>();
            }
        }

        /// <summary>
        /// Gets the states.
        /// </summary>
        /// <returns>List of states</returns>
        public async Task<List<IncidentManagementState>> GetStates()
        {
            try
            {
                // Reference data such as states, reviewers, periods, incident types and fall types
                // all fall back to an empty list, so a failed load shows empty choices rather than
                // crashing the form.
                var result = await ApiWrapper.GetResultsFromApiWithAuthorizationUsingGet<List<IncidentManagementState>>($"api/IncidentManagement/GetStates");
                return result;
            }
            catch (Exception ex)
            {
                LoggingManager.Error(ex);
                return new List<IncidentManagementState>();
            }
        }

        /// <summary>
        /// Gets all reviewers.
        /// </summary>
        /// <returns>List of reviewers</returns>
        public async Task<List<Reviewer>> GetAllReviewers()
        {
            try
            {
                var result = await ApiWrapper.GetResultsFromApiWithAuthorizationUsingGet<List<Reviewer>>($"api/IncidentManagement/GetAllReviewers");
                return result;
            }
            catch (Exception ex)
            {
                LoggingManager.Error(ex);
                return new List<Reviewer>();
            }
        }

        /// <summary>
        /// Gets the periods.
        /// </summary>
        /// <returns> List of Periods</returns>
        public async Task<List<LookUpPeriod>> GetPeriods()
        {
            try
            {
                var result = await ApiWrapper.GetResultsFromApiWithAuthorizationUsingGet<List<LookUpPeriod>>($"api/Lookup/GetPeriods");
                return result;
            }
            catch (Exception ex)
            {
                LoggingManager.Error(ex);
                return new List<LookUpPeriod>();
            }
        }

        /// <summary>
        /// Gets the types of incident.
        /// </summary>
        /// <returns> List of Incident Types</returns>
        public async Task<List<IncidentTypesDto>> GetTypesOfIncident()
        {
            try
            {
                var result = await ApiWrapper.GetResultsFromApiWithAuthorizationUsingGet<List<IncidentTypesDto>>($"api/IncidentManagement/GetTypesOfIncident");
                return result;
            }
            catch (Exception ex)
            {
                LoggingManager.Error(ex);
                return new List<IncidentTypesDto>();
            }
        }

        /// <summary>
        /// Saves the wanton incident accident.
        /// </summary>
        /// <param name="valvodexIncidentAccidentDto">The valvodex incident accident dto.</param>
        /// <returns>Valvodex incident accident Id</returns>
        public async Task<int> SaveWantonIncidentAccident(ValvodexIncidentAccident valvodexIncidentAccidentDto)
        {
            // The returned value is the id of the saved form. A result of 0 means the call failed,
            // so callers should treat 0 as "not saved" rather than as a valid id.
            try
            {
                // This uses the PostRequest variant, because the response body is read as an int
                // id rather than as the raw string that PostentityToApi returns.
                var id = await ApiWrapper.GetResultsFromApiWithAuthorizationUsingPostRequest<int>($"api/IncidentManagement/SaveValvodexIncidentAccident", valvodexIncidentAccidentDto);
                return id;
            }
            catch (Exception ex)
            {
                LoggingManager.Error(ex);
                return 0;
            }
        }

        /// <summary>
        /// Gets the fall types from server.
        /// </summary>
        /// <returns>List of fall types </returns>
        public async Task<List<FallTypeDto>> GetFallTypesFromServer()
        {
            try
            {
                var results = await ApiWrapper.GetResultsFromApiWithAuthorizationUsingGet<List<FallTypeDto>>($"api/IncidentManagement/GetIncidentFallTypes");
                return results;
            }
            catch (Exception ex)
            {
                LoggingManager.Error(ex);
                return new List<FallTypeDto>();
            }
        }

        /// <summary>
        /// Saves the other people involved in server.
        /// </summary>
        /// <param name="valvodexOtherPeopleInvolvedInIncidentDto">The valvodex other people involved in incident dto.</param>
        /// <returns>true or false</returns>
        public async Task<bool> SaveOtherPeopleInvolvedInServer(ValvodexOtherPeopleInvolvedInIncidentDto valvodexOtherPeopleInvolvedInIncidentDto)
        {
            try
            {
                // Convert.ToBoolean on the response string accepts "True" or "False" in any case,
                // and gives false for a null string. Any other text throws FormatException, which
                // the catch below turns into false. So false covers both "server refused" and
                // "unreadable reply".
                return Convert.ToBoolean(await ApiWrapper.PostentityToApi($"/api/IncidentManagement/SaveOtherPeopleInvolved", valvodexOtherPeopleInvolvedInIncidentDto));
            }
            catch (Exception ex)
            {
                LoggingManager.Error(ex);
                return false;
            }
        }

        /// <summary>
        /// Gets all people involved details of form.
        /// </summary>
        /// <param name="formId">The form ID.</param>
        /// <param name="homeId">The home ID.</param>
        /// <returns>List of accident form people Involved details </returns>
        public async Task<IncidentFormPeopleInvolvedDetailsDto> GetAllPeopleInvolvedDetailsOfForm(int formId , int homeId)
        {
            try
            {
                // The version value 1.0.0 is fixed in the query, so every client requests the same
                // response shape whatever form version it holds.
                var results = await ApiWrapper.GetResultsFromApiWithAuthorizationUsingGet<IncidentFormPeopleInvolvedDetailsDto>($"api/IncidentManagement/GetPeopleInvolvedDetails?id={formId}&homeId={homeId}&version=1.0.0");
                return results;
            }
            catch (Exception ex)
            {
                LoggingManager.Error(ex);
                // Null on failure; callers must check before reading the people-involved details.
                return null;
            }
        }

        /// <summary>
        /// Saves the serivce user.
        /// </summary>
        /// <param name="serviceUserDto">The service user dto.</param>
        /// <returns>true or false</returns>
        public async Task<bool> SaveSerivceUser(ServiceUserDto serviceUserDto)
        {
            try
            {
                // The same string-to-bool conversion applies here: only a "true" reply in some
                // letter case yields true.
                return Convert.ToBoolean(await ApiWrapper.PostentityToApi("api/IncidentManagement/SaveServiceUser", serviceUserDto));
            }
            catch (Exception ex)
            {
                LoggingManager.Error(ex);
                return false;
            }
        }

        /// <summary>
        /// Gets the valvodex incidnet accident based on form identifier.
        /// </summary>
        /// <param name="formId">The form ID.</param>
        /// <returns> valvodex incident accident</returns>
        public async Task<ValvodexIncidentAccident> GetValvodexIncidnetAccidentBasedOnFormId(int formId)
        {
            try
            {
                var results = await ApiWrapper.GetResultsFromApiWithAuthorizationUsingGet<ValvodexIncidentAccident>($"api/IncidentManagement/GetValvodexIncidentAccident?id={formId}");
                return results;
            }
            catch (Exception ex)
            {
                LoggingManager.Error(ex);
                // Null means either the form could not be loaded or the request failed; the two
                // cases are not told apart.
                return null;
            }
        }

        /// <summary>
        /// Gets the user permissions based on home identifier.
        /// </summary>
        /// <param name="homeId">The home ID.</param>
        /// <returns>List of user permissions</returns>
        public async Task<List<IncidentUserPermissionDto>> GetUserPermissionsBasedOnHomeId(int homeId)
        {
            try
            {
                // Permissions are fetched for one home at a time, so switching homes needs a fresh
                // call.
                var results = await ApiWrapper.GetResultsFromApiWithAuthorizationUsingGet<List<IncidentUserPermissionDto>>($"api/IncidentManagement/GetPermissionsForUser?homeId={homeId}");
                return results;
            }
            catch (Exception ex)
            {
                LoggingManager.Error(ex);
                // Unlike the other list methods, this one returns null on failure, not an empty
                // list. Callers must null-check before enumerating permissions.
                return null;
            }
        }

        /// <summary>
        /// Saves the people involved in form to server.
        /// </summary>
        /// <param name="valvodexPeopleInvolvedInAccidentDto">The valvodex people involved in accident dto.</param>
        /// <returns>String</returns>
        public async Task<string> SavePeopleInvolvedInFormToServer(ValvodexPeopleInvolvedInAccidentDto valvodexPeopleInvolvedInAccidentDto)
        {
            try
            {
                // This returns the raw response text unparsed; null means the request threw. The
                // same holds for the other string-returning save methods below.
                return await ApiWrapper.PostentityToApi("api/IncidentManagement/SaveValvodexIncidentInvolvedPeople", valvodexPeopleInvolvedInAccidentDto);
            }
            catch (Exception ex)
            {
                LoggingManager.Error(ex);
                return null;
            }
        }

        /// <summary>
        /// Gets the accident action details from server.
        /// </summary>
        /// <param name="actionId">The action ID.</param>
        /// <returns>Action Details</returns>
        public async Task<ActionOverviewDto> GetActionDetailsfromServer(int actionId)
        {
            try
            {
                // An action id of 0 or an unknown id is sent as given; the server decides what
                // comes back.
                var result = await ApiWrapper.GetResultsFromApiWithAuthorizationUsingGet<ActionOverviewDto>($"api/Action/GetAction?actionId={actionId}");
                return result;
            }
            catch(Exception ex)
            {
                LoggingManager.Error(ex);
                // An empty DTO rather than null, so a page can bind to it without a null check.
                // Its fields will hold default values.
                return new ActionOverviewDto();
            }
        }

        /// <summary>
        /// Gets the people involved in details from server.
        /// </summary>
        /// <param name="formId">The form ID.</param>
        /// <returns>List of PeopleInvolved people</returns>
        public async Task<List<PeopleInvolvedInModel>> GetPeopleInvolvedfromServer(int formId)
        {
            try
            {
                // Note the endpoint GetAllPeopleInvolvedDetails, which differs from
                // GetPeopleInvolvedDetails above and takes only the form id.
                var results = await ApiWrapper.GetResultsFromApiWithAuthorizationUsingGet<List<PeopleInvolvedInModel>>($"api/IncidentManagement/GetAllPeopleInvolvedDetails?id={formId}");
                return results;
            }
            catch (Exception ex)
            {
                LoggingManager.Error(ex);
                return new List<PeopleInvolvedInModel>();
            }
        }

        /// <summary>
        /// Saves the valvodex people involved in server.
        /// </summary>
        /// <param name="valvodexPeopleInvolvedInAccidentDto">The valvodex people involved in accident dto.</param>
        /// <returns>String</returns>
        public async Task<string> SaveValvodexPeopleInvolvedInServer(ValvodexPeopleInvolvedInAccidentDto valvodexPeopleInvolvedInAccidentDto)
        {
            try
            {
                return await ApiWrapper.PostentityToApi("api/IncidentManagement/SaveValvodexPeopleInvolvedInInjuryIncident", valvodexPeopleInvolvedInAccidentDto);
            }
            catch (Exception ex)
            {
                LoggingManager.Error(ex);
                return null;
            }
        }

        /// <summary>
        /// Saves the body map points to server.
        /// </summary>
        /// <param name="valvodexPeopleInvolvedInAccidentDto">The valvodex people involved in accident dto.</param>
        /// <returns>String</returns>
        public async Task<string> SaveBodyMapPointsToServer(ValvodexPeopleInvolvedInAccidentDto valvodexPeopleInvolvedInAccidentDto)
        {
            try
            {
                // Body-map points, the body-map description and the level of medical attention are
                // each saved by a separate POST of the same DTO type. Each endpoint reads only its
                // own part, so each must be called for its own changes to persist.
                return await ApiWrapper.PostentityToApi("api/IncidentManagement/SaveBodyMapPoints", valvodexPeopleInvolvedInAccidentDto);
            }
            catch (Exception ex)
            {
                LoggingManager.Error(ex);
                return null;
            }
        }

        /// <summary>
        /// Saves the body map description to server.
        /// </summary>
        /// <param name="valvodexPeopleInvolvedInAccidentDto">The valvodex people involved in accident dto.</param>
        /// <returns>String</returns>
        public async Task<string> SaveBodyMapDescriptionToServer(ValvodexPeopleInvolvedInAccidentDto valvodexPeopleInvolvedInAccidentDto)
        {
            try
            {
                return await ApiWrapper.PostentityToApi("api/IncidentManagement/SaveBodyMapDescriptionDetails", valvodexPeopleInvolvedInAccidentDto);
            }
            catch (Exception ex)
            {
                LoggingManager.Error(ex);
                return null;
            }
        }

        /// <summary>
        /// Saves the level of medial attention to server.
        /// </summary>
        /// <param name="valvodexPeopleInvolvedInAccidentDto">The valvodex people involved in accident dto.</param>
        /// <returns>String</returns>
        public async Task<string> SaveLevelOfMedialAttentionToServer(ValvodexPeopleInvolvedInAccidentDto valvodexPeopleInvolvedInAccidentDto)
        {
            try
            {
                return await ApiWrapper.PostentityToApi("api/IncidentManagement/SaveLevelOfMedialAttention", valvodexPeopleInvolvedInAccidentDto);
            }
            catch (Exception ex)
            {
                LoggingManager.Error(ex);
                return null;
            }
        }

        /// <summary>
        /// Gets the medical attentions from server.
        /// </summary>
        /// <param name="formId">The form identifier.</param>
        /// <param name="peopleId">The people identifier.</param>
        /// <returns>List of Medical Attentions</returns>
        public async Task<List<PeopleInvolvedInModel>> GetMedicalAttentionsfromServer(int formId, int peopleId)
        {
            try
            {
                // The form id is sent as incidentAccidentId and the person as peopleId. Keep these
                // parameter names if the signature changes.
                var results = await ApiWrapper.GetResultsFromApiWithAuthorizationUsingGet<List<PeopleInvolvedInModel>>($"api/IncidentManagement/GetMedicalAttentionDetails?incidentAccidentId={formId}&peopleId={peopleId}");
                return results;
            }
            catch (Exception ex)
            {
                LoggingManager.Error(ex);
                // Null on failure even though the return type is a list; callers must null-check.
                return null;
            }

        }

        /// <summary>
        /// Gets the body map points from server.
        /// </summary>
        /// <param name="formId">The FormID.</param>
        /// <param name="peopleInvolvedId">The people involved identifier.</param>
        /// <returns>Body Map Points</returns>
        public async Task<string> GetBodyMapPointsFromServer(int formId, int peopleInvolvedId)
        {
            try
            {
                // The query order is person first (id), then formId. Here id names the person
                // involved, not the form, unlike the other methods where id is the form.
                var results = await ApiWrapper.GetResultsFromApiWithAuthorizationUsingGet<string>($"api/IncidentManagement/GetBodyMapPoints?id={peopleInvolvedId}&formId={formId}");
                return results;
            }
            catch (Exception ex)
            {
                LoggingManager.Error(ex);
                return null;
            }
        }

        /// <summary>
        /// Gets the body map description from server.
        /// </summary>
        /// <param name="formId">The form identifier.</param>
        /// <param name="peopleInvolvedId">The people involved identifier.</param>
        /// <returns>Description</returns>
        public async Task<string> GetBodyMapDescriptionFromServer(int formId, int peopleInvolvedId)
        {
            try
            {
                // This endpoint takes the same two values as GetBodyMapPoints but under the names
                // incidentAccidentId and peopleId.
                var results = await ApiWrapper.GetResultsFromApiWithAuthorizationUsingGet<string>($"api/IncidentManagement/GetBodyMapDescriptionDetails?incidentAccidentId={formId}&peopleId={peopleInvolvedId}");
                return results;
            }
            catch (Exception ex)
            {
                LoggingManager.Error(ex);
                return null;
            }
        }

        /// <summary>
        /// Saves the valvodex supportplan to server.
        /// </summary>
        /// <param name="valvodexSupportPlanDto">The valvodex support plan dto.</param>
        /// <returns>String</returns>
        public async Task<string> SaveValvodexSupportPlantoServer(ValvodexSupportPlanDto valvodexSupportPlanDto)
        {
            try
            {
                return await ApiWrapper.PostentityToApi("api/IncidentManagement/SaveValvodexSupportPlan", valvodexSupportPlanDto);
            }
            catch (Exception ex)
            {
                LoggingManager.Error(ex);
                return null;
            }
        }

        /// <summary>
        /// Gets the valvodex support plan from server.
        /// </summary>
        /// <param name="formId">The form identifier.</param>
        /// <returns>ValvodexSupport Plan</returns>
        public async Task<ValvodexSupportPlanDto> GetValvodexSupportPlanFromServer(int? formId)
        {
            try
            {
                // formId is nullable. When it is null, interpolation writes an empty value, so the
                // query becomes "incidentFormId=" and the server receives no id.
                var results = await ApiWrapper.GetResultsFromApiWithAuthorizationUsingGet<ValvodexSupportPlanDto>($"api/IncidentManagement/GetValvodexSupportPlan?incidentFormId={formId}");
                return results;
            }
            catch (Exception ex)
            {
                LoggingManager.Error(ex);
                return null;
            }
        }

        /// <summary>
        /// Gets the user call popup permissions from server.
        /// </summary>
        /// <param name="formId">The form identifier.</param>
        /// <returns>String</returns>
        public async Task<string> GetUserCallPopuppermissionsFromServer(int? formId)
        {
            try
            {
                // The permissions come back as a plain string; parsing it is left to the caller.
                var results = await ApiWrapper.GetResultsFromApiWithAuthorizationUsingGet<string>($"api/IncidentManagement/GetUserCallPopupPermissions?incidentFormId={formId}");
                return results;
            }
            catch (Exception ex)
            {
                LoggingManager.Error(ex);
                return null;
            }
        }

        /// <summary>
        /// Submits the insident form toserver.
        /// </summary>
        /// <param name="formId">The form identifier.</param>
        /// <param name="formVersion">The form version.</param>
        /// <returns>String</returns>
        public async Task<string> SubmitInsidentFormToserver(int? formId, string formVersion)
        {
            try
            {
                // The form is submitted with a GET. Both values go into the query unencoded, so
                // formVersion must not contain characters such as '&', '#' or spaces. A null
                // formId, as above, sends an empty value.
                var results = await ApiWrapper.GetResultsFromApiWithAuthorizationUsingGet<string>($"api/IncidentManagement/SubmitIncidentForm?incidentFormId={formId}&incidentVersion={formVersion}");
                return results;
            }
            catch (Exception ex)
            {
                LoggingManager.Error(ex);
                // Null means the submit request failed. Callers should not treat null as a
                // successful submission.
                return null;
            }
        }
    }
}
