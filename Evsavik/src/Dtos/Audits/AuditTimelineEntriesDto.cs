/*
 * Flat data holder for one timeline entry: the entry's own ids and text, optional action, comment,
 * risk, state and tab fields, and the user and time of the entry. It has no behaviour, and every
 * value comes from whoever builds it. Nullable ids such as ActionId, RiskId and CommentId can be
 * left null, so readers must check HasValue before using them. EntryId, UserId and EntryTypeId are
 * plain ints and read 0 if never set.
 */
using System;

namespace Evsavik.Dtos.Audits
{
    public class AuditTimelineEntriesDto
    {
        public int Id { get; set; }
        public int EntryTypeId { get; set; }
        public string EntryTypeDescription { get; set; }
        public int? AuditInstanceId { get; set; }
        public int? QuestionInstanceId { get; set; }
        public int EntryId { get; set; }
        public string EntryDescription { get; set; }
        public int? ActionId { get; set; }
        public string ActionTitle { get; set; }
        public string CommentTitle { get; set; }
        public int? RiskId { get; set; }
        public string RiskTitle { get; set; }
        public int? RiskLikehoodId { get; set; }
        public int? RiskSeverity { get; set; }
        public int? RiskCategoryId { get; set; }
        public string RiskDescription { get; set; }
        public string RiskFactorDescription { get; set; }
        public string RiskLikehoodDescription { get; set; }
        public string RiskSeverityDescription { get; set; }
        public string RiskCategoryDescription { get; set; }
        public string Impacts { get; set; }
        public int? CommentId { get; set; }
        /// <summary>
        /// A DateTime that is never assigned holds DateTime.MinValue, not null.
        /// </summary>
        public DateTime TimeOfEntry { get; set; }
        public int UserId { get; set; }
        public string UserName { get; set; }
        public string TimeLineComment { get; set; }
        public int? StateId { get; set; }
        public string StateName { get; set; }
        public int? TabId { get; set; }
        public string TabName { get; set; }
    }
}
