/*
 * A plain class with the same properties as RiskDetailsEntity but no key attribute. Its name
 * matches Audits.RiskMatrixDetails, so code that imports both namespaces must qualify it.
 */
namespace Evsavik.Dal.Entities.Audits.RiskMatrixEntities
{
    public class RiskMatrixDetails
    {
        public int HomeId { get; set; }
        public string RiskLevelString { get; set; }
        public string RiskLevelImpactsString { get; set; }
        public string RiskLevelDescriptorString { get; set; }
    }
}
