/*
 * Groups three audit overviews by due state: due now, not due and overdue.
 */
using Evsavik.Dtos.Audits;

namespace Evsavik.Models
{
   public class AuditInstanceParamModel
    {
        public AuditInstanceOverviewDto DueNow { get; set; }

        public AuditInstanceOverviewDto NotDue { get; set; }

        public AuditInstanceOverviewDto OverDue { get; set; }
    }
}
