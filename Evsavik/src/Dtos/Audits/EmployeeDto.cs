/*
 * Employee summary whose Id is nullable and may be left unset.
 */
namespace Evsavik.Dtos.Audits
{
    public class EmployeeDto
    {
        public int? Id { get; set; }

        public string FullName { get; set; }

        public string NINumber { get; set; }

        public string EmailId { get; set; }
    }
}
