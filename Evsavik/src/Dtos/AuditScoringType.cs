/*
 * Holds one audit scoring option: its name, description, identifier, lookup key and a sort
 * position.
 */
namespace Evsavik.Dtos
{
    public class AuditScoringType
    {
        public string AuditScoringDescription { get; set; }
        public string AuditScoringName { get; set; }
        public int Id { get; set; }
        public int LookupKey { get; set; }
        public int OrderNumber { get; set; }
    }
}
