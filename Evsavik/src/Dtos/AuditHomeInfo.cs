/*
 * Holds a home's contact details for audits: address, city, postcode, phone, website, provider
 * name, and the home manager and area manager email addresses.
 */
namespace Evsavik.Dtos
{
    public class AuditHomeInfo
    {
        public string Address { get; set; }
        public string AreaManagerEmail { get; set; }
        public string City { get; set; }
        public string HomeManagerEmail { get; set; }
        public int Id { get; set; }
        public string Name { get; set; }
        public string Phone { get; set; }
        public string Postcode { get; set; }
        public string ProviderName { get; set; }
        public string Website { get; set; }
    }
}
