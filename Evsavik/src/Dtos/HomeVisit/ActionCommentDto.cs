using System;

namespace Evsavik.Dtos.HomeVisit
{
    /// <summary>
    /// One comment on an action.
    /// </summary>
    public class ActionCommentDto
    {
        public int Id { get; set; }
        public int? ActionFK { get; set; }
        public int? EmployeeFK { get; set; }
        public string Content { get; set; }
        public DateTime? DateTimeCreated { get; set; }
        public DateTimeOffset NewDateTime { get; set; }
        public Employee Employee { get; set; }
        public Actions Action { get; set; }
        public string ActionGuid { get; set; }
    }
}
