namespace Evsavik.Models.Audit
{
    /// <summary>
    /// The action that an answer suggests or requires, handed to the required-action page.
    /// ActionRequiredTypeId tells how the page was reached (1, 2 or 3).
    /// </summary>
    public class SuggestedActionRequiredModel
    {
        #region Properties
        public int ActionRequiredTypeId { get; set; }
        public int AuditInstanceId { get; set; }
        public string AuditInstanceGuid { get; set; }
        public int QuestionInstanceId { get; set; }
        public string QuestionInstanceGuid { get; set; }
        public string SuggestedActionTitle { get; set; }
        public string SuggestedActionDescription { get; set; }
        public int? PriorityFk { get; set; }
        public string PriorityDesc { get; set; }
        public int? CategoryFk { get; set; }
        #endregion
    }
}
