namespace Evsavik.Dtos.Audits
{
    /// <summary>
    /// A set of answers a question type offers.
    /// </summary>
    public class AnswersSetDto
    {
        public int Id { get; set; }
        public string Description { get; set; }
        public bool IsActive { get; set; }
        public int AnswerTypeId { get; set; }
        public string LookupKey { get; set; }
    }
}
