/*
 * Describes a risk keyed by the string RiskGuid. It links to likelihood, severity and category by
 * int id and also keeps their text forms.
 */
using System;
using SQLite;

namespace Evsavik.Dal.Entities.Audits
{
    public class RiskEntity
    {
        [PrimaryKey]
        public string RiskGuid { get; set; }
        public int Id { get; set; }
        public string Title { get; set; }
        public string Description { get; set; }
        public int RiskLikelihoodId { get; set; }
        public int RiskSeverityId { get; set; }
        public int RiskCategoryId { get; set; }
        /// <summary>
        /// A risk may have no audit instance id, in which case this is null. AuditInstanceGuid
        /// below gives a second link.
        /// </summary>
        public int? AuditInstanceId { get; set; }
        public string RiskLikelihood { get; set; }
        public string RiskSeverity { get; set; }
        public string RiskCategory { get; set; }
        public int? HomeId { get; set; }
        public DateTime? Created { get; set; }
        public string AuditInstanceGuid { get; set; }
        public bool IsCreatedLocally { get; set; }
        /// <summary>
        /// Impact ids are held together in one string rather than in separate rows.
        /// </summary>
        public string ImpactsIdString { get; set; }
    }
}
