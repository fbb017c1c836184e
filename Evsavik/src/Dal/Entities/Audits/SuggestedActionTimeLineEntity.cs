/*
 * Logs a change to a suggested action by holding its old and new title and description. Each row
 * is keyed by a string guid and linked to the audit instance, question instance and action by both
 * int ids and guids.
 */
using System;
using SQLite;

namespace Evsavik.Dal.Entities.Audits
{
    public class SuggestedActionTimeLineEntity
    {
        [PrimaryKey]
        public string SuggedtActionTimeLineGuid { get; set; }
        public int? AuditInstanceId { get; set; }
        public int? QuestionInstanceId { get; set; }
        public string OldTitle { get; set; }
        public string OldDescription { get; set; }
        public int? ActionId { get; set; }
        public string NewTitle { get; set; }
        public string NewDescription { get; set; }
        public int? SuggestedActionType { get; set; }
        /// <summary>
        /// Active flag, which starts false on a new object.
        /// </summary>
        public bool IsActive { get; set; }
        public int? CreatedByEmployeeId { get; set; }
        public DateTime? CreatedOn { get; set; }
        public string AuditInstanceGuid { get; set; }
        public string QuestionInstanceGuid { get; set; }
        public string ActionGuild { get; set; }
    }
}
