/*
 * Records one extra report sent for an audit: when it was sent and how many actions it held.
 */
using System;

namespace Evsavik.Dtos
{
    public class AuditAdditionalReports
    {
        public int ActionsNumber { get; set; }
        public virtual AuditV2 Audit { get; set; }
        public int AuditId { get; set; }
        public DateTime DateSent { get; set; }
        public int Id { get; set; }
    }
}
