/*
 * Records one inspection date for an audit, by audit id and audit object.
 */
using System;

namespace Evsavik.Dtos
{
    public class AuditInspectionDate
    {
        public AuditV2 Audit { get; set; }
        public int AuditId { get; set; }
        public int Id { get; set; }
        public DateTime InspectionDate { get; set; }
    }
}
