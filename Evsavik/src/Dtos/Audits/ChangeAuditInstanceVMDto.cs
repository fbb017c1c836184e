/*
 * Pairs an audit instance id with an outcome status id.
 */
namespace Evsavik.Dtos.Audits
{
    public class ChangeAuditInstanceVMDto
    {
        public int AuditInstanceId { get; set; }

        public int AuditOutcomeStatusId { get; set; }
    }
}
