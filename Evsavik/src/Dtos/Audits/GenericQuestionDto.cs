/*
 * Question view used for the action lists of a generic audit. It holds question text and status, a
 * comment, an optional audit date and mattress selection, its answer options and its chosen
 * answers. SubQuestions holds items of the same type, so questions form a tree. A suggested action
 * can be attached through IsActionSuggested, with a title, a description and optional priority and
 * category ids.
 */
using System;
using System.Collections.Generic;

namespace Evsavik.Dtos.Audits
{
    public class GenericQuestionDto
    {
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

        public int? ParentId { get; set; }

        public bool HasComment { get; set; }

        public string QuestionComment { get; set; }

        public int? InfectionControlQuestionTypeId { get; set; }

        /// <summary>
        /// RequiresDateAudited is a nullable bool, so null is a third state apart from false.
        /// </summary>
        public bool? RequiresDateAudited { get; set; }

        public DateTime? AuditedDate { get; set; }

        public string DefinitionOrTerms { get; set; }

        public int? SelectedMattressTypeId { get; set; }

        public IEnumerable<AnswerDto> Answers { get; set; }

        /// <summary>
        /// Each sub-question is itself a GenericQuestionDto, so code that walks the tree must
        /// recurse and must handle a null SubQuestions.
        /// </summary>
        public IEnumerable<GenericQuestionDto> SubQuestions { get; set; }

        public IEnumerable<AnswerDto> SelectedAnswers { get; set; }

        public string MattressTypeName { get; set; }

        public string QuestionInstanceGuid { get; set; }

        public string AuditInstanceGild { get; set; }
        public List<AnswerScore> AnswerScores { get; set; }


        public bool IsActionSuggested { get; set; }
        public string SuggestedActionTitle { get; set; }
        public string SuggestedActoionDescription { get; set; }
        public int? PriorityFk { get; set; }
        public string PriorityDesc { get; set; }
        public int? CategoryFk { get; set; }

    }
}
