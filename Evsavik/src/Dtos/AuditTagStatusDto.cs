/*
 * Describes an audit tag status with a lookup key, a description and a weight.
 */
namespace Evsavik.Dtos
{
    public class AuditTagStatusDto
    {
        public int Id { get; set; }
        public int LookupKey { get; set; }
        public string StatusDescription { get; set; }
        public int Weight { get; set; }
    }
}
