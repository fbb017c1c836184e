/*
 * Keeps the risk matrix for a home as three strings, keyed by HomeId so that each home has one
 * row.
 */
using SQLite;

namespace Evsavik.Dal.Entities.Audits
{
    public class RiskMatrixDetails
    {
        [PrimaryKey]
        public int HomeId { get; set; }
        public string RiskLevelLikelihoodString { get; set; }
        public string RiskLevelImpactsString { get; set; }
        public string RiskLevelDescriptorString { get; set; }
    }
}
