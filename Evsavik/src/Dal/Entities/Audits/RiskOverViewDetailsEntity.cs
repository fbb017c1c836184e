/*
 * Groups a risk overview for one audit instance, keyed by a string Guid. It holds two
 * RiskOverViewEntity objects, one for the previous audit and one for the current audit, plus lists
 * of impacts, categories, likelihoods and hazard levels.
 */
using SQLite;
using System;
using System.Collections.Generic;

namespace Evsavik.Dal.Entities.Audits
{
    public class RiskOverViewDetailsEntity
    {
        [PrimaryKey]
        public string Guid { get; set; }
        public int AuditInstance { get; set; }
        /// <summary>
        /// These properties hold an object or a list rather than a scalar value, unlike the
        /// properties of the other entities here.
        /// </summary>
        public RiskOverViewEntity PreviousAuditLastRisk { get; set; }
        public RiskOverViewEntity CurrentAuditLastRisk { get; set; }
        public List<ImpactsEntity> Impacts { get; set; }
        public List<CategoriesEntity> RiskCategories { get; set; }
        public List<RiskLikelihoodEntity> RiskLikelihoods { get; set; }
        public List<LevelOfHazardEntity> LevelOfHazards { get; set; }
    }
}
