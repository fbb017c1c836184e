/*
 * Home summary row whose audit totals are strings, so any numeric parsing or formatting is done by
 * the code that fills or reads them.
 */
namespace Evsavik.Dtos
{
    public class HomeListItem
    {
        public int Id { get; set; }
        public bool IsActive { get; set; }
        public string Name { get; set; }
        public string OverDueAuditsTotalCount { get; set; }
        public string NotStartedAuditsTotalCount { get; set; }
        public string InProgressAuditsTotalCount { get; set; }
        public string CompltedAuditsTotalCount { get; set; }
    }
}
