/*
 * Bundles a new audit instance's id with its overview and details objects, both null until
 * assigned.
 */
namespace Evsavik.Dtos.Audits
{
    public class CreateNewAuditInstanceDetailsDto
    {
        public int NewAuditInstanceId { get; set; }

        public AuditInstanceOverviewDto AuditInsatnceOverViewDetails { get; set; }

        public AuditInstanceDetailsDto AuditInstanceDetails { get; set; }
    }
}
