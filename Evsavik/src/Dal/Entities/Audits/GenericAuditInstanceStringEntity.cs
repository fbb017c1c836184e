/*
 * Stores one string per audit instance, keyed by a System.Guid rather than the string guids that
 * the other entities here use.
 */
using System;
using SQLite;

namespace Evsavik.Dal.Entities.Audits
{

    public class GenericAuditInstanceStringEntity
    {
        [PrimaryKey]
        public Guid AuditInstanceGuid { get; set; }
        public int AuditInstanceId { get; set; }
        public string GenericAuditString { get; set; }
    }
}
