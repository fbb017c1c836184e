/*
 * Stores a JSON string for an audit and section, keyed by a Guid.
 */
using System;
using SQLite;

namespace Evsavik.Dal.Entities.Audits
{
    public class AuditSectionScoringInfoEntity
    {
        [PrimaryKey]
        public Guid Id { get; set; }
        public int AuditId { get; set; }
        public int SectionId { get; set; }
        public string JsonString { get; set; }
    }
}
