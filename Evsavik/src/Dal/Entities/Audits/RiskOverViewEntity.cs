/*
 * Stores one risk line of an overview, keyed by Guid. Category, factor, likelihood, severity and
 * impacts are held as text, along with an outcome name and hex colour.
 */
using SQLite;

namespace Evsavik.Dal.Entities.Audits
{
    public class RiskOverViewEntity
    {
        [PrimaryKey]
        public string Guid { get; set; }
        public string AuditInstanceGuid { get; set; }
        public int RiskId { get; set; }
        public string RiskCategory { get; set; }
        public string RiskFactor { get; set; }
        public string RiskLikelihood { get; set; }
        public string RiskSeverity { get; set; }
        public string Impacts { get; set; }
        public string Outcome2Name { get; set; }
        public string Outcome2HexColor { get; set; }
        public int AuditInstanceId { get; set; }
        public int HomeId { get; set; }
        /// <summary>
        /// Separates rows of the current audit instance from other rows, matching the Current and
        /// Previous properties of RiskOverViewDetailsEntity.
        /// </summary>
        public bool IsFromCurrentAuditInstance { get; set; }
    }
}
