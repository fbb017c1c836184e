/*
 * Wraps a ManagerHomeVisitReportInfoDto with display strings for one home visit report row:
 * managers, home, dates, status, rating and an arrow image.
 */
using Evsavik.Dtos.HomeVisit;


namespace Evsavik.Models.HomeVisit
{
    public class ReportInfoModel
    {
        public string AreaManager { get; set; }
        public string EmailSentDate { get; set; }
        public string HomeManager { get; set; }
        public string HomeName { get; set; }
        public string ReportDate { get; set; }
        public ManagerHomeVisitReportInfoDto ReportInfo { get; set; }
        public string RightArrow { get; set; }
        public string Status { get; set; }
        public string VisitRating { get; set; }
    }
}
