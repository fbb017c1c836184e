/*
 * Describes a sub-region with a lookup key, an active flag and an optional Region link through the
 * nullable RegionId.
 */
namespace Evsavik.Dtos
{
    public class SubRegion
    {
        public int Id { get; set; }

        public bool IsActive { get; set; }

        public string LookupKey { get; set; }
        public virtual Region Region { get; set; }
        public int? RegionId { get; set; }

        public string SubRegionName { get; set; }
    }
}
