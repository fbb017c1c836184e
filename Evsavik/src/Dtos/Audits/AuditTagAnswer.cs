/*
 * Plain data holder: an answer string, a positive flag and two ids.
 */
namespace Evsavik.Dtos.Audits
{
    public class AuditTagAnswer
    {
        public int Id { get; set; }
        public string AuditAnswer { get; set; }
        public bool IsPositive { get; set; }
        public int ParentId { get; set; }
    }
}
