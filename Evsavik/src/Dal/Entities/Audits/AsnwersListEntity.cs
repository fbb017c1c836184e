/*
 * One answer option or given answer for a question instance, stored with sqlite-net and keyed by
 * the text AnswerListGuid rather than the numeric AnswerId.
 */
using SQLite;

namespace Evsavik.Dal.Entities.Audits
{
    public class AsnwersListEntity
    {
        [PrimaryKey]
        public string AnswerListGuid { get; set; }
        /// <summary>
        /// The question instance is kept both as a Guid and as a numeric id, so either form can be
        /// used to join.
        /// </summary>
        public string QuestionInstanceGuid { get; set; }
        public string AnswerDescription { get; set; }
        public int? AnswerSetId { get; set; }
        public int QuestionInstanceId { get; set; }
        public int QuestionTypeId { get; set; }
        public string TextValue { get; set; }
        public string Comment { get; set; }
        public int AnswerId { get; set; }
        /// <summary>
        /// The nullable numbers and flags are stored as NULL when unset, so readers must handle a
        /// missing Value, ShowScore and the like.
        /// </summary>
        public int? Value { get; set; }
        public bool? ShowSubQuestion { get; set; }
        public bool ProduceAction { get; set; }
        public string HexColor { get; set; }
        public bool? ShowIncorporateIntoHomeActionPlan { get; set; }
        public bool? IncorporateIntoHomeActionPlan { get; set; }
        public bool? ShowScore { get; set; }
        public bool? PredefineActionCreation { get; set; }
        /// <summary>
        /// ActionRecommended, the suggested title and description, and PriorityFk and CategoryFk
        /// describe a suggested action. ActionCreated and ActionId refer to an action that exists.
        /// </summary>
        public bool ActionRecommended { get; set; }
        public string SuggestedActionTitle { get; set; }
        public string SuggestedActionDescription { get; set; }
        public int? PriorityFk { get; set; }
        public int? CategoryFk { get; set; }
        public string PriorityDesc { get; set; }
        public bool? ActionCreated { get; set; }
        public int? ActionId { get; set; }
        public int? QuestionScoreId { get; set; }
    }
}
