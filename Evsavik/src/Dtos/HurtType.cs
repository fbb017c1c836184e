/*
 * Lookup entry that pairs an id with a lookup key and a display name.
 */
namespace Evsavik.Dtos
{
    public class HurtType
    {
        public int Id { get; set; }
        public string LookupKey { get; set; }
        public string Name { get; set; }
    }
}
