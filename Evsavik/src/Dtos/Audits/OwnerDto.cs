/*
 * Owner summary: a full name and a nullable id that may be unset.
 */
namespace Evsavik.Dtos.Audits
{
    public class OwnerDto
    {
        public string FullName { get; set; }

        public int? Id { get; set; }
    }
}
