/*
 * Models the likelihood side of the risk matrix. Each likelihood level has a description and
 * probability text and owns a list of cells. Each cell names one likelihood id and one impact id
 * and holds the colour for that pair.
 */
using System;
using System.Collections.Generic;

namespace Evsavik.Dtos.Audits.RiskDtos
{
    public class RiskLevelLikelihood
    {
        public int Id { get; set; }
        public string Description { get; set; }
        public string Probability { get; set; }
        public int UserId { get; set; }
        public DateTime? DateCreated { get; set; }
        public bool? IsActive { get; set; }
        public List<RiskLevelImpactLikelihood> RiskLevelImpactLikelihoods { get; set; }
    }
    public class RiskLevelImpactLikelihood
    {
        public int Id { get; set; }
        public int RiskLevelLikelihoodId { get; set; }
        public int RiskLevelImpactId { get; set; }
        public string Color { get; set; }
        public int UserId { get; set; }
        public DateTime? UpdatedDate { get; set; }
        public bool? IsActive { get; set; }
    }

}
