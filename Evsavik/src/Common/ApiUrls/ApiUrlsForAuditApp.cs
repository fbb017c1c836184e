/*
 * Holds the relative REST paths that the audit side of the app calls, grouped by feature: audits
 * and their instances, actions, residents and employees, risks, rooms and mattresses, offline
 * sync, configuration, and mock inspections under api/NewAudit. None of them carries a host, so
 * each one forms a full address only after it is joined to a base address. Paths that contain {0},
 * {1} or {2} markers are composite format strings, for example for string.Format, and their
 * markers are filled by position. The rest are used as written. Most entries are compile-time
 * constants, and the last few are static fields.
 */
namespace Evsavik.Common.ApiUrls
{
    /// <summary>
    /// Static class: its members are reached as ApiUrlsForAuditApp.Name, and it cannot be
    /// instantiated.
    /// </summary>
    public static class ApiUrlsForAuditApp
    {
        /// <summary>
        /// HomeId fills {0} and IncludeCompleted fills {1}. Formatting with 3 and true gives
        /// api/Action/GetAllActions?HomeId=3&amp;IncludeCompleted=True, because a bool formats as
        /// True or False.
        /// </summary>
        public const string GetAuditInstanceActionsUrl = "api/Action/GetAllActions?HomeId={0}&IncludeCompleted={1}";
        public const string GetGenericAuditsByHomeIdUrl = "api/GenericAudit/GetConductAuditsOverview?homeId={0}";
        public const string GetInstanceQuestionsUrl = "api/GenericAudit/GetAuditInstanceDetails?auditInstanceId={0}";
        /// <summary>
        /// Takes homeId first and auditTypeId second, like GetInstancesHistory below, but it calls
        /// a different controller and spells the query name HomeId with a capital H.
        /// </summary>
        public const string GetInstancesForAuditAndHomeUrl = "api/AuditInstance/GetAuditInstancesForType?HomeId={0}&auditTypeId={1}";
        public const string GetInstancesHistory = "api/GenericAudit/GetAuditInstances?homeId={0}&auditTypeId={1}";

        public const string GetResidentsForAuditUrl = "api/GenericAudit/GetResidentsForHome?homeId={0}";
        public const string GetResidentTypesUrl = "api/GenericAudit/GetResidentTypes";
        public const string GetEmployeesUrl = "api/GenericAudit/GetEmployeesByHome?homeId={0}";
        public const string UpdateAuditorUrl = "api/GenericAudit/UpdateAuditInstance";
        public const string GetTokenUrl = "token";
        public const string GetOutcomesUrl = "api/GenericAudit/GetAuditOutcomeStatuses";
        public const string GetUserHomesUrl = "api/GenericAudit/GetUserHomes";
        public const string SaveOutcomeUrl = "api/GenericAudit/UpdateAuditOutcome";
        public const string LoginUrl = "api/account/login";
        /// <summary>
        /// Same string as GetRelatedAccidentsUrl in ApiUrlsForHomeVisit. The two are separate
        /// constants, so editing one leaves the other unchanged.
        /// </summary>
        public const string GetSelectedAuditRelatedAccidents = "api/AccidentActions/GetRelatedAccidents?actionId={0}";
        /// <summary>
        /// Same string as GetActionTimeLineUrl in ApiUrlsForHomeVisit.
        /// </summary>
        public const string GetTimeLineForAction = "api/ActionTimeline/GetActionTimeline?actionId={0}";
        public const string SaveResidentToAuditInstanceUrl = "api/GenericAudit/SaveResidentToAuditInstance";
        public const string AddNewResidentToAuditInstanceUrl = "api/GenericAudit/AddNewResidentToAuditInstance";
        public const string AssignEmployeeToAuditUrl = "api/GenericAudit/AssignEmployeeToAuditInstance";
        public const string AssignDateToAuditUrl = "api/GenericAudit/AssignDateToAuditInstance";
        public const string CreateEmployeeUrl = "api/GenericAudit/CreateEmployee";
        public const string DiscardAuditUrl = "api/GenericAudit/DiscardAuditInstance";
        /// <summary>
        /// instanceId fills {0} and submitOnlyRelatedActions fills {1}. Formatting with 7 and false
        /// gives api/GenericAudit/SendEmail?instanceId=7&amp;submitOnlyRelatedActions=False.
        /// </summary>
        public const string SendMail = "api/GenericAudit/SendEmail?instanceId={0}&submitOnlyRelatedActions={1}";
        public const string GetAuditInstanceActionQuestions = "api/GenericAudit/GetAuditInstanceActionQuestions?auditInstanceId={0}";
        /// <summary>
        /// The query name is ActionId here but actionId in the incident management copy. Both point
        /// at api/Action/GetAction.
        /// </summary>
        public const string GetActionDetailsUrl = "api/Action/GetAction?ActionId={0}";
        public const string SaveAnswerUrl = "api/GenericAudit/SaveAnswer";
        /// <summary>
        /// Same string as ArchiveAction in ApiUrlsForHomeVisit; {1} fills isActive.
        /// </summary>
        public const string DeleteActionUrl = "api/Action/DiscardAction?actionId={0}&isActive={1}";
        public const string CreateNewAuditInstanceUrl = "api/GenericAudit/CreateNewAuditInstance";
        public const string CreateNewAuditInstanceFromMobileUrl = "api/GenericAudit/CreateNewAuditInstanceForMobile";
        /// <summary>
        /// download=false is fixed in the string, so only instanceId ({0}) and onlyRelatedActions
        /// ({1}) vary between calls.
        /// </summary>
        public const string GetAuditPdfReportUrl = "api/GenericAudit/GetPdf?instanceId={0}&download=false&onlyRelatedActions={1}";
        /// <summary>
        /// Same path as GetAllFiltersUrl in ApiUrlsForHomeVisit.
        /// </summary>
        public const string GelAllFilters = "api/Action/GetAllFiltered";
        public const string GetActionCommentsUrl = "api/ActionComment/GetActionComments?actionId={0}";
        public const string GetAuditSummaryUrl = "api/GenericAudit/GetAuditSummaryDetails?auditInstanceId={0}";
        public const string GetLevelOfHazards = "api/GenericAudit/GetLevelOfHazard";
        public const string GetAuditRiskAuditsUrl = "api/GenericAudit/GetRiskCategories";
        public const string GetLikelyHoodUrl = "api/GenericAudit/GetRiskLikelihood";
        public const string GetRiskImpactsUrl = "api/GenericAudit/GetRiskImpacts";
        public const string SaveOverAllCommentUrl = "api/GenericAudit/CreateInstanceComment";
        public const string SaveriskdetailsUrl = "api/GenericAudit/InsertRisk";
        public const string GetselectedKloesForPreviousActions = "api/Action/GetSectionKloesForExistingAction?id={0}";
        /// <summary>
        /// Takes homeId, then auditTypeId. That is the same order as IsUserCanConductAuditUrl and
        /// the instance lookups above.
        /// </summary>
        public const string GetActionsBasedOnAuditTypeIdUrl = "api/GenericAudit/GetActionsByAuditTypeIds?homeId={0}&auditTypeId={1}";
        public const string GetSelectedQuestionAttachmentsUrl = "api/GenericAudit/GetQuestionInstanceFiles?questionInstanceId={0}";
        public const string UploadFileForSelectedQuestionUrl = "api/GenericAudit/UploadQuestionInstanceFileForMobile";
        public const string DeleteSelectedFileForSelectedQuestionUrl = "api/GenericAudit/RemoveQuestionInstanceFile?fileId={0}";
        public const string IsUserCanConductAuditUrl = "api/GenericAudit/IsUserCanConductAudit?homeId={0}&auditTypeId={1}";
        public const string GetRoomDetailsFoeHomeWithStatusUrl = "api/GenericAudit/GetRoomDetailsForHomeWithStatus?homeId={0}";
        public const string GetMattressTypes = "api/GenericAudit/GetMattressTypes";
        public const string DeleteRoomUrl = "api/GenericAudit/DeleteRoom?roomId={0}";
        /// <summary>
        /// Fills homeId, then roomId. FetchPreExistingAuditInstances on the next line uses the same
        /// order, so one pair of arguments fits both.
        /// </summary>
        public const string GetViewMattressAuditTypehistory = "api/GenericAudit/ViewMattressAuditTypeHistory?homeId={0}&roomId={1}";
        public const string FetchPreExistingAuditInstances = "api/GenericAudit/FetchPreExistingAuditInstance?homeId={0}&roomId={1}";
        public const string AddRoomUrl = "api/GenericAudit/AddRoom";

        /// <summary>
        /// Paths for pushing records created on the device while offline. The matching resident and
        /// employee sync paths sit further down.
        /// </summary>
        public const string SyncAuditInstanceCreatedInLocal = "api/GenericAudit/OfflineSyncAuditInstance";
        public const string SyncQuestionInstanceCreatedInLocal = "api/GenericAudit/OfflineSyncQuestionInstance";

        public const string GetAllSections = "api/GenericAudit/GetAuditSections";
        public const string GetActionFiltersForNonAuditActionsUrl = "api/Action/GetAllFilteredForActions?homeId={0}";
        public const string GetActionFiltersForAuditActionsUrl = "api/GenericAudit/GetAllAuditActionFilters?homeId={0}";
        public const string GetUserRolesUrl = "api/Employee/GetUserRoles?homeId={0}";
        public const string SyncResidentUrl = "api/GenericAudit/OfflineSyncResident";
        public const string SyncEmployeeUrl = "api/GenericAudit/OfflineSyncEmployee";
        public const string GetHomeRelatedDetailsFromServer = "api/GenericAudit/GetHomeRelatedDetailsFromServer";
        /// <summary>
        /// Takes homeId in {0}, unlike GetHomeRelatedDetailsFromServer above, which has no
        /// placeholder.
        /// </summary>
        public const string GetAuditRelatedDetailsFromServer = "api/GenericAudit/GetAuditRelatedDetailsFromServer?homeId={0}";
        public const string GetEmployeeGrades = "/api/Employee/GetAllGrades";
      

        public const string GetAllRequiredActionFilters = "api/Action/GetAllRequiredActionFiltered";
        public const string GetActionCategoriesForMobileUrl = "api/GenericAudit/GetAllActionCategoriesForMobile";

        public const string GetEmployeesByHomeIdForMobileUrl = "api/GenericAudit/GetEmployeesByHomeIdForMobile?homeId={0}";

        public const string GetActionKloeForMobileUrl = "api/GenericAudit/GetActionKloeForMobile";
        public const string GetActionPrioritiesForMobileUrl = "api/GenericAudit/GetActionPrioritiesForMobile";
        public const string GetAllActionStatusesForMobileUrl = "api/GenericAudit/GetAllActionStatusesForMobile";
        /// <summary>
        /// userId fills the only placeholder, so the result depends on the user rather than on a
        /// home.
        /// </summary>
        public const string GetAllUserActionLevelsForMobileUrl = "api/GenericAudit/GetAllUserActionLevelsForMobile?userId={0}";
        public const string GetAssignedFeaturesUrl = "api/Feature/GetAssignedFeatures";
        public const string GetManditaryFieldUrl = "api/MandatoryFieldsConfiguration/GetPermittedMandatoryFields";
        public const string GetUserPermittedFeatures = "api/UserManagement/GetUserPermittedFeatures";

        public const string GetAuditFoldersUrl = "api/GenericAudit/GetAuditFolders";
        public const string GetAuditSectionFoldersFromServer = "api/GenericAudit/GetAuditSectionFolders?auditTypeId={0}";
        public const string SaveSuggestedActionTimeLineToServer = "api/GenericAudit/SaveSuggestedActionTimeline";
        public const string GetConfiguredSoftlabels = "api/Employee/GetConfiguredSoftlabels";
        /// <summary>
        /// The string ends at keys= with no placeholder, so the key list has to be appended to the
        /// string rather than formatted into it.
        /// </summary>
        public const string GetAppConfigKeysAndValuesUrl = "api/ConfigureKeys/GetConfigKeys?keys=";
        public const string GetAppConfigKeyValue = "api/ConfigureKeys/GetConfigKey?key={0}";
        /// <summary>
        /// fileName fills {0} and questionInstanceId fills {1}. The format call inserts the file
        /// name exactly as given, without URL encoding.
        /// </summary>
        public const string GetAttachmentUrlFromServer = "api/GenericAudit/DownloadAttachment?fileName={0}&questionInstanceId={1}";
        /// <summary>
        /// HomeId comes before RoleId. The ForMobile variant on the next line keeps the same order
        /// but calls a separate endpoint.
        /// </summary>
        public const string GetGenericAuditsByHomeAndRoleIdUrl = "api/GenericAudit/GetMyAuditSchedules?HomeId={0}&RoleId={1}";
        public const string GetGenericAuditsForMobileByHomeAndRoleIdUrl = "api/GenericAudit/GetMyAuditSchedulesForMobile?HomeId={0}&RoleId={1}";
        /// <summary>
        /// These two entries repeat GetServiceUsers and GetUserHomes in
        /// ApiUrlsFromIncidentManagement character for character.
        /// </summary>
        public const string GetServiceusersUrl = "api/IncidentManagement/GetServiceUsers";
        public const string GetServiceUserHomesUrl = "api/Homes/GetUserHomes";
        public const string GetDefaultAuditConfiguration = "api/GenericAudit/GetAuditFilterConfiguration";
        public const string GetAuditHomesAndCountsApiUrl = "api/GenericAudit/GetUserHomesForMobile";


        /// <summary>
        /// employeeId is fixed at 0 in the string, so only the email address varies.
        /// </summary>
        public const string CheckEmailExistsApiUrl = "api/Employee/UserEmailExist?email={0}&employeeId=0";

        /// <summary>
        /// Same action as GetUserHomes elsewhere, but with homes in lower case and a flag in {0}.
        /// Formatting with true gives api/homes/GetUserHomes?includeHeadOffices=True.
        /// </summary>
        public const string GetUserHomesForMockInspectionUrl = "api/homes/GetUserHomes?includeHeadOffices={0}";
        public const string GetMockInspectionHomeAuditsUrl = "api/NewAudit/GetHomeAudits?id={0}";
        /// <summary>
        /// AuditId fills {0} and SectionId fills {1}. GetSectionInfoForAuditUrl and
        /// GetTagsForAuditUrl below use the same order.
        /// </summary>
        public const string GetPromptsForSectionUrl = "api/NewAudit/GetPromptsForSection?AuditId={0}&SectionId={1}";
        public const string GetSectionInfoForAuditUrl = "api/NewAudit/GetSectionInfoForAudit?auditId={0}&sectionId={1}";
        public const string GetInitialDataUrl = "api/NewAudit/GetInitialData?auditId={0}";
        public const string GetTagsForAuditUrl = "api/NewAudit/GetTagsForAudit?auditId={0}&sectionId={1}";
        /// <summary>
        /// Fills tagId, then newStatus.
        /// </summary>
        public const string UpdateKloeWizardQuestionInServer = "api/NewAudit/UpdateTag?tagId={0}&newStatus={1}";
        /// <summary>
        /// Three placeholders in order: auditScoringType, auditType, homeId. Formatting with 1, 2
        /// and 40 gives ...CreateNewAuditForHome?auditScoringType=1&amp;auditType=2&amp;homeId=40.
        /// </summary>
        public const string CreateNewMockInspectionInServer = "api/NewAudit/CreateNewAuditForHome?auditScoringType={0}&auditType={1}&homeId={2}";
        public const string NewActionTimelineUrl = "api/ActionTimeline/NewActionTimeline";
        public const string SyncMobileUpdatedMockInspectionToServer = "api/NewAudit/SyncMobileUpdatedMockInspectionToServer";
        public const string SyncNewlyCreatedMockInspectionFromMobileToserver = "api/NewAudit/SyncNewlyCreatedMockInspectionFromMobileToserver";
        public const string UpdateSectionInstance = "api/GenericAudit/UpdateSectionInstance";
        /// <summary>
        /// Unlike the entries above, these are static fields, not const. They are read at run time
        /// and can be reassigned, and they cannot appear where C# needs a constant, such as in a
        /// switch case or an attribute argument.
        /// </summary>
        public static string AssignMatressTypeToRoomUrl = "api/GenericAudit/AssignMattressTypeToRoom?roomId={0}&mattressTypeId={1}";
        public static string UpdateRoomsUrl = "api/GenericAudit/UpdateRoom";

        /// <summary>
        /// Id fills {0}, and the query name starts with a capital letter.
        /// </summary>
        public static string GetAuditTypeQuestionsListForLocal = "api/GenericAudit/GetAuditType?Id={0}";
        public static string GetAnswersSetUrl = "api/GenericAudit/GetAnswerTypes";
        public static string GetGenericAnswersUrl = "api/GenericAudit/GetGenericAnswers";
    }
}
