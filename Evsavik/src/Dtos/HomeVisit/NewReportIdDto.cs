namespace Evsavik.Dtos.HomeVisit
{
    /// <summary>
    /// Reply of api/ManagerHomeVisitReport/New. No member of it is read.
    /// </summary>
    public class NewReportIdDto
    {
    }
}
