/*
 * Relative REST paths for manager home visit reports and their actions: creating, deleting,
 * emailing and offline-syncing reports; PDF previews and report lists; and action comments,
 * timelines, filters and updates. Entries with numbered markers are composite format strings
 * filled by position; the others are used as written.
 */
namespace Evsavik.Common.ApiUrls
{
    public static class ApiUrlsForHomeVisit
    {
        public const string AddCommentUrl = "api/ActionComment/NewActionComment";
        /// <summary>
        /// Same string as DeleteActionUrl in ApiUrlsForAuditApp. actionId fills {0} and isActive
        /// fills {1}.
        /// </summary>
        public const string ArchiveAction = "api/Action/DiscardAction?actionId={0}&isActive={1}";
        public const string ArchiveFunction = "api/Action/ArchiveFunction";
        public const string CreateNewActionsUrl = "api/Action/CreateNewAction";
        public const string CreateNewReportUrl = "api/ManagerHomeVisitReport/New";
        public const string DeleteReportUrl = "api/ManagerHomeVisitReport/Delete?id={0}";
        public const string GeneratePdfLinkUrl = "api/ManagerHomeVisitReport/CreateAdditionalReport?SMRId={0}";
        /// <summary>
        /// These two paths repeat GetActionCommentsUrl and GetTimeLineForAction in
        /// ApiUrlsForAuditApp. Each copy changes independently.
        /// </summary>
        public const string GetActionCommentsUrl = "api/ActionComment/GetActionComments?actionId={0}";
        public const string GetActionTimeLineUrl = "api/ActionTimeline/GetActionTimeline?actionId={0}";
        public const string GetAllActionsUrl = "api/ActionPlan/GetFilters";
        /// <summary>
        /// Same path as GelAllFilters in ApiUrlsForAuditApp.
        /// </summary>
        public const string GetAllFiltersUrl = "api/Action/GetAllFiltered";
        public const string GetAllHomeRatingsUrl = "api/HomeRatingReport?GetAllRatings";
        public const string GetFilteredActionOverviewPlanUrl = "api/ActionPlan/GetFilteredActionOverviewPlan";
        public const string GetPdfReportsListUrl = "api/ManagerHomeVisitReport/GetSMRPDFReportList?SMRId={0}";
        public const string GetRelatedAccidentsUrl = "api/AccidentActions/GetRelatedAccidents?actionId={0}";
        public const string GetReportDetailsUrl = "api/ManagerHomeVisitReport/ManagerHomeVisitReportInfo?managerHomeVisitReportID={0}";
        /// <summary>
        /// Fills SMRId, then reportId, then actionsForReportOnly. Formatting with 4, 9 and true
        /// gives ...GeneratePDFPreviewById?SMRId=4&amp;reportId=9&amp;actionsForReportOnly=True.
        /// </summary>
        public const string GetReportPdfViewUrl = "api/ManagerHomeVisitReport/GeneratePDFPreviewById?SMRId={0}&reportId={1}&actionsForReportOnly={2}";
        public const string GetSectionKloesUrl = "api/Action/GetSectionKloes";
        public const string GetTotalActionsUrl = "api/ManagerHomeVisitReport/GetInitActionCount?SMRId={0}";
        public const string HomeVisitInfoUrl = "api/ManagerHomeReportDialogFields/Info";
        public const string HomeVisitReportsUrl = "api/ManagerHomeVisitReport/GetManagerReportByHomeId?homeID={0}";
        /// <summary>
        /// homeID fills {0} and reportId fills {1}.
        /// </summary>
        public const string SendAutomatedEmailUrl = "api/ManagerHomeVisitReport/SendEmail?homeID={0}&reportId={1}";
        public const string UpdateAction = "api/Action/UpdateAction";
        /// <summary>
        /// Sync paths for reports and actions created on the device while offline.
        /// </summary>
        public const string SyncReportUrl = "api/ManagerHomeVisitReport/OfflineSyncHomeVisitReportFromMobile";
        public const string SyncActionsUrl = "api/ManagerHomeVisitReport/OfflineSyncHomeVisitActionFromMobile";
        public const string UpdateInprogressFormUrl = "";
    }
}
