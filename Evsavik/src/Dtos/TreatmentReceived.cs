/*
 * Carries one treatment option: id, name, lookup key, unique identifier and active flag.
 */
namespace Evsavik.Dtos
{
    public class TreatmentReceived
    {
        public int Id { get; set; }

        public bool IsActive { get; set; }

        public string LookupKey { get; set; }

        public string Name { get; set; }

        public string UniqueIdentifier { get; set; }
    }
}
