/*
 * Holds one incident way option: its name, description, lookup key, identifier and active flag.
 */
namespace Evsavik.Dtos
{
    public class IncidentWay
    {
        public string Description { get; set; }
        public int Id { get; set; }
        public bool IsActive { get; set; }
        public string LookupKey { get; set; }
        public string Name { get; set; }
    }
}
