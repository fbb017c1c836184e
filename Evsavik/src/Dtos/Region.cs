/*
 * Pairs a region identifier with its name.
 */
namespace Evsavik.Dtos
{
    public class Region
    {
        public int Id { get; set; }
        public string RegionName { get; set; }
    }
}
