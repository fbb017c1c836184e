/*
 * Full read model of one generic audit instance. It holds header data on home, creator, dates,
 * status and outcome, followed by its questions, action lists, sections and answer scores. The two
 * classes below it each hold one answer score row or one section instance row, and each points
 * back to an audit instance through AuditInstanceId. None of the collections has an initial value,
 * so each stays null until a builder assigns it.
 */
using System;
using System.Collections.Generic;

namespace Evsavik.Dtos.Audits
{
    public class GenericAuditDetailsDto
    {
        public int Id { get; set; }

        public int HomeId { get; set; }

        public string HomeName { get; set; }

        public string Frequency { get; set; }

        public int CreatedByEmployeeId { get; set; }

        public string CreatedBy { get; set; }

        public DateTime CreatedDate { get; set; }

        public DateTime? SubmittedDate { get; set; }

        public int GenericAuditTypeId { get; set; }

        public string GenericAuditTypeName { get; set; }

        public bool IsActive { get; set; }

        public DateTime? AuditDate { get; set; }

        public int? AuditedByEmployeeId { get; set; }

        public int AuditInstanceStatusId { get; set; }

        public string AuditInstanceStatusName { get; set; }

        public int? AuditOutcomeStatusId { get; set; }

        public string AuditOutcomeStatusName { get; set; }

        public string AuditInstanceRatingComment { get; set; }

        public string AuditFunctionalityTypeDescription { get; set; }

        public bool RequiresResident { get; set; }

        public int? ResidentId { get; set; }

        public string PdfType { get; set; }

        /// <summary>
        /// Questions holds QuestionInstanceDetailsDto items, while the two action question sets
        /// below use GenericQuestionDto, so the two kinds can't be mixed.
        /// </summary>
        public IEnumerable<QuestionInstanceDetailsDto> Questions { get; set; }
        public IEnumerable<GenericQuestionDto> PendingActionQuestions { get; set; }
        public IEnumerable<GenericQuestionDto> ActionQuestions { get; set; }
        public List<SectionDto> PendingActionSections { get; set; }
        public List<SectionDto> ActionSections { get; set; }
        public int? StateId { get; set; }
        public string StateName { get; set; }
        public bool IsEditable { get; set; }
        public string AuditInstanceGuid { get; set; }
        /// <summary>
        /// A List rather than an IEnumerable, so callers can add scores after the object is built.
        /// </summary>
        public List<AuditAnswerScore> AuditAnswerScores { get; set; }

        public IEnumerable<AuditSectionInstances> AuditSectionInstances { get; set; }
    }
    /// <summary>
    /// One score row that names the answer, audit instance, optional section, question and answer
    /// set it belongs to, plus an optional Score.
    /// </summary>
    public class AuditAnswerScore
    {
        public int Id { get; set; }
        public int AuditAnswerId { get; set; }
        public int AuditInstanceId { get; set; }
        /// <summary>
        /// SectionId is nullable, so a score row need not belong to any section.
        /// </summary>
        public int? SectionId { get; set; }
        public int QuestionId { get; set; }
        public int AnswerSetId { get; set; }
        public int AnswerId { get; set; }
        public int? Score { get; set; }
    }
    public class AuditSectionInstances
    {
        public int Id { get; set; }
        public int SectionId { get; set; }
        public int AuditInstanceId { get; set; }
        /// <summary>
        /// SectionXml keeps the section content as a raw string, and this class does not parse it.
        /// </summary>
        public string SectionXml { get; set; }
        public int? ActionId { get; set; }
        public string Comment { get; set; }
    }
}
