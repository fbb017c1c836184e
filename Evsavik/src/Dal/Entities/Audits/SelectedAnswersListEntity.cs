/*
 * Records the answer chosen for a question instance, keyed by QuestionInstanceGuid so that each
 * question has at most one row. It repeats display fields of GenericAnswersEntity, such as
 * description, value, hex colour and flags. It adds the answer text, a comment, an action link and
 * suggested action details.
 */
using SQLite;
namespace Evsavik.Dal.Entities.Audits
{
    public class SelectedAnswersListEntity
    {
        [PrimaryKey]
        public string QuestionInstanceGuid { get; set; }
        public string AnswerDescription { get; set; }
        public int? Value { get; set; }
        public int? AnswerSetId { get; set; }
        public bool? ShowSubQuestion { get; set; }
        public bool? ProduceAction { get; set; }
        public string HexColor { get; set; }
        public bool? ShowIncorporateIntoHomeActionPlan { get; set; }
        /// <summary>
        /// The non-nullable id of the chosen answer, which is 0 when not set.
        /// </summary>
        public int AnswerId { get; set; }
        public int QuestionInstanceId { get; set; }
        public int QuestionTypeId { get; set; }
        public string TextValue { get; set; }
        public bool? ActionCreated { get; set; }
        public int? ActionId { get; set; }
        public bool? IncorporateIntoHomeActionPlan { get; set; }
        public bool? ShowScore { get; set; }
        public bool? PredefineActionCreation { get; set; }
        public int? QuestionScoreId { get; set; }
        public string Comment { get; set; }
        public bool? ActionRecommended { get; set; }
        public string SuggestedActionTitle { get; set; }
        public string SuggestedActionDescription { get; set; }
        public int? PriorityFk { get; set; }
        public string PriorityDesc { get; set; }
        public string ActionCategoryDescription { get; set; }
    }
}
