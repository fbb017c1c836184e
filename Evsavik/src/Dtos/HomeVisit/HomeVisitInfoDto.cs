using Evsavik.Dtos;
using System.Collections.Generic;

namespace Evsavik.Dtos.HomeVisit
{
    /// <summary>
    /// Reply of api/ManagerHomeReportDialogFields/Info; homes_list keeps the JSON key.
    /// </summary>
    public class HomeVisitInfoDto
    {
        public List<HomeListItem> homes_list { get; set; }
    }
}
