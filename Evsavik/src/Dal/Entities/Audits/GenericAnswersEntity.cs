/*
 * Maps one answer option to an sqlite-net table keyed by its int Id, holding its text, score
 * value, colour and flags for sub-questions and actions.
 */
using SQLite;

namespace Evsavik.Dal.Entities.Audits
{
    public class GenericAnswersEntity
    {
        [PrimaryKey]
        public int Id { get; set; }
        public string Description { get; set; }
        public string AfterValue { get; set; }
        public int? Value { get; set; }
        public string LookupKey { get; set; }
        public int? AnswerSetId { get; set; }
        /// <summary>
        /// These initializers equal the bool default, so new objects start false, while the
        /// nullable flags below start null.
        /// </summary>
        public bool ShowSubQuestion { get; set; } = false;
        public bool ProduceAction { get; set; } = false;
        public bool? IsPositive { get; set; }
        public bool? ShowIncorporateIntoHomeActionPlan { get; set; }
        public string HexColor { get; set; }
        public bool? ShowScore { get; set; }
        public bool? PredefineActionCreation { get; set; }
    }
}
