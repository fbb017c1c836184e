/*
 * Carries the criteria for filtering action plans. Every field is nullable or an enumerable, so
 * each criterion can be left unset. Single ids sit beside id lists for KLOEs, prompts and
 * statuses, along with a start and end date and a status date.
 */
using System.Collections.Generic;
using System;

namespace Evsavik.Dtos
{
    public class ActionPlanFilterDto
    {
        public int? AuditInstanceId { get; set; }
        public int? CategoryId { get; set; }
        public int? EmployeeId { get; set; }
        public DateTime? EndDate { get; set; }
        public int? HomeId { get; set; }
        public bool? IncludeKLOE { get; set; }
        public int? KLOEId { get; set; }
        public IEnumerable<int> KLOEIds { get; set; }
        public int? ManagerHomeVisitReportID { get; set; }
        public bool? OnlyRelatedActions { get; set; }
        public int? PriorityId { get; set; }
        public IEnumerable<int> PromptIds { get; set; }
        public DateTime? StartDate { get; set; }
        public DateTime? StatusDate { get; set; }
        public IEnumerable<int> StatusIds { get; set; }
    }
}
