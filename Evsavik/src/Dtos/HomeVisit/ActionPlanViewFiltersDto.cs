using Evsavik.Dtos;
using Evsavik.Dtos.Audits.RiskDtos;
using System.Collections.Generic;

namespace Evsavik.Dtos.HomeVisit
{
    /// <summary>
    /// Every lookup list the action screens filter and edit by, fetched in one payload and kept in
    /// ApplicationContext.ActionFilters.
    /// </summary>
    public class ActionPlanViewFiltersDto
    {
        public List<ActionCategory> Categories { get; set; }
        public List<EmployeeParams> Employee { get; set; }
        public List<HomeListItem> HomesList { get; set; }
        public List<AuditSection> KLOEs { get; set; }
        public List<ActionPriority> Priorities { get; set; }
        public List<ActionStatus> Statuses { get; set; }
        public List<ActionLevel> UserLevels { get; set; }
        public List<RiskLevelDescriptor> RiskLevelDescriptors { get; set; }
        public List<RiskLevelImpact> RiskLevelImpacts { get; set; }
        public List<RiskLevelLikelihood> RiskLevelLikelihoods { get; set; }
    }
}
