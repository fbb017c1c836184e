/*
 * Lookup entry made of an id, an active flag, a lookup key, a display name and a unique identifier
 * string.
 */
namespace Evsavik.Dtos
{
    public class DiscusionSendToHospital
    {
        public int Id { get; set; }
        public bool IsActive { get; set; }
        public string LookupKey { get; set; }
        public string Name { get; set; }
        public string UniqueIdentifier { get; set; }
    }
}
