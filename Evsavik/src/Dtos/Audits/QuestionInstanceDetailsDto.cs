/*
 * Detailed view of one question instance inside an audit. It holds the question text, answer type,
 * status, comment, section, room and mattress data, access flags, answer options and chosen
 * answers. SubQuestions holds children of the same type, so the questions form a tree that readers
 * must walk recursively, alongside ParentId and ParentQuestionInstanceGuid. Attached files sit in
 * Files as QuestionInstanceFile rows, which carry the uploader's name as a string rather than as
 * an employee object.
 */
using System;
using System.Collections.Generic;

namespace Evsavik.Dtos.Audits
{
    public class QuestionInstanceDetailsDto
    {
        public int Id { get; set; }

        public string QuestionInstanceCustomId { get; set; }

        public string AnswerTypeDescription { get; set; }

        public string AnswerType { get; set; }

        /// <summary>
        /// AnswerNumeric is a nullable decimal, so a numeric answer keeps its fraction, for example
        /// 2.5, and can also be absent.
        /// </summary>
        public decimal? AnswerNumeric { get; set; }

        public int AuditInstanceId { get; set; }

        public int QuestionTypeId { get; set; }

        public string QuestionHeading { get; set; }

        public string Question { get; set; }

        public bool IsAnswerRequired { get; set; }

        public int QuestionInstanceStatusId { get; set; }

        public string QuestionInstanceStatusDescription { get; set; }

        public int? ParentId { get; set; }

        public bool HasComment { get; set; }

        public string QuestionComment { get; set; }

        public int? InfectionControlQuestionTypeId { get; set; }

        public int? SectionId { get; set; }

        public bool? RequiresDateAudited { get; set; }

        public DateTime? AuditedDate { get; set; }

        public string DefinitionOrTerms { get; set; }

        /// <summary>
        /// MattressTypeId and SelectedMattressTypeId are separate nullable ids and are set on their
        /// own, so they can hold different values.
        /// </summary>
        public int? MattressTypeId { get; set; }

        public int? RoomId { get; set; }

        public string RoomNumber { get; set; }

        public string MattressTypeName { get; set; }

        public int? SelectedMattressTypeId { get; set; }

        public int AnswerSetId { get; set; }

        public string RoleIds { get; set; }

        /// <summary>
        /// IsAccessible and IsDisabled are two independent flags, so all four true/false pairings
        /// can occur.
        /// </summary>
        public bool IsAccessible { get; set; }
        public bool IsDisabled { get; set; }

        public IEnumerable<AnswerListDto> Answers { get; set; }

        /// <summary>
        /// Each child is another QuestionInstanceDetailsDto with its own SubQuestions, so the
        /// nesting depth has no fixed limit.
        /// </summary>
        public IEnumerable<QuestionInstanceDetailsDto> SubQuestions { get; set; }

        public IEnumerable<AnswerListDto> SelectedAnswers { get; set; }
        public string QuestionInstanceGuid { get; set; }

        public string AuditInstanceGuid { get; set; }
        public string ParentQuestionInstanceGuid { get; set; }
        public int? OrderIndex { get; set; }
        public List<AnswerScore> AnswerScores { get; set; }

        public string CheckOrUncheckImage { get; set; }


        public IEnumerable<QuestionInstanceFile> Files { get; set; }

        /// <summary>
        /// FilesCount is a separate int that is not computed from Files, so the two can disagree if
        /// only one of them is set.
        /// </summary>
        public int FilesCount { get; set; }
    }

    /// <summary>
    /// One file attached to a question instance. It holds the uploader's id and full name, the
    /// upload time, an optional Length, the content type and an active flag.
    /// </summary>
    public class QuestionInstanceFile
    {
        public int Id { get; set; }
        public int QuestionInstanceId { get; set; }

        public string Name { get; set; }
        public string Uri { get; set; }
        public string Comment { get; set; }

        public int UploadedEmployeeId { get; set; }

        public string EmployeeFullName { get; set; }

        public DateTime UploadedDateTime { get; set; }

        public long? Length { get; set; }

        public string ContentType { get; set; }

        public bool IsActive { get; set; }
    }
}
