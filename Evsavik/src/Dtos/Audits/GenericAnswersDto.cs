/*
 * One answer option with its text, an optional integer Value and AnswerSetId, and a mix of plain
 * and nullable flags.
 */
namespace Evsavik.Dtos.Audits
{
    public class GenericAnswersDto
    {
        public int Id { get; set; }
        public string Description { get; set; }
        public string AfterValue { get; set; }
        public int? Value { get; set; }
        public string LookupKey { get; set; }
        public int? AnswerSetId { get; set; }
        public bool ShowSubQuestion { get; set; }
        public bool ProduceAction { get; set; }
        /// <summary>
        /// IsPositive and the later bool? flags have three states, and null is not the same as
        /// false.
        /// </summary>
        public bool? IsPositive { get; set; }
        public bool? ShowIncorporateIntoHomeActionPlan { get; set; }
        public string HexColor { get; set; }
        public bool? ShowScore { get; set; }
        public bool? PredefineActionCreation { get; set; }
    }
}
