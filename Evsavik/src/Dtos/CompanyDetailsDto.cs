/*
 * Holds a company's id, name, API URL and logo string.
 */
namespace Evsavik.Dtos
{
    public class CompanyDetailsDto
    {
        public int Id { get; set; }
        public string Name { get; set; }
        public string ApiUrl { get; set; }
        public string Logo { get; set; }
    }
}
