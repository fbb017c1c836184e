/*
 * Stores a raw JSON response per audit, keyed by a Guid rather than by AuditId.
 */
using System;
using SQLite;

namespace Evsavik.Dal.Entities.Audits
{
    public class AuditInitialInfoEntity
    {
        [PrimaryKey]
        public Guid Id { get; set; }
        public int AuditId { get; set; }
        public string JsonStringResponse { get; set; }
    }
}
