/*
 * Describes one question inside an audit instance, keyed by the string QuestionInstanceGuid. A
 * question can point to a parent question through ParentId and ParentQuestionInstanceGuid, which
 * lets rows nest beneath one another. It also carries status, comment, room and mattress details,
 * role ids, access flags and an answer-scores string.
 */
using System;
using SQLite;

namespace Evsavik.Dal.Entities.Audits
{
    public class QuestionInstanceDetailsEntity
    {
        [PrimaryKey]
        public string QuestionInstanceGuid { get; set; }
        public string AuditInstanceGuid { get; set; }
        public int Id { get; set; }
        public string QuestionInstanceCustomId { get; set; }
        public string AnswerTypeDescription { get; set; }
        public string AnswerType { get; set; }
        public int AuditInstanceId { get; set; }
        public int QuestionTypeId { get; set; }
        public string QuestionHeading { get; set; }
        public string Question { get; set; }
        public bool IsAnswerRequired { get; set; }
        public int QuestionInstanceStatusId { get; set; }
        public string QuestionInstanceStatusDescription { get; set; }
        /// <summary>
        /// The parent is referenced both by int id and by guid. Both are nullable, so a top-level
        /// question can leave them null.
        /// </summary>
        public int? ParentId { get; set; }
        public string ParentQuestionInstanceGuid { get; set; }
        public bool HasComment { get; set; }
        public string QuestionComment { get; set; }
        public int? InfectionControlQuestionTypeId { get; set; }
        public int? SectionId { get; set; }
        public bool? RequiresDateAudited { get; set; }
        /// <summary>
        /// Nullable, so a question that has not been audited yet keeps null here.
        /// </summary>
        public DateTime? AuditedDate { get; set; }
        public string DefinitionOrTerms { get; set; }
        public int? MattressTypeId { get; set; }
        public int? RoomId { get; set; }
        public string RoomNumber { get; set; }
        public string MattressTypeName { get; set; }
        public int? SelectedMattressTypeId { get; set; }
        /// <summary>
        /// Non-nullable, unlike the int? AnswerSetId on the answer entities, so an unset value
        /// reads as 0.
        /// </summary>
        public int AnswerSetId { get; set; }
        public string RoleIds { get; set; }
        public bool IsAccessible { get; set; }
        public bool IsDisabled { get; set; }
        public int? OrderIndex { get; set; }
        public string AnswerScoresString { get; set; }
    }
}
