/*
 * Carries the resident, the employee and the audit month, date and date range for saving one audit
 * instance.
 */
using System;

namespace Evsavik.Dtos
{
    public class SaveAuditInstanceDto
    {
        public int AuditInstanceId { get; set; }
        public int ResidentId { get; set; }
        public int EmployeeId { get; set; }
        public bool? IsNewEmployee { get; set; }
        /// <summary>
        /// AuditMonth is free text kept beside the DateTime fields, and nothing ties it to
        /// AuditDate.
        /// </summary>
        public string AuditMonth { get; set; }
        public DateTime? AuditDate { get; set; }

        public DateTime? AuditFromDate { get; set; }

        public DateTime? AuditToDate { get; set; }
    }
}
