/*
 * Pairs an audit instance id with a single boolean status value.
 */
namespace Evsavik.Dtos.Audits
{
    public class ChangeAuditInstanceStatusDto
    {
        public int InstanceId { get; set; }
        public bool Status { get; set; }
    }
}
