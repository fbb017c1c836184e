/*
 * Describes one answer of a question, by numeric Value or TextValue, with a comment and a colour.
 * Nullable flags decide whether to show the score, the sub-question and the home action plan
 * choice, and whether an action is created, predefined or suggested when the answer is picked.
 */
using Evsavik.Dtos;

namespace Evsavik.Dtos.Audits
{
    /// <summary>
    /// One answer of a question of an audit type.
    /// </summary>
    public class AnswerDto
    {
        public int AnswerId { get; set; }
        public int? AnswerSetId { get; set; }
        public string AnswerDescription { get; set; }
        public int QuestionInstanceId { get; set; }
        public string QuestionInstanceGuid { get; set; }
        public int QuestionTypeId { get; set; }
        public int? QuestionScoreId { get; set; }
        public int? Value { get; set; }
        public string TextValue { get; set; }
        public string Comment { get; set; }
        public string HexColor { get; set; }
        /// <summary>
        /// ActionCreated and ActionId sit beside the full Action object, and this type does not
        /// keep them consistent.
        /// </summary>
        public bool? ActionCreated { get; set; }
        public int? ActionId { get; set; }
        public Actions Action { get; set; }
        public bool? IncorporateIntoHomeActionPlan { get; set; }
        public bool? ShowIncorporateIntoHomeActionPlan { get; set; }
        public bool? ShowScore { get; set; }
        public bool? ShowSubQuestion { get; set; }
        public bool? PredefineActionCreation { get; set; }
        public string SuggestedActionTitle { get; set; }
        public string SuggestedActionDescription { get; set; }
        public int? PriorityFk { get; set; }
        public string PriorityDesc { get; set; }
        /// <summary>
        /// ProduceAction and ActionRecommended are nullable here, unlike in AnswerListDto, so null
        /// can mean not given.
        /// </summary>
        public bool? ProduceAction { get; set; }
        public bool? ActionRecommended { get; set; }
    }
}
