/*
 * Pairs one audit instance id with one resident id.
 */
namespace Evsavik.Dtos.Audits
{
    public class SaveAuditInstanceResidentDto
    {
        public int AuditInstanceId { get; set; }
        public int ResidentId { get; set; }
    }
}
