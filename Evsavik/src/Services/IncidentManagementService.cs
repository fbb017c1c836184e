/*
 * Wraps the incident-management routes of the server behind one shared instance. Each getter sends
 * an authorized GET to a relative route and returns the typed list. Each add-or-update call posts
 * the object and reads the saved record's Id back from the JSON reply. ChangeWorkflowState posts
 * the same way but returns the deserialized workflow list instead of an Id. Apart from its route
 * constants the class keeps no state, so its methods can be called in any order.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Evsavik.Common.ApiWrappers;
using Evsavik.Dtos;
using Evsavik.Helpers;
using Newtonsoft.Json;

namespace Evsavik.Services
{
    /// <summary>
    /// Server calls of the accident book: incident/accident forms, admissions to hospital, serious
    /// incidents, their reviewers and workflow. Failures are logged; lists come back as null and
    /// create calls as -1, which the callers treat as "not created".
    /// </summary>
    public class IncidentManagementService
    {
        /// <summary>
        /// The class keeps no mutable state, so one instance serves every caller.
        /// </summary>
        public static readonly IncidentManagementService Instance = new IncidentManagementService();

        #region Urls

        private const string GetIncidentFormsUrl = "api/IncidentManagement/GetIncidentForms";
        private const string AddOrUpdateIncidentFormUrl = "api/IncidentManagement/AddOrUpdateIncidentForm";
        private const string GetAdmissionsToHospitalUrl = "api/IncidentManagement/GetAdmissionsToHospital";
        private const string AddOrUpdateAdmissionToHospitalUrl = "api/IncidentManagement/AddOrUpdateAdmissionToHospital";
        private const string GetSeriousIncidentsUrl = "api/IncidentManagement/GetSeriousIncidents";
        private const string AddOrUpdateSeriousIncidentUrl = "api/IncidentManagement/AddOrUpdateSeriousIncident";
        /// <summary>
        /// Composite format filled by string.Format in GetReviewes; for example, id 7 gives
        /// GetReviewers?id=7 and a negative id is sent as written.
        /// </summary>
        private const string GetReviewersUrl = "api/IncidentManagement/GetReviewers?id={0}";
        /// <summary>
        /// {0} takes the escaped form name and {1} the form id; for example, "Serious Incident"
        /// with id 12 becomes formName=Serious%20Incident&amp;formId=12.
        /// </summary>
        private const string GetWorkflowUrl = "api/IncidentManagement/GetWorkflow?formName={0}&formId={1}";
        private const string ChangeWorkflowStateUrl = "api/IncidentManagement/ChangeWorkflowState";

        #endregion

        #region Incident/Accident forms

        public async Task<List<IncidentAccidentDto>> GetAllIncidents()
        {
            try
            {
                // The await sits inside the try, so a fault raised while the request runs reaches
                // the catch, as well as one raised while starting it.
                return await ApiWrapper.GetResultsFromApiWithAuthorizationUsingGet<List<IncidentAccidentDto>>(GetIncidentFormsUrl);
            }
            catch (Exception ex)
            {
                LoggingManager.Error(ex);
                // Null is distinct from an empty list, which means the server answered with no
                // forms.
                return null;
            }
        }

        /// <summary>
        /// Creates the form, or updates it when it carries an Id, and returns the Id the server
        /// gave back.
        /// </summary>
        public async Task<int> CreateNewIncident(IncidentAccidentDto incidentAccidentDto)
        {
            try
            {
                // The reply is raw body text; null or empty text skips the parsing and falls
                // through to the -1 below.
                var response = await ApiWrapper.PostentityToApi(AddOrUpdateIncidentFormUrl, incidentAccidentDto);
                if (!string.IsNullOrEmpty(response))
                {
                    var result = JsonConvert.DeserializeObject<IncidentAccidentDto>(response);
                    // The reply is read as the saved form, so {"Id":42,...} gives 42; a body of
                    // literal null deserializes to null and also gives -1.
                    return result?.Id ?? -1;
                }
            }
            catch (Exception ex)
            {
                LoggingManager.Error(ex);
            }
            // Reached both after an empty reply and after a logged exception, so -1 does not say
            // which happened.
            return -1;
        }

        #endregion

        #region Admissions to hospital

        public async Task<List<AdmissionToHospital>> GetAdmissionToHospitalIncidents()
        {
            try
            {
                return await ApiWrapper.GetResultsFromApiWithAuthorizationUsingGet<List<AdmissionToHospital>>(GetAdmissionsToHospitalUrl);
            }
            catch (Exception ex)
            {
                LoggingManager.Error(ex);
                return null;
            }
        }

        /// <summary>
        /// Creates the admission, or updates it when it carries an Id, and returns the Id the
        /// server gave back.
        /// </summary>
        public async Task<int> CreateNewAdmission(AdmissionToHospital admissionToHospital)
        {
            try
            {
                // Same post-then-read-Id steps as CreateNewIncident, typed for the admission.
                var response = await ApiWrapper.PostentityToApi(AddOrUpdateAdmissionToHospitalUrl, admissionToHospital);
                if (!string.IsNullOrEmpty(response))
                {
                    var result = JsonConvert.DeserializeObject<AdmissionToHospital>(response);
                    return result?.Id ?? -1;
                }
            }
            catch (Exception ex)
            {
                LoggingManager.Error(ex);
            }
            return -1;
        }

        #endregion

        #region Serious incidents

        public async Task<List<SeriousIncident>> GetSeriousIncidents()
        {
            try
            {
                return await ApiWrapper.GetResultsFromApiWithAuthorizationUsingGet<List<SeriousIncident>>(GetSeriousIncidentsUrl);
            }
            catch (Exception ex)
            {
                LoggingManager.Error(ex);
                return null;
            }
        }

        /// <summary>
        /// Creates the serious incident, or updates it when it carries an Id, and returns the Id
        /// the server gave back.
        /// </summary>
        public async Task<int> CreateNewSeriousIncident(SeriousIncident seriousIncident)
        {
            try
            {
                // Same post-then-read-Id steps as CreateNewIncident, typed for the serious
                // incident.
                var response = await ApiWrapper.PostentityToApi(AddOrUpdateSeriousIncidentUrl, seriousIncident);
                if (!string.IsNullOrEmpty(response))
                {
                    var result = JsonConvert.DeserializeObject<SeriousIncident>(response);
                    return result?.Id ?? -1;
                }
            }
            catch (Exception ex)
            {
                LoggingManager.Error(ex);
            }
            return -1;
        }

        #endregion

        #region Reviewers and workflow

        public async Task<List<Reviewer>> GetReviewes(int id)
        {
            try
            {
                return await ApiWrapper.GetResultsFromApiWithAuthorizationUsingGet<List<Reviewer>>(string.Format(GetReviewersUrl, id));
            }
            catch (Exception ex)
            {
                LoggingManager.Error(ex);
                return null;
            }
        }

        public async Task<List<IncidentManagementWorkflow>> GetWorkFlow(string formName, int formId)
        {
            try
            {
                // Uri.EscapeDataString keeps spaces, '&' and '=' in the form name from breaking
                // the query; it throws on a null form name, which the catch turns into a null
                // result.
                return await ApiWrapper.GetResultsFromApiWithAuthorizationUsingGet<List<IncidentManagementWorkflow>>(string.Format(GetWorkflowUrl, Uri.EscapeDataString(formName), formId));
            }
            catch (Exception ex)
            {
                LoggingManager.Error(ex);
                return null;
            }
        }

        /// <summary>
        /// Posts the new workflow entry and returns the form's workflow as the server holds it
        /// afterwards.
        /// </summary>
        public async Task<List<IncidentManagementWorkflow>> ChangeWorkflowState(IncidentManagementWorkflow incidentManagementWorkflow)
        {
            try
            {
                // Only the single workflow entry is sent; the reply body is parsed as a list of
                // entries, not as the entry itself.
                var response = await ApiWrapper.PostentityToApi(ChangeWorkflowStateUrl, incidentManagementWorkflow);
                if (!string.IsNullOrEmpty(response))
                {
                    return JsonConvert.DeserializeObject<List<IncidentManagementWorkflow>>(response);
                }
            }
            catch (Exception ex)
            {
                LoggingManager.Error(ex);
            }
            // Null covers both an empty reply and a failure, so callers cannot tell them apart.
            return null;
        }

        #endregion
    }
}
