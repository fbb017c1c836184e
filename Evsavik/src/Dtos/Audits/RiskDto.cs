/*
 * Describes one risk: its likelihood, severity and category as ids with their text names
 * alongside, the ids of what it impacts, and optional links to an audit instance and a home.
 */
using System;
using System.Collections.Generic;

namespace Evsavik.Dtos.Audits
{
    public class RiskDto
    {
        public int Id { get; set; }
        public string Title { get; set; }
        public string Description { get; set; }
        public int RiskLikelihoodId { get; set; }
        public int RiskSeverityId { get; set; }
        public int RiskCategoryId { get; set; }
        public int? AuditInstanceId { get; set; }
        public string RiskLikelihood { get; set; }
        public string RiskSeverity { get; set; }
        public string RiskCategory { get; set; }
        /// <summary>
        /// One risk can list several impact ids. The property has no initialiser, so it is null
        /// until it is set.
        /// </summary>
        public IEnumerable<int> ImpactsOnIds { get; set; }
        public int? HomeId { get; set; }
        public DateTime? Created { get; set; }
    }
}
