/*
 * Records one change to an action: which field changed, its old and new values as strings, when it
 * changed and which employee made the change.
 */
using System;

namespace Evsavik.Dtos
{
    public class ActionTimeline
    {
        public virtual Actions Action { get; set; }
        public int? ActionFk { get; set; }
        public DateTime? DateTimeChanged { get; set; }
        public virtual Employee Employee { get; set; }
        public int? EmployeeFk { get; set; }
        public string Field { get; set; }
        public int Id { get; set; }
        public string NewValue { get; set; }
        public string OldValue { get; set; }
    }
}
