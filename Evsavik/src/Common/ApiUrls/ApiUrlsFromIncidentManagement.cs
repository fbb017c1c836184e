/*
 * Relative REST paths for incident management. They cover the dashboard list; lookups such as
 * states, periods, reviewers and incident types; the incident form and the people involved; body
 * map points and descriptions; medical attention; support plans; form submission; and per-user
 * permissions. Entries with numbered markers are composite format strings filled by position; the
 * rest are used as written.
 */
namespace Evsavik.Common.ApiUrls
{
    public static class ApiUrlsFromIncidentManagement
    {
        public const string GetIncidentDashboardListFromServerUrl = "api/IncidentManagement/GetValvodexIncidentAccidents";
        /// <summary>
        /// These two entries repeat GetServiceUserHomesUrl and GetServiceusersUrl in
        /// ApiUrlsForAuditApp.
        /// </summary>
        public const string GetUserHomes = "api/Homes/GetUserHomes";
        public const string GetServiceUsers = "api/IncidentManagement/GetServiceUsers";
        public const string GetStates = "api/IncidentManagement/GetStates";
        public const string GetAllReviewers = "api/IncidentManagement/GetAllReviewers";
        public const string GetPeriods = "api/Lookup/GetPeriods";
        public const string GetTypesOfIncident = "api/IncidentManagement/GetTypesOfIncident";
        /// <summary>
        /// incidentVersion fills the only placeholder. SubmitValvodexFormUrl also passes a version,
        /// as its second argument.
        /// </summary>
        public const string BaseDataUrl = "api/IncidentManagement/GetBaseData?incidentVersion={0}";
        public const string GetServiceUsersByHomeIds = "api/IncidentManagement/GetServiceUsersByHome?homeId={0}";
        public const string SaveValvodexIncidentAccidentUrl = "api/IncidentManagement/SaveValvodexIncidentAccident";
        public const string GetIncidentFallTypesUrl = "api/IncidentManagement/GetIncidentFallTypes";
        /// <summary>
        /// Fills id, then homeId, then version. Formatting with 15, 2 and 1 gives
        /// ...GetPeopleInvolvedDetails?id=15&amp;homeId=2&amp;version=1.
        /// </summary>
        public const string GetPeopleInvolvedDetailsUrl = "api/IncidentManagement/GetPeopleInvolvedDetails?id={0}&homeId={1}&version={2}";
        public const string SaveOtherPeopleInvolvedUrl = "/api/IncidentManagement/SaveOtherPeopleInvolved";
        public const string SaveServiceUserUrl = "api/IncidentManagement/SaveServiceUser";
        public const string GetValvodexIncidnetFormDetail = "api/IncidentManagement/GetValvodexIncidentAccident?id={0}";
        public const string GetUserPermissionsForHomeUrl = "api/IncidentManagement/GetPermissionsForUser?homeId={0}";
        public const string SavePeopleInvolvedInTheFormToServerUrl = "api/IncidentManagement/SaveValvodexIncidentInvolvedPeople";
        /// <summary>
        /// Uses the lower-case query name actionId, where the audit copy uses ActionId.
        /// </summary>
        public const string GetActionDetailsUrl = "api/Action/GetAction?actionId={0}";
        public const string GetPeopleInvolvedUrl = "api/IncidentManagement/GetAllPeopleInvolvedDetails?id={0}";
        public const string SaveValvodexPeopleInvolvedUrl = "api/IncidentManagement/SaveValvodexPeopleInvolvedInInjuryIncident";
        public const string SaveBodyMapPointsUrl = "api/IncidentManagement/SaveBodyMapPoints";
        public const string SaveLevelOfMedialAttentionUrl = "api/IncidentManagement/SaveLevelOfMedialAttention";
        public const string SaveBodymapDescriptionUrl = "api/IncidentManagement/SaveBodyMapDescriptionDetails";
        /// <summary>
        /// Takes incidentAccidentId, then peopleId. GetTheBodyMapDescription uses the same order.
        /// </summary>
        public const string GetMedicalAttentionDetailsUrl = "api/IncidentManagement/GetMedicalAttentionDetails?incidentAccidentId={0}&peopleId={1}";
        /// <summary>
        /// Fills id, then formId.
        /// </summary>
        public const string GetBodyMapPointsUrl = "api/IncidentManagement/GetBodyMapPoints?id={0}&formId={1}";
        public const string GetTheBodyMapDescription = "api/IncidentManagement/GetBodyMapDescriptionDetails?incidentAccidentId={0}&peopleId={1}";
        public const string SaveValvodexSupportPlanUrl = "api/IncidentManagement/SaveValvodexSupportPlan";
        public const string GetValvodexSupportPlanUrl = "api/IncidentManagement/GetValvodexSupportPlan?incidentFormId={0}";
        /// <summary>
        /// Fills incidentFormId, then incidentVersion. Formatting with 30 and 2 gives
        /// ...SubmitIncidentForm?incidentFormId=30&amp;incidentVersion=2.
        /// </summary>
        public const string SubmitValvodexFormUrl = "api/IncidentManagement/SubmitIncidentForm?incidentFormId={0}&incidentVersion={1}";
        public const string GetUserCallupPermissionsUrl = "api/IncidentManagement/GetUserCallPopupPermissions?incidentFormId={0}";
    }
}
