/*
 * Feature name and version pair, both text. No property is marked [PrimaryKey].
 */
using SQLite;

namespace Evsavik.Dal.Entities
{
    public class FeatureInfoEntity
    {
        public string FeatureName { get; set; }
        public string Version { get; set; }
    }
}
