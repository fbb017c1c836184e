/*
 * Question definition keyed by the text QuestionGuid and linked to a section, a parent question,
 * an answer set and an audit type.
 */
using SQLite;

namespace Evsavik.Dal.Entities.Audits
{
    public class AuditQuestionsEntity
    {
        [PrimaryKey]
        public string QuestionGuid { get; set; }
        public int Id { get; set; }
        /// <summary>
        /// QId is text, separate from the numeric Id and QuestionId.
        /// </summary>
        public string QId { get; set; }
        public string QuestionHeading { get; set; }
        public string Description { get; set; }
        public string DefinitionOrTerms { get; set; }
        public int? MattressTypeId { get; set; }
        public int? SectionId { get; set; }
        public int? ParentId { get; set; }
        public bool IsLibraryQuestion { get; set; }
        public int KloeId { get; set; }
        /// <summary>
        /// HasComment is a nullable bool, so it may be NULL as well as true or false.
        /// </summary>
        public bool? HasComment { get; set; }
        public int GenericAuditTypeId { get; set; }
        public int? AnswerSetId { get; set; }
        public bool IsAnswerRequired { get; set; }
        public string RoleIds { get; set; }
        public int HomeId { get; set; }
        public int? OrderIndex { get; set; }
        /// <summary>
        /// Options, RoleIds and AnswerScoreString are plain text, so any structure inside them is
        /// handled by the code that reads and writes them.
        /// </summary>
        public string Options { get; set; }
        public string AnswerScoreString { get; set; }
        public int AuditTypeId { get; set; }
        public int QuestionId { get; set; }
    }
}
