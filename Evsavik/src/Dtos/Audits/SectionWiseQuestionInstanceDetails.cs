namespace Evsavik.Dtos.Audits
{
    /// <summary>
    /// A question of a section whose answers are stored locally.
    /// </summary>
    public class SectionWiseQuestionInstanceDetails
    {
        public int QuestionId { get; set; }
    }
}
