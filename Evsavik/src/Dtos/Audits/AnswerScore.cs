namespace Evsavik.Dtos.Audits
{
    /// <summary>
    /// Score of one answer of a question, with the action it requires or suggests. MinValue and
    /// MaxValue bound the numeric answers the score applies to.
    /// </summary>
    public class AnswerScore
    {
        public int? AnswerId { get; set; }
        public int? Score { get; set; }
        public decimal? MinValue { get; set; }
        public decimal? MaxValue { get; set; }
        public ActionRequired ActionRequired { get; set; }
        public SuggestedAction SuggestedAction { get; set; }
    }
}
