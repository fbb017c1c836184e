/*
 * Records one change to a suggested action: the old and new title and description, who made the
 * change and when, and the audit instance, question instance and action it belongs to. The audit
 * instance and question instance are each identified by a numeric id and a guid string.
 */
using System;

namespace Evsavik.Dtos.Audits
{
    public class SuggestedActionTimeLineDto
    {
        public int? AuditInstanceId { get; set; }
        public int? QuestionInstanceId { get; set; }
        public string OldTitle { get; set; }
        public string OldDescription { get; set; }
        public int? ActionId { get; set; }
        public string NewTitle { get; set; }
        public string NewDescription { get; set; }
        public int? SuggestedActionType { get; set; }       
        public bool IsActive { get; set; }
        public int? CreatedByEmployeeId { get; set; }
        public DateTime? CreatedOn { get; set; }
        public string AuditInstanceGuid { get; set; }
        public string QuestionInstanceGuid { get; set; }
        public string ActionGuild { get; set; }
    }
}
