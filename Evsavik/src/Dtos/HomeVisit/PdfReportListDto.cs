namespace Evsavik.Dtos.HomeVisit
{
    /// <summary>
    /// One PDF of a home visit report; the first one of a report is the initial report.
    /// </summary>
    public class PdfReportListDto
    {
        public int Id { get; set; }
        public int SMRId { get; set; }
        public bool IsInitialReport { get; set; }
    }
}
