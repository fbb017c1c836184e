/*
 * Carries one incident management state with its name, identifiers, active flag and a display
 * colour string.
 */
namespace Evsavik.Dtos.IncidentManagement
{
    public class IncidentManagementState
    {
        public int Id { get; set; }

        public string Name { get; set; }

        public string UniqueIdentifier { get; set; }

        public string LookupKey { get; set; }

        public bool IsActive { get; set; }

        public string Color { get; set; }
    }
}
