/*
 * Has the same shape as Audits.RiskMatrixDetails but with RiskLevelString in place of
 * RiskLevelLikelihoodString, and holds one row per HomeId.
 */
using SQLite;

namespace Evsavik.Dal.Entities.Audits.RiskMatrixEntities
{
    public class RiskDetailsEntity
    {
        [PrimaryKey]
        public int HomeId { get; set; }
        public string RiskLevelString { get; set; }
        public string RiskLevelImpactsString { get; set; }
        public string RiskLevelDescriptorString { get; set; }
    }
}
