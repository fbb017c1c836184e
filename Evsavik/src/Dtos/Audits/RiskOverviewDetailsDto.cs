/*
 * Bundles the latest risk of the previous audit and of the current audit with lists of impacts,
 * risk categories, likelihoods and hazard levels, all in one object.
 */
using System.Collections.Generic;

namespace Evsavik.Dtos.Audits
{
    public class RiskOverviewDetailsDto
    {
        public RiskOverviewDto PreviousAuditLastRisk { get; set; }
        public RiskOverviewDto CurrentAuditLastRisk { get; set; }
        public List<ImpactsDto> Impacts { get; set; }
        public List<CategoriesDto> RiskCategories { get; set; }
        public List<RiskLikelihoodDto> RiskLikelihoods { get; set; }
        public List<LevelOfHazardDto> LevelOfHazards { get; set; }
    }
}
