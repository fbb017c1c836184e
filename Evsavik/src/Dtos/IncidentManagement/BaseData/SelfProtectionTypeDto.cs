/*
 * Holds one self-protection type as an id, its text and a lookup key.
 */
namespace Evsavik.Dtos.IncidentManagement.BaseData
{
    public class SelfProtectionTypeDto
    {
        public int Id { get; set; }
        public string SelfProtectionType { get; set; }
        public string LookupKey { get; set; }
    }
}
