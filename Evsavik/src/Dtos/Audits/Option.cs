namespace Evsavik.Dtos.Audits
{
    /// <summary>
    /// One choice of a dropdown question.
    /// </summary>
    public class Option
    {
        public int Id { get; set; }
        public string Description { get; set; }
        public int? AnswerSetId { get; set; }
        public string HexColor { get; set; }
        public int? Value { get; set; }
        public bool? PredefineActionCreation { get; set; }
        /// <summary>
        /// A plain bool, while the neighbouring flags are nullable, so an unset value reads as
        /// false, not null.
        /// </summary>
        public bool ProduceAction { get; set; }
        public bool? ShowIncorporateIntoHomeActionPlan { get; set; }
        public bool? ShowScore { get; set; }
        public bool? ShowSubQuestion { get; set; }
    }
}
