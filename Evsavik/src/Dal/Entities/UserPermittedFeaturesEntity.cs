/*
 * sqlite-net row naming one permitted feature, keyed by integer Id.
 */
using SQLite;

namespace Evsavik.Dal.Entities


{
    public class UserPermittedFeaturesEntity
    {
        [PrimaryKey]
        public int Id { get; set; }
        public string FeatureName { get; set; }
    }
}
