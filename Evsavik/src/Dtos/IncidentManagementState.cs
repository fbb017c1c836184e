/*
 * Describes one incident management state with a display colour, name, lookup key, unique
 * identifier and active flag.
 */
namespace Evsavik.Dtos
{
    public class IncidentManagementState
    {
        public string Color { get; set; }
        public int Id { get; set; }
        public bool IsActive { get; set; }
        public string LookupKey { get; set; }
        public string Name { get; set; }
        public string UniqueIdentifier { get; set; }
    }
}
