/*
 * Stores one JSON response for an audit, section and home, keyed by a Guid rather than by those
 * ids.
 */
using System;
using SQLite;

namespace Evsavik.Dal.Entities.Audits
{
    public class AuditKLOEStatusOverviewEntity
    {
        [PrimaryKey]
        public Guid Id { get; set; }
        public int AuditId { get; set; }
        public int SectionId { get; set; }
        public int HomeId { get; set; }
        public string JsonResponseString { get; set; }
    }
}
