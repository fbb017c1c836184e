/*
 * Answer-set row that mixes lookup fields with one recorded answer (QuestionId, Response,
 * Feedback) and its audit, home and instance context.
 */
using System;
using SQLite;

namespace Evsavik.Dal.Entities.Audits
{
    public class AnswerSetEntity
    {
        /// <summary>
        /// Id carries no [PrimaryKey] attribute here, unlike most entities in this folder.
        /// </summary>
        public int Id { get; set; }
        public string Description { get; set; }
        public bool IsActive { get; set; }
        public int AnswerTypeId { get; set; }
        public string LookupKey { get; set; }
        public Guid InstanceId { get; set; }
        public int HomeId { get; set; }
        public Guid AnswerSetId { get; set; }
        public Guid AuditTypeId { get; set; }
        public int CreatedBy { get; set; }
        public bool IsCompleted { get; set; }
        /// <summary>
        /// AnswerRecords is plain text, so any structure inside it is set by the code that writes
        /// it.
        /// </summary>
        public string AnswerRecords { get; set; }
        public DateTime CreatedOn { get; set; }
        public int QuestionId { get; set; }
        public string Response { get; set; }
        public string Feedback { get; set; }
    }
}
