/*
 * Records one answer chosen for a question instance in an audit, with optional free text and a
 * comment, plus flags for whether an action was created and whether it goes into the home action
 * plan.
 */
namespace Evsavik.Dtos.Audits
{
    public class SelectedAnswerDto
    {
        public int Id { get; set; }
        public int AnswerId { get; set; }
        public int? AuditInstanceId { get; set; }
        public int? QuestionInstanceId { get; set; }
        public int QuestionTypeId { get; set; }
        public string TextValue { get; set; }
        public bool? ActionCreated { get; set; }
        public string Comment { get; set; }
        public int? ActionId { get; set; }
        public bool? IncorporateIntoHomeActionPlan { get; set; }
    }
}
