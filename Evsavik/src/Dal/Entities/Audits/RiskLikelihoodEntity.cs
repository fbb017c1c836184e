/*
 * Stores likelihood options keyed by Guid and tied to an audit instance, so one Id can appear in
 * rows with different AuditInstanceGuid values. LikelihoodEntity, by contrast, is keyed by Id.
 */
using SQLite;

namespace Evsavik.Dal.Entities.Audits
{
    public class RiskLikelihoodEntity
    {
        [PrimaryKey]
        public string Guid { get; set; }
        public int Id { get; set; }
        public string Description { get; set; }
        public int Value { get; set; }
        public string LookupKey { get; set; }
        public string AuditInstanceGuid { get; set; }
    }
}
