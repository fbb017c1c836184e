/*
 * One timeline entry of an audit instance, keyed by a text Guid and tied to its instance by
 * AuditinstanceGiud. An entry can refer to an action, comment, risk, state or tab.
 */
using System;
using SQLite;

namespace Evsavik.Dal.Entities.Audits
{
    public class AuditTimelineEntriesEntity
    {
        [PrimaryKey]
        public string Guid { get; set; }
        /// <summary>
        /// AuditinstanceGiud keeps this spelling as its column name, so queries must use the same
        /// spelling.
        /// </summary>
        public string AuditinstanceGiud { get; set; }
        public int Id { get; set; }
        /// <summary>
        /// The action, comment, risk, state and tab ids are nullable, so any of them can be left
        /// NULL on an entry.
        /// </summary>
        public int? ActionId { get; set; }
        public string ActionTitle { get; set; }
        public int? AuditInstanceId { get; set; }
        public int? CommentId { get; set; }
        public string CommentTitle { get; set; }
        public string EntryDescription { get; set; }
        public int EntryId { get; set; }
        public string EntryTypeDescription { get; set; }
        public int EntryTypeId { get; set; }
        public string Impacts { get; set; }
        public int? QuestionInstanceId { get; set; }
        public string RiskCategoryDescription { get; set; }
        public int? RiskCategoryId { get; set; }
        public string RiskDescription { get; set; }
        public string RiskFactorDescription { get; set; }
        public int? RiskId { get; set; }
        public string RiskLikehoodDescription { get; set; }
        public int? RiskLikehoodId { get; set; }
        public int? RiskSeverity { get; set; }
        public string RiskSeverityDescription { get; set; }
        public string RiskTitle { get; set; }
        public int? StateId { get; set; }
        public string StateName { get; set; }
        public int? TabId { get; set; }
        public string TabName { get; set; }
        public string TimeLineComment { get; set; }
        /// <summary>
        /// TimeOfEntry is a non-nullable DateTime and TimeOfEntryString is a separate text column.
        /// Nothing here keeps the two in step.
        /// </summary>
        public DateTime TimeOfEntry { get; set; }
        public int UserId { get; set; }
        public string UserName { get; set; }
        public string TimeOfEntryString { get; set; }
    }
}
