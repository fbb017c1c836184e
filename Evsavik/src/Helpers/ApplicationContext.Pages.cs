using Evsavik.ViewModel.Audit;
using Evsavik.ViewModel.GenericAudits;
using Evsavik.ViewModel.HomeVisit;
using Evsavik.Views.Audit;
using Evsavik.Views.GenericAudits;

namespace Evsavik.Helpers
{
    /// <summary>
    /// The pages and view models that other pages, controls and services reach through
    /// ApplicationContext: each sets itself here when it is built.
    /// </summary>
    public static partial class ApplicationContext
    {
        #region Pages

        public static ActionDetailsView ActionDetailsView { get; set; }

        public static Views.Audit.AddNewEmployeeView AddNewEmployeeView { get; set; }

        public static AuditEmployeesView AuditEmployeesView { get; set; }

        public static AuditQuestionsView AuditQuestionsView { get; set; }

        public static CustomTabbedPageView CustomTabbedPageView { get; set; }

        public static EmployeeListView EmployeeListView { get; set; }

        public static TaskDetailsView CurrentTaskDetailPage { get; set; }

        #endregion

        #region View models

        public static ActionsTabbedViewModel ActionTabbedViewModel { get; set; }

        public static AddNewEmployeeViewModel AddNewEmployeeViewModel { get; set; }

        public static AuditActionsViewModel AuditActionsViewModel { get; set; }

        public static AuditResidentsViewModel AuditResidentsViewModel { get; set; }

        public static AuditSummaryViewModel AuditSummaryViewModel { get; set; }

        public static GenericAuditViewModel GenericAuditViewModelViewModel { get; set; }

        public static HomeVisitDashboardViewModel HomeVisitDashboardViewModel { get; set; }

        public static MatressInformationViewModel MatressInformationViewModel { get; set; }

        public static MyTasksViewModel MyTasksViewModel { get; set; }

        public static QuestionDetailWithSectionsViewModel QuestionDetailWithSectionsViewModel { get; set; }

        public static RequiredActionsViewModel RequiredActionsViewModel { get; set; }

        #endregion
    }
}
