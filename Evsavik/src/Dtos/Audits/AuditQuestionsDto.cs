using System.Collections.Generic;

namespace Evsavik.Dtos.Audits
{
    /// <summary>
    /// One question of an audit type, with its dropdown options and answer scores.
    /// </summary>
    public class AuditQuestionsDto
    {
        public int? Id { get; set; }
        public string QId { get; set; }
        public string QuestionHeading { get; set; }
        public string Description { get; set; }
        public string DefinitionOrTerms { get; set; }
        public int? MattressTypeId { get; set; }
        public int? SectionId { get; set; }
        public int? ParentId { get; set; }
        public bool IsLibraryQuestion { get; set; }
        /// <summary>
        /// Not nullable, so a question without a KLOE reads as 0.
        /// </summary>
        public int KloeId { get; set; }
        /// <summary>
        /// Nullable here but a plain bool on QuestionInstanceDetailsDto.
        /// </summary>
        public bool? HasComment { get; set; }
        public int GenericAuditTypeId { get; set; }
        public int? AnswerSetId { get; set; }
        public bool IsAnswerRequired { get; set; }
        /// <summary>
        /// Role ids are packed into one string, and callers must split it themselves.
        /// </summary>
        public string RoleIds { get; set; }
        public int? OrderIndex { get; set; }
        public List<Option> Options { get; set; }
        public List<AnswerScore> AnswerScores { get; set; }
    }
}
